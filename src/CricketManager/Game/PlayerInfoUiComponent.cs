using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	/// <summary>
	/// Player info slot in list in overview screen.
	/// </summary>
	public class PlayerInfoUiComponent : IUIScrollingElement
	{
		#region Properties

		/// <summary>
		/// Canvas group of player info slot UI.
		/// </summary>
		public CanvasGroup UiCanvasGroup
		{
			get;
			private set;
		}

		/// <summary>
		/// Game object of player info slot UI.
		/// </summary>
		public GameObject UiGameObject
		{
			get;
			private set;
		}

		/// <summary>
		/// Transform of player info slot UI.
		/// </summary>
		public Transform UiTransform
		{
			get;
			private set;
		}

		/// <summary>
		/// Text component of player info slot UI to fill first name.
		/// </summary>
		public Text
			FirstName
		{
			get;
			private set;
		}

		/// <summary>
		/// Text component of player info slot UI to fill specialization.
		/// </summary>
		public Text
			Specialization
		{
			get;
			private set;
		}

		/// <summary>
		/// Text component of player info slot UI to fill rating.
		/// </summary>
		public Text
			Rating
		{
			get;
			private set;
		}

		/// <summary>
		/// Text component of player info slot UI to fill cost.
		/// </summary>
		public Text Cost
		{
			get;
			private set;
		}

		/// <summary>
		/// Image component of flag.
		/// </summary>
		public Image Flag
		{
			get;
			private set;
		}

		/// <summary>
		/// Scrolling element offset.
		/// </summary>
		public float Offset
		{
			get;
			set;
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor that initialize player info slot UI elements.
		/// </summary>
		/// <param name="buttonObject"> Parent game object. </param>
		public PlayerInfoUiComponent(GameObject buttonObject)
		{
			// The prefab must keep its children in a fixed order: 0 name, 1 rating, 2
			// specialization, 3 cost, 4 flag image.
			UiGameObject = buttonObject;

			// Null if the object has no CanvasGroup; nothing here checks.
			UiCanvasGroup = buttonObject.GetComponent<CanvasGroup>();
			UiTransform = buttonObject.transform;

			// Child order is read by index; reordering the prefab breaks these bindings.
			FirstName = buttonObject.transform.GetChild(0).GetComponent<Text>();
			Cost = buttonObject.transform.GetChild(3).GetComponent<Text>();
			Rating = buttonObject.transform.GetChild(1).GetComponent<Text>();
			Specialization = buttonObject.transform.GetChild(2).GetComponent<Text>();
			Flag = buttonObject.transform.GetChild(4).GetComponent<Image>();
		}
		#endregion
	}
}
