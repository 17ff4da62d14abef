using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Assets.Script.Core.GeneralModels;
using Microsoft.AspNetCore.Builder;
using UnityEngine;

namespace Tests
{
    // A match for one test: the server stand-in on loopback, started and stopped by the test.
    public sealed class Match : IDisposable
    {
        // The API's address is read once per run, so every test's server takes the same port.
        static readonly int HttpPort = FreePort();
        readonly WebApplication server;

        public Match(int winKills = 5)
        {
            GameApiContext.ApiAddress = $"127.0.0.1:{HttpPort}";
            server = GameServer.Server.Build(new[] { "--urls", $"http://127.0.0.1:{HttpPort}", "--UdpPort", "0", "--WinKills", $"{winKills}" });
            // Off the loop's thread: nothing that waits here comes back to the frame loop.
            Task.Run(() => server.StartAsync()).Wait();
        }

        public void Dispose()
        {
            Engine.Quit();
            Task.Run(async () =>
            {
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
