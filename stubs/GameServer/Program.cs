// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Console start of the stand-in: <c>GameServer [port] [--no-stdin] [--match-delay=MS]
    /// [--match-timer=S]</c>. It runs until standard input closes, Ctrl+C or SIGTERM; with
    /// <c>--no-stdin</c> only the signals stop it. Each line typed on standard input is an operator's
    /// line (OperatorConsole). The match options override settings.json's
    /// step delay between match events and the length of a match's timers.
    /// </summary>
    public static class Program
    {
        private const int cDefaultPort = 8080;
        private const string cUsage = "Usage: GameServer [port] [--no-stdin] [--match-delay=MS] [--match-timer=S]   (port defaults to {0})";
        private const string cMatchDelayOption = "--match-delay=";
        private const string cMatchTimerOption = "--match-timer=";

        public static int Main(string[] args)
        {
            int port = cDefaultPort;
            bool watchStdin = true;
            int matchDelay = -1;
            int matchTimer = -1;
            foreach (string arg in args ?? new string[0])
            {
                if (arg == "--no-stdin")
                {
                    watchStdin = false;
                    continue;
                }

                int parsed;
                if (arg.StartsWith(cMatchDelayOption, StringComparison.Ordinal) && TryNumber(arg.Substring(cMatchDelayOption.Length), 0, out parsed))
                {
                    matchDelay = parsed;
                    continue;
                }

                if (arg.StartsWith(cMatchTimerOption, StringComparison.Ordinal) && TryNumber(arg.Substring(cMatchTimerOption.Length), 1, out parsed))
                {
                    matchTimer = parsed;
                    continue;
                }

                if (!TryNumber(arg, 1, out parsed) || parsed > 65535)
                {
                    Console.Error.WriteLine(cUsage, cDefaultPort);
                    return 2;
                }

                port = parsed;
            }

            var stop = new ManualResetEventSlim(false);
            using (var server = new StandInServer(port))
            {
                if (matchDelay >= 0)
                    server.MatchStepDelayMs = matchDelay;
                if (matchTimer > 0)
                    server.MatchTimerSeconds = matchTimer;
                server.Start();
                Console.WriteLine("Game-server stand-in listening on {0}", server.WebSocketUrl);

                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
                {
                    context.Cancel = true;
                    stop.Set();
                }))
                {
                    if (watchStdin)
                    {
                        var reader = new Thread(() =>
                        {
                            try
                            {
                                string line;
                                while ((line = Console.In.ReadLine()) != null)
                                {
                                    string reply = OperatorConsole.Execute(server, line);
                                    if (reply.Length > 0)
                                        Console.WriteLine(reply);
                                }
                            }
                            catch (Exception)
                            {
                            }

                            stop.Set();
                        });
                        reader.IsBackground = true;
                        reader.Name = "stdin watcher";
                        reader.Start();
                    }

                    stop.Wait();
                }

                Console.WriteLine("Game-server stand-in stopping");
            }

            return 0;
        }

        private static bool TryNumber(string text, int minimum, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) && value >= minimum;
        }
    }
}
