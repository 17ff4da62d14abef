using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Assets.Script.Core.GeneralModels;
using Assets.Scripts.App.InGame.Player.Events.PlayerActionsEvents;
using Assets.Scripts.App.InGame.Player.Events.PlayerBulletActionsEvent;
using Assets.Scripts.App.Network.GameNetworkManagers;
using Assets.Scripts.Core.GeneralModels;
using Assets.Scripts.Services.MatchServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Jobs 1 and 2, against the server stand-in.
    public class NetworkTests
    {
        static SocketConfigurationModel Configuration() => Task.Run(() => new MatchService().GetSocketConfigurations()).Result;

        [Fact]
        public void SocketConfigurationComesBackOrTheApiMessageIsQueued()
        {
            using var match = new Match();
            GameApiContext.AccessToken = "token";
            GameApiContext.LanguageId = "tr";

            var configuration = Configuration();
            Assert.Equal("127.0.0.1", configuration.IpAddress);
            Assert.True(configuration.Port > 0);

            GameApiContext.AccessToken = null;
            GameApiContext.ErrorMessageQueue.Clear();
            Assert.Null(Configuration());
            Assert.Equal("A Bearer token is required.", GameApiContext.ErrorMessageQueue.Dequeue());
        }

        [Fact]
        public void MatchSocketRelaysBetweenThePlayersOfAMatch()
        {
            using var match = new Match();
            GameApiContext.AccessToken = "token";
            GameApiContext.MatchId = 1;
            GameApiContext.UserId = 1;
            var network = new GameObject("Network").AddComponent<NetworkManagerForGame>();
            PlayerMovementEvent received = null;
            var receivedOn = 0;
            network._matchSocketService.On<PlayerMovementEvent>("PlayerMovement", e =>
            {
                received = e;
                receivedOn = Environment.CurrentManagedThreadId;
            });

            using var other = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            other.Connect(IPAddress.Loopback, Configuration().Port);
            void Send(string method, object data)
            {
                var datagram = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { MatchId = 1, UserId = 2, MethodName = method, Data = data }));
                other.Send(datagram, datagram.Length);
            }
            Send("Hello", new { });
            var bullet = Guid.NewGuid();
            var fromUs = other.ReceiveAsync();
            Assert.True(Match.RunUntil(() =>
            {
                _ = network._matchSocketService.Send("CreateBullet", new CreateBulletEvent { ObjectId = bullet });
                return fromUs.IsCompleted;
            }));
            var sent = JsonConvert.DeserializeObject<SocketLiveModel<JObject>>(Encoding.UTF8.GetString(fromUs.Result.Buffer));
            Assert.Equal(("CreateBullet", 1, 1, "token"), (sent.MethodName, sent.MatchId, sent.UserId, sent.AccessToken));
            Assert.Equal(bullet, sent.Data.ToObject<CreateBulletEvent>().ObjectId);

            var mover = Guid.NewGuid();
            Send("PlayerMovement", new PlayerMovementEvent { ObjectId = mover });
            Assert.True(Match.RunUntil(() => received != null));
            Assert.Equal(mover, received.ObjectId);
            Assert.Equal(Environment.CurrentManagedThreadId, receivedOn);
        }
    }
}
