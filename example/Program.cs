using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Example
{
    // The start: fills the match context as the lobby would, builds the match scene and runs about
    // sixty frames a second until standard input ends.
    // Usage: Example <API base address, e.g. http://127.0.0.1:5000> <access token> <match file>
    // Each line typed sets the input held from then on: keys and buttons by name (LeftShift, R,
    // Tab, Jump, Mouse0 for the left button) and axes with a value (Vertical 1, Horizontal -1,
    // Mouse X 45, Mouse Y -10), comma-separated; an empty line lets go.
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scene.Join(args[0], args[1], args[2]);
            Scene.Build();
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            var last = clock.Elapsed;
            while (!lines.IsCompleted)
            {
                while (lines.TryTake(out var line))
                    Hold(line);
                Engine.Frame((float)(clock.Elapsed - last).TotalSeconds);
                last = clock.Elapsed;
                Thread.Sleep(16);
            }
            Engine.Quit();
        }

        static void Hold(string line)
        {
            var keys = new List<string>();
            var axes = new Dictionary<string, float>();
            foreach (var part in line.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var space = part.LastIndexOf(' ');
                if (space > 0 && float.TryParse(part.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                    axes[part.Substring(0, space)] = value;
                else
                    keys.Add(part);
            }
            Input.Hold(keys, axes);
        }
    }
}
