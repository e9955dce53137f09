/*
 * Persists the access token and player id as JSON under one PlayerPrefs key. LoadToken always
 * returns an instance. An empty, missing or unreadable value gives a new token with both fields
 * empty, which counts as invalid.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Shared.Scripts.Services.pribevex.Core
{
	[Serializable]
	public class NBSToken
	{
		public string pid = String.Empty;

		public string token = String.Empty;

		public bool IsValidPublic => !string.IsNullOrEmpty(token);
		public bool IsValidPrivate => !string.IsNullOrEmpty(pid) && !string.IsNullOrEmpty(token);

		public static NBSToken LoadToken()
		{
			Debug.Log("Loading token");
			var json    = PlayerPrefs.GetString("_nbs_token", string.Empty);
			NBSToken t = null;
			try
			{
				t = JsonConvert.DeserializeObject<NBSToken>(json);

			}
			catch (Exception) {}

			return t ?? new NBSToken();
		}

		public void Save()
		{
			var json = JsonConvert.SerializeObject(this);
			// PlayerPrefs.Save is not called here, so writing to disk depends on a later save.
			PlayerPrefs.SetString("_nbs_token", json);
		}
	}
}
