/*
 * Unity PropertyAttribute that tags a field and can carry a display name for it.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public class ReadOnlyFieldAttribute : PropertyAttribute
	{
		public readonly string DisplayName;

		public ReadOnlyFieldAttribute()
		{
		}

		public ReadOnlyFieldAttribute(string displayName)
		{
			DisplayName = displayName;
		}
	}
}
