/*
 * Uploads named save buckets and resolves conflicts with the server copy. SyncBucket starts a
 * coroutine and returns a result object that a caller can yield on. The routine sends the data
 * with the bucket's last stored ETag and keeps the ETag the server returns. On a conflict it asks
 * the caller's merge handler for merged data and sends that again. ETags for all buckets are kept
 * together as one JSON dictionary in PlayerPrefs, written only after a write that is neither a
 * conflict nor a failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Shared.Scripts.Services.pribevex.Requests;
using UnityEngine;
using HTTPRequest = BestHTTP.HTTPRequest;
using HTTPResponse = BestHTTP.HTTPResponse;
using HTTPMethods = BestHTTP.HTTPMethods;

namespace Shared.Scripts.Services.pribevex
{
	public class NBSCloudSaveService : AsyncService
	{
		[Zenject.Inject]
		protected INBSService _nbs;
		
		[Zenject.Inject]
		protected CoroutineRunner _runner;
		
		/// <summary>
		/// PlayerPrefs key for a JSON object mapping each bucket name to its last known ETag.
		/// </summary>
		public static readonly string BucketEtagKey = "nbs_cloudsave_etags";

		public NBSCloudSaveService()
		{
		}

		protected override IEnumerator LoadRoutine()
		{
			Debug.Log("#NBS# Cloud Save Service");
			yield return null;
		}

		[Serializable]
		private class BucketData
		{
			public string ETag;
		}
		
		/// <summary>
		/// A missing, empty or unreadable stored value gives an empty dictionary instead of null.
		/// </summary>
		Dictionary<string, BucketData> LoadAllBucketData()
		{
			try
			{
				var serialized = PlayerPrefs.GetString(BucketEtagKey, string.Empty);
				var allData = JsonConvert.DeserializeObject<Dictionary<string, BucketData>>(serialized);
				if (allData != null)
				{
					return allData;
				}
			}
			catch{}
			
			return new Dictionary<string, BucketData>();
		}

		BucketData LoadBucketData(string bucketName)
		{
			var allData = LoadAllBucketData();
			if (allData == null)
			{
				return new BucketData();
			}

			return allData.ContainsKey(bucketName) ? allData[bucketName] : new BucketData(); 
		}

		/// <summary>
		/// Reads the whole map, replaces one bucket's entry and writes it all back, so other
		/// buckets' ETags are kept.
		/// </summary>
		void SaveBucketData(string bucketName, BucketData data)
		{
			var allData = LoadAllBucketData();
			allData[bucketName] = data;

			var serialized = JsonConvert.SerializeObject(allData);
			PlayerPrefs.SetString(BucketEtagKey, serialized);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Yieldable in a coroutine: keepWaiting stays true until Complete or Fail is called.
		/// </summary>
		public class SyncBucketResult : CustomYieldInstruction
		{
			public enum Status
			{
				InProgress,
				Success,
				Fail
			}

			public Status Result { get; private set; }
			
			public void Complete()
			{
				Result = Status.Success;
			}

			public void Fail()
			{
				Result = Status.Fail;
			}
			
			public override bool keepWaiting => Result == Status.InProgress;
		}

		public class MergeBucketResult : CustomYieldInstruction
		{
			public enum Status
			{
				InProgress,
				Success,
				Cancelled,
				Fail
			}
			
			public Status Result { get; private set; }
			
			public string Merged { get; private set; }
			
			public void Complete(string merged)
			{
				Result = Status.Success;
				Merged = merged;
			}

			public void Cancel()
			{
				Result = Status.Cancelled;
			}

			public void Fail()
			{
				Result = Status.Fail;
			}
			
			public override bool keepWaiting => Result == Status.InProgress;
		}

		/// <summary>
		/// A handler gets the server and local copies and finishes mergeResult with Complete,
		/// Cancel or Fail; the sync waits on the coroutine it returns.
		/// </summary>
		public delegate IEnumerator MergeHandler(MergeBucketResult mergeResult, string online, string local);

		IEnumerator SyncBucketRoutine(SyncBucketResult result, MergeHandler mergeHandler, string bucketName, string data)
		{
			var bucketData = LoadBucketData(bucketName);
			yield return SyncBucketRoutine(result, mergeHandler, bucketData, bucketName, data);
		}
		
		IEnumerator SyncBucketRoutine(SyncBucketResult result, MergeHandler mergeHandler, BucketData bucketData, string bucketName, string data)
		{		
			// A bucket with no stored ETag is sent with an empty one.
			var writeRequest = new WriteCloudSaveRequest(bucketName, data, _nbs.PlayerId, bucketData.ETag ?? string.Empty);
			yield return _nbs.JsonRequestRoutine(writeRequest);
			// The server's ETag is kept even on a conflict, so the retry after merging is sent
			// against the server's current version.
			bucketData.ETag = writeRequest.RemoteEtag;

			if (writeRequest.Result == WriteCloudSaveRequest.eResult.Conflict)
			{
				Debug.Log("Data conflict found, call merge handler");
				var mergeResult = new MergeBucketResult();

				yield return mergeHandler(mergeResult, writeRequest.RemoteData, writeRequest.LocalData);

				if (mergeResult.Result == MergeBucketResult.Status.Success)
				{
					Debug.Log("Merge success - Calling SyncBucketRoutine recursively");
					// The retry reuses the same bucketData, so a further conflict merges again.
					// This repeats until a write goes through or fails, or a merge does not
					// succeed.
					yield return SyncBucketRoutine(result, mergeHandler, bucketData, bucketName, mergeResult.Merged);
				}
				else if (mergeResult.Result == MergeBucketResult.Status.Cancelled || 
				         mergeResult.Result == MergeBucketResult.Status.Fail)
				{
					Debug.Log("Merge failed");
					result.Fail();
				}
				else
				{
					// Reached when the handler's coroutine ends with the result still InProgress.
					throw new Exception("Code should not reach here");
				}
			}
			else if (writeRequest.Result == WriteCloudSaveRequest.eResult.Failed)
			{
				Debug.Log("Save failed for unknown reason");
				result.Fail();
			}
			else
			{
				// Reached for any write result other than Conflict or Failed.
				SaveBucketData(bucketName, bucketData);
				Debug.Log("Sync routine complete");
				result.Complete();
			}
		}

		public SyncBucketResult SyncBucket(MergeHandler mergeHandler, string bucketName, string data)
		{
			var result = new SyncBucketResult();

			_runner.Run(SyncBucketRoutine(result, mergeHandler, bucketName, data));
			
			return result;
		}
	}
}
