using System;
using System.Text;

namespace PrineFen.Foundation
{
	public static class Utility
	{
		/// <summary>
		/// Number of values of an enum, used to size arrays indexed by it.
		/// </summary>
		public static int GetEnumLength(Type enumType)
		{
			return Enum.GetNames(enumType).Length;
		}

		/// <summary>
		/// Log text for an argument list: each argument with its type, or "null".
		/// </summary>
		public static string GetObjectArrayInfo(object[] objects)
		{
			if (objects == null || objects.Length == 0)
				return "[]";

			StringBuilder text = new StringBuilder("[");
			for (int i = 0; i < objects.Length; ++i)
			{
				if (i > 0)
					text.Append(", ");

				object obj = objects[i];
				if (obj == null)
					text.Append("null");
				else
					text.AppendFormat("{0}: {1}", obj.GetType().Name, obj);
			}
			return text.Append(']').ToString();
		}
	}
}
