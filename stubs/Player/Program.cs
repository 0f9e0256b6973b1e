// Player stand-in: the console start. Commands come from standard input on another thread and run
// on the main thread between frames.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
    /// <summary>Entry point: boots LaunchScene and runs frames at 30 per second until Quit or end of input.</summary>
    public static class Program
    {
        public static int Main()
        {
            var commands = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.CompleteAdding();
            }) { IsBackground = true };
            var runner = new Runner();
            runner.Boot();
            reader.Start();
            while (!Engine.QuitRequested)
            {
                if (commands.TryTake(out string line))
                {
                    Console.Write(runner.Execute(line));
                }
                else if (commands.IsCompleted)
                {
                    runner.Execute("quit");
                }
                else
                {
                    runner.Frame();
                }
            }
            Engine.Shutdown();
            return 0;
        }
    }
}
