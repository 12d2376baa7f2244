/*
 * Collection of timed operations kept as child GameObjects of this object rather than in a list.
 * Add creates a child carrying a UnityTimedOperation component. Count, Contains, ToArray and
 * enumeration read back the children's ITimedOperation components in child order, and Clear
 * destroys all children.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	internal class UnityTimedOperationCollection : MonoBehaviour, ITimedOperationCollection
	{
		#region ITimedOperationCollection

		public ITimedOperation Add(int repeatTimeout, int minRepeatTimeout, ITimedOperationDelegate op, TimedOperationFlags flags)
		{
			UnityTimedOperation timedOperation = gameObject.CreateChild("TimedOperation").AddComponent<UnityTimedOperation>();

			timedOperation.Initialize(repeatTimeout, minRepeatTimeout, op, flags);

			return timedOperation;
		}

		public void Clear()
		{
			gameObject.DestroyChildren();
		}

		public int Count { get { return transform.childCount; } }

		public bool IsEmpty { get { return (transform.childCount == 0); } }

		public bool Contains(ITimedOperation op)
		{
			for (int i = 0; i < transform.childCount; ++i)
			{
				// The comparison is by reference against each child's component; a child without
				// that component yields null here.
				if (transform.GetChild(i).GetComponent<ITimedOperation>() == op)
					return true;
			}

			return false;
		}

		public ITimedOperation[] ToArray()
		{
			ITimedOperation[] ops = new ITimedOperation[transform.childCount];

			for (int i = 0; i < transform.childCount; ++i)
			{
				ops[i] = transform.GetChild(i).GetComponent<ITimedOperation>();
			}

			return ops;
		}

		public IEnumerator<ITimedOperation> GetEnumerator()
		{
			// The child count is read again at each step, so children added or removed during
			// enumeration change what is visited.
			for (int i = 0; i < transform.childCount; ++i)
			{
				yield return transform.GetChild(i).GetComponent<ITimedOperation>();
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion
	}
}
