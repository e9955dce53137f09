using System.Linq;
using Shared.Scripts.Services.pribevex;
using Shared.Scripts.Services.pribevex.Core;
using UnityEngine;
using Xunit;

namespace CatGame.Tests
{
	public class BackendTests
	{
		[Fact]
		public void SignInRegistersTheDeviceOnceAndSignsRequestsAnewAfterA401()
		{
			PlayerPrefs.DeleteAll();
			var server = Harness.StartServer();
			var c = Harness.Backend(server);
			var nbs = c.Resolve<INBSService>();
			Harness.Pump(() => nbs.As<AsyncService>().Ready.Signalled);
			var pid = PlayerPrefs.GetString("pid");
			Assert.Equal(12, pid.Length);
			Assert.Equal(pid, nbs.PlayerId);
			Assert.Equal(32, PlayerPrefs.GetString("device_id").Length + PlayerPrefs.GetString("device_password").Length + 8);

			// A second load keeps the stored device; the server forgets no token, so make it stale.
			PlayerPrefs.SetString("_nbs_token", "{\"pid\":\"" + pid + "\",\"token\":\"stale\"}");
			var again = Harness.Backend(server);
			var nbs2 = again.Resolve<INBSService>();
			Harness.Pump(() => nbs2.As<AsyncService>().Ready.Signalled);
			Assert.Equal(pid, nbs2.PlayerId);

			PlayerPrefs.SetString("_nbs_token", "{\"pid\":\"" + pid + "\",\"token\":\"stale\"}");
			nbs2.OAuth.As<NBSOAuth>().LoadCredentials();
			var config = again.Resolve<NBSConfigService>();
			again.Resolve<CoroutineRunner>().Run(config.SyncConfig());
			Assert.Equal(0, config.GetInt("LowestMajorVersion", 7));
			Assert.NotEqual("stale", NBSToken.LoadToken().token);
			server.StopAsync().Wait();
		}
	}
}
