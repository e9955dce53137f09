using System;
using UnityEngine;

namespace Shared.Scripts.Services
{
	/// <summary>
	/// Stand-in for the social sign-in service, which is not here: Login signs in at once with a
	/// fresh token. Token is empty while signed out.
	/// </summary>
	public class FacebookService
	{
		public bool IsLoggedIn => !string.IsNullOrEmpty(Token);
		public string Token { get; private set; } = string.Empty;

		public AsyncTaskStatusT<bool> Login()
		{
			Token = Guid.NewGuid().ToString("N");
			Debug.Log("Signed in to the social service");
			var result = new AsyncTask<bool>();
			result.Complete(true);
			return result;
		}
	}
}
