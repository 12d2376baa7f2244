/*
 * Declares text lookup by id with a formatting variant, a manager that adds a settable culture
 * plus reload and clear, and a separate volume contract.
 */
using System.Globalization;

namespace PrineFen.Foundation
{
	public interface ITextProvider
	{
		string GetText(string textId);
		string GetFormattedText(string formattedTextId, params object[] args);
	}

	public interface ILocalizationManager : ITextProvider
	{
		CultureInfo Culture { get; set; }
		void Reload();
		void Clear();
	}

	public interface IAudioManager
	{
		float MusicVolume { get; set; }
		float SoundVolume { get; set; }
	}
}
