using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using SimpleJSON;

namespace CricketManager.Game
{
	/// <summary>
	/// Reads values and objects out of server replies. An object is read onto a class by member
	/// name: each public settable property or public field takes the key that is its name with a
	/// lower-case first letter (UserId from "userId"). Enums are read from their names, dates from
	/// "yyyy-MM-dd HH:mm:ss" text or a Unix time stamp, time spans from seconds.
	/// </summary>
	public static class JsonDeserializationHelper
	{
		#region - Constants -
		private const string cMissingNodeFormat = "Required node '{0}' is missing in '{1}'";
		private const string cDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
		#endregion - Constants -

		#region - Nodes -
		/// <summary>
		/// A node that exists: not null and not a missing key.
		/// </summary>
		public static bool IsValidNode(JSONNode node)
		{
			return node != null;
		}

		/// <summary>
		/// The child under the key; a missing required child throws, a missing optional one gives
		/// the missing node, which compares equal to null.
		/// </summary>
		public static JSONNode GetChildNode(JSONNode node, string key, bool required = true)
		{
			JSONNode child = IsValidNode(node) ? node[key] : null;
			if (required && !IsValidNode(child))
			{
				throw new ServerApiDeserializeException(string.Format(cMissingNodeFormat, key, node));
			}

			return child;
		}

		public static JSONNode GetDataNode(Type dataType, JSONNode node, string key, bool required)
		{
			try
			{
				return GetChildNode(node, key, required);
			}
			catch (ServerApiException e)
			{
				throw new ServerApiDeserializeException(dataType, Convert.ToString(node), e);
			}
		}

		public static JSONNode GetDataNode(Type dataType, JSONArray array, int index)
		{
			if (array == null || index < 0 || index >= array.Count)
			{
				throw new ServerApiDeserializeException(dataType, Convert.ToString(array));
			}

			return array[index];
		}

		/// <summary>
		/// The array under the key, or an empty array when there is none.
		/// </summary>
		public static JSONArray GetDataArray(Type dataType, JSONNode node, string key)
		{
			JSONNode child = GetDataNode(dataType, node, key, false);
			JSONArray array = IsValidNode(child) ? child.AsArray : null;
			return array ?? new JSONArray();
		}
		#endregion - Nodes -

		#region - Values -
		public static int ReadJsonInt(JSONNode node, int defaultValue = 0)
		{
			return IsValidNode(node) && !string.IsNullOrEmpty(node.Value) ? node.AsInt : defaultValue;
		}

		public static string ReadJsonString(JSONNode node, string defaultValue = "")
		{
			return IsValidNode(node) && !(node is JSONClass) && !(node is JSONArray) ? node.Value : defaultValue;
		}

		public static bool ReadJsonBool(JSONNode node)
		{
			return IsValidNode(node) && node.AsBool;
		}

		public static T GetsValueType<T>(this JSONNode node, string key, bool required = true) where T : struct
		{
			JSONNode child = GetChildNode(node, key, required);
			return IsValidNode(child) ? (T)ReadValue(typeof(T), child) : default(T);
		}

		public static T StringToEnum<T>(JSONNode node, string key) where T : struct
		{
			return StringToEnum<T>(ReadJsonString(GetChildNode(node, key, false)));
		}

		/// <summary>
		/// The member of that name, case and underscores aside; an unknown name gives the first
		/// member.
		/// </summary>
		public static T StringToEnum<T>(string value) where T : struct
		{
			return (T)ReadEnum(typeof(T), value);
		}

		public static DateTime ParseDateTimeWithFormat(JSONNode node, string key, string format)
		{
			string text = ReadJsonString(GetChildNode(node, key, false));
			DateTime result;
			if (DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture,
				DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result))
			{
				return result;
			}

			return default(DateTime);
		}

		/// <summary>
		/// A Unix time stamp as the time since DateTime's zero point, the timeline on which the
		/// callers build dates (new DateTime(span.Ticks)) and compare them with UtcNow.
		/// </summary>
		public static TimeSpan TimeSpanFromTimeStamp(int timeStamp)
		{
			return new DateTime(1970, 1, 1).AddSeconds(timeStamp) - DateTime.MinValue;
		}
		#endregion - Values -

		#region - Objects -
		public static T GetsReferenceType<T>(JSONNode node) where T : class
		{
			return IsValidNode(node) ? (T)ReadValue(typeof(T), node) : null;
		}

		public static T GetsReferenceType<T>(JSONNode node, string key, bool required = true) where T : class
		{
			return GetsReferenceType<T>(GetChildNode(node, key, required));
		}

		/// <summary>
		/// The items of the array itself, or of the array under the key; with an item key, each
		/// item is read from that child of the array's element.
		/// </summary>
		public static T[] GetsReferenceTypeArray<T>(JSONNode node) where T : class
		{
			if (!IsValidNode(node))
				return new T[0];

			JSONArray array = node.AsArray ?? new JSONArray();
			var result = new T[array.Count];
			for (int i = 0; i < array.Count; i++)
			{
				result[i] = GetsReferenceType<T>(array[i]);
			}

			return result;
		}

		public static T[] GetsReferenceTypeArray<T>(JSONNode node, string key) where T : class
		{
			return GetsReferenceTypeArray<T>(GetChildNode(node, key, false));
		}

		public static T[] GetsReferenceTypeArray<T>(JSONNode node, string key, string itemKey) where T : class
		{
			JSONNode[] items = GetsReferenceTypeArray<JSONNode>(node, key);
			var result = new T[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				result[i] = GetsReferenceType<T>(items[i], itemKey, false);
			}

			return result;
		}

		public static LeagueInfo DeserializeLeagueInfo(JSONNode node)
		{
			return GetsReferenceType<LeagueInfo>(node);
		}
		#endregion - Objects -

		#region - Private methods -
		private static object ReadValue(Type type, JSONNode node)
		{
			if (type == typeof(JSONNode))
				return node;
			if (type == typeof(string))
				return ReadJsonString(node, null);
			if (type.IsEnum)
				return ReadEnum(type, ReadJsonString(node));
			if (type == typeof(bool))
				return ReadJsonBool(node);
			if (type == typeof(DateTime))
				return ReadDateTime(node);
			if (type == typeof(TimeSpan))
				return TimeSpan.FromSeconds(node.AsDouble);
			if (type.IsPrimitive || type == typeof(decimal))
				return Convert.ChangeType(node.AsDouble, type, CultureInfo.InvariantCulture);
			if (type.IsArray)
				return ReadList(type.GetElementType(), node, true);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return ReadList(type.GetGenericArguments()[0], node, false);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
				return ReadDictionary(type, node);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IDictionary<,>))
				return ReadDictionary(typeof(Dictionary<,>).MakeGenericType(type.GetGenericArguments()), node);

			return ReadObject(type, node);
		}

		private static object ReadEnum(Type type, string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				string name = value.Replace("_", string.Empty);
				foreach (string member in Enum.GetNames(type))
				{
					if (string.Equals(member.Replace("_", string.Empty), name, StringComparison.OrdinalIgnoreCase))
						return Enum.Parse(type, member);
				}

				int number;
				if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
					return Enum.ToObject(type, number);
			}

			Array values = Enum.GetValues(type);
			return values.Length > 0 ? values.GetValue(0) : Activator.CreateInstance(type);
		}

		private static DateTime ReadDateTime(JSONNode node)
		{
			string text = ReadJsonString(node);
			DateTime result;
			if (DateTime.TryParseExact(text, cDateTimeFormat, CultureInfo.InvariantCulture,
				DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result))
			{
				return result;
			}

			long stamp;
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out stamp))
				return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(stamp);

			return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out result)
				? result : default(DateTime);
		}

		private static object ReadList(Type itemType, JSONNode node, bool asArray)
		{
			JSONArray array = node.AsArray ?? new JSONArray();
			IList list = asArray
				? (IList)Array.CreateInstance(itemType, array.Count)
				: (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
			for (int i = 0; i < array.Count; i++)
			{
				object item = IsValidNode(array[i]) ? ReadValue(itemType, array[i]) : null;
				if (asArray)
					list[i] = item;
				else
					list.Add(item);
			}

			return list;
		}

		private static object ReadDictionary(Type type, JSONNode node)
		{
			var dictionary = (IDictionary)Activator.CreateInstance(type);
			Type[] arguments = type.GetGenericArguments();
			var jsonObject = node as JSONClass;
			if (jsonObject != null)
			{
				foreach (KeyValuePair<string, JSONNode> pair in jsonObject)
				{
					dictionary[ReadValue(arguments[0], pair.Key)] = ReadValue(arguments[1], pair.Value);
				}
			}

			return dictionary;
		}

		private static object ReadObject(Type type, JSONNode node)
		{
			if (!(node is JSONClass))
				return null;

			object result = Activator.CreateInstance(type, true);
			foreach (MemberInfo member in type.GetMembers(BindingFlags.Instance | BindingFlags.Public))
			{
				var property = member as PropertyInfo;
				var field = member as FieldInfo;
				if (property != null && (property.GetSetMethod() == null || property.GetIndexParameters().Length > 0))
					continue;
				if (property == null && (field == null || field.IsInitOnly))
					continue;

				JSONNode child = node[char.ToLowerInvariant(member.Name[0]) + member.Name.Substring(1)];
				if (!IsValidNode(child))
					child = node[member.Name];
				if (!IsValidNode(child))
					continue;

				object value = ReadValue(property != null ? property.PropertyType : field.FieldType, child);
				if (property != null)
					property.SetValue(result, value, null);
				else
					field.SetValue(result, value);
			}

			return result;
		}
		#endregion - Private methods -
	}
}
