/*
 * Makes and reads a device id and password pair. CreateNew fills both with 32-character random
 * strings. LoadCredentials reads them from PlayerPrefs, where a missing key gives an empty string
 * that IsValid rejects.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Shared.Scripts.Services.pribevex.Core
{
	[Serializable]
	public class DeviceCredentials
	{
		private String deviceid = string.Empty;
		
		private String password = string.Empty;

		public String DeviceId => deviceid;
		public String Password => password;

		public bool   IsValid   => !string.IsNullOrEmpty(deviceid) && !string.IsNullOrEmpty(password);

		private static String GenerateRandStr()
		{
			String s = string.Empty;
			var   chars = "acmnpsdfghkqweruxzv23457";
			using (var rng = new RNGCryptoServiceProvider())
			{
				var buffer = new byte[1];
				while (s.Length < 32)
				{
					rng.GetBytes(buffer);
					// Rejection sampling keeps every character equally likely. With 24 characters,
					// 256 % 24 is 16, so bytes 240 to 255 are dropped and 0 to 239 map to exactly
					// ten values per character.
					if (buffer[0] >= 256 - 256 % chars.Length)
					{
						continue;
					}

					char c = chars[buffer[0] % chars.Length];
					s += c;
				}
			}

			return s;
		}

		public static DeviceCredentials CreateNew()
		{
			return new DeviceCredentials()
			{
				deviceid = GenerateRandStr(),
				password = GenerateRandStr()
			};
		}

		public static DeviceCredentials LoadCredentials()
		{
			var deviceId = PlayerPrefs.GetString("device_id");
			var pass = PlayerPrefs.GetString("device_password");

			return new DeviceCredentials()
			{
				deviceid = deviceId,
				password = pass
			};
		}
	}
}
