/*
 * Declares reply shapes only: there are no methods or constructors, just settable properties and
 * one public field, so each reply object starts with nulls, zeros, false and default dates until
 * something fills it. Many replies reuse a shape by inheriting another reply instead of declaring
 * members, which forms families around AuthByDevice, SaveTutorialState, GetDailyReport,
 * GetSoftCurrencyList and GetBuildingInfo. A derived reply is also an instance of its base, so a
 * type test against a base class matches its whole family, and code that must tell them apart has
 * to test the derived type first. Other replies share a shape without sharing a base, such as the
 * default and match strategy, bowler and batsmen order pairs, and are not interchangeable as
 * types.
 */
using System;
using System.Collections.Generic;
using CricketManager.Game;
using SimpleJSON;

namespace CricketManager.Game
{
    /// <summary>
    /// Each nested class is the typed shape of one server reply, and all of them implement
    /// IServerApiResponse. A class with no members marks a reply whose success alone matters, with
    /// no payload to read.
    /// </summary>
    public static class ServerApiData
    {
        /// <summary>
        /// The version record starts as null, so a reader should allow for a reply object that
        /// never had it set.
        /// </summary>
        public class GetClientVersion : IServerApiResponse
        {
            public ClientVersionData Version { get; set; }
        }

        /// <summary>
        /// This is the shared shape for every login and registration reply. Subclasses inherit the
        /// token, user, profile, team and Facebook id, so adding a property here changes all of
        /// them.
        /// </summary>
        public class AuthByDevice : IServerApiResponse
        {
            public string Token { get; set; }
            /// <summary>
            /// UserInfo here is typed BaseUserInfo, while GetUserInfo below carries a UserInfo
            /// object, so the two replies hold different classes.
            /// </summary>
            public BaseUserInfo UserInfo { get; set; }
            /// <summary>
            /// ProfileInfo is a ProfileUserInfo, which is a different type from the ProfileUserData
            /// returned by GetProfileInfo.
            /// </summary>
            public ProfileUserInfo ProfileInfo { get; set; }
            /// <summary>
            /// TeamInfo is the same type that FindTeams, CoinSideChooser and UploadTeamLogo carry.
            /// </summary>
            public TeamInfo TeamInfo { get; set; }
            /// <summary>
            /// FacebookId is a plain string and stays null unless set.
            /// </summary>
            public string FacebookId { get; set; }
        }

        /// <summary>
        /// This is an empty subclass, so registration by email returns exactly the same fields as a
        /// device login.
        /// </summary>
        public class RegisterByEmail : AuthByDevice
        {
        }

        /// <summary>
        /// Adds no members, so an email login reply holds exactly the inherited fields, and a test
        /// against AuthByDevice also matches it.
        /// </summary>
        public class AuthByEmailData : AuthByDevice
        {
        }

        /// <summary>
        /// Like the other auth subclasses, this adds nothing, so its instances can be handled
        /// wherever an AuthByDevice is expected.
        /// </summary>
        public class AuthByFacebook : AuthByDevice
        {
        }

        /// <summary>
        /// Adds no members; only the type name separates a Google login reply from the other auth
        /// replies.
        /// </summary>
        public class AuthByGoogle : AuthByDevice
        {
        }

        /// <summary>
        /// Registering a team answers with a full auth payload, including a token, not just the
        /// team.
        /// </summary>
        public class RegisterTeam : AuthByDevice
        {
        }

        /// <summary>
        /// Has no payload, so only the reply's type and arrival tell the caller the email was
        /// resent.
        /// </summary>
        public class ResendRegistrationEmail : IServerApiResponse
        {
        }

        public class SaveTutorialState : IServerApiResponse
        {
            /// <summary>
            /// TutorialInfo is the one member that GetTutorialState, SkipTutorialState and
            /// ResetTutorialState inherit, so changing it changes all four replies.
            /// </summary>
            public UserTutorialInfo TutorialInfo { get; set; }
        }

        /// <summary>
        /// Get, skip and reset all return the tutorial state in the same shape as a save.
        /// </summary>
        public class GetTutorialState : SaveTutorialState
        {
        }

        /// <summary>
        /// Because this derives from SaveTutorialState, a type test against SaveTutorialState also
        /// matches a skip reply.
        /// </summary>
        public class SkipTutorialState : SaveTutorialState
        {
        }

        public class ResetTutorialState : SaveTutorialState
        {
        }

        /// <summary>
        /// Has no payload, so a purchase reply itself carries no updated player list.
        /// </summary>
        public class BuyMarketPlayers : IServerApiResponse
        {
        }

        /// <summary>
        /// This reply returns both the players offered and those already bought in two separate
        /// arrays.
        /// </summary>
        public class GetMarketPlayers : IServerApiResponse
        {
            /// <summary>
            /// Players and BoughtPlayers are separate arrays that both start as null rather than
            /// empty, so code iterating them should allow for either one being unset.
            /// </summary>
            public PlayerInfo[] Players { get; set; }
            public PlayerInfo[] BoughtPlayers { get; set; }
        }

        public class Logout : IServerApiResponse
        {
        }

        /// <summary>
        /// UserInfoData holds a UserInfo, a fuller type than the BaseUserInfo in the auth replies.
        /// </summary>
        public class GetUserInfo : IServerApiResponse
        {
            public UserInfo UserInfoData { get; set; }
        }

        public class GetProfileInfo : IServerApiResponse
        {
            public ProfileUserData ProfileData { get; set; }
        }

        public class ChangeUserName : IServerApiResponse
        {
        }

        public class UpdateMarkCounters : IServerApiResponse
        {
            /// <summary>
            /// The property shares its type's name, which C# allows; inside this class the name
            /// resolves to whichever the context needs.
            /// </summary>
            public MarkCountersInfo MarkCountersInfo { get; set; }
        }

        public class GetAvailableAvatars : IServerApiResponse
        {
            /// <summary>
            /// StockAvatar and BoughtAvatar are both arrays of the same UserAvatarInfo type, kept
            /// apart only by which property holds them.
            /// </summary>
            public UserAvatarInfo[] StockAvatar { get; set; }
            public UserAvatarInfo[] BoughtAvatar { get; set; }
        }

        public class ChooseAvatar : IServerApiResponse
        {
        }

        public class SaveAvatarInfo : IServerApiResponse
        {
        }

        public class GetAvatarInfo : IServerApiResponse
        {
            public AvatarConstructorInfo AvatarConstructorInfo { get; set; }
        }

        public class GetAvailableFrames : IServerApiResponse
        {
            /// <summary>
            /// The frame list has no matching bought list, unlike the avatar reply above.
            /// </summary>
            public UserFrameInfo[] UserFrameInfos { get; set; }
        }

        public class SaveFrame : IServerApiResponse
        {
        }

        public class BuyFrame : IServerApiResponse
        {
        }

        public class GetDailyReport : IServerApiResponse
        {
            /// <summary>
            /// Because GetSeasonReport derives from this class, a type test against GetDailyReport
            /// also matches a season report, so the season case must be checked first.
            /// </summary>
            public FinanceReportData ReportData { get; set; }
        }

        /// <summary>
        /// The season report reuses the daily report shape; only the period differs.
        /// </summary>
        public class GetSeasonReport : GetDailyReport
        { }

        public class GetFinanceStadiumInfo : IServerApiResponse
        {
            public FinanceStadiumData StadiumData { get; set; }
        }

        public class GetFinancePlayers : IServerApiResponse
        {
            public FinancePlayers FinancePlayers { get; set; }
        }

        public class GetFinancePlayerInfo : IServerApiResponse
        {
            /// <summary>
            /// FinancePlayerInfo is a PlayerInfo, the same type used in the market, transfer and
            /// auction player lists.
            /// </summary>
            public PlayerInfo FinancePlayerInfo { get; set; }
        }

        public class ChangeTicketPrice : IServerApiResponse
        {
        }

        public class ChangePlayerSalary : IServerApiResponse
        {
        }

        public class GetContracts : IServerApiResponse
        {
            /// <summary>
            /// Contracts is an array of FinanceContractItem and starts as null.
            /// </summary>
            public FinanceContractItem[] Contracts { get; set; }
        }

        /// <summary>
        /// Several success replies carry an optional share popup payload next to the result.
        /// </summary>
        public class ConfirmContract : IServerApiResponse
        {
            /// <summary>
            /// SharePopupInfo stays null unless set, the same as in GetDailyBonusInfo,
            /// SendOfferResponse, BuyPlayers, AcceptTraining, BuyFreeAgent and GetBuildingInfo with
            /// its subclasses.
            /// </summary>
            public SharePopupInfo SharePopupInfo { get; set; }
        }

        public class DeclineContract : IServerApiResponse
        {
        }

        public class GetDailyBonusInfo : IServerApiResponse
        {
            /// <summary>
            /// DailyBonus holds DailyBonusInfo entries, a different type from the DailyBonusesInfo
            /// returned by GetDailyBonusesInfo.
            /// </summary>
            public DailyBonusInfo[] DailyBonus { get; set; }
            public SharePopupInfo SharePopupInfo { get; set; }
        }

        public class GetFacebookFriends : IServerApiResponse
        {
            public FriendInfo[] Friends { get; set; }
            /// <summary>
            /// PostInfo is a single object next to the friend array, not one per friend.
            /// </summary>
            public FriendInvitationPostInfo PostInfo { get; set; }
        }

        public class GetMailMessages : IServerApiResponse
        {
            /// <summary>
            /// Paged lists pair their items with MetaInfo.
            /// </summary>
            public LetterData[] Letters { get; set; }
            /// <summary>
            /// MetaInfo is the same type that FindTeams pairs with its team array.
            /// </summary>
            public MetaInfo MetaInfo { get; set; }
        }

        public class ClearMessages : IServerApiResponse
        {
        }

        public class SetMessageRead : IServerApiResponse
        {
        }

        public class DeleteMessage : IServerApiResponse
        {
        }

        public class GetSoftCurrencyList : IServerApiResponse
        {
            /// <summary>
            /// GetHardCurrencyList inherits this Items array, so a test against GetSoftCurrencyList
            /// also matches a hard currency reply.
            /// </summary>
            public ShopCurrencyItem[] Items { get; set; }
        }

        /// <summary>
        /// Hard currency items share the soft currency item type and property name.
        /// </summary>
        public class GetHardCurrencyList : GetSoftCurrencyList
        {
        }

        public class GetBoostersList : IServerApiResponse
        {
            /// <summary>
            /// Items uses the same property name as the currency lists but holds ShopBoosterItem
            /// entries, and this class is not related to them by inheritance.
            /// </summary>
            public ShopBoosterItem[] Items { get; set; }
        }

        public class BuyCurrency : IServerApiResponse
        {
        }

        public class BuyBooster : IServerApiResponse
        {
        }

        public class ReceiveGift : IServerApiResponse
        {
        }

        public class FindTeams : IServerApiResponse
        {
            public TeamInfo[] Teams { get; set; }
            /// <summary>
            /// Teams and MetaInfo start as null, so an unfilled reply has neither results nor
            /// paging data.
            /// </summary>
            public MetaInfo MetaInfo { get; set; }
        }

        public class UserPlayers : IServerApiResponse
        {
            public PlayerInfo[] Players { get; set; }
        }

        public class GetProfileTrophies : IServerApiResponse
        {
            public ProfileTrophyData[] Trophies { get; set; }
        }

        /// <summary>
        /// NoData is a general empty reply with no members, separate from the many named empty
        /// replies.
        /// </summary>
        public class NoData : IServerApiResponse
        {
        }

        public class GetTransferOffers : IServerApiResponse
        {
            /// <summary>
            /// Offers holds MailContactsItem entries, the same type as the single Offer in
            /// GetTransferOfferDelails.
            /// </summary>
            public MailContactsItem[] Offers { get; set; }
        }

        public class SendOfferResponse : IServerApiResponse
        {
            public SharePopupInfo SharePopupInfo { get; set; }
        }

        /// <summary>
        /// The misspelled class name stays as it stands, since other code refers to this type by
        /// that name.
        /// </summary>
        public class GetTransferOfferDelails : IServerApiResponse
        {
            public MailContactsItem Offer { get; set; }
        }

        public class SendTransferBuyOffer : IServerApiResponse
        {
        }
        
        public class SendTransferSellOffer : IServerApiResponse
        {
        }

        public class QuitFromMatch : IServerApiResponse
        {
        }

        public class ChangeBowler : IServerApiResponse
        {
        }

        public class Balance : IServerApiResponse
        {
            /// <summary>
            /// UserBalance and the UserFinances in the Finance reply are separate types in separate
            /// replies.
            /// </summary>
            public UserBalance UserBalance { get; set; }
        }

        public class Finance : IServerApiResponse
        {
            public UserFinances UserFinances { get; set; }
        }

        public class TransferPlayers : IServerApiResponse
        {
            public PlayerInfo[] Players { get; set; }
        }

        /// <summary>
        /// This is one of the few replies with an explicit Success flag in addition to the
        /// transport-level status.
        /// </summary>
        public class BuyPlayers : IServerApiResponse
        {
            /// <summary>
            /// Success is a bool that defaults to false, so a reply whose flag was never set reads
            /// the same as a failed purchase.
            /// </summary>
            public bool Success { get; set; }
            public SharePopupInfo SharePopupInfo { get; set; }
        }

        public class PlayerSkills : IServerApiResponse
        {
            /// <summary>
            /// PlayerSkills and AvailableSkills have the same shape but no common base, so a
            /// handler for one does not match the other.
            /// </summary>
            public PlayerSkill[] Skills { get; set; }
        }

        public class AvailableSkills : IServerApiResponse
        {
            public PlayerSkill[] Skills { get; set; }
        }

        public class HealingInjuries : IServerApiResponse
        {
            /// <summary>
            /// InjuredPlayers uses PlayerHealingInfo, while the queue reply below uses
            /// PlayerHealingQueueInfo.
            /// </summary>
            public PlayerHealingInfo[] InjuredPlayers { get; set; }
        }

        public class HealingQueue : IServerApiResponse
        {
            public PlayerHealingQueueInfo[] HealingPlayers { get; set; }
        }

        public class AvailableTrainings : IServerApiResponse
        {
            public TrainingInfo[] Trainings { get; set; }
        }

        public class TrainingQueue : IServerApiResponse
        {
            /// <summary>
            /// Queue holds TrainingQueueInfo entries, a different type from the TrainingInfo list
            /// of available trainings.
            /// </summary>
            public TrainingQueueInfo[] Queue { get; set; }
        }

        public class AddHealing : IServerApiResponse
        {
        }

        public class AddTraining : IServerApiResponse
        {
        }

        public class BuyPremiumTraining : IServerApiResponse
        {
        }

        public class FieldingStrategy : IServerApiResponse
        {
            /// <summary>
            /// This is the id of the chosen strategy, expected among the FieldingStrategies
            /// entries.
            /// </summary>
            public int SelectedFielderStrategyId { get; set; }
            /// <summary>
            /// Nothing in this class checks that the selected id appears in the array; an unset id
            /// is 0.
            /// </summary>
            public FieldingStrategyInfo[] FieldingStrategies { get; set; }
        }

        public class TeamPlayersOrder : IServerApiResponse
        {
            public TeamPlayerOrderInfo Order { get; set; }
        }

        public class AddInjury : IServerApiResponse
        {
        }

        public class GameTactics : IServerApiResponse
        {
            public PlayerTacticsData[] Tactics { get; set; }
        }

        public class InitMatchInfo : IServerApiResponse
        {
            public InitNewMatchInfo MatchInfo { get; set; }
        }

        public class CoinToss : IServerApiResponse
        {
            /// <summary>
            /// TossInfo is typed GetCoinToss, a separate class from both this CoinToss reply and
            /// CoinTossResult.
            /// </summary>
            public GetCoinToss TossInfo { get; set; }
        }

        public class SaveFieldingStrategy : IServerApiResponse
        {
        }

        public class SaveSelectedRivalTeam : IServerApiResponse
        {
        }

        public class GetThrowResult : IServerApiResponse
        {
            /// <summary>
            /// ThrowBallResult is also carried by MatchKeyMoment and GetMatchLogResult, which are
            /// not related to this class by inheritance.
            /// </summary>
            public ThrowBallResult ThrowBallResult { get; set; }
        }

        public class SaveGameTactics : IServerApiResponse
        {
        }

        /// <summary>
        /// This is true when the local team won the toss.
        /// </summary>
        public class CoinTossResult : IServerApiResponse
        {
            /// <summary>
            /// Won defaults to false, so a reply whose flag was never set reads the same as a lost
            /// toss.
            /// </summary>
            public Boolean Won { get; set; }
        }

        public class SendGameType : IServerApiResponse
        {
            /// <summary>
            /// This is true when the local team bats first.
            /// </summary>
            public Boolean Batting { get; set; }
        }

        public class FinishMatch : IServerApiResponse
        {
        }

        public class CoinSideChooser : IServerApiResponse
        {
            /// <summary>
            /// CoinChooserInfo is a full TeamInfo rather than just an id.
            /// </summary>
            public TeamInfo CoinChooserInfo { get; set; }
        }

        public class MatchKeyMoment : IServerApiResponse
        {
            public ThrowBallResult ThrowBallResult { get; set; }
        }

        public class GetTournamentCountries : IServerApiResponse
        {
            public TournamentCountryInfo[] CountriesInfo { get; set; }
        }

        public class GetTournamentStatistics : IServerApiResponse
        {
            public TournamentStatistics TournamentStatistics { get; set; }
        }

        public class GetScheduledMatches : IServerApiResponse
        {
            public ScheduledMatchesInfo ScheduledMatches { get; set; }
        }

        public class GetLeaguesList : IServerApiResponse
        {
            public LeagueInfo[] LeaguesInfo { get; set; }
        }

        public class GetUserNotifications : IServerApiResponse
        {
            public NotificationInfo[] Notifications { get; set; }
        }

        public class GetFriendsList : IServerApiResponse
        {
            public UserDetails[] Friends { get; set; }
        }

        public class GetUserAchievements : IServerApiResponse
        {
            public ProfileAchievementItem[] Achievements { get; set; }
        }

        public class CollectAchievementReward : IServerApiResponse
        {
        }

        public class GetCurrentTournamentInfo : IServerApiResponse
        {
            public CurrentTournamentInfo CurrentTournamentInfo { get; set; }
        }

        public class GetPlayOffMatches : IServerApiResponse
        {
            public TournamentNetInfo[] LeadersNetInfo { get; set; }
            /// <summary>
            /// LeadersNetInfo and LosersNetInfo are two arrays of the same TournamentNetInfo type,
            /// each null until set.
            /// </summary>
            public TournamentNetInfo[] LosersNetInfo { get; set; }
        }

        public class GetTrainingSlots : IServerApiResponse
        {
            /// <summary>
            /// SlotItems holds TrainingSlotItem entries; GetHealingSlots uses the same property
            /// name with HealingSlotItem entries.
            /// </summary>
            public TrainingSlotItem[] SlotItems { get; set; }
        }

        public class AddSkillTraining : IServerApiResponse
        {
        }

        public class AddCharacteristicTraining : IServerApiResponse
        {
        }

        public class StartTraining : IServerApiResponse
        {
        }

        public class BoostTraining : IServerApiResponse
        {
        }

        public class CancelTraining : IServerApiResponse
        {
        }

        public class AcceptTraining : IServerApiResponse
        {
            /// <summary>
            /// PlayerInfoData here is a GeneralPlayerInfo, while GetPlayerInfo uses the same
            /// property name for a DetailedPlayerInfo and AcceptHealing for a PlayerInfo.
            /// </summary>
            public GeneralPlayerInfo PlayerInfoData { get; set; }
            public SharePopupInfo SharePopupInfo { get; set; }
        }

        /// <summary>
        /// Has no payload members at all.
        /// </summary>
        public class GetSprite : IServerApiResponse
        {
        }

        public class GetPlayerInfo : IServerApiResponse
        {
            public DetailedPlayerInfo PlayerInfoData { get; set; }
        }

        public class LoadLogoConstructorInfo : IServerApiResponse
        {
            public LogoConstructorInfo LogoConstructorInfo { get; set; }
        }

        public class SaveLogoConstructorInfo : IServerApiResponse
        {
        }

        public class UploadTeamLogo : IServerApiResponse
        {
            /// <summary>
            /// Returns the whole TeamInfo after the logo upload, not only the logo.
            /// </summary>
            public TeamInfo TeamInfo { get; set; }
        }

        public class GetFriendRequests : IServerApiResponse
        {
            public FriendRequest[] FriendRequests { get; set; }
        }

        public class GetUserFriends : IServerApiResponse
        {
            public FriendUserItem[] Friends { get; set; }
        }

        public class ProcessFriendInvite : IServerApiResponse
        {
        }

        public class RemoveFriend : IServerApiResponse
        {
        }

        public class SendFriendInvite : IServerApiResponse
        {
        }

        public class BuyLogoElements : IServerApiResponse
        {
            
        }

        /// <summary>
        /// Default and match variants share a property name, so their JSON key is the same.
        /// </summary>
        public class GetDefaultStrategy : IServerApiResponse
        {
            /// <summary>
            /// Int32 and int are the same type; the id defaults to 0 when unset.
            /// </summary>
            public Int32 DefaultTacticsId { get; set; }
        }

        public class GetMatchStrategy : IServerApiResponse
        {
            /// <summary>
            /// Same name and type as in GetDefaultStrategy, but the classes share no base, so one
            /// cannot stand in for the other.
            /// </summary>
            public Int32 DefaultTacticsId { get; set; }
        }

        public class GetDefaultBowlers : IServerApiResponse
        {
            /// <summary>
            /// DefaultBowlers holds TacticsItem entries, the same element type as both batsmen
            /// order replies.
            /// </summary>
            public TacticsItem[] DefaultBowlers { get; set; }
        }

        /// <summary>
        /// The match bowlers reply reuses the DefaultBowlers name even though it holds the bowlers
        /// for a match.
        /// </summary>
        public class GetMatchBowlers : IServerApiResponse
        {
            public TacticsItem[] DefaultBowlers { get; set; }
        }

        public class GetDefaultBatsmenOrder : IServerApiResponse
        {
            public TacticsItem[] DefaultBatsmenOrder { get; set; }
        }

        /// <summary>
        /// The match order reply reuses the DefaultBatsmenOrder name as well.
        /// </summary>
        public class GetMatchBatsmenOrder : IServerApiResponse
        {
            public TacticsItem[] DefaultBatsmenOrder { get; set; }
        }

        public class SaveDefaultBatsmenOrder : IServerApiResponse
        {
        }

        public class SaveDefaultBowlers : IServerApiResponse
        {
        }

        public class SaveDefaultTactics : IServerApiResponse
        {
        }

        public class GetHealingSlots : IServerApiResponse
        {
            public HealingSlotItem[] SlotItems { get; set; }
        }

        public class AddFitnessHealing : IServerApiResponse
        {
        }

        public class AddMoralHealing : IServerApiResponse
        {
        }

        public class StartHealing : IServerApiResponse
        {
        }

        public class BoostHealing : IServerApiResponse
        {
        }

        /// <summary>
        /// Cancelling a healing returns the updated player under PlayerInfo, while accepting uses
        /// PlayerInfoData.
        /// </summary>
        public class CancelHealing : IServerApiResponse
        {
            /// <summary>
            /// Both healing replies carry a PlayerInfo; only the property name differs between
            /// them.
            /// </summary>
            public PlayerInfo PlayerInfo { get; set; }
        }

        public class AcceptHealing : IServerApiResponse
        {
            public PlayerInfo PlayerInfoData { get; set; }
        }

        public class GetHospitalPlayers : IServerApiResponse
        {
            public HospitalPlayerInfo[] Players { get; set; }
        }

        public class GetMatchStatistics : IServerApiResponse
        {
            public MatchStatisticsData Statistics { get; set; }
        }

        public class GetAuctionPlayers : IServerApiResponse
        {
            public PlayerInfo[] Players { get; set; }
        }

        public class GetAuctions : IServerApiResponse
        {
            /// <summary>
            /// Auctions holds AuctionItem entries, the same type GetAuctionLots returns under Lots.
            /// </summary>
            public AuctionItem[] Auctions { get; set; }
        }

        public class GetAuctionDetails : IServerApiResponse
        {
            /// <summary>
            /// DetailedAuction is a single DetailedAuctionItem, not an array.
            /// </summary>
            public DetailedAuctionItem DetailedAuction { get; set; }
        }

        public class AddPlayerToAuction : IServerApiResponse
        {
            
        }

        public class RemovePlayerFromAuction : IServerApiResponse
        {
        }

        public class DoBetOnAuction : IServerApiResponse
        {
        }

        public class GetFreeAgentsSellingPlayers : IServerApiResponse
        {
            public PlayerInfo[] Players { get; set; }
        }

        public class GetFreeAgentsBuyingPlayers : IServerApiResponse
        {
            /// <summary>
            /// TransferItems holds FreeTransferItem entries, while the selling reply above holds
            /// plain PlayerInfo entries.
            /// </summary>
            public FreeTransferItem[] TransferItems { get; set; }
        }

        public class BuyFreeAgentPlayer : IServerApiResponse
        {
        }

        public class SellFreeAgentPlayer : IServerApiResponse
        {
        }

        /// <summary>
        /// AuctionStartTime is only meaningful when transfers are not yet available.
        /// </summary>
        public class CheckTransfersAvailability : IServerApiResponse
        {
            /// <summary>
            /// TransfersAvailable defaults to false, so an unfilled reply reads as transfers
            /// closed.
            /// </summary>
            public Boolean TransfersAvailable { get; set; }
            /// <summary>
            /// If never set, AuctionStartTime is default(DateTime), which is DateTime.MinValue,
            /// midnight of year 1.
            /// </summary>
            public DateTime AuctionStartTime { get; set; }
        }

        /// <summary>
        /// The server time is sent with the end time so the client can allow for its own clock
        /// offset when counting down.
        /// </summary>
        public class StartOverTimer : IServerApiResponse
        {
            /// <summary>
            /// For example, TimerEndTime 12:00:30 and ServerTime 12:00:00 give 30 seconds left, a
            /// difference that does not depend on the device clock.
            /// </summary>
            public DateTime TimerEndTime { get; set; }
            public DateTime ServerTime { get; set; }
            /// <summary>
            /// TimerDuration is a plain int beside the two times; this class does not relate it to
            /// them.
            /// </summary>
            public int TimerDuration { get; set; }
        }


        /// <summary>
        /// Many building replies derive from this one, so each returns the building info and an
        /// optional share popup.
        /// </summary>
        public class GetBuildingInfo : IServerApiResponse
        {
            /// <summary>
            /// BuildingInfo and SharePopupInfo are inherited by the hospital, training, upgrade and
            /// apply replies, so adding a property here changes all eight.
            /// </summary>
            public BuildingInfo BuildingInfo { get; set; }
            public SharePopupInfo SharePopupInfo { get; set; }
        }

        public class GetStadiumInfo : IServerApiResponse
        {
            public StadiumInfo StadiumInfo { get; set; }
            /// <summary>
            /// GetStadiumInfo does not derive from GetBuildingInfo, so a type test against
            /// GetBuildingInfo will not match it, and it carries no share popup.
            /// </summary>
            public BuildingInfo BuildingInfo { get; set; }
        }

        /// <summary>
        /// Hospital and training info replies are bare subclasses of the generic building reply.
        /// </summary>
        public class GetHospitalInfo : GetBuildingInfo
        {  
        }

        /// <summary>
        /// Adds no members, so it holds exactly the building info and share popup of its base.
        /// </summary>
        public class GetTrainingInfo : GetBuildingInfo
        {
        }

        /// <summary>
        /// The stadium save reply returns both the stadium data and its building data, like the
        /// stadium get reply.
        /// </summary>
        public class SaveStadiumInfo : IServerApiResponse
        {
            public StadiumInfo StadiumInfo { get; set; }
            /// <summary>
            /// Like GetStadiumInfo, this reply is not in the GetBuildingInfo family despite holding
            /// a BuildingInfo.
            /// </summary>
            public BuildingInfo BuildingInfo { get; set; }
        }

        public class SaveHospitalInfo : GetBuildingInfo
        {   
        }

        public class SaveTrainingInfo : GetBuildingInfo
        {   
        }

        /// <summary>
        /// Upgrade replies return the building info after the upgrade was started.
        /// </summary>
        public class UpgradeStadium : GetBuildingInfo
        {
        }

        /// <summary>
        /// A hospital upgrade reply is also a GetBuildingInfo for type tests, like the other
        /// upgrade replies.
        /// </summary>
        public class UpgradeHospital : GetBuildingInfo
        {   
        }

        public class UpgradeTraining : GetBuildingInfo
        {   
        }

        /// <summary>
        /// Unlike the upgrade and apply replies, the boost reply is empty and does not derive from
        /// GetBuildingInfo.
        /// </summary>
        public class BoostBuildingUpgrade : IServerApiResponse
        {
        }

        /// <summary>
        /// Applying an upgrade returns the same building info and share popup shape as starting
        /// one.
        /// </summary>
        public class ApplyBuildingUpgrade : GetBuildingInfo
        {
        }

        public class GetPlayerForms : IServerApiResponse
        {
            /// <summary>
            /// PlayerForms is a single MarketPlayerForms object, not an array.
            /// </summary>
            public MarketPlayerForms PlayerForms { get; set; }
        }

        public class SavePlayerForm : IServerApiResponse
        {
        }

        public class BuyPlayerForm : IServerApiResponse
        {
        }

        public class StartCommercial : IServerApiResponse
        {
            /// <summary>
            /// CommercialToken is a string that starts as null.
            /// </summary>
            public String CommercialToken { get; set; }
        }

        public class RewardCommercial : IServerApiResponse
        {
        }

        public class GetMatchLogResult : IServerApiResponse
        {
            public ThrowBallResult ThrowBallResult { get; set; }
        }

        public class GetAuctionLots : IServerApiResponse
        {
            /// <summary>
            /// Lots uses the AuctionItem type of GetAuctions but a different property name, and the
            /// two classes share no base.
            /// </summary>
            public AuctionItem[] Lots { get; set; }
        }

        public class CreateBid : IServerApiResponse
        {
        }

        public class SellPlayerToAuction : IServerApiResponse
        {
        }

        public class CancelLot : IServerApiResponse
        {
        }

        public class GetFreeAgents : IServerApiResponse
        {
            /// <summary>
            /// Agents holds plain PlayerInfo entries.
            /// </summary>
            public PlayerInfo[] Agents { get; set; }
        }

        public class BuyFreeAgent : IServerApiResponse
        {
            /// <summary>
            /// Buying a free agent can return a share popup; selling one, below, returns nothing.
            /// </summary>
            public SharePopupInfo SharePopupInfo { get; set; }
        }

        public class SellFreeAgent : IServerApiResponse
        {
        }

        /// <summary>
        /// This type uses a public field, not a property, and is marked Serializable, unlike the
        /// other replies.
        /// </summary>
        [Serializable]
        public class GetAssetBundleInfo : IServerApiResponse
        {
            /// <summary>
            /// As a field, not a property, AssetBundles is not listed by reflection calls that look
            /// only at properties, such as Type.GetProperties.
            /// </summary>
            public AssetBundleInfo[] AssetBundles;
        }

        public class GetDailyQuestInfo : IServerApiResponse
        {
            /// <summary>
            /// QuestsInfo is a single DailyQuestInfo object.
            /// </summary>
            public DailyQuestInfo QuestsInfo { get; set; }
        }

        public class GetDailyBonusesInfo : IServerApiResponse
        {
            public DailyBonusesInfo DailyBonuses { get; set; }
        }

        public class CollectDailyBonus : IServerApiResponse
        {
        }

        public class CollectDailyQuest : IServerApiResponse
        {
        }

        public class RegisterPushNotification : IServerApiResponse
        {
        }

        public class GetLoadingHints : IServerApiResponse
        {
            /// <summary>
            /// Hints is a string array that starts as null.
            /// </summary>
            public String[] Hints { get; set; }
        }

        public class GetUserOptions : IServerApiResponse
        {
            /// <summary>
            /// Both flags default to false, so a reply left unfilled reads as neither kind of
            /// notification disabled.
            /// </summary>
            public Boolean DisablePushNotifications { get; set; }
            public Boolean DisableMatchResultNotifications { get; set; }
        }

        public class SetUserOptions : IServerApiResponse
        {
        }

        /// <summary>
        /// Has no payload; only the reply's type tells the caller the ids were sent.
        /// </summary>
        public class SendFriendIds : IServerApiResponse
        {
        }

        public class SendFeedback : IServerApiResponse
        {
        }
    }
}
