/*
 * Obtains and keeps the access token that signs outgoing requests. When no token is held,
 * SignRequestRoutine logs in first: by device id and password if stored credentials exist, or by
 * client credentials alone otherwise. It then reloads credentials and token from PlayerPrefs and
 * either adds the Authorization header or marks the result failed. Both login routines save a
 * received token through NBSToken, and Invalidate clears it to force the next login.
 * LoadCredentials has to run before signing for stored device credentials to be used.
 */
using System;
using System.Collections;
using BestHTTP;
using UnityEngine;
using HTTPRequest = BestHTTP.HTTPRequest;
using HTTPResponse = BestHTTP.HTTPResponse;
using HTTPMethods = BestHTTP.HTTPMethods;

namespace Shared.Scripts.Services.pribevex.Core
{
	/// <summary>
	/// Outcome holder passed into SignRequestRoutine; it starts as None and the routine sets it to
	/// Success or Fail.
	/// </summary>
	public class NBSOAuthSignResponse
	{
		public enum eResult
		{
			None,
			Success,
			Fail,
		}

		public eResult Result { get; private set; }
		
		public void Complete()
		{
			Result = eResult.Success;
		}

		public void Fail()
		{
			Result = eResult.Fail;
		}
	}

	public class NBSOAuth : INBSOAuth
	{
		public NBSToken Token { get; private set; }

		private readonly System.Uri _authUri;
		private readonly string     _clientId;
		private readonly string     _clientSecret;

		/// <summary>
		/// Null until LoadCredentials runs; HasDeviceCredentials treats null as no credentials.
		/// </summary>
		private DeviceCredentials credentials;

		private NBSOAuth(Uri authUri, string clientId, string clientSecret)
		{
			_authUri      = authUri;
			_clientId     = clientId;
			_clientSecret = clientSecret;
		}

		public static NBSOAuth CreateOnline(Uri authUri, string clientId, string clientSecret)
		{
			return new NBSOAuth(authUri, clientId, clientSecret);
		}
		
		/// <summary>
		/// Builds an instance with no address, client id or secret.
		/// </summary>
		public static NBSOAuth CreateOffline()
		{
			return new NBSOAuth(null, null, null);
		}

		public void LoadCredentials()
		{
			credentials = DeviceCredentials.LoadCredentials();
			Token = NBSToken.LoadToken();
		}

		IEnumerator DeviceClientLoginRoutine()
		{
			// Client-credentials grant: only the client id and secret are sent, with no device
			// identity.
			HTTPRequest request = new HTTPRequest(_authUri, HTTPMethods.Post);		
			request.AddField("grant_type", "client_credentials");
			request.AddField("client_id", _clientId);
			request.AddField("client_secret", _clientSecret);

			yield return request.Send();

			HTTPResponse response = request.Response;

			// A null response means no HTTP reply came back at all; Token is left as it was.
			if (response == null)
			{
				Debug.LogWarning("#NBS#Connection error logging into HBServices");
				yield break;
			}

			if (response.StatusCode == 200)
			{
				Debug.Log("#NBS#Device login success");
				// Parsed here with JsonUtility but saved and reloaded with Json.NET in NBSToken;
				// both read the public pid and token fields.
				Token = JsonUtility.FromJson<NBSToken>(request.Response.DataAsText);
				Token.Save();				
			}
			else
			{
				Debug.LogWarning("#NBS#Error logging into HBServices: " + response.StatusCode + " " + response.DataAsText);
			}
		}
		
		public IEnumerator DeviceLoginRoutine()
		{
			Debug.Log("#NBS#Starting a device login");
			HTTPRequest request = new HTTPRequest(_authUri, HTTPMethods.Post);		
			// Password grant, with the device id as username and the device password as password.
			request.AddField("grant_type", "password");
			request.AddField("client_id", _clientId);
			request.AddField("client_secret", _clientSecret);
			request.AddField("username", credentials.DeviceId);
			request.AddField("password", credentials.Password);

			yield return request.Send();

			HTTPResponse response = request.Response;

			if (response == null)
			{
				Debug.LogWarning("#NBS#Connection error logging into HBServices");
				yield break;
			}

			if (response.StatusCode == 200)
			{
				Token = JsonUtility.FromJson<NBSToken>(request.Response.DataAsText);
				Token.Save();				
				
				if( CatGameGlobalSettings.NBSLogs )
				{
					Debug.Log("#NBS# Device login success");
				}
			}
			else
			{
				if( CatGameGlobalSettings.NBSLogs )
				{
					Debug.LogWarning("#NBS# Device login failed");
					Debug.LogWarning("#NBS# " + response.StatusCode);
					Debug.LogWarning("#NBS# " + response.DataAsText);
				}
			}
		}

		public IEnumerator SignRequestRoutine(NBSOAuthSignResponse result, HTTPRequest request)
		{
			// Only the public check, a non-empty token, decides whether to log in; a missing pid
			// does not.
			if (!HasValidPublicToken)
			{
				if (HasDeviceCredentials)
				{
					yield return DeviceLoginRoutine();
				}
				else
				{
					yield return DeviceClientLoginRoutine();
				}
				
				// Reloads the token from PlayerPrefs, which brings back what a successful login
				// just saved. After a failed login it stays empty.
				LoadCredentials();
			}

			if (!HasValidPublicToken)
			{
				result.Fail();
			}
			else
			{
				// The raw token string is the header value, with no scheme prefix added.
				request.AddHeader("Authorization", Token.token);
				
				result.Complete();
			}
			yield return null;
		}

		public void Invalidate()
		{
			// Afterwards the next SignRequestRoutine call logs in again. The stored token is cleared
			// too, so a failed login does not bring the rejected one back.
			Token = new NBSToken();
			Token.Save();
		}
		
		public bool HasValidPublicToken => Token != null && Token.IsValidPublic;
		public bool HasValidPrivateToken => Token != null && Token.IsValidPrivate;
		public bool HasDeviceCredentials => credentials != null && credentials.IsValid;
	}
}
