// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Console start of the stand-in: <c>GameServer [port] [--no-stdin]</c>. It runs until standard
    /// input closes, Ctrl+C or SIGTERM; with <c>--no-stdin</c> only the signals stop it.
    /// </summary>
    public static class Program
    {
        private const int cDefaultPort = 8080;

        public static int Main(string[] args)
        {
            int port = cDefaultPort;
            bool watchStdin = true;
            foreach (string arg in args ?? new string[0])
            {
                if (arg == "--no-stdin")
                {
                    watchStdin = false;
                    continue;
                }

                int parsed;
                if (!int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) || parsed <= 0 || parsed > 65535)
                {
                    Console.Error.WriteLine("Usage: GameServer [port] [--no-stdin]   (port defaults to {0})", cDefaultPort);
                    return 2;
                }

                port = parsed;
            }

            var stop = new ManualResetEventSlim(false);
            using (var server = new StandInServer(port))
            {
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
                                while (Console.In.ReadLine() != null)
                                {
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
    }
}
