// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Globalization;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Plays one match on a thread of its own, pushing its events on the "match.*" channel to the
    /// users of both sides in the order the client's MatchEventHandler expects:
    /// inited, coinside_timer_started, cointoss_result, team_role_timer_started,
    /// cointoss_teamside_choosen, settings_timer_started (over 1), ready_to_match, then for each
    /// over over_played, settings_timer_started (the next over) and the ready events, and at the
    /// end finished. A step waits the step delay; a choice waits for the side that makes it (the
    /// rpc handlers pulse the state lock) or for its timer, when the stand-in chooses; a bot
    /// chooses when its timer ends (the toss screen shows its result before the role is chosen).
    /// A side whose user left plays on as a bot does (quit-from-match tells the other user); when
    /// no user is left in, the quit ends the match: finished.
    /// </summary>
    internal sealed class MatchRunner
    {
        public const string Channel = "match.*";

        private static readonly TimeSpan sWaitSlice = TimeSpan.FromMilliseconds(250);

        private readonly StandInServer _server;
        private readonly GameState _state;
        private readonly MatchRecord _match;
        private readonly RpcContext _context;

        private MatchRunner(StandInServer server, MatchRecord match)
        {
            _server = server;
            _state = server.State;
            _match = match;
            _context = new RpcContext(server, "match", null, null);
        }

        /// <summary>Starts playing the match (call under the state lock or not; the thread waits for it).</summary>
        public static void Start(StandInServer server, MatchRecord match)
        {
            var runner = new MatchRunner(server, match);
            var thread = new Thread(runner.Run);
            thread.IsBackground = true;
            thread.Name = "match " + match.MatchId;
            thread.Start();
        }

        private bool Interrupted
        {
            get { return _match.Ended || !_server.IsListening; }
        }

        private void Run()
        {
            try
            {
                Play();
                MatchSide quitter;
                lock (_state.Sync)
                {
                    quitter = _match.QuitBy;
                }

                if (quitter != null && !MatchPlay.IsPlayedOut(_match) && _server.IsListening)
                    PushAll("finished", new JsonObject { ["matchId"] = _match.MatchId });
            }
            catch (Exception e)
            {
                _server.WriteLog("match " + _match.MatchId + " failed in the stand-in: " + e);
            }
        }

        /// <summary>The match from its start to its end; returns early when it is quit or the server stops.</summary>
        private void Play()
        {
            JsonObject data;
            if (!Pause())
                return;

            lock (_state.Sync)
            {
                data = new JsonObject
                {
                    ["matchInfo"] = ReplyShapes.MatchInfo(_context, _match),
                    ["coinsideChooserTeamInfo"] = ReplyShapes.RivalTeam(_context, _match.SideOfTeam(_match.ChooserTeamId).Team),
                };
            }

            PushAll("inited", data);
            if (!Pause() || !Toss() || !Pause() || !TeamRole() || !Pause())
                return;

            // The strategy screen's timer before over 1; both sides ready start the match.
            lock (_state.Sync)
            {
                _match.Phase = MatchPhases.Strategy;
                data = StartSettingsTimer(1, 1);
            }

            PushAll("settings_timer_started", data);
            if (!WaitForReady(true))
                return;

            lock (_state.Sync)
            {
                _match.Phase = MatchPhases.Playing;
            }

            while (true)
            {
                if (!Pause())
                    return;

                JsonObject over;
                JsonObject timer = null;
                bool playedOut;
                lock (_state.Sync)
                {
                    if (Interrupted)
                        return;

                    over = MatchPlay.PlayOver(_context, _match);
                    playedOut = MatchPlay.IsPlayedOut(_match);
                    if (!playedOut)
                    {
                        int inning, next;
                        MatchPlay.NextOver(_match, out inning, out next);
                        timer = StartSettingsTimer(inning, next);
                    }
                }

                PushEach("over_played", side =>
                {
                    var sideOver = (JsonObject)over.DeepClone();
                    sideOver["inningType"] = _match.BattingSide(_match.Inning) == side ? "Batting" : "Bowling";
                    return sideOver;
                });

                if (playedOut)
                    break;

                PushAll("settings_timer_started", timer);
                if (!WaitForReady(false))
                    return;
            }

            if (!Pause())
                return;

            lock (_state.Sync)
            {
                if (Interrupted)
                    return;
                MatchPlay.Finish(_match, _match.Host.Left ? _match.Host : _match.Guest.Left ? _match.Guest : null);
                _state.AddMatchReports(_match);
            }

            PushAll("finished", new JsonObject { ["matchId"] = _match.MatchId });
        }

        /// <summary>coinside_timer_started, the call (the chooser's, a bot's, or "heads" when the timer ends), cointoss_result.</summary>
        private bool Toss()
        {
            MatchSide chooser;
            if (!WaitForChoice(MatchPhases.CoinSide, _match.ChooserTeamId, "coinside_timer_started", () => _match.CoinSide != null,
                    other => MatchPlay.CallCoin(_state, _match, other ? "tails" : "heads"), out chooser))
                return false;

            PushEach("cointoss_result", side => new JsonObject
            {
                ["matchId"] = _match.MatchId,
                ["matchInfo"] = ReplyShapes.MatchInfo(_context, _match),
                ["tossResult"] = _match.TossWinnerTeamId == side.Team.TeamId ? "won" : "lost",
                ["coinSide"] = _match.CoinSide,
                ["coinSideChooserTeam"] = ReplyShapes.RivalTeam(_context, chooser.Team),
            });
            return true;
        }

        /// <summary>team_role_timer_started, the toss winner's choice (a bot's, or "bat" when the timer ends), cointoss_teamside_choosen.</summary>
        private bool TeamRole()
        {
            MatchSide winner;
            if (!WaitForChoice(MatchPhases.TeamRole, _match.TossWinnerTeamId, "team_role_timer_started", () => _match.WinnerRole != null,
                    other => MatchPlay.ChooseRole(_match, other ? "field" : "bat"), out winner))
                return false;

            PushEach("cointoss_teamside_choosen", side => new JsonObject
            {
                ["matchId"] = _match.MatchId,
                ["matchInfo"] = ReplyShapes.MatchInfo(_context, _match),
                ["teamRole"] = MatchPlay.RoleOf(side),
                ["teamRoleForChooserTeam"] = MatchPlay.RoleOf(winner),
                ["teamRoleForRivalTeam"] = MatchPlay.RoleOf(_match.Other(winner)),
            });
            return true;
        }

        /// <summary>Pushes the event to each side, its data made for that side under the state lock.</summary>
        private void PushEach(string eventType, Func<MatchSide, JsonObject> data)
        {
            foreach (MatchSide side in _match.Sides)
            {
                JsonObject sideData;
                lock (_state.Sync)
                {
                    sideData = data(side);
                }

                Push(side, eventType, sideData);
            }
        }

        /// <summary>
        /// Starts the choice's timer (timerEvent), then waits for the choosing team's call or the
        /// timer's end (a bot's); a call not made is made by choose (true: a bot's
        /// other option). False when the match ended meanwhile.
        /// </summary>
        private bool WaitForChoice(string phase, int teamId, string timerEvent, Func<bool> chosen, Action<bool> choose, out MatchSide chooser)
        {
            JsonObject data;
            lock (_state.Sync)
            {
                _match.Phase = phase;
                _match.Deadline = DateTime.UtcNow.AddSeconds(_state.TossTimerSeconds);
                chooser = _match.SideOfTeam(teamId);
                data = ReplyShapes.MatchTimer(_match);
            }

            PushAll(timerEvent, data);
            if (!WaitUntil(chosen, _match.Deadline))
                return false;

            lock (_state.Sync)
            {
                if (!chosen())
                    choose(chooser.IsBot && _state.Random.Next(2) == 1);
            }

            return Pause();
        }

        /// <summary>Starts the settings timer before an over (sides not ready again); returns settings_timer_started's data. Under the lock.</summary>
        private JsonObject StartSettingsTimer(int inning, int over)
        {
            _match.Host.Ready = false;
            _match.Guest.Ready = false;
            _match.Deadline = DateTime.UtcNow.AddSeconds(_state.SettingsTimerSeconds);
            JsonObject data = ReplyShapes.MatchTimer(_match);
            data["over"] = over;
            data["inning"] = inning;
            return data;
        }

        /// <summary>
        /// Waits until every user side is ready (set-ready-to-match) or the settings timer ends.
        /// Before over 1 all ready is told by ready_to_match; between overs each change by
        /// user_ready_to_next_over and all ready by both_users_ready_to_next_over.
        /// </summary>
        private bool WaitForReady(bool beforeFirstOver)
        {
            int seen = 0;
            while (true)
            {
                int ready;
                bool allReady;
                bool timeUp;
                JsonObject readyInfo;
                lock (_state.Sync)
                {
                    while (!Interrupted && ReadyMask() == seen && DateTime.UtcNow < _match.Deadline)
                        Monitor.Wait(_state.Sync, Slice(_match.Deadline));

                    if (Interrupted)
                        return false;

                    ready = ReadyMask();
                    allReady = _match.AllReady;
                    timeUp = DateTime.UtcNow >= _match.Deadline;
                    readyInfo = new JsonObject
                    {
                        ["matchId"] = _match.MatchId,
                        ["readyInfo"] = new JsonObject
                        {
                            ["hostTeam"] = new JsonObject { ["teamId"] = _match.Host.Team.TeamId, ["isReady"] = _match.Host.IsReady },
                            ["guestTeam"] = new JsonObject { ["teamId"] = _match.Guest.Team.TeamId, ["isReady"] = _match.Guest.IsReady },
                        },
                    };
                }

                if (ready != seen)
                {
                    seen = ready;
                    if (beforeFirstOver)
                    {
                        if (allReady)
                            PushAll("ready_to_match", new JsonObject { ["matchId"] = _match.MatchId });
                    }
                    else
                    {
                        PushAll("user_ready_to_next_over", readyInfo);
                        if (allReady)
                            PushAll("both_users_ready_to_next_over", new JsonObject { ["matchId"] = _match.MatchId });
                    }
                }

                if (allReady || timeUp)
                    return true;
            }
        }

        private int ReadyMask()
        {
            return (_match.Host.IsReady ? 1 : 0) | (_match.Guest.IsReady ? 2 : 0);
        }

        /// <summary>One step: the step delay; false when the match was ended meanwhile.</summary>
        private bool Pause()
        {
            DateTime until;
            lock (_state.Sync)
            {
                until = DateTime.UtcNow.AddMilliseconds(_state.MatchStepDelayMs);
            }

            return WaitUntil(() => false, until);
        }

        /// <summary>Waits (on the state lock, which the handlers pulse) until the condition holds or the time is up; false when interrupted.</summary>
        private bool WaitUntil(Func<bool> condition, DateTime until)
        {
            lock (_state.Sync)
            {
                while (true)
                {
                    if (Interrupted)
                        return false;
                    if (condition() || DateTime.UtcNow >= until)
                        return true;
                    Monitor.Wait(_state.Sync, Slice(until));
                }
            }
        }

        private static TimeSpan Slice(DateTime until)
        {
            TimeSpan left = until - DateTime.UtcNow;
            if (left < TimeSpan.Zero)
                return TimeSpan.Zero;
            return left < sWaitSlice ? left : sWaitSlice;
        }

        /// <summary>The event to every side played by a user.</summary>
        private void PushAll(string eventType, JsonObject data)
        {
            foreach (MatchSide side in _match.Sides)
                Push(side, eventType, data);
        }

        private void Push(MatchSide side, string eventType, JsonObject data)
        {
            Push(_server, _match, side, eventType, data);
        }

        /// <summary>The match's event to the side's user (nothing for a bot side, only the end to a user who left).</summary>
        public static void Push(StandInServer server, MatchRecord match, MatchSide side, string eventType, JsonObject data)
        {
            if (side.IsBot || side.Left && eventType != "finished")
                return;

            int sent = server.PushEvent(side.UserId.ToString(CultureInfo.InvariantCulture), Channel, eventType, data);
            if (sent == 0)
                server.WriteLog("match " + match.MatchId + ": " + eventType + " not sent (user " + side.UserId + " has no connection subscribed to " + Channel + ")");
        }
    }
}
