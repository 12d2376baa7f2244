// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace GameServer
{
    /// <summary>Marks a method of OperatorConsole as the console line of that first word.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ConsoleLineAttribute : Attribute
    {
        public ConsoleLineAttribute(string name, string usage)
        {
            Name = name;
            Usage = usage;
        }

        public string Name { get; private set; }

        /// <summary>The words after the name, for "help" and a wrong line.</summary>
        public string Usage { get; private set; }
    }

    /// <summary>
    /// The stand-in's console: each line typed on its standard input stands for the server's
    /// operator. The first word names the line, the rest are its words. The table of lines is made
    /// of the static methods of this partial class that carry [ConsoleLine]
    /// (<c>string Name(StandInServer server, string[] words)</c>, returning the text to print);
    /// each area's lines are in a file of their own (Console/*.cs), so a file adds lines without
    /// touching this one. A line refuses wrong words with an ArgumentException. "help" lists them.
    /// </summary>
    public static partial class OperatorConsole
    {
        private static readonly Dictionary<string, MethodInfo> sTable = ReadTable();

        /// <summary>Runs one typed line and returns what it prints (empty for a blank line).</summary>
        public static string Execute(StandInServer server, string line)
        {
            string[] words = (line ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return string.Empty;
            if (words[0] == "help")
                return Help();

            MethodInfo method;
            if (!sTable.TryGetValue(words[0], out method))
                return "unknown line: " + words[0] + " (help lists the lines)";

            try
            {
                return (string)method.Invoke(null, new object[] { server, words.Skip(1).ToArray() });
            }
            catch (TargetInvocationException e) when (e.InnerException is ArgumentException || e.InnerException is FormatException)
            {
                return e.InnerException.Message + "; usage: " + words[0] + " " + Attribute(method).Usage;
            }
        }

        private static string Help()
        {
            var text = new StringBuilder("lines:");
            foreach (KeyValuePair<string, MethodInfo> line in sTable.OrderBy(l => l.Key, StringComparer.Ordinal))
                text.Append(Environment.NewLine).Append("  ").Append(line.Key).Append(' ').Append(Attribute(line.Value).Usage);
            return text.ToString();
        }

        private static Dictionary<string, MethodInfo> ReadTable()
        {
            var table = new Dictionary<string, MethodInfo>(StringComparer.Ordinal);
            foreach (MethodInfo method in typeof(OperatorConsole).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ConsoleLineAttribute line = Attribute(method);
                if (line != null)
                    table.Add(line.Name, method);
            }

            return table;
        }

        private static ConsoleLineAttribute Attribute(MethodInfo method)
        {
            return method.GetCustomAttribute<ConsoleLineAttribute>();
        }
    }
}
