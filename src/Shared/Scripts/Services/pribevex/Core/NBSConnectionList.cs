/*
 * Picks which server address and client id and secret to use. GetDefault returns the editor
 * override when running in the editor with one set. Otherwise the build environment chooses
 * Localhost, Staging or Production.
 */
using System;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Shared.Scripts.Services.pribevex.Core
{
	public class NBSConnectionData : MonoBehaviour
	{
		public String URL;
		public String ClientId;
		public String ClientSecret;
	}

	public class NBSConnectionList : MonoBehaviour
	{
		public NBSConnectionData[] Connections;
		public NBSConnectionData Production;
		public NBSConnectionData Staging;
		public NBSConnectionData Localhost;

		public NBSConnectionData EditorOverride;
		
		public NBSConnectionData GetDefault()
		{
			if (Application.isEditor && EditorOverride != null)
			{
				if (CatGameGlobalSettings.NBSLogs)
				{
					Debug.Log("Using editor override for NBSConnectionData");
				}
				return EditorOverride;
			}
			
			switch (BuildVersion.GetEnvironment())
			{
				case BuildVersion.Environment.Dev:
					return Localhost;
				case BuildVersion.Environment.Staging:
					return Staging;
				case BuildVersion.Environment.Production:
					return Production;
				default:
					// Any environment value outside the three listed ends here with an exception
					// rather than a null.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
