/*
 * Hands out integers from a half-open range in random order without repeats, by drawing and
 * removing entries from a list that SetRandomIndexes fills.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CricketManager.Game
{
    public class RandomUniqueGenerator
    {
        private const string cWrongIndexesError = "Random indexes Generator Error: min value cannot be larger than max value";
        private const string cIndexesError = "Random indexes Generator Error: List of indexes is empty. Please, setup it. Use 'SetRndIndexes'";

        private List<int> _rndIndexes;

        /// <summary>
        /// The range is half-open: min 2 and max 5 fill the list with 2, 3 and 4.
        /// </summary>
        public void SetRandomIndexes(int min, int max)
        {
            // When min is not below max, an error is logged and any list built by an earlier call
            // is left as it was.
            if (min >= max)
            {
                Debug.LogError(cWrongIndexesError);
                return;
            }
            
            _rndIndexes = new List<int>();
            for (var i = min; i < max; i++)
            {
                _rndIndexes.Add(i);
            }
        }

        public int GetRandomUniqueIndex()
        {
            // Before setup or once every value has been drawn, an error is logged and 0 is
            // returned.
            if (_rndIndexes == null || _rndIndexes.Count == 0)
            {
                Debug.LogError(cIndexesError);
                return 0;
            }

            var rndIndex = Random.Range(0, _rndIndexes.Count);
            var index = _rndIndexes[rndIndex];
            // Removing by value is enough here because every value in the list appears once.
            _rndIndexes.Remove(index);
            return index;
        }
    }
}
