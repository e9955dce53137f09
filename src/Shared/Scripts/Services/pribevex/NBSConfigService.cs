/*
 * Keeps a remote config document cached in PlayerPrefs and reads typed values from it. LoadRoutine
 * starts a sync with a 2.5-second timeout and then loads whatever is cached, without waiting for
 * the sync. When a sync brings new data, it overwrites the cache, reloads and raises
 * ConfigReceived. The request sends the cached ETag along with the config name. Getters read from
 * the "data" object and fall back to the given default.
 */
using System;
using System.Collections;
using Newtonsoft.Json.Linq;
using Shared.Scripts.Services.pribevex.Requests;
using UnityEngine;
using HTTPRequest = BestHTTP.HTTPRequest;
using HTTPResponse = BestHTTP.HTTPResponse;
using HTTPMethods = BestHTTP.HTTPMethods;
using RuntimePlatform = UnityEngine.RuntimePlatform;

namespace Shared.Scripts.Services.pribevex
{
	public class NBSConfigService : AsyncService
	{
		[Zenject.Inject]
		protected INBSService _nbs;
		
		[Zenject.Inject]
		protected CoroutineRunner _runner;

		public NBSConfigService()
		{
		}

		JObject _currentConfig;

		protected override IEnumerator LoadRoutine()
		{
			Debug.Log("#NBS# Config Service");
			// The sync only starts here and is not waited on, so ReloadConfig below reads the
			// previously cached copy.
			SyncConfig(2.5f);
			ReloadConfig();

			yield return null;
		}

		void ReloadConfig()
		{
			if (!PlayerPrefs.HasKey(MakeKey("main")))
			{
				_currentConfig = new JObject();
				return;
			}

			try
			{
				var json = PlayerPrefs.GetString(MakeKey("main"), string.Empty);
				_currentConfig = JObject.Parse(json);
				Debug.Log("Loaded config with ETag: " + GetDataHash());
			}
			catch (Exception e)
			{
				Debug.LogWarning("Problem decoding remote config: " + e);
			}
			
			// If parsing failed, _currentConfig keeps its earlier value, or becomes empty if there
			// was none.
			_currentConfig = _currentConfig ?? new JObject();
		}

		/// <summary>
		/// Raised when a sync brings new config data.
		/// </summary>
		public event Action ConfigReceived;

		void OnConfigReceieved()
		{
			ConfigReceived?.Invoke();
		}

		string MakeKey(string configName)
		{
			return "nbs_config_" + configName;
		}

		
		IEnumerator SyncConfigRoutine(float timeout)
		{
			Debug.Log("Config sync Starting");
			if (!_nbs.ServiceAvailable(RemoteConfigRequest.ServiceName))
			{
				Debug.LogWarning("Config service not available");
				yield break;
			}
			
			var configReq = new RemoteConfigRequest("main", GetDataHash());
			// Run as its own coroutine so this routine can stop waiting at the timeout while the
			// request carries on.
			_runner.Run(_nbs.JsonRequestRoutine(configReq));

			float startTime = Time.realtimeSinceStartup;
			
			while (!configReq.HasValidResponse)
			{
				
				// A timeout of 0 or less waits with no limit; 2.5 gives up after 2.5 real seconds,
				// unaffected by Time.timeScale.
				if (timeout > 0 && Time.realtimeSinceStartup - startTime > timeout)
				{
					Debug.LogWarning("Timing out Config data request");
					break;
				}

				yield return null;
			}

			if (configReq.HasValidResponse)
			{
				if (Application.platform == RuntimePlatform.WindowsEditor)
				{
					Debug.Log("#NBS# Config received: " + configReq.Response);
				}

				// When NewData is false, the cached copy is kept and no event fires.
				if (configReq.NewData)
				{
					PlayerPrefs.SetString(MakeKey("main"), configReq.Response.ToString());
					PlayerPrefs.Save();

					ReloadConfig();
					OnConfigReceieved();
				}
				else
				{
					Debug.Log("Config has not changed");
				}
			}
			else
			{
				Debug.LogWarning("Could not retrieve online config: main");
			}
		}

		public Coroutine SyncConfig(float timeout = 0)
		{
			return _runner.Run(SyncConfigRoutine(timeout));
		}

		public JToken GetConfigObject()
		{
			if (_currentConfig == null)
			{
				return new JObject();
			}

			return _currentConfig["data"];
		}

		public string GetDataHash()
		{
			if (_currentConfig == null)
			{
				return string.Empty;
			}

			// The ETag is the "etag" field at the top level of the cached document, beside "data".
			return _currentConfig.Value<string>("etag") ?? string.Empty;
		}

		public bool GetBool(string key, bool defaultValue = false)
		{
			// Each getter returns the default when "data" is missing or the key is absent or null;
			// e.g. GetInt("lives", 3) returns 3 on an empty config.
			if (_currentConfig["data"] != null)
			{
				return _currentConfig["data"].Value<bool?>(key) ?? defaultValue;
			}
			else
			{
				return defaultValue;
			}
		}

		public string GetString(string key, string defaultValue = "")
		{
			if (_currentConfig["data"] != null)
			{
				return _currentConfig["data"].Value<string>(key) ?? defaultValue;
			}
			else
			{
				return defaultValue;
			}
		}

		public int GetInt(string key, int defaultValue = 0)
		{
			if (_currentConfig["data"] != null)
			{
				return _currentConfig["data"].Value<int?>(key) ?? defaultValue;
			}
			else
			{
				return defaultValue;
			}
		}

		public float GetFloat(string key, float defaultValue = 0)
		{
			if (_currentConfig["data"] != null)
			{
				return _currentConfig["data"].Value<float?>(key) ?? defaultValue;
			}
			else
			{
				return defaultValue;
			}
		}
	}
}
