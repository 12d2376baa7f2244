/*
 * Declares a named-value store with a setter and an out-parameter getter returning bool for each
 * of string, float, int and bool, plus presence check, removal and clearing.
 */
namespace PrineFen.Foundation
{
	/// <summary>
	/// Named values kept across runs of the application.
	/// </summary>
	public interface IUserSettings
	{
		void SetValue(string valueName, string value);
		void SetValue(string valueName, float value);
		void SetValue(string valueName, int value);
		void SetValue(string valueName, bool value);
		bool GetValue(string valueName, out string value);
		bool GetValue(string valueName, out float value);
		bool GetValue(string valueName, out int value);
		bool GetValue(string valueName, out bool value);
		bool HasValue(string valueName);
		void RemoveValue(string valueName);
		void Clear();
	}
}
