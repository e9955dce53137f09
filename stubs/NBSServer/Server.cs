// Stand-in for the game's backend server (service discovery, auth, remote config, cloud save, leaderboards, social link): a small in-memory server for local runs and tests.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace NBSServer;

public static class Server
{
    public static WebApplication Create(string[] args)
    {
        var b = WebApplication.CreateBuilder(args);
        b.Logging.SetMinimumLevel(LogLevel.Warning);
        var data = JsonNode.Parse(File.ReadAllText(b.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "nbs-data.json")));
        string cid = (string)data["client_id"], secret = (string)data["client_secret"];
        var l = new object();
        var tokens = new Dictionary<string, string>();              // token -> pid ("" = no player)
        var devices = new Dictionary<string, (string pw, string pid)>(); // did -> password, pid
        var saves = new Dictionary<string, (string etag, string data)>(); // pid/bucket -> copy
        var scores = new Dictionary<string, int>();                 // pid -> best total
        var links = new Dictionary<string, string>();               // pid -> social token
        string Hex(int n) => Convert.ToHexString(RandomNumberGenerator.GetBytes(n)).ToLowerInvariant();
        IResult J(object o, int s = 200) => Results.Json(o, statusCode: s);
        string Pid(HttpContext c) => (string)c.Items["pid"];

        var app = b.Build();
        app.Use(async (c, next) =>
        {
            var p = c.Request.Path.Value;
            string pid = null;
            lock (l) tokens.TryGetValue(c.Request.Headers.Authorization.ToString(), out pid);
            if (pid == null && p != "/api/services/1" && p != "/api/auth/auth") c.Response.StatusCode = 401;
            else { c.Items["pid"] = pid; await next(); }
            Console.WriteLine($"NBS: {c.Request.Method} {p} -> {c.Response.StatusCode}");
        });

        app.MapGet("/api/services/1", (HttpContext c) => J(new
        {
            services = data["services"].AsObject().Select(s => new
            {
                name = s.Key, url = $"{c.Request.Scheme}://{c.Request.Host}/api/{s.Key}",
                status = s.Value["status"], percent_available = s.Value["percent_available"]
            })
        }));

        app.MapPost("/api/auth/auth", async (HttpContext c) =>
        {
            var f = await c.Request.ReadFormAsync();
            if (f["client_id"] != cid || f["client_secret"] != secret) return Results.StatusCode(401);
            var t = Guid.NewGuid().ToString("N");
            lock (l)
            {
                if (f["grant_type"] == "client_credentials") { tokens[t] = ""; return J(new { token = t }); }
                if (f["grant_type"] == "password" && devices.TryGetValue(f["username"].ToString(), out var d) && d.pw == f["password"])
                { tokens[t] = d.pid; return J(new { pid = d.pid, token = t }); }
            }
            return Results.StatusCode(401);
        });

        app.MapPost("/api/auth/devices", async (HttpContext c) =>
        {
            var d = (await JsonNode.ParseAsync(c.Request.Body))["device"];
            string did = (string)d["did"], pid = Hex(6);
            lock (l) devices[did] = ((string)d["password"], pid);
            return J(new { data = new { did, pid } }, 201);
        });

        app.MapGet("/api/config_service/config/{name}", (HttpContext c, string name) =>
        {
            var cfg = data["configs"][name];
            if (cfg == null) return Results.StatusCode(404);
            var etag = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(cfg.ToJsonString()))).ToLowerInvariant();
            return c.Request.Headers["etag"] == etag ? Results.StatusCode(304) : J(new { etag, data = cfg });
        });

        app.MapPost("/api/cloud_save/save/{pid}/{bucket}", async (HttpContext c, string pid, string bucket) =>
        {
            if (pid != Pid(c)) return Results.StatusCode(403);
            var f = await c.Request.ReadFormAsync();
            lock (l)
            {
                if (saves.TryGetValue(pid + "/" + bucket, out var s) && s.etag != f["etag"]) return J(new { s.etag, s.data }, 409);
                var etag = Hex(16);
                saves[pid + "/" + bucket] = (etag, f["data"]);
                return J(new { etag });
            }
        });

        app.MapPost("/api/leaderboards/event/levelscore", async (HttpContext c) =>
        {
            var pid = Pid(c);
            if (pid == "") return Results.StatusCode(403);
            int total;
            try { total = JsonNode.Parse((await c.Request.ReadFormAsync())["score"].ToString())["total"].GetValue<int>(); }
            catch (Exception) { return J(new { }, 400); }
            lock (l) scores[pid] = Math.Max(total, scores.GetValueOrDefault(pid, int.MinValue));
            return J(new { });
        });

        app.MapGet("/api/leaderboards/leaderboard/{board}", (HttpContext c, string board) =>
        {
            var pid = Pid(c);
            if (board != "global" && board != "friends") return Results.StatusCode(404);
            lock (l)
            {
                var q = scores.Where(s => board == "global" || links.ContainsKey(s.Key) || s.Key == pid);
                return J(new
                {
                    entries = q.OrderByDescending(s => s.Value).Select((s, i) => new
                    { name = "Player " + s.Key[..4], pid = s.Key, score = s.Value, rank = i + 1, img = "" }).ToList()
                });
            }
        });

        app.MapPost("/api/facebook/me/fb", async (HttpContext c) =>
        {
            var pid = Pid(c);
            if (pid == "") return Results.StatusCode(403);
            string t = (await c.Request.ReadFormAsync())["token"];
            if (string.IsNullOrEmpty(t)) return J(new { }, 400);
            lock (l) links[pid] = t;
            return J(new { });
        });
        return app;
    }
}
