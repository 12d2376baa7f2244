/*
 * Builds JSON objects where plain values become strings, and nested objects and arrays come from
 * caller-supplied converters returning JsonContainer, so structures nest recursively.
 */
namespace CricketManager.Game
{
    using System;
    using SimpleJSON;

    // The most simples implementation of JsonContainer.
    public class JsonContainer : JSONClass
    {
        public void AddItem(string key, object value)
        {
            // Each value becomes a string node, so 5 is stored as "5", not a number.
            Add(key, System.Convert.ToString(value));
        }
        
        public void AddItemOfType<T>(string nodeName, T item, Func<T, JsonContainer> itemProcessor)
        {
            Add(nodeName, itemProcessor(item));
        }
        
        public void AddArrayOfType<T>(string nodeName, T[] items, Func<T, JsonContainer> itemProcessor)
        {
            var array = new JSONArray();
            // Elements keep input order, and an empty array still adds an empty node.
            for (int i = 0; i < items.Length; ++i)
            {
                array.Add(itemProcessor(items[i]));
            }
            Add(nodeName, array);
        }
    }
}
