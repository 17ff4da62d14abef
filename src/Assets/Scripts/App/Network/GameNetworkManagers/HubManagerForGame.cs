/*
 * Builds a SignalR connection to the GameHub endpoint on Awake. Each frame it waits until another
 * script hands over a non-empty EnemyListeners queue, runs every queued action, then starts the
 * connection without awaiting it. Quitting stops the connection.
 */
using Assets.Core.Extensions;
using Assets.Script.Core.GeneralModels;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Assets.Scripts.App.Network.GameNetworkManagers
{
    public class HubManagerForGame : MonoBehaviour
    {
        public HubConnection HubConnection { get; set; }
        public Queue<Action> EnemyListeners { get; set; }

        void Awake()
        {
            HubConnection = new HubConnectionBuilder()
                .WithUrl(GameApiContext.GenerateEndpoint("GameHub"), options =>
                {
                    // The token is read from GameApiContext each time the connection asks for it,
                    // not when the connection is built.
                    options.AccessTokenProvider = () => Task.FromResult(GameApiContext.AccessToken);
                })
                .Build();
        }

        // Once the listeners are handed over, they register the hub handlers before the
        // connection starts.
        void Update()
        {
            if (EnemyListeners.HasValue() && EnemyListeners.Any())
            {
                while (EnemyListeners.Any())
                {
                    EnemyListeners.Dequeue()();
                }
                _ = HubConnection.StartAsync();
            }
        }

        void OnApplicationQuit()
        {
            _ = HubConnection.StopAsync();
        }
    }
}
