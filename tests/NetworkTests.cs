using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Assets.Script.Core.GeneralModels;
using Assets.Scripts.App.InGame.Player.Events.PlayerActionsEvents;
using Assets.Scripts.App.InGame.Player.Events.PlayerBulletActionsEvent;
using Assets.Scripts.App.Network.GameNetworkManagers;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The game API and the match socket, against the server stand-in.
    public class NetworkTests
    {
        [Fact]
        public void SocketConfigurationComesBackOrTheApiMessageIsQueued()
        {
            // The block disposes the match first, so its server has stopped before the listener
            // below takes the same API address.
            using (var match = new Match())
            {
                GameApiContext.AccessToken = "token";
                GameApiContext.LanguageId = "tr";

                var configuration = Match.Configuration();
                Assert.Equal("127.0.0.1", configuration.IpAddress);
                Assert.True(configuration.Port > 0);

                GameApiContext.AccessToken = null;
                GameApiContext.ErrorMessageQueue.Clear();
                Assert.Null(Match.Configuration());
                // Without a token, the call returns null and the server's message is queued.
                Assert.Equal("A Bearer token is required.", GameApiContext.ErrorMessageQueue.Dequeue());
            }

            // An error page that isn't JSON, as a proxy in front of the API answers: null, nothing queued.
            using var proxy = new HttpListener();
            proxy.Prefixes.Add(GameApiContext.GenerateEndpoint(""));
            proxy.Start();
            // The listener answers a single request with a 502 status and an HTML body.
            _ = Task.Run(async () =>
            {
                var context = await proxy.GetContextAsync();
                context.Response.StatusCode = 502;
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes("<html>Bad Gateway</html>"));
                context.Response.Close();
            });
            Assert.Null(Match.Configuration());
            Assert.Empty(GameApiContext.ErrorMessageQueue);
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
            match.ConnectOther();

            var bullet = Guid.NewGuid();
            // The send is repeated each frame until the other socket has received something.
            Assert.True(Match.RunUntil(() =>
            {
                _ = network._matchSocketService.Send("CreateBullet", new CreateBulletEvent { ObjectId = bullet });
                return !match.OtherGot.IsEmpty;
            }));
            var sent = match.OtherGot.First();
            // MatchId, UserId and AccessToken must be the values set on GameApiContext above.
            Assert.Equal(("CreateBullet", 1, 1, "token"), (sent.MethodName, sent.MatchId, sent.UserId, sent.AccessToken));
            Assert.Equal(bullet, sent.Data.ToObject<CreateBulletEvent>().ObjectId);

            var mover = Guid.NewGuid();
            // A message with null Data goes first. The check only needs the later message to reach
            // the handler with its ObjectId.
            match.OtherSend("PlayerMovement", null);
            match.OtherSend("PlayerMovement", new PlayerMovementEvent { ObjectId = mover });
            Assert.True(Match.RunUntil(() => received != null));
            Assert.Equal(mover, received.ObjectId);
            // The handler ran on the test's own thread, inside a frame that RunUntil ran, not on
            // the socket's receiving thread.
            Assert.Equal(Environment.CurrentManagedThreadId, receivedOn);
        }
    }
}
