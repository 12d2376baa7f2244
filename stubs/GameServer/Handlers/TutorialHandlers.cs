// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Tutorial states of the token's user, by the lower-case tutorial name the client sends
    /// (tutorialName). Each reply is the UserTutorialInfo the client reads from the data itself
    /// (isCompleted, isReseted, isTutorialPlayed) plus tutorialInfo.name, the row id it caches
    /// the reply under.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>get-tutorial-state {tutorialName, token}: the user's state of that tutorial.</summary>
        private JsonObject GetTutorialState(RpcContext context)
        {
            string name;
            TutorialRecord tutorial = FindTutorial(context, out name);
            return TutorialReply(name, tutorial);
        }

        /// <summary>save-tutorial-state {tutorialName, token}: the tutorial is played and completed.</summary>
        private JsonObject SaveTutorialState(RpcContext context)
        {
            string name;
            TutorialRecord tutorial = FindTutorial(context, out name);
            tutorial.IsCompleted = true;
            tutorial.IsTutorialPlayed = true;
            tutorial.IsReseted = false;
            return TutorialReply(name, tutorial);
        }

        /// <summary>skip-tutorial-state {tutorialName, token}: the tutorial is completed without being played.</summary>
        private JsonObject SkipTutorialState(RpcContext context)
        {
            string name;
            TutorialRecord tutorial = FindTutorial(context, out name);
            tutorial.IsCompleted = true;
            tutorial.IsReseted = false;
            return TutorialReply(name, tutorial);
        }

        /// <summary>reset-tutorial-state {tutorialName, token}: the tutorial starts over.</summary>
        private JsonObject ResetTutorialState(RpcContext context)
        {
            string name;
            TutorialRecord tutorial = FindTutorial(context, out name);
            tutorial.IsCompleted = false;
            tutorial.IsTutorialPlayed = false;
            tutorial.IsReseted = true;
            return TutorialReply(name, tutorial);
        }

        private static TutorialRecord FindTutorial(RpcContext context, out string name)
        {
            UserRecord user = context.RequireUser();
            name = (context.Param("tutorialName") ?? string.Empty).Trim().ToLowerInvariant();
            if (name.Length == 0)
                throw new RpcException("No tutorial name");
            if (!context.State.IsKnownTutorial(name))
                throw new RpcException("Unknown tutorial: " + name);
            return context.State.Tutorial(user, name);
        }

        private static JsonObject TutorialReply(string name, TutorialRecord tutorial)
        {
            return new JsonObject
            {
                ["name"] = name,
                ["isCompleted"] = tutorial.IsCompleted,
                ["isReseted"] = tutorial.IsReseted,
                ["isTutorialPlayed"] = tutorial.IsTutorialPlayed,
                ["tutorialInfo"] = new JsonObject { ["name"] = name },
            };
        }
    }
}
