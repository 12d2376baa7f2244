/*
 * Mail section of the user data controller. Every request except GetMailMessages turns its ints
 * and enums into string ServerApiArguments and goes through SendRequest; some wrap the callback to
 * update local state before the caller sees the response. GetMailMessages runs its own coroutine
 * on the root Behaviour and files the returned letters by category into _letterData through
 * SortMail. _letterData holds one MailSectionInfo per category, created once in the constructor,
 * and Offers keeps the latest waiting offers in the root's user data store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation.Unity;
using SimpleJSON;
using UnityEngine;

namespace CricketManager.Game
{
    public class MailData : DataControllerSection, IMailData
    {
        /// <summary>
        /// Default page size, equal to the IMailData default of 10, so calls through either type
        /// page alike.
        /// </summary>
        private const int cDefaultPageLimit = 10;

        /// <summary>
        /// One MailSectionInfo per category from SetupLetterData. SortMail and ClearMessages index
        /// it directly, so a category not listed there throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ELetterCategory, MailSectionInfo> _letterData = new Dictionary<ELetterCategory, MailSectionInfo>();

        /// <summary>
        /// Categories of the latest mail response; SortMail makes message lists for these before
        /// adding letters.
        /// </summary>
        private ELetterCategory[] _lettersToUpdate;

        /// <summary>
        /// Kept in the root controller's user data, keyed by the list type rather than held in a
        /// field; GetTransferOffers replaces it with a new list on each response.
        /// </summary>
        public List<MailContactsItem> Offers
        {
            get { return DataControllerRoot.GetUserData<List<MailContactsItem>>(); }
            set { DataControllerRoot.AddUserData(value); }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so caller changes reach SortMail and
        /// ClearMessages.
        /// </summary>
        public Dictionary<ELetterCategory, MailSectionInfo> MailSectionInfos
        {
            get { return _letterData; }
        }

        internal enum ETransfersOfferRecipient
        {
            From,
            To
        }

        public MailData(UserGameDataController controllerBase, IServerApi serverApi) :
            base(controllerBase, serverApi)
        {
            SetupLetterData();
        }

        public void SetMessageRead(int letterId,
                                   Action<ServerApiData.SetMessageRead> onDataUpdated = null,
                                   Action<RequestErrorData> onRequestFailed = null)
        {
            // Arguments are name/value strings, so ids go as decimal text, e.g. 42 as "42".
            IServerApiArgument arg = new ServerApiArgument("messageId", Convert.ToString(letterId));

            SendRequest<ServerApiData.SetMessageRead>(onDataUpdated, onRequestFailed, arg);
        }

        public void DeleteMessage(int letterId,
                                  Action<ServerApiData.DeleteMessage> onDataUpdated = null,
                                  Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument arg = new ServerApiArgument("messageId", Convert.ToString(letterId));

            SendRequest<ServerApiData.DeleteMessage>(onDataUpdated, onRequestFailed, arg);
        }

        public void GetMailMessages(ELetterCategory[] groupName, 
                                    int page,
                                    int limit = cDefaultPageLimit,
                                    bool update = true,
                                    Action<ServerApiData.GetMailMessages> onDataUpdated = null, 
                                    Action<RequestErrorData> onRequestFailed = null)
        {
            // Wraps the caller's callback so letters are filed into _letterData before the caller
            // sees the response.
            Action<ServerApiData.GetMailMessages> callback = messages =>
            {
                // Set when this call's response arrives, so SortMail sees the categories of this
                // call even when another call went out before the response.
                _lettersToUpdate = groupName;
                SortMail(messages, update);

                DataControllerRoot.ProcessCallback(onDataUpdated, messages);
            };

            // Runs as a coroutine on the root Behaviour; Unity will not start a coroutine on an
            // inactive object.
            DataControllerRoot.Behaviour.StartCoroutine(ProcessGetMailMessages(groupName, page, limit, callback,
                onRequestFailed));
        }

        public void GetTransferOffers(Action<ServerApiData.GetTransferOffers> onDataUpdated = null, 
                                      Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument arg =
                new ServerApiArgument("status", ETransfersOfferStatus.Waiting.ToString().ToLower());

            // Sent as offerSendDirection "to", alongside the "waiting" status filter.
            IServerApiArgument arg2 = new ServerApiArgument("offerSendDirection",
                    ETransfersOfferRecipient.To.ToString().ToLower());

            Action<ServerApiData.GetTransferOffers> callback = offers =>
            {
                // Copies the response into a new list before storing it. The response must carry a
                // non-null Offers, since the List constructor throws on null.
                Offers = new List<MailContactsItem>(offers.Offers);
                DataControllerRoot.ProcessCallback(onDataUpdated, offers);
            };

            SendRequest(callback, onRequestFailed, arg, arg2);
        }

        public void GetTransferOfferDelails(int offerId,
                                            Action<ServerApiData.GetTransferOfferDelails> onDataUpdated = null,
                                            Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument arg = new ServerApiArgument("playerTransferOfferId", Convert.ToString(offerId));

            SendRequest(onDataUpdated, onRequestFailed, arg);
        }

        public void SendOfferResponse(int offerId,
                                      ETransfersOfferStatus response,
                                      Action<ServerApiData.SendOfferResponse> onDataUpdated = null,
                                      Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument arg = new ServerApiArgument("playerTransferOfferId", Convert.ToString(offerId));

            IServerApiArgument arg2 = new ServerApiArgument("status", response.ToString().ToLower());

            SendRequest(onDataUpdated, onRequestFailed, arg, arg2);
        }

        public void SendFeedback(string text,
                                 Action<ServerApiData.SendFeedback> onDataUpdated = null,
                                 Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument arg = new ServerApiArgument("text", text);

            SendRequest(onDataUpdated, onRequestFailed, arg);
        }

        public void SendTransferBuyOffer(int friendUserId,
                                         int friendPlayerId,
                                         int price,
                                         Action<ServerApiData.SendTransferBuyOffer> onDataUpdated = null,
                                         Action<RequestErrorData> onRequestFailed = null)
        {
            // Buy and sell offers send the same keys userId, playerId and cost; the price goes as
            // text, e.g. 500 as "500".
            IServerApiArgument arg = new ServerApiArgument("userId", Convert.ToString(friendUserId));

            IServerApiArgument arg2 = new ServerApiArgument("playerId", Convert.ToString(friendPlayerId));

            IServerApiArgument arg3 = new ServerApiArgument("cost", Convert.ToString(price));

            SendRequest(onDataUpdated, onRequestFailed, arg, arg2,arg3);
        }

        public void SendTransferSellOffer(int friendUserId,
                                          int playerId,
                                          int price,
                                          Action<ServerApiData.SendTransferSellOffer> onDataUpdated = null,
                                          Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument arg = new ServerApiArgument("userId", Convert.ToString(friendUserId));

            IServerApiArgument arg2 = new ServerApiArgument("playerId", Convert.ToString(playerId));

            IServerApiArgument arg3 = new ServerApiArgument("cost", Convert.ToString(price));

            SendRequest(onDataUpdated, onRequestFailed, arg, arg2, arg3);
        }

        /// <summary>
        /// Sets every category's list to null rather than emptying it. Only the categories SortMail
        /// is later told to update get a fresh list; the rest stay null.
        /// </summary>
        public void ClearMessageData()
        {
            foreach (ELetterCategory letter in _letterData.Keys)
            {
                _letterData[letter].Messages = null;
            }
        }

        public void ClearMessages(ELetterCategory group,
                                  Action<ServerApiData.ClearMessages> onDataUpdated = null,
                                  Action<RequestErrorData> onRequestFailed = null)
        {
            // Runs only after the server confirms. The local list is emptied and then set to null,
            // so the next fetch for this group starts a new list.
            Action<ServerApiData.ClearMessages> callback = data =>
            {
                if (_letterData[group].Messages != null)
                {
                    _letterData[group].Messages.Clear();
                }

                _letterData[group].Messages = null;

                Helper.Callback.Invoke(onDataUpdated, data);
            };

            IServerApiArgument arg = new ServerApiArgument("groupName", group.ToString().ToLower());

            SendRequest(callback, onRequestFailed, arg);
        }

        /// <summary>
        /// Files one page of letters into their category lists: update true appends to the cached
        /// letters, update false replaces all of them.
        /// </summary>
        private void SortMail(ServerApiData.GetMailMessages data, bool update)
        {
            if (!update)
            {
                ClearMessageData();
            }

            // Ensures a list exists for each requested category, so its letters can be added even
            // right after a clear.
            for (int i = 0; i < _lettersToUpdate.Length; i++)
            {
                if (_letterData[_lettersToUpdate[i]].Messages == null)
                {
                    _letterData[_lettersToUpdate[i]].Messages = new List<LetterData>();
                }
            }

            // Each letter goes to the list of its own Type, so every letter in the response must
            // belong to a category that has a list; otherwise Messages is null and Add throws
            // NullReferenceException. Example: after update false with groupName holding only
            // Team, a News letter in the response would throw.
            foreach (LetterData message in data.Letters)
            {
                _letterData[message.Type].Messages.Add(message);
                // The page meta info is written to each category that got a letter here;
                // categories with no letter on this page keep their older meta info.
                _letterData[message.Type].MailsMetaInfo = data.MetaInfo;
            }
        }

        /// <summary>
        /// Sends the request with the root's Token and waits for it. On success it calls the
        /// success callback with the data; on failure it calls ProcessRequestError with the failure
        /// callback.
        /// </summary>
        private IEnumerator ProcessGetMailMessages(ELetterCategory[] groupName, int page, int limit, Action<ServerApiData.GetMailMessages> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            IServerDataRequest<ServerApiData.GetMailMessages> request = ServerApi.GetMailMessages(DataControllerRoot.Token, page, limit, groupName);

            yield return request.Execute();

            if (request.IsCompetedSuccessfully)
            {
                DataControllerRoot.ProcessCallback(onDataUpdated, request.Data);
            }
            else
            {
                DataControllerRoot.ProcessRequestError(request, onRequestFailed);
            }
        }

        /// <summary>
        /// Adds the five categories. Dictionary.Add throws on a duplicate key, so this may run only
        /// once per instance, as it does from the constructor.
        /// </summary>
        private void SetupLetterData()
        {
            _letterData.Add(ELetterCategory.Offers, new MailSectionInfo());
            _letterData.Add(ELetterCategory.Team, new MailSectionInfo());
            _letterData.Add(ELetterCategory.Finance, new MailSectionInfo());
            _letterData.Add(ELetterCategory.Stadium, new MailSectionInfo());
            _letterData.Add(ELetterCategory.News, new MailSectionInfo());
        }
    }
}
