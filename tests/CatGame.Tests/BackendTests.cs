/*
 * Tests the backend client services against a local test server. Each test builds a container with
 * Harness.Backend, sends requests or starts service routines, and runs them to their end on the
 * container's CoroutineRunner before checking responses and PlayerPrefs. PlayerPrefs is shared
 * state that decides what the services send: the stored pid, device credentials, token, config
 * copy and bucket etags. So most tests clear it first. Several later tests need no server and
 * check plain logic: service availability, stored token parsing and leaderboard paths.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatGame.Scripts.Logic;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Shared.Scripts.Services.pribevex;
using Shared.Scripts.Services.pribevex.Core;
using Shared.Scripts.Services.pribevex.Requests;
using UnityEngine;
using Xunit;
using Zenject;
using static Shared.Scripts.Services.pribevex.NBSCloudSaveService;
using Board = Shared.Scripts.Services.pribevex.Requests.LeaderboardRequest;

namespace CatGame.Tests
{
	public class BackendTests
	{
		// runner.Run only starts a routine; RunToEnd also waits for its end.
		static DiContainer Backend(WebApplication server) => Harness.Backend(server);

		/// <summary>
		/// Every send and service routine in these tests goes through here, so the assert that
		/// follows sees the finished state rather than a request still in flight.
		/// </summary>
		static void Run(DiContainer c, object wait) => c.Resolve<CoroutineRunner>().RunToEnd(wait);

		/// <summary>
		/// The request object also carries its response, so it is handed back once the routine ends
		/// and call sites read Response or HasValidResponse straight off it.
		/// </summary>
		static T Send<T>(DiContainer c, T req) where T : IBaseResponse, IBaseRequest
		{
			Run(c, c.Resolve<INBSService>().RequestRoutine(req));
			return req;
		}

		static T SendJson<T>(DiContainer c, T req) where T : JsonResponse
		{
			Run(c, c.Resolve<INBSService>().JsonRequestRoutine(req));
			return req;
		}

		[Fact]
		public void SignInRegistersTheDeviceOnceAndSignsRequestsAnewAfterA401()
		{
			// Cleared so the first container finds no stored device and must register one, writing
			// pid, device id and password to PlayerPrefs.
			PlayerPrefs.DeleteAll();
			using var server = Harness.StartServer();
			var nbs = Backend(server).Resolve<INBSService>();
			string pid = PlayerPrefs.GetString("pid"), did = PlayerPrefs.GetString("device_id"), pw = PlayerPrefs.GetString("device_password");
			Assert.NotEmpty(did);
			Assert.NotEmpty(pw);
			Assert.Equal(12, pid.Length);
			Assert.Equal(pid, nbs.PlayerId);

			// A new device would come with a new random id and a new pid.
			var c = Backend(server);
			nbs = c.Resolve<INBSService>();
			// The second container finds the stored credentials, so all three keys stay unchanged:
			// the device is registered only once.
			Assert.Equal((pid, did, pw), (PlayerPrefs.GetString("pid"), PlayerPrefs.GetString("device_id"), PlayerPrefs.GetString("device_password")));
			Assert.Equal(pid, nbs.PlayerId);
			Assert.NotNull(SendJson(c, new RemoteConfigRequest("main", "")).Response["etag"]);

			// A token the server never issued, stored under the same pid. Once LoadCredentials
			// reads it, the next request gets a 401, and the client signs in again and stores a
			// new token.
			PlayerPrefs.SetString("_nbs_token", "{\"pid\":\"" + pid + "\",\"token\":\"stale\"}");
			nbs.OAuth.As<NBSOAuth>().LoadCredentials();
			Assert.NotNull(SendJson(c, new RemoteConfigRequest("main", "")).Response["etag"]);
			Assert.NotEqual("stale", NBSToken.LoadToken().token);
			Assert.Equal(pid, nbs.PlayerId);

			// A client the server refuses signs nothing, so no response comes: the load ends signed
			// out, the config sync ends without an error, and a cloud save fails.
			PlayerPrefs.DeleteAll();
			// With load: false the container does not sign in while it is built, so the wrong
			// secret set next is already in place when Load runs.
			c = Harness.Backend(server, load: false);
			c.Resolve<NBSConnectionList>().Localhost.ClientSecret = "wrong";
			Run(c, c.Resolve<INBSService>().As<AsyncService>().Load());
			Assert.Empty(c.Resolve<INBSService>().PlayerId);
			using (var log = new Harness.Log())
			{
				Run(c, c.Resolve<NBSConfigService>().SyncConfig());
				// The log scope catches any line containing EXCEPTION while the sync runs, so a
				// sync with no sign-in must end quietly.
				Assert.False(log.Has("EXCEPTION"));
			}
			var sync = c.Resolve<NBSCloudSaveService>().SyncBucket((m, online, local) => null, "deck", "v1");
			Run(c, sync);
			Assert.Equal(SyncBucketResult.Status.Fail, sync.Result);
		}

		[Fact]
		public void RemoteConfigIsSyncedKeptByEtagAndCopiedOntoTheSettings()
		{
			PlayerPrefs.DeleteAll();
			// An earlier session's copy: read at load, then replaced by the load's sync.
			PlayerPrefs.SetString("nbs_config_main", "{\"etag\":\"old\",\"data\":{\"LowestMajorVersion\":1}}");
			using var server = Harness.StartServer(d => d["configs"]["main"] =
				JObject.Parse("{\"LowestMajorVersion\":3,\"RunTutorial\":true,\"Speed\":1.5,\"Name\":\"cat\"}"));
			// These settings are static and shared with the rest of the program, so their values
			// are saved here and restored in finally.
			int major = CatGameGlobalSettings.LowestMajorVersion;
			bool tutorial = CatGameGlobalSettings.RunTutorial;
			try
			{
				var c = Backend(server);
				// Both contracts bind to one concrete type, so resolving either gives the same
				// shared instance.
				c.Bind(typeof(AsyncService), typeof(RemoteConfigService<CatGameGlobalSettings>)).To<RemoteConfigService<CatGameGlobalSettings>>().AsSingle();
				var config = c.Resolve<NBSConfigService>();
				var runner = c.Resolve<CoroutineRunner>();
				int received = 0;
				config.ConfigReceived += () => received++;

				// Both loads start with no frame between (runner.Run does not wait), so the load's sync
				// is not even sent when RemoteConfigService copies the stored copy.
				runner.Run(config.Load());
				runner.Run(c.Resolve<RemoteConfigService<CatGameGlobalSettings>>().Load());
				// Still 1: the settings hold the stored copy's value, and the server's 3 has not
				// arrived yet.
				Assert.Equal(1, CatGameGlobalSettings.LowestMajorVersion);
				// Frames are pumped until the load's sync delivers; the server's 3 and true then
				// replace the stored values.
				Harness.Pump(() => received == 1);
				Assert.Equal(3, CatGameGlobalSettings.LowestMajorVersion);
				Assert.True(CatGameGlobalSettings.RunTutorial);

				Assert.Equal(3, config.GetInt("LowestMajorVersion"));
				// Each getter returns its default argument for a key the config lacks: 7, true,
				// 0.5 and "x" here.
				Assert.Equal(7, config.GetInt("Missing", 7));
				Assert.True(config.GetBool("RunTutorial"));
				Assert.True(config.GetBool("Missing", true));
				Assert.Equal(1.5f, config.GetFloat("Speed"));
				Assert.Equal(0.5f, config.GetFloat("Missing", 0.5f));
				Assert.Equal("cat", config.GetString("Name"));
				Assert.Equal("x", config.GetString("Missing", "x"));
				var stored = JObject.Parse(PlayerPrefs.GetString("nbs_config_main"));
				// The server's etag replaces "old" and is stored with the new data under the same
				// key.
				Assert.NotEqual("old", config.GetDataHash());
				Assert.Equal(config.GetDataHash(), (string)stored["etag"]);
				Assert.Equal("cat", (string)stored["data"]["Name"]);

				// The stored etag goes along: 304, so no new data and no event.
				Run(c, config.SyncConfig());
				// Still one event and still 3: the 304 left the kept config as it was.
				Assert.Equal(1, received);
				Assert.Equal(3, config.GetInt("LowestMajorVersion"));
			}
			finally
			{
				CatGameGlobalSettings.LowestMajorVersion = major;
				CatGameGlobalSettings.RunTutorial = tutorial;
			}
		}

		[Fact]
		public void CloudSaveKeepsTheEtagAndMergesOnConflict()
		{
			PlayerPrefs.DeleteAll();
			using var server = Harness.StartServer();
			var c = Backend(server);
			var save = c.Resolve<NBSCloudSaveService>();
			var seen = new List<string>();
			var cancel = false;
			// Records each merge as "online|local". It then either cancels or completes with both
			// texts joined by a plus, e.g. "v2+v3".
			IEnumerator Merge(MergeBucketResult m, string online, string local)
			{
				seen.Add(online + "|" + local);
				if (cancel) m.Cancel();
				else m.Complete(online + "+" + local);
				yield break;
			}
			SyncBucketResult.Status Sync(string data)
			{
				var r = save.SyncBucket(Merge, "deck", data);
				Run(c, r);
				return r.Result;
			}
			// Reads the deck bucket's stored etag from the JSON under BucketEtagKey; a missing key
			// parses "{}" and gives null.
			string Etag() => (string)JObject.Parse(PlayerPrefs.GetString(BucketEtagKey, "{}"))["deck"]?["ETag"];
			// Overwrites the stored etag so the next upload conflicts with the server's copy and a
			// merge runs.
			void Stale() => PlayerPrefs.SetString(BucketEtagKey, "{\"deck\":{\"ETag\":\"stale\"}}");

			Assert.Equal(SyncBucketResult.Status.Success, Sync("v1"));
			var first = Etag();
			Assert.NotEmpty(first);
			Assert.Equal(SyncBucketResult.Status.Success, Sync("v2"));
			Assert.Empty(seen);
			Assert.NotEqual(first, Etag());

			Stale();
			Assert.Equal(SyncBucketResult.Status.Success, Sync("v3"));
			// With the stale etag the upload conflicts, and the merge sees the server's v2 and the
			// local v3.
			Assert.Equal(new[] { "v2|v3" }, seen);

			// The server's copy handed to the merge is the merged one written above.
			Stale();
			cancel = true;
			Assert.Equal(SyncBucketResult.Status.Fail, Sync("v4"));
			Assert.Equal(new[] { "v2|v3", "v2+v3|v4" }, seen);
			// A cancelled merge fails the sync and leaves the stale etag in place.
			Assert.Equal("stale", Etag());
		}

		[Fact]
		public void LeaderboardsRankBestFirstAndFriendsAreLinkedPlayersAndTheCaller()
		{
			using var server = Harness.StartServer();
			// PlayerPrefs is cleared before each container, so a and b register as two devices
			// with their own pids.
			PlayerPrefs.DeleteAll();
			var a = Backend(server);
			PlayerPrefs.DeleteAll();
			var b = Backend(server);
			string pa = a.Resolve<INBSService>().PlayerId, pb = b.Resolve<INBSService>().PlayerId;
			Send(a, new LeaderboardScoreRequest(new PlayerScoreDetails { total = 50 }));
			Send(b, new LeaderboardScoreRequest(new PlayerScoreDetails { total = 80 }));
			Send(b, new FBLoginRequest("fb-b"));
			string[] Entries(DiContainer c, Board.Type type) =>
				Send(c, new Board(type)).Response.entries.Select(e => e.pid + ":" + e.score).ToArray();

			Assert.Equal(new[] { pb + ":80", pa + ":50" }, Entries(a, Board.Type.Global));
			// a is not linked, yet its friends board lists the linked b and a itself. b's board
			// lists b only once, though b is both caller and linked player.
			Assert.Equal(new[] { pb + ":80", pa + ":50" }, Entries(a, Board.Type.Friends));
			Assert.Equal(new[] { pb + ":80" }, Entries(b, Board.Type.Friends));
		}

		[Fact]
		public void SocialLinkSendsTheTokenAndAnEmptyOneIsRefusedQuietly()
		{
			PlayerPrefs.DeleteAll();
			using var server = Harness.StartServer();
			var c = Backend(server);
			Assert.True(Send(c, new FBLoginRequest("fb-token")).HasValidResponse);
			// Refused with 400: no reply kept, the routine ends (a throw would stop it) and the sign-in stays.
			Assert.False(Send(c, new FBLoginRequest("")).HasValidResponse);
			Assert.Equal(PlayerPrefs.GetString("pid"), c.Resolve<INBSService>().PlayerId);
		}

		[Fact]
		public void UserIdIsMadeOnceFromItsAlphabetAndKept()
		{
			PlayerPrefs.DeleteAll();
			var runner = new GameObject("Users").AddComponent<CoroutineRunner>();
			UserService first = new UserService(), again = new UserService();
			runner.RunToEnd(first.Load());
			// The second service starts after the first has stored its id, and it loads that id
			// instead of making a new one.
			runner.RunToEnd(again.Load());
			Assert.Matches("^[acmnpsdfghkqweruxzv23457]{12}$", first.UserId);
			Assert.Equal(first.UserId, again.UserId);
		}

		[Fact]
		public void ServiceIsAvailableOnlyWhenListedAndUpOrWithinItsPartialShare()
		{
			ServiceInfo S(string name, string status, float percent) => new ServiceInfo { name = name, status = status, percent_available = percent };
			// One entry per rule: unavailable, an unknown status, partial at 0 and at 1, and
			// available at 0.
			var registry = new ServiceRegistry { services = new[] {
				S("down", "unavailable", 1), S("odd", "rebooting", 1), S("none", "partial", 0), S("all", "partial", 1), S("up", "available", 0) } };
			Assert.False(registry.ServiceAvailable("unlisted"));
			Assert.False(registry.ServiceAvailable("down"));
			// An unknown status counts as down even at a share of 1, while available ignores its
			// share of 0.
			Assert.False(registry.ServiceAvailable("odd"));
			Assert.False(registry.ServiceAvailable("none"));
			Assert.True(registry.ServiceAvailable("all"));
			Assert.True(registry.ServiceAvailable("up"));
		}

		[Fact]
		public void ServiceUrlThatRepeatsApiGivesNoPath()
		{
			// The server lists each service at .../api/<name>, so "rapid_save" holds "api" twice.
			using var server = Harness.StartServer(d => d["services"]["rapid_save"] = JObject.Parse("{\"status\":\"available\",\"percent_available\":1}"));
			var nbs = Backend(server).Resolve<INBSService>().As<NBSService>();
			Assert.True(nbs.ServiceAvailable("rapid_save"));
			// rapid_save is listed and available, yet APIPath gives null for it, while cloud_save
			// still gets a path.
			Assert.Null(nbs.APIPath("rapid_save", "/x"));
			Assert.NotNull(nbs.APIPath("cloud_save", "/x"));
		}

		[Fact]
		public void MissingOrCorruptStoredTokenAndCredentialsAreInvalid()
		{
			PlayerPrefs.DeleteAll();
			Assert.False(NBSToken.LoadToken().IsValidPublic);
			Assert.False(DeviceCredentials.LoadCredentials().IsValid);
			// Malformed token JSON is invalid, and a device id with no password still gives
			// invalid credentials.
			PlayerPrefs.SetString("_nbs_token", "{not json");
			PlayerPrefs.SetString("device_id", "d1");
			Assert.False(NBSToken.LoadToken().IsValidPublic);
			Assert.False(DeviceCredentials.LoadCredentials().IsValid);
			// A token with both pid and value is valid, and adding the password completes the
			// credentials.
			PlayerPrefs.SetString("_nbs_token", "{\"pid\":\"p\",\"token\":\"t\"}");
			PlayerPrefs.SetString("device_password", "pw");
			Assert.True(NBSToken.LoadToken().IsValidPrivate);
			Assert.True(DeviceCredentials.LoadCredentials().IsValid);
		}

		[Fact]
		public void LeaderboardPathFollowsItsTypeAndOtherValuesThrow()
		{
			Assert.Equal("/leaderboard/friends", new Board(Board.Type.Friends).APIPath);
			Assert.Equal("/leaderboard/global", new Board(Board.Type.Global).APIPath);
			Assert.Throws<Board.InvalidLeaderboard>(() => new Board((Board.Type)2).APIPath);
		}
	}
}
