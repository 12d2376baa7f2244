using Cricket.Messaging;
using PrineFen.Foundation.Unity;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	/// <summary>
	/// Represents shop item prefab data.
	/// </summary>
	public class ShopItem : IUIScrollingElement
	{
		/// <summary>
		/// Copies all values from the data struct; later changes to the struct do not reach this
		/// item.
		/// </summary>
		public ShopItem(ShopItemData shopItemData)
		{
			RealMoneyCost = shopItemData.RealMoneyCost;
			RawCurrencyAmount = shopItemData.RawCurrencyAmount;
			BonusCurrencyAmount = shopItemData.BonusCurrencyAmount;
			UiCanvasGroup = shopItemData.UiCanvasGroup;
			UiGameObject = shopItemData.UiGameObject;
			UiTransform = shopItemData.UiTransform;
			Offset = shopItemData.Offset;
		}

		/// <summary>
		/// Real currency cost.
		/// </summary>
		public float RealMoneyCost
		{
			get;
			private set;
		}

		/// <summary>
		/// Raw currency amount.
		/// </summary>
		public int RawCurrencyAmount
		{
			get;
			private set;
		}

		/// <summary>
		/// Bonus currency amount.
		/// </summary>
		public int BonusCurrencyAmount
		{
			get;
			private set;
		}

		/// <summary>
		/// Element Canvas group.
		/// </summary>
		public CanvasGroup UiCanvasGroup
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets element game object.
		/// </summary>
		public GameObject UiGameObject
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets element transform.
		/// </summary>
		public Transform UiTransform
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets shop element offset.
		/// </summary>
		public float Offset
		{
			get;
			set;
		}

		/// <summary>
		/// Value type used to build a ShopItem; a copy is passed to the constructor.
		/// </summary>
		public struct ShopItemData
		{
			/// <summary>
			/// Real currency cost.
			/// </summary>
			public float RealMoneyCost
			{
				get;
				set;
			}

			/// <summary>
			/// Raw currency amount.
			/// </summary>
			public int RawCurrencyAmount
			{
				get;
				set;
			}

			/// <summary>
			/// Bonus currency amount.
			/// </summary>
			public int BonusCurrencyAmount
			{
				get;
				set;
			}

			/// <summary>
			/// Element Canvas group.
			/// </summary>
			public CanvasGroup UiCanvasGroup
			{
				get;
				set;
			}

			/// <summary>
			/// Gets element game object.
			/// </summary>
			public GameObject UiGameObject
			{
				get;
				set;
			}

			/// <summary>
			/// Gets element transform.
			/// </summary>
			public Transform UiTransform
			{
				get;
				set;
			}

			/// <summary>
			/// Gets or sets shop element offset.
			/// </summary>
			public float Offset
			{
				get;
				set;
			}
		}
	}
}
