/*
 * Holds one named argument for a server API call as a name plus a SimpleJSON node, with the int
 * overload turning the number into text first.
 */
using System;
using SimpleJSON;
using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// Server API argument data holder.
    /// </summary>
    public class ServerApiArgument : IServerApiArgument
    {
        #region - Constructors -
        public ServerApiArgument(string nodeName, JSONNode nodeValue)
        {
            NodeName = nodeName;
            NodeValue = nodeValue;
        }

        public ServerApiArgument(string nodeName, int nodeValue)
        {
            NodeName = nodeName;
            // The number is kept as text, so 42 becomes the string node "42" rather than a numeric
            // node.
            NodeValue = Convert.ToString(nodeValue);
        }
        #endregion - Constructors -

        #region - IServerApiArgument -
        public string NodeName { get; private set; }
        public JSONNode NodeValue { get; private set; }
        #endregion - IServerApiArgument -
    }
}
