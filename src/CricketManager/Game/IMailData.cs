/*
 * Mail calls: read, delete and page through letters by category, clear a category, send feedback,
 * and list, inspect, answer and send transfer offers. As MailData shows, fetched letters are kept
 * per ELetterCategory in MailSectionInfos and waiting offers are kept in Offers. ClearMessageData
 * drops the cached letters locally, with no server call.
 */
using System;
using System.Collections.Generic;

namespace CricketManager.Game
{
    public interface IMailData
    {
        List<MailContactsItem> Offers { get; }

        Dictionary<ELetterCategory, MailSectionInfo> MailSectionInfos { get; }

        void SetMessageRead(int letterId,
                            Action<ServerApiData.SetMessageRead> onDataUpdated = null,
                            Action<RequestErrorData> onRequestFailed = null);

        void DeleteMessage(int letterId,
                           Action<ServerApiData.DeleteMessage> onDataUpdated = null,
                           Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// groupName asks for several categories at once. page and limit page the result, with 10
        /// letters per page by default. In MailData, update false drops all cached letters before
        /// the new page is filed.
        /// </summary>
        void GetMailMessages(ELetterCategory[] groupName, 
                             int page,
                             int limit = 10, 
                             bool update = true,
                             Action<ServerApiData.GetMailMessages> onDataUpdated = null, 
                             Action<RequestErrorData> onRequestFailed = null);

        void GetTransferOffers(Action<ServerApiData.GetTransferOffers> onDataUpdated = null,
                               Action<RequestErrorData> onRequestFailed = null);

        void GetTransferOfferDelails(int offerId,
                                     Action<ServerApiData.GetTransferOfferDelails> onDataUpdated = null,
                                     Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// MailData sends response as the lower-cased status name, e.g. Accepted as "accepted".
        /// </summary>
        void SendOfferResponse(int offerId,
                               ETransfersOfferStatus response,
                               Action<ServerApiData.SendOfferResponse> onDataUpdated = null,
                               Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// Buy and sell offers both carry a user id, a player id and a price; they differ in the
        /// response type.
        /// </summary>
        void SendTransferBuyOffer(int friendUserId,
                                  int friendPlayerId,
                                  int price,
                                  Action<ServerApiData.SendTransferBuyOffer> onDataUpdated = null,
                                  Action<RequestErrorData> onRequestFailed = null);

        void SendTransferSellOffer(int friendUserId,
                                   int playerId,
                                   int price,
                                   Action<ServerApiData.SendTransferSellOffer> onDataUpdated = null,
                                   Action<RequestErrorData> onRequestFailed = null);

        void ClearMessageData();

        void ClearMessages(ELetterCategory group,
                           Action<ServerApiData.ClearMessages> onDataUpdated = null,
                           Action<RequestErrorData> onRequestFailed = null);

        void SendFeedback(string text,
                          Action<ServerApiData.SendFeedback> onDataUpdated = null,
                          Action<RequestErrorData> onRequestFailed = null);
    }
}
