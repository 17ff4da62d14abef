/*
 * Runs a UDP channel to the match server. The constructor starts a connect that asks the game API
 * for the server address and retries until it succeeds; a receive loop then parses each datagram
 * as a SocketLiveModel envelope. Handlers registered with On are looked up by MethodName, and the
 * decoded call is queued instead of run, so nothing executes until EventHandler drains the queue.
 * Send wraps data in the same envelope with session values from GameApiContext.
 */
using Assets.Core.Extensions;
using Assets.Models;
using Assets.Script.Core.GeneralModels;
using Assets.Scripts.Core.GeneralModels;
using Assets.Scripts.App.Network.GameNetworkManagers.JoinMatchEvent;
using Assets.Scripts.Services.MatchServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Assets.Scripts.Services
{
    public class MatchSocketService
    {
        UdpClient UdpClient { get; set; }
        Dictionary<string, Delegate> Actions { get; set; } = new Dictionary<string, Delegate>();
        Queue<Action> Events { get; set; } = new Queue<Action>();
        public MatchSocketService()
        {
            UdpClient = new UdpClient();
            _=ConnectionStart();
        }

        public async Task ConnectionStart(int tryIntervalMs = 3000)
        {
            // Connect on a UdpClient only fixes the default remote endpoint, after which
            // Client.Connected reads true, so a later call does nothing.
            if (!UdpClient.Client.Connected)
            {
                var matchService = new MatchService();
                try
                {
                    var socketConfigurations = await matchService.GetSocketConfigurations();
                    // If the config request failed, SendRequest returned null and this property
                    // read throws; that, and a bad address or port, all land in the catch.
                    UdpClient.Connect(IPAddress.Parse(socketConfigurations.IpAddress), socketConfigurations.Port);

                    _ = Receive();
                }
                catch (Exception)
                {
                    // Retries by recursion after the delay, 3000 ms by default, with no limit on
                    // attempts.
                    await Task.Delay(tryIntervalMs);
                    await ConnectionStart(tryIntervalMs);
                }
            }
        }

        public async Task Send<T>(string methodName, T data) where T : class, new()
        {
            // While unconnected, the data is dropped without an error.
            if (UdpClient.Client.Connected)
            {
                var sendModel = new SocketLiveModel<T>
                {
                    AccessToken = GameApiContext.AccessToken,
                    Data = data,
                    MatchId = GameApiContext.MatchId,
                    MethodName = methodName,
                    UserId = GameApiContext.UserId,
                    DataType = typeof(T)
                };

                string json = JsonConvert.SerializeObject(sendModel);

                byte[] sendBuffer = Encoding.UTF8.GetBytes(json);

                await UdpClient.SendAsync(sendBuffer, sendBuffer.Length);
            }
        }

        public void On<T>(string methodName, Action<T> action)
        {
            // The first handler for a name wins; later On calls with the same name are ignored.
            Actions.TryAdd(methodName, action);
        }

        public void EventHandler()
        {
            while (Events.Any())
            {
                var queuedEvent = Events.Dequeue();
                queuedEvent();
            }
        }

        private async Task Receive()
        {
            while (UdpClient.Client.Connected)
            {
                try
                {
                    var response = await UdpClient.ReceiveAsync();
                    var sessionModel = JsonConvert.DeserializeObject<SocketLiveModel<JObject>>(Encoding.UTF8.GetString(response.Buffer, 0, response.Buffer.Length));
                    if (sessionModel.HasValue() && sessionModel.MethodName != null
                        && Actions.TryGetValue(sessionModel.MethodName, out var action))
                    {
                        // For an Action<T> the single generic argument is T, so a handler
                        // registered with On<Vector3ModelForSocket> gets its JObject payload
                        // converted to Vector3ModelForSocket.
                        var dataType = action.GetType().GetGenericArguments()[0];
                        var data = sessionModel.Data.ToObject(dataType);
                        // Queued instead of invoked, so handlers run on whichever thread calls
                        // EventHandler.
                        Events.Enqueue(() => action.DynamicInvoke(data));
                    }
                }
                catch (SocketException) when (UdpClient.Client != null)
                {
                    // A reset, not Close, marks the socket disconnected for good: a new one connects as at the start.
                    UdpClient.Close();
                    UdpClient = new UdpClient();
                    // The loop then checks the new, still unconnected client and ends; this
                    // ConnectionStart starts a fresh Receive once it connects.
                    _ = ConnectionStart();
                }
                catch (Exception)
                {
                }
            }
        }

        public void Close()
        {
            UdpClient.Close();
        }
    }
}
