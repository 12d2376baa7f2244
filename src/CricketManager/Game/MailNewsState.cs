/*
 * Mail news substate that stores the callbacks and root mail state from its MailCallbackData push
 * argument and runs the gift claim for its behaviour. TakeGift shows a splash screen and asks the
 * shop to receive the gift for a promo id. On success it tells the scene view and hides the
 * splash; on error it hides the splash and shows an error box.
 */
namespace CricketManager.Game
{
	using System;

	using PrineFen.Foundation;




	public class MailNewsState : CricketSubstate<MailNewsBehaviour>
	{
		public System.Action<bool> ShowNoMessageWindow { get; private set; }
		public Func<ELetterContentType, MailSectionImage> GetMailSectionImage { get; private set; }
		public Action<bool, bool> ShowClearAllMailButton { get; private set; }
		public MailRootState MailRootState { get; private set; }

		public void TakeGift(int promoId)
		{
            // Both result callbacks hide this splash, so either outcome closes it.
            SplashScreen.ShowSceneSplashScreen(string.Empty);
            UserGameDataController.Shop.ReceiveGiftByPromo(promoId, OnGiftReceived, OnGiftReceivingError);
		}

		protected override void OnPush(object[] args)
		{
			base.OnPush(args);

			var data = GetArgumentOfType<MailCallbackData>();

			ShowNoMessageWindow = data.ShowNoMessageWindow;
			ShowClearAllMailButton = data.ShowClearAllMailButton;
			GetMailSectionImage = data.GetMailSectionImage;

		    MailRootState = data.MailRootState;
		}

		private void OnGiftReceived(ServerApiData.ReceiveGift giftInfo)
		{
			SceneView.OnGiftReceived();
            SplashScreen.HideSceneSplashScreen();
		}

		private void OnGiftReceivingError(RequestErrorData errorData)
		{
            SplashScreen.HideSceneSplashScreen();
            AppTools.MessageBox(errorData.ErrorDescription, errorData.ErrorMessage, MessageTypeId.Error);
		}
	}
}
