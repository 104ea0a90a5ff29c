// The start: boots the game's scenes and runs frames in real time; typed commands (stdin) are applied between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
    private const double MAX_FRAME_TIME = 0.1;

    public static void Main(string[] args)
    {
        // --bot: the bootstrap scene also holds the bot (BotController), which plays multiplayer races by itself.
        Scenes.WithBot = Array.IndexOf(args, "--bot") >= 0;
        HostSession session = new HostSession();
        ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Enqueue(line);
            }
            commands.Enqueue("quit");
        });
        reader.IsBackground = true;
        session.Boot();
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            // One command a frame, as input arrives between frames: two key presses are two frames apart.
            bool applied = false;
            while (!applied && now >= waitUntil && commands.TryPeek(out string command))
            {
                commands.TryDequeue(out command);
                string[] parts = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2 && parts[0] == "wait" && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                {
                    waitUntil = now + seconds;
                    continue;
                }
                Console.Write(session.Run(command));
                applied = true;
                if (parts.Length > 0 && parts[0] == "quit")
                {
                    return;
                }
            }
            EngineHost.Step((float)Math.Min(now - last, MAX_FRAME_TIME));
            last = now;
            double rest = HostSession.FRAME_TIME - (clock.Elapsed.TotalSeconds - now);
            if (rest > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
        }
    }
}
