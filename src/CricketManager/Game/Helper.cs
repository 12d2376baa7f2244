/*
 * Provides two shared helpers through the static Helper class: one calls optional callbacks and
 * warns about null arguments, the other shortens UI Text with a three-dot ellipsis. Helper's
 * static constructor creates one of each, so all callers share the same instances.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class CallbackHelper
	{
		private const string cNullArgumentWarning = "Callback argument of type \"{0}\" is null";
		
		public void Invoke(System.Action callback)
		{
			if (callback != null)
			{
				callback();
			}
		}
		
		/// <summary>
		/// A null callback is skipped. Otherwise each argument is checked and the callback still
		/// runs when one is null, because the check only logs a warning.
		/// </summary>
		public void Invoke<T>(System.Action<T> callback, T arg)
		{
			if (callback != null)
			{
				CheckArgument(arg);
				callback(arg);
			}
		}
		
		public void Invoke<T0, T1>(System.Action<T0, T1> callback, T0 arg0, T1 arg1)
		{
			if (callback != null)
			{
				CheckArgument(arg0);
				CheckArgument(arg1);
				callback(arg0, arg1);
			}
		}
		
		public void Invoke<T0, T1, T2>(System.Action<T0, T1, T2> callback, T0 arg0, T1 arg1, T2 arg2)
		{
			if (callback != null)
			{
				CheckArgument(arg0);
				CheckArgument(arg1);
				CheckArgument(arg2);
				callback(arg0, arg1, arg2);
			}
		}

		private void CheckArgument<T>(T arg)
		{
			if (arg == null)
			{
				Debug.LogWarningFormat(cNullArgumentWarning, typeof(T).Name);
			}
		}
	}

	public class GuiHelper
	{
		private const string cDotSign = ".";
		private const string cEllipsisSign = "...";
		
		public void SetTextWithEllipsisByPreferredWith(Text guiText, string text)
		{
			guiText.text = text;
			
			ApplyEllipsisByPreferredWith(guiText);
		}
		
		/// <summary>
		/// Estimates a per-character width and trims enough characters to cover the overflow plus
		/// the ellipsis width. Example: 11 characters, preferred width 220, rect width 150 and dot
		/// width 5 give a start of 235 and a character width of 220/10 = 22. Four steps reach 147,
		/// so the text keeps 10 - 4 = 6 characters plus the ellipsis.
		/// </summary>
		public void ApplyEllipsisByPreferredWith(Text guiText)
		{
			if (guiText.preferredWidth > guiText.rectTransform.rect.width)
			{
				float availableWidth = guiText.rectTransform.rect.width;
				float ellipsisSize = GetPreferredWidth(guiText, cDotSign) * cEllipsisSign.Length;
				float currentPreferredWidth = guiText.preferredWidth + ellipsisSize;

				char[] symbols = guiText.text.ToCharArray();

				int lastCharacter = Mathf.Clamp(symbols.Length - 1, 0, int.MaxValue);
				int characterSize = (int)guiText.preferredWidth / Mathf.Clamp(symbols.Length - 1, 1, int.MaxValue);
				int removedCharactes = 0;

				while (currentPreferredWidth > availableWidth)
				{
					currentPreferredWidth -= characterSize;

					lastCharacter--;
					removedCharactes++;
				}
				
				lastCharacter = Mathf.Clamp(symbols.Length - 1, 0, int.MaxValue);

				guiText.text = guiText.text.Substring(0, Mathf.Clamp(lastCharacter - removedCharactes, 0, guiText.text.Length - 1)) + cEllipsisSign;
			}
		}
		
		/// <summary>
		/// The result is exactly characterLimit long: a 15-character text with a limit of 10 keeps
		/// 7 characters plus the ellipsis.
		/// </summary>
		public void ApplyEllipsisByCharacterLimit(Text guiText, int characterLimit)
		{
			if (guiText.text.Length > characterLimit)
			{
				guiText.text = guiText.text.Substring(0, characterLimit - cEllipsisSign.Length) + cEllipsisSign;
			}
		}
		
		public float GetPreferredWidth(Text guiText, string str)
		{
			// Measures str with this Text's cached layout generator and its generation settings at
			// zero extents.
			TextGenerator textGenerator = guiText.cachedTextGeneratorForLayout;
			TextGenerationSettings settings = guiText.GetGenerationSettings(Vector2.zero);

			return textGenerator.GetPreferredWidth(str, settings);
		}
	}

	public static class Helper
	{
		public static GuiHelper Gui { get; private set; }
		public static CallbackHelper Callback { get; private set; }

		static Helper()
		{
			Gui = new GuiHelper();
			Callback = new CallbackHelper();
		}
	}
}
