using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
    // ReSharper disable once InconsistentNaming
    /// <summary>
    /// Core data controller interface
    /// </summary>
    public interface IUserGameData : IGameDataControllerBase
    {
        /// <summary>
        /// Start track the processes that require programmer's attention
        /// </summary>
        /// <param name="onFill">Something received information</param>
        /// <param name="onFinish">All progress finished</param>
        void StartTrackProgress(Action<ProgressBarInfo> onFill, Action onFinish);

        /// <summary>
        /// Update all user's data from server
        /// </summary>
        void UpdateAllData(Action onDataUpdated = null);

        /// <summary>
        /// Cancel data updating request
        /// </summary>
        void StopUpdateAllData();

        /// <summary>
        /// Delete all user related cache
        /// </summary>
        void ClearCachedImages(string[] urlsToLeave = null);

        /// <summary>
        /// Reset data updated
        /// </summary>
        void ResetUpdatedRequest();

        /// <summary>
        /// Load all data from database
        /// </summary>
        void LoadDataFromDatabase();

        /// <summary>
        /// Start coroutine to load texture with sprite
        /// </summary>
        IEnumerator DownloadSpriteFromServer(string spriteUrl);

        /// <summary>
        /// Check for the sprite availability in the memory and return it, if it is there. Null otherwise
        /// </summary>
        /// <param name="url">Sprite resources url</param>
        Sprite LoadSpriteFromMemory(string url);

        /// <summary>
        /// Check for the texture availabilit in the memory and return it, if it is there. Null otherwise
        /// </summary>
        /// <param name="url">Texture resources url</param>
        Texture2D LoadTextureFromMemory(string url);

        /// <summary>
        /// Remove the image from the game memory at any time required
        /// </summary>
        void UnloadSpriteFromMemory(string url);

        /// <summary>
        /// Create new sprite from the texture
        /// </summary>
        /// <param name="texture">Texture to transform in a sprite</param>
        Sprite CreateSpriteFromTexture(Texture2D texture);

        /// <summary>
        /// Access the available skills by index
        /// </summary>
        PlayerSkill GetSkillByIndex(int skillIndex);

        /// <summary>
        /// Get skills by ids
        /// </summary>
        PlayerSkill[] GetPlayerSkills(PlayerSkill[] playerSkills, int[] skillId);

        /// <summary>
        /// Search player by id
        /// </summary>
        PlayerInfo GetPlayerById(int playerId);

        /// <summary>
        /// Store mail controller
        /// </summary>
        IMailData Mail { get; }

        /// <summary>
        /// Store tournament controller
        /// </summary>
        ITournamentsData Tournament { get; }

        /// <summary>
        /// Store team controller
        /// </summary>
        ITeamData Team { get; }

        /// <summary>
        /// Store statistics controller
        /// </summary>
        IStatisticsData Statistics { get; }

        /// <summary>
        /// Store stadium controller
        /// </summary>
        IStadiumData Stadium { get; }

        /// <summary>
        /// Store Shop controller
        /// </summary>
        IShopData Shop { get; }

        /// <summary>
        /// Store game's data controller
        /// </summary>
        IGameSetupData Game { get; }

        /// <summary>
        /// Store user's finance controller
        /// </summary>
        IUserFinanceData UserFinance { get; }

        /// <summary>
        /// Store match data controller
        /// </summary>
        IMatchData Match { get; }

        /// <summary>
        /// Store default app setting
        /// </summary>
        IDefaultSettingsData DefaultSettings { get; }

        /// <summary>
        /// Store authentication controller
        /// </summary>
        IAuthenticationData Authentication { get; }

        /// <summary>
        /// Store user data controller
        /// </summary>
        IUserData User { get; }

        /// <summary>
        /// Store transfers data controller
        /// </summary>
        ITransfersData Transfers { get; }

        /// <summary>
        /// Store hospital data controller
        /// </summary>
        IHospitalData Hospital { get; }

        /// <summary>
        /// Store training controller
        /// </summary>
        ITrainingData Training { get; }

        /// <summary>
        /// Token for widget
        /// </summary>
        string Token { get; set; }

        /// <summary>
        /// Store information about user's friends: first - Friend's id, second - user's information with that id
        /// </summary>
        Dictionary<int, UserInfo> FriendsInfo { get; set; }

        /// <summary>
        /// Store team players order
        /// </summary>
        TeamPlayerOrderInfo TeamPlayersOrder { get; set; }

        /// <summary>
        /// Store available contracts
        /// </summary>
        ContractInfo[] AvailableContracts { get; set; }

        /// <summary>
        /// Store user information
        /// </summary>
        UserInfo UserInfo { get; set; }

        /// <summary>
        /// Store rival user information
        /// </summary>
        UserInfo RivalUserInfo { get; set; }

        /// <summary>
        /// Store user balance
        /// </summary>
        UserBalance UserBalance { get; set; }

        /// <summary>
        /// Store user finances
        /// </summary>
        UserFinances UserFinances { get; set; }

        /// <summary>
        /// Store transfer players
        /// </summary>
        PlayerInfo[] TransferPlayers { get; set; }

        /// <summary>
        /// Store user players
        /// </summary>
        PlayerInfo[] UserPlayers { get; set; }

        /// <summary>
        /// Store rival user players
        /// </summary>
        PlayerInfo[] RivalTeamUserPlayers { get; set; }

        /// <summary>
        /// Store transfer batting players
        /// </summary>
        PlayerInfo[] TransferBatting { get; set; }

        /// <summary>
        /// Store transfer keeping players
        /// </summary>
        PlayerInfo[] TransferKeeping { get; set; }

        /// <summary>
        /// Store transfer fielding players
        /// </summary>
        PlayerInfo[] TransferFielding { get; set; }

        /// <summary>
        /// Store transfer bowling players
        /// </summary>
        PlayerInfo[] TransferBowling { get; set; }

        /// <summary>
        /// Store user's mail letter
        /// </summary>
        List<Letter> Letters { get; set; }

        /// <summary>
        /// Store community letters
        /// </summary>
        List<Letter> CommunityLetters { get; set; }

        /// <summary>
        /// Store team letter
        /// </summary>
        List<Letter> TeamLetters { get; set; }

        /// <summary>
        /// Store tips letter
        /// </summary>
        List<Letter> TipsLetters { get; set; }

        /// <summary>
        /// Store news letter
        /// </summary>
        List<Letter> NewsLetters { get; set; }

        /// <summary>
        /// Store coin toss picture and bowling order
        /// </summary>
        GetCoinToss CoinTossInfo { get; set; }

        /// <summary>
        /// Store requested result for selecting player order bowling
        /// </summary>
        ThrowBallResult ThrowBallResult { get; set; }

        /// <summary>
        /// Mail contacts kept as a list, separate from the per-category letter lists above.
        /// </summary>
        List<MailContactsItem> MailContactLetters { get; set; }

        /// <summary>
        /// Store soft currency for in shopping
        /// </summary>
        ShopCurrencyItem[] SoftCurrencyItems { get; set; }

        /// <summary>
        /// Store hard currency for in shopping
        /// </summary>
        ShopCurrencyItem[] HardCurrencyItems { get; set; }

        /// <summary>
        /// Store booster items for coins for in shopping
        /// </summary>
        ShopBoosterItem[] BoosterItems { get; set; }

        /// <summary>
        /// Store unhealthy players
        /// </summary>
        PlayerHealingInfo[] InjuredPlayers { get; set; }

        /// <summary>
        /// Store healing queue store
        /// </summary>
        PlayerHealingQueueInfo[] HealingQueue { get; set; }

        /// <summary>
        /// Store available fielding strategies
        /// </summary>
        FieldingStrategyInfo[] FieldingStrategies { get; set; }

        /// <summary>
        /// Store user's chosen fielding strategy
        /// </summary>
        SelectedFielderStrategyInfo SelectedFielderStrategy { get; set; }

        /// <summary>
        /// Store player skill
        /// </summary>
        PlayerSkill[] AvailableSkills { get; set; }

        /// <summary>
        /// Store batting tactics
        /// </summary>
        PlayerTacticsData[] BattingTactics { get; set; }

        /// <summary>
        /// Store bowling tactics
        /// </summary>
        PlayerTacticsData[] BowlingTactics { get; set; }

        /// <summary>
        /// Store keeping tactics
        /// </summary>
        PlayerTacticsData[] KeepingTactics { get; set; }

        /// <summary>
        /// Store fielding tactics
        /// </summary>
        PlayerTacticsData[] FieldingTactics { get; set; }

        /// <summary>
        /// Store information whether user wing or lose coin throw at that match
        /// </summary>
        bool WonCoinToss { get; set; }

        /// <summary>
        /// Store the value was batting chosen for coin throw at that match
        /// </summary>
        bool BattingChosen { get; set; }

        /// <summary>
        /// Store career mode groups schedule for first phase
        /// </summary>
        List<CareerScheduleItem> CareerScheduleGroup { get; set; }

        /// <summary>
        /// Store career mode play off schedule for second phase
        /// </summary>
        List<CareerScheduleItem> CareerSchedulePlayOff { get; set; }

        /// <summary>
        /// Store user's players schedule for in team career match between players
        /// </summary>
        List<CareerScheduleItem> CareerSchedulePlayers { get; set; }

        /// <summary>
        /// Store user's scheduled matches information
        /// </summary>
        ScheduledMatchesInfo ScheduledMatchesInfo { get; set; }

        /// <summary>
        /// Store career mode's group status
        /// </summary>
        List<CareerGroupItem> CareerGroups { get; set; }

        /// <summary>
        /// Store losers of the tournament's play off
        /// </summary>
        TournamentNetInfo[] CareerPlayOffLosers { get; set; }

        /// <summary>
        /// Store leaders of the tournament's play off
        /// </summary>
        TournamentNetInfo[] CareerPlayOffLeaders { get; set; }

        /// <summary>
        /// Tournament the user is currently in, kept apart from the career schedule and group
        /// lists.
        /// </summary>
        CurrentTournamentInfo CurrentTournamentInfo { get; set; }

        /// <summary>
        /// Friendly-match candidates drawn from players; kept separate from the friends list below.
        /// </summary>
        List<CareerFriendlyItem> CareerFriendlyPlayers { get; set; }

        /// <summary>
        /// Friendly-match candidates drawn from the user's friends.
        /// </summary>
        List<CareerFriendlyItem> CareerFriendlyFriends { get; set; }

        /// <summary>
        /// A settable property despite its verb-like name; reading it runs no request here.
        /// </summary>
        Teams GetTeams { get; set; }

        /// <summary>
        /// Facebook access token, held apart from the widget Token above.
        /// </summary>
        string FacebookAccessToken { get; set; }

        /// <summary>
        /// Team info for whoever picks the coin side, used with WonCoinToss and BattingChosen.
        /// </summary>
        TeamInfo CoinSideChooserInfo { get; set; }

        /// <summary>
        /// Match moments as a mutable list, so callers can add to it in place.
        /// </summary>
        List<MatchMoment> MatchMoments { get; set; }

        /// <summary>
        /// Available leagues.
        /// </summary>
        LeagueInfo[] Leagues { get; set; }

        /// <summary>
        /// Countries available for tournaments.
        /// </summary>
        TournamentCountryInfo[] TournamentCountries { get; set; }

        /// <summary>
        /// Friends as an array of details, unlike FriendsInfo, which maps friend id to UserInfo.
        /// </summary>
        UserDetails[] Friends { get; set; }

        /// <summary>
        /// Profile of the current user; the rival below uses the same type, so code can be shared.
        /// </summary>
        ProfileUserData ProfileUser { get; set; }

        /// <summary>
        /// Profile of the rival user being viewed.
        /// </summary>
        ProfileUserData ProfileRivalUser { get; set; }

        /// <summary>
        /// Achievements of the current user; rival achievements are stored separately.
        /// </summary>
        ProfileAchievementItem[] ProfileAchievements { get; set; }

        /// <summary>
        /// Achievements of the rival user.
        /// </summary>
        ProfileAchievementItem[] RivalUserProfileAchievements { get; set; }

        /// <summary>
        /// Trophies of the current user; rival trophies are stored separately.
        /// </summary>
        ProfileTrophyData[] ProfileTrophies { get; set; }

        /// <summary>
        /// Trophies of the rival user.
        /// </summary>
        ProfileTrophyData[] RivalUserProfileTrophies { get; set; }

        /// <summary>
        /// Statistics for the tournament.
        /// </summary>
        TournamentStatistics TournamentStatistics { get; set; }

        /// <summary>
        /// Stadium part of the finance screen, separate from MainStadiumInfo.
        /// </summary>
        FinanceStadiumData FinanceStadiumData { get; set; }

        /// <summary>
        /// Contracts as shown in finances, separate from AvailableContracts.
        /// </summary>
        FinanceContractItem[] FinanceContracts { get; set; }

        /// <summary>
        /// Daily report; it shares its type with the season report, so only the property tells the
        /// period.
        /// </summary>
        FinanceReportData FinanceDailyReport { get; set; }

        /// <summary>
        /// Season report, same type as the daily one.
        /// </summary>
        FinanceReportData FinanceSeasonReport { get; set; }

        /// <summary>
        /// Player data for the finance screen.
        /// </summary>
        FinancePlayers FinancePlayers { get; set; }

        /// <summary>
        /// One player selected within the finance screen.
        /// </summary>
        PlayerInfo FinancePlayerInfo { get; set; }

        /// <summary>
        /// Training slots.
        /// </summary>
        TrainingSlotItem[] TrainingSlots { get; set; }

        /// <summary>
        /// Logo constructor state.
        /// </summary>
        LogoConstructorInfo LogoConstructorInfo { get; set; }

        /// <summary>
        /// Avatars offered in stock; bought ones are kept in a separate array.
        /// </summary>
        UserAvatarInfo[] StockAvatar { get; set; }

        /// <summary>
        /// Avatars the user has bought.
        /// </summary>
        UserAvatarInfo[] BoughtAvatar { get; set; }

        /// <summary>
        /// Frames available to the user.
        /// </summary>
        UserFrameInfo[] AvailableFrames { get; set; }

        /// <summary>
        /// Avatar constructor state.
        /// </summary>
        AvatarConstructorInfo AvatarConstructorInfo { get; set; }

        /// <summary>
        /// Daily bonus state.
        /// </summary>
        DailyBonusInfo DailyBonusInfo { get; set; }

        /// <summary>
        /// Main stadium as a StadiumInfo; the property named StadiumInfo below is a BuildingInfo,
        /// so the two are easy to confuse.
        /// </summary>
        StadiumInfo MainStadiumInfo { get; set; }

        /// <summary>
        /// The stadium as a building, sharing BuildingInfo with the hospital and training entries.
        /// </summary>
        BuildingInfo StadiumInfo { get; set; }

        /// <summary>
        /// The hospital as a building.
        /// </summary>
        BuildingInfo HospitalInfo { get; set; }

        /// <summary>
        /// The training facility as a building.
        /// </summary>
        BuildingInfo TrainingInfo { get; set; }

        /// <summary>
        /// Player forms for the market.
        /// </summary>
        MarketPlayerForms PlayerForms { get; set; }

        /// <summary>
        /// Read-only here: callers can read the current over but cannot replace it through this
        /// interface.
        /// </summary>
        OverData CurrentOverData { get; }

        /// <summary>
        /// Maintenance details from the server.
        /// </summary>
        MaintenanceData Maintenance { get; set; }

        /// <summary>
        /// Flag kept apart from Maintenance; both are settable, and nothing here keeps them in
        /// step.
        /// </summary>
        bool MaintenanceEnabled { get; set; }
    }
}
