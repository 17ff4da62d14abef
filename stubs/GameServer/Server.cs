// Stands in for the game's server (not its code), for one match read from a match file: the
// match socket's address over HTTP, a UDP match socket that relays between the players of a
// match, and the SignalR hub. It checks no token beyond its presence and keeps no accounts.
// Settings: --urls (the HTTP address), --UdpPort, --MatchFile, --WinKills.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;

namespace GameServer
{
    public static class Server
    {
        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5000");
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.AddSignalR();
            builder.Services.AddSingleton(new Match(
                builder.Configuration["MatchFile"] ?? Path.Combine(AppContext.BaseDirectory, "match.json"),
                int.Parse(builder.Configuration["WinKills"] ?? "5")));
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, int.Parse(builder.Configuration["UdpPort"] ?? "5001")));
            var app = builder.Build();
            app.Lifetime.ApplicationStopping.Register(udp.Dispose);

            app.MapGet("/api/Matches/Socket/Configurations", (HttpRequest request) =>
            {
                var pascalCase = new JsonSerializerOptions();
                if (request.Headers.Authorization.ToString().Replace("Bearer", "").Trim() == "")
                    return Results.Json(new { Message = "A Bearer token is required." }, pascalCase, statusCode: 401);
                return Results.Json(new { IpAddress = "127.0.0.1", Port = ((IPEndPoint)udp.Client.LocalEndPoint).Port }, pascalCase);
            });
            app.MapHub<GameHub>("/GameHub");
            _ = Relay(udp);
            return app;
        }

        // Remembers the sender of each (MatchId, UserId) and forwards each datagram unchanged to
        // the other players of that match that it has heard from.
        static async Task Relay(UdpClient udp)
        {
            var players = new ConcurrentDictionary<(int match, int user), IPEndPoint>();
            while (true)
            {
                UdpReceiveResult received;
                try
                {
                    received = await udp.ReceiveAsync();
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    continue;
                }
                try
                {
                    using var json = JsonDocument.Parse(received.Buffer);
                    var sender = (json.RootElement.GetProperty("MatchId").GetInt32(), json.RootElement.GetProperty("UserId").GetInt32());
                    players[sender] = received.RemoteEndPoint;
                    foreach (var player in players.Where(p => p.Key.match == sender.Item1 && p.Key.user != sender.Item2))
                        await udp.SendAsync(received.Buffer, received.Buffer.Length, player.Value);
                }
                catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException)
                {
                }
            }
        }
    }

    public class Match
    {
        readonly Dictionary<Guid, int> teamOf = new();
        readonly Dictionary<int, int> kills = new();
        readonly HashSet<string> joined = new();
        readonly int winKills;

        public Match(string file, int winKills)
        {
            this.winKills = winKills;
            using var json = JsonDocument.Parse(File.ReadAllText(file));
            MatchId = json.RootElement.GetProperty("MatchId").GetInt32();
            foreach (var team in json.RootElement.GetProperty("Teams").EnumerateArray())
                foreach (var user in team.GetProperty("Users").EnumerateArray())
                    teamOf[user.GetProperty("UserIdForGame").GetGuid()] = team.GetProperty("TeamType").GetString() == "Team2" ? 1 : 0;
        }

        public int MatchId { get; }

        // True once every player of the match has joined.
        public bool Join(string connectionId)
        {
            lock (joined)
            {
                joined.Add(connectionId);
                return joined.Count >= teamOf.Count;
            }
        }

        // The killer's team when this kill wins it the match.
        public int? Kill(Guid killer)
        {
            lock (kills)
            {
                var team = teamOf[killer];
                kills[team] = kills.GetValueOrDefault(team) + 1;
                return kills[team] == winKills ? team : null;
            }
        }
    }

    public class GameHub : Hub
    {
        readonly Match match;

        public GameHub(Match match) => this.match = match;

        public async Task BeginMatchJoin()
        {
            if (match.Join(Context.ConnectionId))
                await Clients.All.SendAsync("BeginMatch");
        }

        public Task Hit(JsonElement hit) => Clients.All.SendAsync("Hit", hit);

        public async Task Kill(JsonElement kill)
        {
            await Clients.All.SendAsync("Kill", kill);
            var winner = match.Kill(kill.GetProperty("affectingId").GetGuid());
            if (winner != null)
                await Clients.All.SendAsync("MatchEnd", new { WinnerTeam = winner, match.MatchId });
        }
    }
}
