// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>One rpc url's answer: the reply's "data" object or array (null means {}), or an RpcException.</summary>
    internal delegate JsonNode RpcHandler(RpcContext context);

    /// <summary>
    /// The table of rpc handlers by url. Each handler is one small method in a partial file of
    /// this class (Handlers/*.cs), registered by its ServerApiData reply type name; the url is
    /// made from that name by the url rule (UrlNames). To answer a new url: write the method and
    /// add one Register line.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        private readonly StandInServer _server;
        private readonly Dictionary<string, RpcHandler> _table = new Dictionary<string, RpcHandler>(StringComparer.Ordinal);

        public RpcHandlers(StandInServer server)
        {
            _server = server;

            // Version and bundles (Handlers/AssetHandlers.cs)
            Register("GetClientVersion", GetClientVersion);
            Register("GetAssetBundleInfo", GetAssetBundleInfo);

            // Sign-in and registration (Handlers/AuthHandlers.cs)
            Register("AuthByDevice", AuthByDevice);
            Register("AuthByEmailData", AuthByEmailData);
            Register("RegisterByEmail", RegisterByEmail);
            Register("ResendRegistrationEmail", ResendRegistrationEmail);
            Register("RegisterTeam", RegisterTeam);
            Register("Logout", Logout);

            // Facebook and Google sign-in (Handlers/SocialAuthHandlers.cs)
            Register("AuthByFacebook", AuthByFacebook);
            Register("AuthByGoogle", AuthByGoogle);

            // Tutorials (Handlers/TutorialHandlers.cs)
            Register("GetTutorialState", GetTutorialState);
            Register("SaveTutorialState", SaveTutorialState);
            Register("SkipTutorialState", SkipTutorialState);
            Register("ResetTutorialState", ResetTutorialState);

            // User, profile, options, counters, hints (Handlers/ProfileHandlers.cs)
            Register("GetUserInfo", GetUserInfo);
            Register("GetProfileInfo", GetProfileInfo);
            Register("GetAvailableAvatars", GetAvailableAvatars);
            Register("GetAvailableFrames", GetAvailableFrames);
            Register("GetProfileTrophies", GetProfileTrophies);
            Register("GetUserAchievements", GetUserAchievements);
            Register("GetUserOptions", GetUserOptions);
            Register("SetUserOptions", SetUserOptions);
            Register("RegisterPushNotification", RegisterPushNotification);
            Register("UpdateMarkCounters", UpdateMarkCounters);
            Register("GetLoadingHints", GetLoadingHints);

            // Players, market, skills, forms, transfers (Handlers/TeamHandlers.cs)
            Register("GetMarketPlayers", GetMarketPlayers);
            Register("BuyMarketPlayers", BuyMarketPlayers);
            Register("UserPlayers", UserPlayers);
            Register("AvailableSkills", AvailableSkills);
            Register("GetPlayerForms", GetPlayerForms);
            Register("GetFreeAgents", GetFreeAgents);
            Register("CheckTransfersAvailability", CheckTransfersAvailability);

            // Balance and shop lists (Handlers/ShopHandlers.cs)
            Register("Balance", Balance);
            Register("GetSoftCurrencyList", GetSoftCurrencyList);
            Register("GetHardCurrencyList", GetHardCurrencyList);
            Register("GetBoostersList", GetBoostersList);

            // Shop purchases, commercials, promo gifts (Handlers/PurchaseHandlers.cs)
            Register("BuyBooster", BuyBooster);
            Register("BuyCurrency", BuyCurrency);
            Register("StartCommercial", StartCommercial);
            Register("ReceiveGift", ReceiveGift);

            // Mail, feedback, transfer offers between friends (Handlers/MailHandlers.cs)
            Register("GetMailMessages", GetMailMessages);
            Register("SetMessageRead", SetMessageRead);
            Register("DeleteMessage", DeleteMessage);
            Register("ClearMessages", ClearMessages);
            Register("SendFeedback", SendFeedback);
            Register("SendTransferBuyOffer", SendTransferBuyOffer);
            Register("SendTransferSellOffer", SendTransferSellOffer);
            Register("SendOfferResponse", SendOfferResponse);
            Register("GetTransferOffers", GetTransferOffers);
            Register("GetTransferOfferDelails", GetTransferOfferDelails);

            // Friends and Facebook friends (Handlers/FriendHandlers.cs)
            Register("GetFriendsList", GetFriendsList);
            Register("GetFacebookFriends", GetFacebookFriends);
            Register("SendFriendIds", SendFriendIds);

            // Buildings, training grounds, finance (Handlers/BuildingHandlers.cs)
            Register("GetStadiumInfo", GetStadiumInfo);
            Register("GetHospitalInfo", GetHospitalInfo);
            Register("GetTrainingInfo", GetTrainingInfo);
            Register("GetTrainingSlots", GetTrainingSlots);
            Register("GetFinanceStadiumInfo", GetFinanceStadiumInfo);
            Register("GetDailyReport", GetDailyReport);
            Register("GetSeasonReport", GetSeasonReport);

            // Transfer auction and free agents (Handlers/TransferHandlers.cs)
            Register("GetAuctionLots", GetAuctionLots);
            Register("CreateBid", CreateBid);
            Register("SellPlayerToAuction", SellPlayerToAuction);
            Register("CancelLot", CancelLot);
            Register("BuyFreeAgent", BuyFreeAgent);
            Register("SellFreeAgent", SellFreeAgent);

            // Sponsor contracts, salaries, ticket price (Handlers/FinanceHandlers.cs)
            Register("GetContracts", GetContracts);
            Register("ConfirmContract", ConfirmContract);
            Register("DeclineContract", DeclineContract);
            Register("GetFinancePlayers", GetFinancePlayers);
            Register("GetFinancePlayerInfo", GetFinancePlayerInfo);
            Register("ChangePlayerSalary", ChangePlayerSalary);
            Register("ChangeTicketPrice", ChangeTicketPrice);

            // Daily rewards (Handlers/DailyHandlers.cs)
            Register("GetDailyBonusInfo", GetDailyBonusInfo);
            Register("GetDailyBonusesInfo", GetDailyBonusesInfo);
            Register("CollectDailyBonus", CollectDailyBonus);
            Register("GetDailyQuestInfo", GetDailyQuestInfo);
            Register("CollectDailyQuest", CollectDailyQuest);

            // League (Handlers/TournamentHandlers.cs)
            Register("GetCurrentTournamentInfo", GetCurrentTournamentInfo);
            Register("GetTournamentStatistics", GetTournamentStatistics);
            Register("GetScheduledMatches", GetScheduledMatches);
            Register("GetPlayOffMatches", GetPlayOffMatches);

            // Friendly matches, played by MatchRunner (Handlers/MatchHandlers.cs)
            RegisterUrl("match/send-invite", SendMatchInvite);
            RegisterUrl("match/process-invite", ProcessMatchInvite);
            RegisterUrl("game-setup/check-coinside-chooser", CheckCoinSideChooser);
            RegisterUrl("game-setup/coin-toss", CoinToss);
            RegisterUrl("game-setup/choose-bat-field", ChooseBatField);
            RegisterUrl("game-setup/set-ready-to-match", SetReadyToMatch);
            Register("QuitFromMatch", QuitFromMatch);
            Register("InitMatchInfo", InitMatchInfo);
            Register("GetMatchLogResult", GetMatchLogResult);
            Register("MatchKeyMoment", MatchKeyMoment);
            Register("GetMatchStatistics", GetMatchStatistics);

            // Logo and kit constructors, player details, avatar, frame, name, achievement rewards (Handlers/TeamProfileHandlers.cs)
            Register("LoadLogoConstructorInfo", LoadLogoConstructorInfo);
            Register("BuyLogoElements", BuyLogoElements);
            Register("SaveLogoConstructorInfo", SaveLogoConstructorInfo);
            Register("UploadTeamLogo", UploadTeamLogo);
            Register("BuyPlayerForm", BuyPlayerForm);
            Register("SavePlayerForm", SavePlayerForm);
            Register("GetPlayerInfo", GetPlayerInfo);
            Register("ChooseAvatar", ChooseAvatar);
            Register("GetAvatarInfo", GetAvatarInfo);
            Register("SaveAvatarInfo", SaveAvatarInfo);
            Register("BuyFrame", BuyFrame);
            Register("SaveFrame", SaveFrame);
            Register("ChangeUserName", ChangeUserName);
            Register("CollectAchievementReward", CollectAchievementReward);

            // Match tactics (Handlers/TacticsHandlers.cs)
            Register("FieldingStrategy", FieldingStrategy);
            Register("GetDefaultStrategy", GetDefaultStrategy);
            Register("GetDefaultBowlers", GetDefaultBowlers);
            Register("GetDefaultBatsmenOrder", GetDefaultBatsmenOrder);
            Register("SaveDefaultTactics", SaveDefaultTactics);
            Register("SaveDefaultBowlers", SaveDefaultBowlers);
            Register("SaveDefaultBatsmenOrder", SaveDefaultBatsmenOrder);
            Register("GetMatchStrategy", GetMatchStrategy);
            Register("GetMatchBowlers", GetMatchBowlers);
            Register("GetMatchBatsmenOrder", GetMatchBatsmenOrder);
            Register("SaveGameTactics", SaveGameTactics);
            Register("ChangeBowler", ChangeBowler);
            RegisterUrl("save-match-bowlers", SaveMatchBowlers);
            RegisterUrl("save-match-batsmen-order", SaveMatchBatsmenOrder);

            // Trainings on the training grounds (Handlers/TrainingHandlers.cs)
            Register("AddSkillTraining", AddSkillTraining);
            Register("AddCharacteristicTraining", AddCharacteristicTraining);
            Register("StartTraining", StartTraining);
            Register("BoostTraining", BoostTraining);
            Register("CancelTraining", CancelTraining);
            Register("AcceptTraining", AcceptTraining);
            Register("BuyPremiumTraining", BuyPremiumTraining);

            // Hospital players and beds (Handlers/HospitalHandlers.cs)
            Register("GetHospitalPlayers", GetHospitalPlayers);
            Register("GetHealingSlots", GetHealingSlots);
            Register("AddHealing", AddHealing);
            Register("StartHealing", StartHealing);
            Register("BoostHealing", BoostHealing);
            Register("CancelHealing", CancelHealing);
            Register("AcceptHealing", AcceptHealing);

            // Building names and upgrades (Handlers/StadiumHandlers.cs)
            Register("SaveStadiumInfo", SaveStadiumInfo);
            Register("SaveHospitalInfo", SaveHospitalInfo);
            Register("SaveTrainingInfo", SaveTrainingInfo);
            Register("UpgradeStadium", UpgradeStadium);
            Register("UpgradeHospital", UpgradeHospital);
            Register("UpgradeTraining", UpgradeTraining);
            Register("BoostBuildingUpgrade", BoostBuildingUpgrade);
            Register("ApplyBuildingUpgrade", ApplyBuildingUpgrade);

            // Team search, play-off, invite notices (Handlers/CareerHandlers.cs)
            Register("FindTeams", FindTeams);
        }

        /// <summary>The urls answered, for the log and the tests.</summary>
        public ICollection<string> Urls { get { return _table.Keys; } }

        public RpcHandler Find(string url)
        {
            RpcHandler handler;
            return url != null && _table.TryGetValue(url, out handler) ? handler : null;
        }

        /// <summary>Registers the handler under the url of a ServerApiData reply type name.</summary>
        private void Register(string replyTypeName, RpcHandler handler)
        {
            RegisterUrl(UrlNames.FromTypeName(replyTypeName), handler);
        }

        /// <summary>Registers a literal url (the websocket helpers' "match/send-invite" and the like).</summary>
        private void RegisterUrl(string url, RpcHandler handler)
        {
            _table[url] = handler;
        }
    }
}
