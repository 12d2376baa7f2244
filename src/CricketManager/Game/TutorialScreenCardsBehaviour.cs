/*
 * Runs the tutorial's card-reveal sequence. At scene start it fades in the background and requests
 * 24 particle textures; when the 24th load callback arrives it starts one coroutine. That
 * coroutine fills the cards with the bought players' avatars and names, plays the effects, and
 * then animates the cards in stages: deck, grid, flip, pitch, and finally the buttons with a
 * bouncing arrow. ShowCards sets one flag per call, which the coroutine polls to release or
 * shorten its stages. Every member goes through the parent substate fetched in OnSceneEnabled, so
 * that call must come before ProcessSceneStart.
 */
namespace CricketManager.Game
{
	using System;
	using System.Collections;

	using UnityEngine;
	using UnityEngine.UI;

	public class TutorialScreenCardsBehaviour : CricketSceneBehaviour
	{
		#region constants

		private const float cAnimationTime = 0.3f;
		private const float cFadeAmount = 0.3f;
		private const float cArrowMovementTime = 0.7f;
		private const float cArrowMovementOffset = 0.05f;
		private const string cParticleImageAssetName = "particle_black_{0}";
		private const string cTextureAchievementAssetsPath = "texture/achievement";
		private const string cAchievementImageFormat = "D4";
		private const int cImagesCount = 24;

		#endregion

		#region inspector variables

		[SerializeField] private GameObject _backGround;
		[SerializeField] private SpriteLoopAnimator _effect;
		[SerializeField] private SpriteLoopAnimator _effect2;
		[SerializeField] private SpriteLoopAnimator _effect3;
		[SerializeField] private Transform _glowEffect;

		[SerializeField] private GameObject _deck;
		[SerializeField] private CardMover[] _cards;

		[SerializeField] private Transform[] _pitchPositions;
		[SerializeField] private GameObject _pitch;

		[SerializeField] private GameObject _trainingButton;
		[SerializeField] private GameObject _arrow;

		[SerializeField] private GameObject _skipButton;
		[SerializeField] private GameObject _skipPanel;
		[SerializeField] private GameObject _fadePanel;

		[SerializeField] private GameObject _tapLabel;

		#endregion

		#region private variables

		private readonly WaitForSeconds _glowEffectRotationRelay = new WaitForSeconds(0.02f);
		private readonly WaitForSeconds _arrowMovementDelay = new WaitForSeconds(1.4f);

		private readonly Vector3 _glowEffectRotationVector = new Vector3(0.0f, 0.0f, 1.0f);
		private readonly Vector2 _pitchScale = new Vector2(0.58f, 0.58f);
		/// <summary>
		/// Each entry packs a card index in x, the second MoveObject coordinate in y and the first
		/// in z, so (9, 0.5, 0.9) sends card 9 to (0.9, 0.5); indices 0–14 each appear once, so
		/// _cards must not hold more than 15 cards.
		/// </summary>
		private readonly Vector3[] _cardOrder =
		{
			new Vector3(0, 0.83f, 0.1f), new Vector3(1, 0.83f, 0.3f), new Vector3(2, 0.83f, 0.5f), new Vector3(3, 0.83f, 0.7f), new Vector3(4, 0.83f, 0.9f),
			new Vector3(9, 0.5f, 0.9f),
			new Vector3(14, 0.167f, 0.9f), new Vector3(13, 0.167f, 0.7f), new Vector3(12, 0.167f, 0.5f), new Vector3(11, 0.167f, 0.3f), new Vector3(10, 0.167f, 0.1f),
			new Vector3(5, 0.5f, 0.1f), new Vector3(6, 0.5f, 0.3f), new Vector3(8, 0.5f, 0.7f), new Vector3(7, 0.5f, 0.5f)
		};
		/// <summary>
		/// Order in which cards fly onto the pitch; each value indexes both _cards and
		/// _pitchPositions, so card 9 lands last on slot 9.
		/// </summary>
		private readonly int[] _fieldOrder =
		{
			10, 11, 12, 13, 14,
			05, 06, 07, 08, 00, 01, 02, 03, 04, 09
		};

		private TutorialScreenCardsState _parentSubState;
		/// <summary>
		/// These four flags only ever go from false to true; ShowCards sets the first unset one and
		/// the coroutine reads them at stage boundaries.
		/// </summary>
		private bool _showCards;
		private bool _skipCardMovement;
		private bool _skipCardRotation;
		private bool _skipCardFielding;
		private int _avatarCount;
		private Sprite[] _fxSprites;
		/// <summary>
		/// Counts texture callbacks, not successful loads; it is reset before requesting and again
		/// once it reaches 24.
		/// </summary>
		private int _loadedImagesCount;

		#endregion

		#region UI Event Handlers

		/// <summary>
		/// The panel is activated before fading so the fade is visible both ways; hiding fades to 0
		/// and deactivates it in the completion callback, while showing fades to 0.3.
		/// </summary>
		public void OnSkipClicked(bool show)
		{
			_parentSubState.SoundController.PlayButtonClickSound();

			_fadePanel.SetActive(true);
			_parentSubState.UiAnimationControllerV2.FadeObject(_fadePanel, cAnimationTime, show ? cFadeAmount : 0.0f, () =>
			{
				_fadePanel.SetActive(show);
			});
			_parentSubState.UiAnimationControllerV2.ScaleObject(_skipPanel, cAnimationTime, show);
		}

		/// <summary>
		/// The state switch waits on the splash-screen callback, not on the save, which is given no
		/// callback.
		/// </summary>
		public void SkipTutorial()
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			_parentSubState.SplashScreen.ShowLevelSplashScreen(() =>
			{
				_parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<SplashScreenState>();
			});
			_parentSubState.UserGameDataController.User.SaveTutorialState(ETutorialState.None, null);
		}

		/// <summary>
		/// Both branches end by refreshing the connection and switching to SplashScreenState;
		/// skipping saves through SkipTutorialState without buying and passes false as the second
		/// switch argument, while finishing buys first and passes true.
		/// </summary>
		public void ProceedToTraining()
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			_parentSubState.SplashScreen.ShowLevelSplashScreen();

			if (_parentSubState.IsSkipingTutorial)
			{
				_parentSubState.UserGameDataController.User.SkipTutorialState
				(
					ETutorialState.None, state =>
					{
						_parentSubState.WebSocketConnection.RefreshController();
						_parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<SplashScreenState>(false, false);
					}
				);
			}
			else
			{
				OnFinishTutorial();
			}
		}

		/// <summary>
		/// Strictly chained: the tutorial state is saved only inside the purchase callback, and the
		/// switch only inside the save callback; an empty BoughtPlayers sends an empty id array.
		/// </summary>
		private void OnFinishTutorial()
		{
			int[] marketPlayerIds = new int[_parentSubState.BoughtPlayers.Length];

			for (int i = 0; i < _parentSubState.BoughtPlayers.Length; i++)
			{
				marketPlayerIds[i] = _parentSubState.BoughtPlayers[i].PlayerId;
			}

			_parentSubState.UserGameDataController.Team.BuyMarketPlayers
			(
				marketPlayerIds, marketPlayers =>
				{
					_parentSubState.UserGameDataController.User.SaveTutorialState
					(
						ETutorialState.None, state =>
						{
							_parentSubState.WebSocketConnection.RefreshController();
							_parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<SplashScreenState>(false, true);
						}
					);
				}
			);
		}

		/// <summary>
		/// With no wait, the first tap releases stage one, the second skips card movement, the
		/// third skips flips and the pause, and the fourth sets _skipCardFielding. Because the
		/// coroutine sets _skipCardMovement itself after the moves, a user who taps once and waits
		/// will skip rotation with the next tap. Taps after all four only play the click.
		/// </summary>
		public void ShowCards()
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			if (!_showCards)
			{
				_showCards = true;
				return;
			}

			if (!_skipCardMovement)
			{
				_skipCardMovement = true;
				return;
			}

			if (!_skipCardRotation)
			{
				_skipCardRotation = true;
				return;
			}

			if (!_skipCardFielding)
			{
				_skipCardFielding = true;
			}
		}

		#endregion

		#region public override methods

		public override void OnSceneEnabled()
		{
			base.OnSceneEnabled();

			// Every other member reads through _parentSubState, so it must be set here before the
			// scene starts.
			_parentSubState = GetParentState<TutorialScreenCardsState>();
			_parentSubState.WebSocketConnection.RefreshToken();
		}

		protected override void ProcessSceneStart(Action callback)
		{
			base.ProcessSceneStart(callback);

			_parentSubState.UiAnimationControllerV2.FadeObject(_parentSubState.GetBackgroundImage.gameObject, cAnimationTime, 1.0f);
			_loadedImagesCount = 0;
			GetLoadingImages();
		}

		#endregion

		#region private methods

		private void GetLoadingImages()
		{
			_fxSprites = new Sprite[cImagesCount];

			for (int i = 0; i < _fxSprites.Length; i++)
			{
				// Copied so each callback writes its own slot, whatever order the loads finish in.
				int index = i;
				// D4 pads the 1-based index, so i = 0 gives "particle_black_0001" and i = 23 gives
				// "particle_black_0024".
				string assetName = string.Format(cParticleImageAssetName, (index + 1).ToString(cAchievementImageFormat));
				_parentSubState.ResourcesManager.GetAsset<Texture2D>
				(
					cTextureAchievementAssetsPath, assetName, texture =>
					{
						OnTextureLoaded(index, texture);
					}
				);
			}
		}

		private void OnTextureLoaded(int index, Texture2D texture)
		{
			_loadedImagesCount++;

			if (_loadedImagesCount >= cImagesCount)
			{
				// The coroutine starts before this texture's sprite is stored, but it runs only up
				// to its first yield, which comes before _fxSprites is read, so the last sprite is
				// in place in time.
				StartCoroutine(StartCardTutorial());
				_loadedImagesCount = 0;
			}

			_fxSprites[index] = _parentSubState.UserGameDataController.CreateSpriteFromTexture(texture);
		}

		private IEnumerator StartCardTutorial()
		{
			{
				// Cards beyond BoughtPlayers.Length keep their scene contents; avatars arrive
				// asynchronously, so cardIndex is captured per card.
				int i = 0;
				while (i < _cards.Length)
				{
					if (_parentSubState.BoughtPlayers.Length > i)
					{
						int cardIndex = i;
						_parentSubState.UserGameDataController.GetSprite
						(
							_parentSubState.BoughtPlayers[i].AvatarPath,
							(s, sprite) =>
							{
								_cards[cardIndex].Avatar.sprite = sprite;
							}
						);

						Helper.Gui.SetTextWithEllipsisByPreferredWith(_cards[i].Name, _parentSubState.BoughtPlayers[i].ShortName);
					}
					i++;
				}
			}

			// The three effects start 0.25 s apart, with the deck, glow and tap label shown
			// alongside the second.
			yield return new WaitForSeconds(0.25f);

			_effect.StartAnimation(_fxSprites, false, cFadeAmount / 10, null);

			yield return new WaitForSeconds(0.25f);

			_parentSubState.UiAnimationControllerV2.ScaleObject(_tapLabel, cAnimationTime, true);
			_effect2.StartAnimation(_fxSprites, false, cFadeAmount / 10, null);
			_parentSubState.UiAnimationControllerV2.ScaleObject(_deck, cAnimationTime, 2 * Vector3.one);
			_parentSubState.UiAnimationControllerV2.ScaleObject(_glowEffect.gameObject, cAnimationTime, true);
			StartCoroutine(RotateGlowEffect());

			yield return new WaitForSeconds(0.25f);

			_effect3.StartAnimation(_fxSprites, false, cFadeAmount / 10, null);
			// First stage is for getting tutorial cards.
			while (!_showCards)
			{
				yield return null;
			}

			_parentSubState.UiAnimationControllerV2.ScaleObject(_deck, cAnimationTime, true);
			_parentSubState.UiAnimationControllerV2.ScaleObject(_tapLabel, cAnimationTime, false);
			_parentSubState.UiAnimationControllerV2.ScaleObject
			(
				_glowEffect.gameObject, cAnimationTime, false, false, () =>
				{
					_glowEffect.gameObject.SetActive(false);
				}
			);

			yield return new WaitForSeconds(cAnimationTime);

			// Second stage is for shifting of tutorial cards.

			{
				int i = 0;
				while (i < _cards.Length)
				{
					// If skipped mid-loop, all 15 moves are reissued with zero duration, including
					// cards already moving, and the loop ends; otherwise a new card starts every
					// 0.1 s (0.3 / 3).
					if (_skipCardMovement)
					{
						for (int j = 0; j < _cards.Length; j++)
						{
							_parentSubState.UiAnimationControllerV2.MoveObject
							(
								_cards[Mathf.RoundToInt(_cardOrder[j].x)].gameObject, 0.0f, _cardOrder[j].z, _cardOrder[j].y
							);
						}
						break;
					}

					_parentSubState.UiAnimationControllerV2.MoveObject
					(
						_cards[Mathf.RoundToInt(_cardOrder[i].x)].gameObject, cAnimationTime, _cardOrder[i].z, _cardOrder[i].y
					);

					yield return new WaitForSeconds(cAnimationTime / 3.0f);
					i++;
				}
			}

			// Set here so that a later tap skips rotation rather than movement.
			_skipCardMovement = true;
			// Third stage is for opening tutorial cards 1 by 1.

			{
				int i = 0;
				while (i < _cards.Length)
				{
					// The flip starts before the skip check; on skip, every card is forced to the
					// end value 1 and its BackSide is shown.
					StartCoroutine(OpenCard(_cards[i]));
					if (_skipCardRotation)
					{
						for (int j = 0; j < _cards.Length; j++)
						{
							_cards[j].ProcessUpdate(1.0f);
							_cards[j].BackSide.SetActive(true);
						}
						break;
					}

					yield return new WaitForSeconds(cAnimationTime / 3.0f);
					i++;
				}
			}

			// Stall before animation jump forward
			float timer = 0.0f;
			// The 3-second pause ends early once rotation is skipped.
			while (timer < 3.0f && !_skipCardRotation)
			{
				timer += Time.deltaTime;
				yield return null;
			}

			// Fourth stage is for fielding tutorial cards.
			_parentSubState.UiAnimationControllerV2.FadeObject(_pitch, cAnimationTime, 1.0f);

			yield return new WaitForSeconds(cAnimationTime);

			{
				int i = 0;
				while (i < _cards.Length)
				{
					// Cards start every 0.05 s and each takes 0.6 s to shadow, shrink and move
					// onto its pitch slot.
					int index = _fieldOrder[i];
					Vector2 pos = _parentSubState.UiAnimationControllerV2.GetObjectPosition(_pitchPositions[index].gameObject);

					_parentSubState.UiAnimationControllerV2.FadeObject(_cards[index].Shadow, cAnimationTime * 2, cFadeAmount);
					_parentSubState.UiAnimationControllerV2.ScaleObject(_cards[index].gameObject, cAnimationTime * 2, _pitchScale);
					_parentSubState.UiAnimationControllerV2.MoveObject(_cards[index].gameObject, cAnimationTime * 2, pos.x, pos.y);

					yield return new WaitForSeconds(cArrowMovementOffset);
					i++;
				}
			}

			// Fifth stage is for showing tutorial proceed button and bouncing arrow.
			yield return new WaitForSeconds(cAnimationTime * 5.0f / 3.0f);

			_parentSubState.UiAnimationControllerV2.ScaleObject(_skipButton, cAnimationTime, true);
			_parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationTime, true, _trainingButton, _arrow);

			Vector2 arrowPos = _parentSubState.UiAnimationControllerV2.GetObjectPosition(_arrow);
			// The arrow rises 0.05 over 0.7 s and returns over 0.7 s, restarted every 1.4 s; this
			// loop never exits on its own.
			while (true)
			{
				_parentSubState.UiAnimationControllerV2.MoveObject
				(
					_arrow, cArrowMovementTime, arrowPos.x, arrowPos.y + cArrowMovementOffset, () =>
					{
						_parentSubState.UiAnimationControllerV2.MoveObject(_arrow, cArrowMovementTime, arrowPos.x, arrowPos.y);
					}
				);
				yield return _arrowMovementDelay;
			}
		}

		private IEnumerator RotateGlowEffect()
		{
			// Turns 1 degree about z every 0.02 s, about 50 degrees a second, with no end
			// condition.
			Quaternion rotation = Quaternion.Euler(_glowEffectRotationVector);
			while (true)
			{
				_glowEffect.localRotation *= rotation;
				yield return _glowEffectRotationRelay;
			}
		}

		/// <summary>
		/// Calls ProcessUpdate with ±0.05 every 0.01 s while Rotator is still short of 1 (raising)
		/// or above 0 (lowering), then once more with ±1.
		/// </summary>
		private static IEnumerator OpenCard(CardMover card, bool raise = true)
		{
			WaitForSeconds waitTime = new WaitForSeconds(0.01f);
			int modifier = raise ? 1 : -1;

			while (raise ? card.Rotator < 1.0f : card.Rotator > 0.0f)
			{
				card.ProcessUpdate(cArrowMovementOffset * modifier);
				yield return waitTime;
			}

			card.ProcessUpdate(modifier);
		}

		#endregion
	}
}
