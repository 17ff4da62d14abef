using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Assets.Script.Core.GeneralModels;
using Assets.Scripts.App.InGame.Player;
using Assets.Scripts.App.InGame.Player.Events.EnemyEvents;
using Assets.Scripts.App.InGame.Player.Events.PlayerActionsEvents;
using Assets.Scripts.Core.GeneralModels;
using Assets.Scripts.Core.Helpers;
using Assets.Scripts.Services.MatchServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // A match for one test: the server stand-in on loopback, our scene as the start builds it, and
    // the test standing in as the other player with its own UDP socket and hub connection.
    public sealed class Match : IDisposable
    {
        public static readonly Guid Ali = new Guid("11111111-1111-1111-1111-111111111111");
        public static readonly Guid Ayse = new Guid("22222222-2222-2222-2222-222222222222");
        // The API's address is read once per run, so every test's server takes the same port.
        static readonly int HttpPort = FreePort();
        readonly WebApplication server;
        UdpClient otherSocket;
        HubConnection otherHub;

        public Match(int winKills = 5)
        {
            GameApiContext.ApiAddress = $"http://127.0.0.1:{HttpPort}";
            server = GameServer.Server.Build(new[] { "--urls", GameApiContext.ApiAddress, "--UdpPort", "0", "--WinKills", $"{winKills}" });
            // Off the loop's thread: nothing that waits here comes back to the frame loop.
            Task.Run(() => server.StartAsync()).Wait();
        }

        public PlayerActionsScript Scene { get; private set; }
        public ConcurrentQueue<SocketLiveModel<JObject>> OtherGot { get; } = new ConcurrentQueue<SocketLiveModel<JObject>>();
        public ConcurrentQueue<string> OtherHeard { get; } = new ConcurrentQueue<string>();

        public static string Token(int userId) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: new[] { new Claim("UserId", $"{userId}") }));

        public static SocketConfigurationModel Configuration() => Task.Run(() => new MatchService().GetSocketConfigurations()).Result;

        // Our player (Ali, Team1) joins with the start's scene; Ayse (Team2) is the test's.
        public PlayerActionsScript Join()
        {
            Example.Scene.Join(GameApiContext.ApiAddress, Token(1), Path.Combine(AppContext.BaseDirectory, "match.json"));
            Scene = Example.Scene.Build();
            ConnectOther();
            otherHub = new HubConnectionBuilder().WithUrl(GameApiContext.GenerateEndpoint("GameHub"), o => o.AccessTokenProvider = () => Task.FromResult(Token(2))).Build();
            otherHub.On<InMatchHitEvent>("Hit", e => OtherHeard.Enqueue($"Hit {e.AffectedId}"));
            otherHub.On<InMatchKillEvent>("Kill", e => OtherHeard.Enqueue($"Kill {e.AffectedId}"));
            Task.Run(() => otherHub.StartAsync()).Wait();
            // Once our movement reaches the other player, the server stand-in knows us both; hub
            // events reach us once our connection is up.
            Assert.True(RunUntil(() => Scene.MainCharacter != null && !OtherGot.IsEmpty && Scene._hubManagerForGame.HubConnection.State == HubConnectionState.Connected));
            return Scene;
        }

        // The other player's UDP socket, made known to the server stand-in.
        public void ConnectOther()
        {
            otherSocket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            otherSocket.Connect(IPAddress.Loopback, Configuration().Port);
            OtherSend("Hello", new { });
            Task.Run(async () =>
            {
                while (true)
                {
                    var datagram = await otherSocket.ReceiveAsync();
                    OtherGot.Enqueue(JsonConvert.DeserializeObject<SocketLiveModel<JObject>>(Encoding.UTF8.GetString(datagram.Buffer)));
                }
            });
        }

        public void OtherSend(string method, object data)
        {
            var datagram = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { MatchId = 1, UserId = 2, MethodName = method, Data = data }));
            otherSocket.Send(datagram, datagram.Length);
        }

        // Sent each frame, as a moving player would, until our client has the enemy there.
        public GameObject OtherMoves(Vector3 position, bool active = true)
        {
            Assert.True(RunUntil(() =>
            {
                OtherSend("PlayerMovement", new PlayerMovementEvent
                {
                    ObjectId = Ayse,
                    UserId = 2,
                    Position = SocketHelper.Vector3ModelForSocketCreator(position),
                    Rotation = SocketHelper.QuaternionModelForSocketCreator(Quaternion.identity),
                    Scale = SocketHelper.Vector3ModelForSocketCreator(new Vector3(1, 1, 1)),
                    Active = active
                });
                return Scene.SyncGameObjects.ContainsKey(Ayse) && Scene.SyncGameObjects[Ayse].GameObject.transform.position == position;
            }));
            return Scene.SyncGameObjects[Ayse].GameObject;
        }

        public void OtherInvokes(string method, params object[] arguments) => Task.Run(() => otherHub.InvokeCoreAsync(method, arguments)).Wait();

        // Both players join: the match begins and our character shows.
        public void Begin()
        {
            OtherInvokes("BeginMatchJoin");
            Assert.True(RunUntil(() => Scene.MainCharacter.GameObject.activeSelf));
        }

        public static List<GameObject> Objects(string name) => Engine.objects.Where(o => o.name == name).ToList();

        public void Dispose()
        {
            Engine.Quit();
            otherSocket?.Dispose();
            Task.Run(async () =>
            {
                if (otherHub != null)
                    await otherHub.DisposeAsync();
                await server.StopAsync();
                await server.DisposeAsync();
            }).Wait();
        }

        // Runs frames, as the engine would, until done or the time is up.
        public static bool RunUntil(Func<bool> done, double seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            var last = clock.Elapsed;
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                Thread.Sleep(5);
                Engine.Frame((float)(clock.Elapsed - last).TotalSeconds);
                last = clock.Elapsed;
                if (done())
                    return true;
            }
            return false;
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
