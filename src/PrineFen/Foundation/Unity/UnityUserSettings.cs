/*
 * User settings service backed by Unity PlayerPrefs. Typed setters store values by name, and typed
 * getters report whether the name exists, giving a default value when it does not. Booleans are
 * stored as the ints 1 or 0 and read back as true for any nonzero int.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	internal sealed class UnityUserSettings : UnityServiceManager, IUserSettings
	{
		#region IUserSettings

		public void SetValue(string valueName, string value)
		{
			PlayerPrefs.SetString(valueName, value);
		}

		public void SetValue(string valueName, float value)
		{
			PlayerPrefs.SetFloat(valueName, value);
		}

		public void SetValue(string valueName, int value)
		{
			PlayerPrefs.SetInt(valueName, value);
		}

		public void SetValue(string valueName, bool value)
		{
			PlayerPrefs.SetInt(valueName, value ? 1 : 0);
		}

		public bool GetValue(string valueName, out string value)
		{
			if (PlayerPrefs.HasKey(valueName))
			{
				// HasKey checks only the name, not the type that was stored, so true is returned
				// even when the key was saved through a different setter.
				value = PlayerPrefs.GetString(valueName);
				return true;
			}

			value = string.Empty;

			return false;
		}

		public bool GetValue(string valueName, out float value)
		{
			if (PlayerPrefs.HasKey(valueName))
			{
				value = PlayerPrefs.GetFloat(valueName);
				return true;
			}

			value = 0;

			return false;
		}

		public bool GetValue(string valueName, out int value)
		{
			if (PlayerPrefs.HasKey(valueName))
			{
				value = PlayerPrefs.GetInt(valueName);
				return true;
			}

			value = 0;

			return false;
		}

		public bool GetValue(string valueName, out bool value)
		{
			if (PlayerPrefs.HasKey(valueName))
			{
				int actualValue = PlayerPrefs.GetInt(valueName);

				value = actualValue != 0;
				return true;
			}

			value = false;

			return false;
		}

		public bool HasValue(string valueName)
		{
			return PlayerPrefs.HasKey(valueName);
		}

		public void RemoveValue(string valueName)
		{
			PlayerPrefs.DeleteKey(valueName);
		}

		public void Clear()
		{
			// This removes every PlayerPrefs key, including keys not written through this class.
			PlayerPrefs.DeleteAll();
		}

		#endregion
		#region IServiceManager

		public override string Name { get { return "UserSettings"; } }

		#endregion
	}
}
