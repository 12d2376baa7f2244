/*
 * Applies Unity quality levels. Initialize keeps the settings object and loads it from storage.
 * LoadGraphicLevel applies the stored CurrentGraphicLevel as a quality index. SetGraphicLevel
 * applies a raw index without storing it.
 */
using UnityEngine;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
	public class GraphicController : UnityServiceManager, IGraphicController 
	{

		#region Variables

		IApplicationSettings _applicationSettings;

		#endregion

		#region Methods

		public void Initialize(IApplicationSettings applicationSettings)
		{
			_applicationSettings = applicationSettings;

			_applicationSettings.LoadSettings();
		}

		public void SetGraphicLevel(int graphicLevel)
		{
			QualitySettings.SetQualityLevel(graphicLevel);
		}

		public void LoadGraphicLevel()
		{
			int graphicLevel = (int)_applicationSettings.CurrentGraphicLevel;
			QualitySettings.SetQualityLevel(graphicLevel);
		}

		#endregion

	}
}
