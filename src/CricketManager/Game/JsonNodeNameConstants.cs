/*
 * Gives one name to each piece of text used in the game's JSON messages: mostly property keys,
 * plus a few literal values such as statuses, login codes and knockout round labels. The class has
 * no fields that change and no methods; every member is a public const string, so each can serve
 * as a switch case label or an attribute argument. C# copies a const value into every place that
 * uses it at compile time, so any assembly that references a member must be rebuilt after its text
 * changes. Several members hold the same text under different names.
 */
using System.Linq;

namespace CricketManager.Game
{
    /// <summary>
    /// Static and made only of constants, so there is nothing to construct, initialize or reset,
    /// and reads from any thread see the same values. Lookups of JSON keys are ordinal and
    /// case-sensitive in the common JSON libraries, so the exact letter case of each value below
    /// matters as much as its spelling.
    /// </summary>
    public static class JsonNodeNameConstants
    {
        /// <summary>
        /// Members start with a c prefix. Most end in Node and hold a key, but the suffix does not
        /// reliably tell a key from a value: some keys have no suffix at all
        /// (cAlreadyTrainedSkills), and some values use the same suffix (cCompletedNode holds a
        /// status word). Go by the text in quotes, not the member name.
        /// </summary>
        public const string cThrowBallResultNode = "throwBallResult";
        public const string cUserTokenNode = "userToken";
        public const string cAchievementIdNode = "achievementId";
        public const string cAchievementLevelsAvailableNode = "achievementLevelsAvailable";
        public const string cAchievementLevelsCompletedNode = "achievementLevelsCompleted";
        public const string cAchievementsNode = "achievements";
        public const string cActiveTypeNode = "activeType";
        public const string cAfterValueNode = "afterValue";
        public const string cAgilityNode = "agility";
        /// <summary>
        /// No Node suffix here or on cAvailableToTrainSkills, yet both hold camelCase key text
        /// shaped like the keys around them. Search for these names separately when renaming key
        /// members by pattern.
        /// </summary>
        public const string cAlreadyTrainedSkills = "alreadyTrainedSkills";
        public const string cAmountNode = "amount";
        public const string cAvailableToTrainSkills = "availableToTrainSkills";
        public const string cAvatarPathNode = "avatarPath";
        public const string cAvatarUrlNode = "avatarUrl";
        public const string cMatchKeyMomentsNode = "matchKeyMoments";
        public const string cAvgRunsNode = "avgRuns";
        /// <summary>
        /// "ballFaced" is singular and differs from cBallsFacedNode ("ballsFaced") further down.
        /// Under an exact comparison the two match different keys, so the one chosen must match the
        /// payload being read.
        /// </summary>
        public const string cBallFacedNode = "ballFaced";
        public const string cBallNode = "ball";
        public const string cBankNode = "bank";
        /// <summary>
        /// Holds "bat", the same text as cBatNode. Both are constants with equal values, so they
        /// cannot both be case labels in one switch: the compiler rejects duplicate case values.
        /// Editing one does not change the other.
        /// </summary>
        public const string cBatSelection = "bat";
        public const string cBatsmenNode = "batsmen";
        public const string cBattingNode = "batting";
        public const string cBattingTeamIdNode = "battingTeamId";
        public const string cBodySkillsNode = "bodySkills";
        /// <summary>
        /// Same text as cBoostersNode. A change to "boosters" must be made in both places for code
        /// using either name to keep matching the same key.
        /// </summary>
        public const string cBoostersNodeName = "boosters";
        public const string cBowlersNode = "bowlers";
        public const string cBowlingNode = "bowling";
        public const string cCatcherPlayerIdNode = "catcherPlayerId";
        public const string cCatchesNode = "catches";
        public const string cCenturiesNode = "centuries";
        public const string cCharacteristicInfoNode = "characteristicInfo";
        /// <summary>
        /// Same text as cCoinsNode further down. Both names must keep the same value if code
        /// reading and writing "coins" uses different names.
        /// </summary>
        public const string cCoinsNodeName = "coins";
        public const string cCoinTossNode = "coinToss";
        public const string cColorsNode = "colors";
        public const string cCommonNode = "common";
        /// <summary>
        /// Upper case, unlike the camelCase keys around it. This reads as a value to compare
        /// against rather than a key, and an ordinal comparison will not match "completed" or
        /// "Completed". cWaitMailNode and cWaitTeamNode follow the same upper-case form.
        /// </summary>
        public const string cCompletedNode = "COMPLETED";
        public const string cConstructorInfoNode = "constructorInfo";
        public const string cContractsNode = "contracts";
        public const string cCostBattingPoints = "costBattingPoints";
        /// <summary>
        /// Snake case ("cost_boost") among camelCase keys. The underscore is part of the key text,
        /// so it is not interchangeable with a camelCase spelling such as "costBoost".
        /// </summary>
        public const string cCostBoostNode = "cost_boost";
        public const string cCostBowlingPoints = "costBowlingPoints";
        public const string cCostFieldingPoints = "costFieldingPoints";
        public const string cCostHardCurrencyNode = "costHardCurrency";
        public const string cCostKeepingPoints = "costKeepingPoints";
        public const string cCostNode = "cost";
        public const string cCostSoftCurrencyNode = "costSoftCurrency";
        public const string cCostToCompleteNode = "costToComplete";
        public const string cCountryCodeNode = "countryCode";
        public const string cCreatedAtNode = "createdAt";
        public const string cCurrentFansCountNode = "currentFansCount";
        public const string cCurrentlyValueNode = "currentlyValue";
        public const string cCurrentPageNode = "currentPage";
        public const string cDateOfBirthNode = "dateOfBirth";
        public const string cDeliveryNode = "delivery";
        public const string cDescriptionNode = "description";
        public const string cDirectionNode = "direction";
        public const string cDismissalPlayerIdNode = "dismissalPlayerId";
        public const string cDismissalReasonNode = "dismissalReason";
        public const string cDisplayNameNode = "displayName";
        public const string cEconomyRateNode = "economyRate";
        /// <summary>
        /// Literal text with a slash, not a number: "1/8" is never evaluated as a fraction and only
        /// matches the exact three characters. cQuarterFinals, cSemiFinals and cSixTeenthFinals
        /// follow the same form with 4, 2 and 16.
        /// </summary>
        public const string cEightFinals = "1/8";
        public const string cElementsNode = "elements";
        /// <summary>
        /// Holds "email", the same text as cEmailLoginTypeNode. One is named as a key and the other
        /// as a login code, but they are equal constants and share the switch case restriction.
        /// </summary>
        public const string cEmailNodeName = "email";
        /// <summary>
        /// The four letters "null", not a C# null reference. Comparing a null string to this
        /// constant gives false, and a JSON null read as text by a library may or may not arrive as
        /// this text. cNullNode holds the same value.
        /// </summary>
        public const string cEmptyField = "null";
        /// <summary>
        /// The value ("expensesInfo") differs from the member name. When matching a payload, search
        /// by the quoted text. The same holds for cIncomeNodeName ("incomesInfo") and
        /// cSummaryNodeName ("currentBalance").
        /// </summary>
        public const string cExpensesNodeName = "expensesInfo";
        public const string cExperiencePointsNode = "experiencePoints";
        public const string cExtraBallNode = "extraBall";
        public const string cFieldDistanceNode = "fieldDistance";
        public const string cFieldersInRegionNode = "fieldersInRegion";
        public const string cFieldersNode = "fielders";
        public const string cFieldingNode = "fielding";
        public const string cFieldingRegionNode = "fieldRegion";
        public const string cFirstNameNode = "firstName";
        public const string cFreeSkillsNode = "freeSkills";
        public const string cFriendsNode = "friends";
        public const string cGameSkillsNode = "gameSkills";
        public const string cGeneralNode = "general";
        /// <summary>
        /// Holds "group". Its Type suffix does not mark it as anything other than plain text, and
        /// it is distinct from cGroupNameNode ("groupName").
        /// </summary>
        public const string cGroupType = "group";
        public const string cGuestInfoNode = "guestInfo";
        public const string cHalfCenturiesNode = "halfCenturies";
        public const string cHandednessNode = "handedness";
        public const string cHealingInfoNode = "healingInfo";
        public const string cHighestScoreNode = "highestScore";
        public const string cHostInfoNode = "hostInfo";
        public const string cIconNode = "icon";
        public const string cIconUrlNode = "iconUrl";
        public const string cIdNode = "id";
        /// <summary>
        /// Same text as cAssetBundleTargetPlatformNode at the end of the class. The two names are
        /// equal constants, so either one yields the same key.
        /// </summary>
        public const string cBundlePlatform = "assetBundleTargetPlatform";
        public const string cIdsNode = "ids";
        public const string cIncomeNode = "income";
        /// <summary>
        /// Named like cIncomeNode but holding "incomesInfo" rather than "income". The two match
        /// different keys and are not interchangeable.
        /// </summary>
        public const string cIncomeNodeName = "incomesInfo";
        public const string cIncomePerDayNode = "incomePerDay";
        public const string cInjuriesNode = "injuries";
        public const string cInjuryIdNode = "injuryId";
        public const string cInjuryNode = "injury";
        /// <summary>
        /// "innings" and cInningNode's "inning" differ by one letter. Under exact matching, using
        /// the wrong one finds nothing.
        /// </summary>
        public const string cInningsNode = "innings";
        public const string cInningNode = "inning";
        public const string cInProgressNode = "inProgress";
        public const string cIsBallReturnedToPitch = "isBallReturnedToPitch";
        public const string cIsBoughtNode = "isBought";
        public const string cIsCompletedNode = "isCompleted";
        public const string cIsResetedNode = "isReseted";
        public const string cIsDefaultNode = "isDefault";
        public const string cIsFinishedNode = "isFinished";
        public const string cIsOnlineNode = "isOnline";
        public const string cIsPlayerInTrainingNode = "isPlayerInTraining";
        public const string cIsPremiumNode = "isPremium";
        public const string cIsReadNode = "isRead";
        public const string cIsReadyNode = "isReady";
        public const string cIsRewardsCollectedNode = "isRewardsCollected";
        public const string cIsRewardCollectedNode = "isRewardCollected";
        public const string cIsSentFriendlyMatchInviteNode = "isSentFriendlyMatchInvite";
        public const string cKeepingNode = "keeping";
        public const string cLastNameNode = "lastName";
        public const string cLeadersNetNode = "leaders_net";
        public const string cLeagueIdNode = "leagueId";
        public const string cLeaguesNode = "leagues";
        public const string cLevelNode = "level";
        public const string cLoginMethodNode = "loginMethod";
        public const string cLogoNode = "logo";
        public const string cLogoUrlNode = "logoUrl";
        /// <summary>
        /// Holds the text exactly as shown. Matching depends on the letters in quotes, so keep this
        /// spelling unless every producer of the key changes with it.
        /// </summary>
        public const string cLoosesNode = "looses";
        public const string cLosersNetNode = "loosers_net";
        public const string cLostNode = "lost";
        public const string cMaidensNode = "maidens";
        public const string cMarketPlayersNode = "marketPlayers";
        public const string cUserPlayersNode = "userPlayers";
        public const string cMarketPlayerIdNode = "marketPlayerId";
        /// <summary>
        /// Snake case "mask_url", while cMaskUrlNodeAlternative holds camelCase "maskUrl". They are
        /// distinct keys, so code accepting either form has to look up both.
        /// </summary>
        public const string cMaskUrlNode = "mask_url";
        public const string cMaskUrlNodeAlternative = "maskUrl";
        public const string cMatchesNode = "matches";
        public const string cMatchIdNode = "matchId";
        public const string cMatchInfoNode = "matchInfo";
        public const string cMatchTypeNode = "matchType";
        public const string cFansCountNode = "fansCount";
        public const string cMaxTicketPriceNode = "maxTicketPrice";
        public const string cMessageNode = "message";
        /// <summary>
        /// The leading underscore is part of the key: "_meta" will not match "meta".
        /// </summary>
        public const string cMetaNode = "_meta";
        public const string cMinTicketPriceNode = "minTicketPrice";
        public const string cMomentIdNode = "momentId";
        /// <summary>
        /// Same text as cMoralNode further down. These equal constants cannot both appear as case
        /// labels in one switch.
        /// </summary>
        public const string cMoraleNode = "morale";
        public const string cNameNode = "name";
        public const string cTutorialNameNode = "tutorialName";
        public const string cEffectNode = "effect";
        public const string cNickNameNode = "nickName";
        public const string cNoBallsNode = "noBalls";
        public const string cNonStrikerPlayerIdNode = "nonStrikerPlayerId";
        public const string cNotificationsNode = "notifications";
        public const string cNotOutsNode = "notOuts";
        /// <summary>
        /// Same four-letter text as cEmptyField. It carries no special meaning to C#; it is only a
        /// string to compare against.
        /// </summary>
        public const string cNullNode = "null";
        public const string cOutcomeNode = "outcome";
        /// <summary>
        /// "over" (singular) and cOversNode's "overs" are separate keys. Likewise
        /// cBallNode/cBallsNode and cTeamNode/cTeamsNode each pair a singular with a plural.
        /// </summary>
        public const string cOverNode = "over";
        public const string cOversNode = "overs";
        public const string cPageCountNode = "pageCount";
        public const string cPatternColorNode = "patternColor";
        public const string cPatternsNode = "patterns";
        public const string cPatternNode = "pattern";
        public const string cPerPageNode = "perPage";
        public const string cPlayedMatchesNode = "playedMatches";
        /// <summary>
        /// Snake case like cPlayerSkill ("player_skill"). The underscore forms are different keys
        /// from any camelCase spelling of the same words.
        /// </summary>
        public const string cPlayerCharacteristic = "player_characteristic";
        public const string cPlayerIdNode = "playerId";
        public const string cPlayerInfoNode = "playerInfo";
        public const string cPlayerNameNode = "playerName";
        public const string cPlayerSkill = "player_skill";
        public const string cPlayersNode = "players";
        public const string cPointsNode = "points";
        public const string cPositionIdNode = "positionId";
        public const string cPositionNameNode = "positionName";
        public const string cPositionNode = "position";
        public const string cPositionsNode = "positions";
        public const string cPowerNode = "power";
        public const string cPriceNode = "price";
        public const string cPrimaryColorNode = "primaryColor";
        public const string cProgressInfoNode = "progressInfo";
        /// <summary>
        /// Literal "1/4". Like cEightFinals, it is text, not a division result, so building the
        /// label from numbers must reproduce the exact characters.
        /// </summary>
        public const string cQuarterFinals = "1/4";
        public const string cQueueIdNode = "queueId";
        public const string cQueueNode = "queue";
        public const string cRatingNode = "rating";
        public const string cReceivedAtNode = "receivedAt";
        public const string cReceiverIdNode = "receiverId";
        public const string cRegistrationStatusNode = "registrationStatus";
        public const string cRemainNode = "remain";
        public const string cResultNode = "result";
        public const string cRivalTeamInfoNode = "rivalTeamInfo";
        public const string cRunsNode = "runs";
        public const string cScheduledTimeNode = "scheduledTime";
        public const string cScoreAchievedNode = "scoreAchieved";
        public const string cScoreToCompleteNode = "scoreToComplete";
        /// <summary>
        /// The name is plural, but the value is singular "selectedStrategy", identical to
        /// cSelectedStrategyNode. The two names resolve to one key.
        /// </summary>
        public const string cSelectedStrategiesNode = "selectedStrategy";
        public const string cSemiFinals = "1/2";
        public const string cSenderIdNode = "senderId";
        public const string cSenderNameNode = "senderName";
        public const string cShapesNode = "shapes";
        public const string cSideNode = "side";
        /// <summary>
        /// Literal "1/16", with the same text rule as the other round labels.
        /// </summary>
        public const string cSixTeenthFinals = "1/16";
        public const string cSkillIdNode = "skillId";
        public const string cSkillInfoNode = "skillInfo";
        public const string cSkillsNode = "skills";
        public const string cSkillTypeNode = "skillType";
        public const string cSortNode = "sort";
        public const string cSpecializationsNode = "specializations";
        public const string cSpeedNode = "speed";
        public const string cStadiumNode = "stadium";
        public const string cStaminaNode = "stamina";
        public const string cStartedAtNode = "startedAt";
        public const string cStartedTimeNode = "startedTime";
        public const string cStartTimeNode = "startTime";
        public const string cStatisticsNode = "statistics";
        public const string cStatsNode = "stats";
        /// <summary>
        /// This member and the status members that follow hold short lowercase words. cStatusNode
        /// in the middle of them holds the key text "status" itself, and it is the only one of them
        /// that names a key.
        /// </summary>
        public const string cStatusBusy = "busy";
        public const string cStatusFinished = "finished";
        public const string cStatusFree = "free";
        public const string cStatusLocked = "locked";
        /// <summary>
        /// The key "status". It differs in kind from its neighbours cStatusBusy, cStatusFinished,
        /// cStatusFree, cStatusLocked, cStatusStarted and cStatusAdded, which hold lowercase words.
        /// </summary>
        public const string cStatusNode = "status";
        public const string cStatusStarted = "started";
        public const string cStatusAdded = "added";
        public const string cStrategiesNode = "strategies";
        public const string cStrategyIdNode = "strategyId";
        public const string cStrikeRateNode = "strikeRate";
        public const string cStrikerPlayerIdNode = "strikerPlayerId";
        public const string cStrikerPlayerNameNode = "strikerPlayerName";
        /// <summary>
        /// Lowercase "false". In .NET, bool.ToString() returns "False" with a capital F, so an
        /// ordinal comparison between that output and this constant fails. Compare ignoring case,
        /// or parse to bool first.
        /// </summary>
        public const string cStringFalse = "false";
        public const string cStumpingsNode = "stumpings";
        public const string cRunOutsNode = "runOuts";
        /// <summary>
        /// The value "currentBalance" shares nothing with the member name. Search by the quoted
        /// text when tracing where this key is produced or read.
        /// </summary>
        public const string cSummaryNodeName = "currentBalance";
        public const string cSymbolsNode = "symbols";
        public const string cTacticIdNode = "tacticId";
        /// <summary>
        /// Holds "tactics", the same as cTacticsNode two lines down. Both names refer to one key,
        /// and only one of them may be a case label in a given switch.
        /// </summary>
        public const string cTacticNode = "tactics";
        public const string cTacticSkillsNode = "tacticSkills";
        /// <summary>
        /// Duplicates the text of cTacticNode. cTacticsIdNode ("tacticsId") and cTacticIdNode
        /// ("tacticId") are two separate keys, not aliases.
        /// </summary>
        public const string cTacticsNode = "tactics";
        public const string cTacticsIdNode = "tacticsId";
        public const string cTeamIdNode = "teamId";
        public const string cTeamInfoNode = "teamInfo";
        public const string cTeamNode = "team";
        public const string cTeamPlayersNode = "teamPlayers";
        public const string cTeamRoleNode = "teamRole";
        public const string cTeamsNode = "teams";
        public const string cTicketPriceNode = "ticketPrice";
        public const string cTicketsNode = "tickets";
        public const string cTiesNode = "ties";
        public const string cTimeToHealNode = "timeToHeal";
        public const string cTimeToTrainNode = "timeToTrain";
        public const string cTitleNode = "title";
        public const string cTitleForAppNode = "titleForApp";
        /// <summary>
        /// Holds "token", the same as cTokenNode further down. cTokenIdNode and cTokenDataNode hold
        /// different keys.
        /// </summary>
        public const string cTokenNodeName = "token";
        public const string cTossResultNode = "tossResult";
        public const string cTotalCountNode = "totalCount";
        public const string cTotalNode = "total";
        public const string cTotalSalaryNode = "totalSalary";
        public const string cTournamentCountriesNode = "tournamentCountries";
        public const string cTournamentCountryIdNode = "tournamentCountryId";
        public const string cCountryIdNode = "countryId";
        public const string cTournamentCountryNameNode = "tournamentCountryName";
        public const string cTournamentInfoNode = "tournamentInfo";
        public const string cTournamentNameNode = "tournamentName";
        public const string cTournamentTypeNode = "tournamentType";
        public const string cTrainingGroundIndexNode = "trainingGroundIndex";
        public const string cTrainingGroundsNode = "trainingGrounds";
        public const string cTrainingIdNode = "trainingId";
        public const string cTrainingInfoNode = "trainingInfo";
        public const string cTrainingNode = "training";
        public const string cTrainingsNode = "trainings";
        public const string cTrainingTypeNode = "trainingType";
        public const string cTransfersNode = "transfers";
        public const string cTrophiesAvailableNode = "trophiesAvailable";
        public const string cTrophiesCompletedNode = "trophiesCompleted";
        public const string cTypeNode = "type";
        public const string cUpdatedAtNode = "updatedAt";
        public const string cUrlNode = "url";
        public const string cUserFriendRequestId = "userFriendRequestId";
        public const string cUserFriendRequestsNode = "userFriendRequests";
        public const string cUserIdNode = "userId";
        public const string cUserInfoNode = "userInfo";
        public const string cUserLevelNode = "userLevel";
        public const string cUserLevelUnlockNode = "userLevelUnlock";
        public const string cUserProfileInfoNode = "userProfileInfo";
        /// <summary>
        /// Upper case with an underscore, the same form as cWaitTeamNode and cCompletedNode.
        /// Compare with exact case.
        /// </summary>
        public const string cWaitMailNode = "WAIT_EMAIL";
        public const string cWaitTeamNode = "WAIT_TEAM";
        public const string cWicketsNode = "wickets";
        public const string cWidesNode = "wides";
        public const string cWinnerTeamIdNode = "winnerTeamId";
        public const string cWinsNode = "wins";
        /// <summary>
        /// cWonNode and cWonSelection both hold "won". cWonSelection also follows a different
        /// suffix pattern, so look at values, not names, when checking for duplicates.
        /// </summary>
        public const string cWonNode = "won";
        public const string cWonSelection = "won";
        /// <summary>
        /// Lowercase "nickname", while cNickNameNode holds "nickName". Under case-sensitive lookup
        /// these name different keys.
        /// </summary>
        public const string cWrongNickNameNode = "nickname";

        /// <summary>
        /// The keys from here down to cTailsNode mix credential, device and social login fields.
        /// Some, such as cTokenNode and cEmailLoginTypeNode, repeat text already defined above.
        /// </summary>
        public const string cApiAccessTokenNode = "apiAccessToken";
        public const string cDeviceIdNode = "deviceId";
        /// <summary>
        /// "username" here and "userName" in cUserNameAlternativeNode differ only in the case of
        /// one letter. They are distinct keys, and code that must accept both has to try both.
        /// </summary>
        public const string cUserNameNode = "username";
        public const string cUserNameAlternativeNode = "userName";
        public const string cPasswordNode = "password";
        public const string cConfirmPasswordNode = "confirmPassword";
        public const string cTeamNameNode = "teamName";
        public const string cSpecializationNode = "specialization";
        public const string cTokenNode = "token";
        public const string cTokenIdNode = "tokenId";
        public const string cCharacteristicNode = "characteristic";
        public const string cJsonDataNode = "jsonData";
        /// <summary>
        /// All lowercase "openid". A camelCase "openId" would be a different key.
        /// </summary>
        public const string cOpenIdNode = "openid";
        public const string cFacebookAccessTokenNode = "facebookAccessToken";
        public const string cDeviceTypeNode = "deviceType";
        public const string cGoogleIdNode = "googleId";
        public const string cRivalTeamNode = "rivalTeamId";
        public const string cCoinSideNode = "coinSide";
        /// <summary>
        /// cHeadsNode and cTailsNode hold lowercase words. They are values rather than keys, and
        /// they are compared as exact text.
        /// </summary>
        public const string cHeadsNode = "heads";
        public const string cTailsNode = "tails";

        /// <summary>
        /// Holds "bat", the same as cBatSelection. cFieldNode ("field") differs from cFieldingNode
        /// ("fielding") and from cFieldsNode-like plurals, so pick the one whose text matches the
        /// payload.
        /// </summary>
        public const string cBatNode = "bat";
        public const string cFieldNode = "field";

        public const string cSalaryNode = "salary";
        public const string cPageNode = "page";
        public const string cLimitNode = "limit";
        public const string cSearchTypeNode = "searchType";
        public const string cOnlineStatusNode = "onlineStatus";

        public const string cMatchKeyMomentIdNode = "matchKeyMomentId";
        public const string cMatchKeyMomentTypeNode = "matchKeyMomentType";
        public const string cMatchKeyMomentInfoNode = "matchKeyMomentInfo";

        public const string cToNode = "to";
        public const string cFromNode = "from";

        public const string cInviteSendDirectionNode = "inviteSendDirection";
        public const string cUserFriendInviteIdNode = "userFriendInviteId";

        public const string cHealingIdNode = "healingId";
        public const string cHospitalSlotIndex = "hospitalSlotIndex";
        public const string cTimeToRestoreNode = "timeToRestore";

        public const string cAvatarIdNode = "avatarId";

        public const string cStockAvatarsNode = "stockAvatars";
        public const string cBoughtAvatarsNode = "boughtAvatars";
        public const string cHospitalSlotsNode = "hospitalSlots";
        public const string cTrainingSlotsNode = "trainingSlots";
        public const string cHospitalLevelUnlockNode = "hospitalLevelUnlock";
        public const string cHospitalBedInfoNode = "hospitalBedInfo";
        public const string cHospitalBedIdNode = "hospitalBedId";
        public const string cAmountStartedNode = "amountStarted";
        public const string cAmountRestoredNode = "amountRestored";
        public const string cAmountToRestoreNode = "amountToRestore";
        public const string cFitnessNode = "fitness";
        /// <summary>
        /// Same text "morale" as cMoraleNode, under a name missing the final e. Both resolve to one
        /// key.
        /// </summary>
        public const string cMoralNode = "morale";
        public const string cHostTeamInfoNode = "hostTeamInfo";
        public const string cGuestTeamInfoNode = "guestTeamInfo";
        public const string cHostTeamNode = "hostTeam";
        public const string cGuestTeamNode = "guestTeam";
        public const string cIsWinnerNode = "isWinner";
        public const string cIsFirstBattingNode = "isFirstBatting";
        public const string cBattingStatisticsNode = "battingStatistics";
        public const string cBowlingStatisticsNode = "bowlingStatistics";
        public const string cLeagueNode = "league";
        public const string cHighlightsNode = "highlights";

        public const string cExperiencesNode = "experiences";
        public const string cExperiencePercentageValue = "experiencePercentageValue";

        public const string cSkillPointsNode = "skillPoints";

        public const string cAvatarConstructorNode = "avatarConstructor";
        public const string cAvatarInfoNode = "avatarInfo";
        public const string cFrameInfoNode = "frameInfo";
        public const string cAvatarFramesNode = "avatarFrames";
        public const string cBoughtIdNode = "boughtId";
        public const string cColorNode = "color";
        public const string cUserAvatarFrameIdNode = "userAvatarFrameId";

        public const string cFrameIdNode = "frameId";

        public const string cLogoFrameNode = "logoFrame";
        public const string cFrameColorNode = "frameColor";

        public const string cAuctionLotIdNode = "auctionLotId";
        public const string cAuctionsNode = "auctions";
        public const string cAuctionNameNode = "auctionName";
        public const string cValueNode = "value";
        public const string cMinValueNode = "minValue";
        public const string cPeriodNode = "period";
        public const string cBetsInfoNode = "betsInfo";
        public const string cIsTransferWindowOpenNode = "isTransferWindowOpen";
        public const string cAggressionNode = "aggression";

        public const string cBowlingOrderNode = "bowlingOrder";
        public const string cBattingOrderNode = "battingOrder";

        public const string cTrainingCampUnlockLevelNode = "trainingCampLevelUnlock";

        public const string cAuctionPriceNode = "auctionPrice";
        public const string cTransferPriceNode = "tranfserPrice";

        public const string cFreeTransfersNode = "freeTransfers";
        public const string cTransferIdNode = "transferId";

        public const string cRewardsNode = "rewards";
        public const string cHardCurrencyNode = "hardCurrency";
        public const string cSoftCurrencyNode = "softCurrency";

        public const string cItemIdNode = "itemId";
        public const string cBoosterIdNode = "boosterId";

        /// <summary>
        /// Scoreboard, fielding and batsmen keys in this group are plain camelCase. cStrikerNode
        /// and cNonStrikerNode differ from cStrikerPlayerIdNode and cNonStrikerPlayerIdNode, which
        /// name id keys.
        /// </summary>
        public const string cBattingScoreboardNode = "battingScoreboard";

        public const string cFieldingDataNode = "fieldingData";
        public const string cShotDirectionsNode = "shotDirections";

        public const string cCurrentBatsmenNode = "currentBatsmen";
        public const string cStrikerNode = "striker";
        public const string cReadyInfoNode = "readyInfo";
        public const string cNonStrikerNode = "nonStriker";
        public const string cLastOverNode = "lastOver";

        public const string cCommonInfoNode = "commonInfo";

        public const string cBowlingScoreboardNode = "bowlingScoreboard";
        public const string cCurrentBowlerNode = "currentBowler";

        /// <summary>
        /// Boolean-named keys such as isInningsFinished and isMatchFinished hold only the key text.
        /// How true and false are read from them is not fixed here; see cStringFalse for the
        /// lowercase text form.
        /// </summary>
        public const string cIsInningsFinishedNode = "isInningsFinished";
        public const string cIsMatchFinishedNode = "isMatchFinished";

        public const string cDataNode = "data";
        public const string cEventNode = "event";
        public const string cSuccessNode = "success";

        public const string cSubscriptionIdNode = "subscriptionId";

        public const string cFirstBattingTeamIdNode = "firstBattingTeamId";
        public const string cBallsNode = "balls";

        public const string cBestPriceNode = "isBestPrice";
        public const string cMostPopularNode = "isMostPopular";
        public const string cItemsNode = "items";
        public const string cDurationNode = "duration";
        public const string cImageUrl = "imageUrl";

        public const string cBonusNode = "bonus";
        public const string cRewardTypeNode = "rewardType";

        public const string cLoginTypeNode = "loginType";

        /// <summary>
        /// cTimezoneTypeNode beside it uses snake case ("timezone_type") while "date" and
        /// "timezone" have no separator. Each must be spelled exactly as shown to match.
        /// </summary>
        public const string cDateNode = "date";
        public const string cTimezoneTypeNode = "timezone_type";
        public const string cTimezoneNode = "timezone";

        /// <summary>
        /// Short lowercase codes: "fb" and "gp" here and "email" two lines down. They are values of
        /// a login kind, not keys, and the last one equals cEmailNodeName.
        /// </summary>
        public const string cFacebookLoginTypeNode = "fb";
        public const string cGoogleLoginTypeNode = "gp";
        public const string cEmailLoginTypeNode = "email";

        public const string cStadiumIdNode = "stadiumId";
        public const string cBuildingIdNode = "buildingId";
        public const string cFansAmountNode = "fansAmount";
        public const string cUpgradeCostNode = "upgradeCost";
        public const string cBoostCostNode = "boostCost";
        public const string cIncreaseByNode = "increaseBy";
        public const string cUpgradeStartTimeNode = "upgradeStartTime";
        public const string cUpgradeEndTimeNode = "upgradeEndTime";
        public const string cEndTimeNode = "endTime";
        public const string cUpgradeDurationNode = "upgradeDuration";
        public const string cIsReadyToApplyNode = "isReadyToApply";
        public const string cAccelerationNode = "acceleration";
        public const string cBuildingInfoNode = "buildingInfo";

        public const string cSenderInfoNode = "senderInfo";
        public const string cActionNode = "action";
        public const string cPublisherIdNode = "publisherId";
        public const string cRequestIdNode = "requestId";
        public const string cParamsNode = "params";
        /// <summary>
        /// Holds "coins", the same as cCoinsNodeName. cBoostersNode on the next line likewise
        /// repeats cBoostersNodeName.
        /// </summary>
        public const string cCoinsNode = "coins";
        public const string cBoostersNode = "boosters";
        public const string cCoinSideChooserTeamNode = "coinSideChooserTeam";
        public const string cChooserTeamInfoNode = "chooserTeamInfo";
        /// <summary>
        /// "coinsideChooserTeamInfo" has a lowercase s after "coin", unlike
        /// cCoinSideChooserTeamNode's "coinSideChooserTeam". Exact matching needs the spelling as
        /// written.
        /// </summary>
        public const string cCoinsideChooserTeamInfoNode = "coinsideChooserTeamInfo";
        public const string cTeamRoleForChooserTeamNode = "teamRoleForChooserTeam";
        public const string cTeamRoleForRivalTeamNode = "teamRoleForRivalTeam";
        public const string cWinnerTeamInfoNode = "winnerTeamInfo";
        public const string cPlaceNode = "place";

        public const string cErrorCodeNode = "errorCode";
        public const string cRpcNode = "rpc";

        public const string cPatternIdNode = "patternId";

        public const string cTemplateNode = "template";
        public const string cExpirationDate = "expirationDate";
        public const string cExpiresAtNode = "expiresAt";
        public const string cIsSignedNode = "isSigned";

        public const string cMainNode = "main";
        public const string cHospitalNode = "hospital";
        public const string cHospitalPlayersNode = "hospitalPlayers";
        /// <summary>
        /// Snake case "training_camp", while cTrainingCampUnlockLevelNode uses camelCase. They
        /// share no spelling pattern.
        /// </summary>
        public const string cTrainingCampNode = "training_camp";

        public const string cShopBoosterIdNode = "shopBoosterId";
        public const string cShopItemIdNode = "shopItemId";
        public const string cPaymentTokenNode = "paymentToken";

        public const string cMessageIdNode = "messageId";
        public const string cMessagesNode = "messages";
        public const string cMessageTextNode = "messageText";
        public const string cRecipientUserIdNode = "recipientUserId";
        public const string cSenderUserIdNode = "senderUserId";
        /// <summary>
        /// The square brackets are part of the text, so "groupName[]" and cGroupNameNode's
        /// "groupName" are different keys. cSpecialGroupNameNode holds the same bracketed text.
        /// </summary>
        public const string cGroupNameSendNode = "groupName[]";
        public const string cGroupNameNode = "groupName";
        /// <summary>
        /// Equal to cGroupNameSendNode, so either name produces the same bracketed key.
        /// </summary>
        public const string cSpecialGroupNameNode = "groupName[]";

        public const string cPlayerTransferOfferIdNode = "playerTransferOfferId";
        public const string cIsDeletedNode = "isDeleted";
        public const string cPlayerTransferOffersNode = "playerTransferOffers";
        public const string cPlayerTransferOfferInfoNode = "playerTransferOfferInfo";
        public const string cReadingStatusNode = "readingStatusNode";
        public const string cOfferSendDirectionNode = "offerSendDirection";

        public const string cImageNode = "image";
        public const string cImageWinNode = "imageWin";
        public const string cImageWithoutFrameNode = "imageWithoutFrame";
        public const string cSubjectNode = "subject";
        public const string cBodyNode = "body";
        public const string cStrengthNode = "strength";

        public const string cPushRegistrationId = "pushRegistrationId";

        public const string cUserTutorialInfo = "userTutorialInfo";
        public const string cTutorialInfo = "tutorialInfo";
        public const string cFinishedAtNode = "finishedAt";

        public const string cGuestRunsNode = "guestRuns";
        public const string cHostRunsNode = "hostRuns";
        public const string cHostWicketsNode = "hostWickets";
        public const string cGuestWicketsNode = "guestWickets";
        public const string cFormattedHostOversNode = "formattedHostOvers";
        public const string cFormattedGuestOversNode = "formattedGuestOvers";
        public const string cInningsPlayedNode = "inningsPlayed";

        public const string cProductIdNode = "productId";
        public const string cPaymentDataNode = "paymentData";

        public const string cTrophiesNode = "trophies";
        public const string cTrophyIdNode = "trophyId";

        public const string cClientVersionNode = "clientVersion";
        public const string cVersionNode = "version";
        public const string cFilesNode = "files";

        public const string cMatchLogIdNode = "matchLogId";
        public const string cMatchLogInfoNode = "matchLogInfo";

        public const string cTokenDataNode = "tokenData";
        public const string cSignatureNode = "signature";
        public const string cStadiumInfoNode = "stadiumInfo";
        public const string cNextLevelNode = "nextLevel";

        public const string cPointsForNextLevelNode = "pointsForNextLevel";
        public const string cPointsBowlingNode = "pointsBowling";
        public const string cPointsBattingNode = "pointsBatting";
        public const string cPointsFieldingNode = "pointsFielding";
        public const string cPointsKeepingNode = "pointsKeeping";
        public const string cSkillPointsBowlingNode = "skillPointsBowling";
        public const string cSkillPointsBattingNode = "skillPointsBatting";
        public const string cSkillPointsFieldingNode = "skillPointsFielding";
        public const string cSkillPointsKeepingNode = "skillPointsKeeping";

        public const string cPlayerNode = "player";
        public const string cExperienceNode = "experience";
        public const string cExperiencePointsForNextLevelNode = "experiencePointsForNextLevel";
        public const string cTimerFinishTimeNode = "timerFinishTime";
        public const string cHostNode = "host";
        public const string cPortNode = "port";
        public const string cConnectorNode = "connector";
        public const string cIsFriendNode = "isFriend";
        public const string cServerTimeNode = "serverTime";
        public const string cSharePopupInfoNode = "sharePopupInfo";
        public const string cServerNode = "server";

        public const string cDateFromNode = "dateFrom";
        public const string cDateToNode = "dateTo";
        public const string cIsActiveNode = "isActive";
        public const string cIsEnabledNode = "isEnabled";

        public const string cShopItemNode = "shopItem";

        public const string cPromoActionTypeNode = "promoActionType";
        public const string cPromoActionNode = "promoAction";
        public const string cPromoActionIdNode = "promoActionId";
        public const string cPromoActionInfoNode = "promoActionInfo";
        public const string cCurrencyNode = "currency";
        public const string cCurrencyTypeNode = "currencyType";
        public const string cBoosterNode = "booster";

        /// <summary>
        /// Starts with a capital letter, as do cFormConstructorInfoNode and
        /// cFinanceStadiumInfoNode. Under case-sensitive lookup, "logoConstructorInfo" would not
        /// match.
        /// </summary>
        public const string cLogoConstructorInfoNode = "LogoConstructorInfo";
        public const string cFormConstructorInfoNode = "FormConstructorInfo";
        public const string cFinanceStadiumInfoNode = "FinanceStadiumInfo";

        public const string cTournamentStatisticsNode = "tournamentStatistics";
        public const string cPlayoffMatchesNode = "playoffMatches";

        public const string cDailyReportNode = "dailyReport";
        public const string cSeasonReportNode = "seasonReport";

        public const string cFacebookInfoNode = "facebookInfo";

        /// <summary>
        /// Snake case "first_name" and "last_name" differ from cFirstNameNode's "firstName" and
        /// cLastNameNode's "lastName". Each pair names separate keys, and is_silhouette follows the
        /// same underscore form.
        /// </summary>
        public const string cFirstNameNodeFb = "first_name";
        public const string cLastNameNodeFb = "last_name";
        public const string cPictureNode = "picture";
        public const string cIsSilhouetteNode = "is_silhouette";

        public const string cCaptionNode = "caption";

        public const string cIsLockedNode = "isLocked";

        public const string cLinkNode = "link";

        public const string cFacebookFriendsNode = "facebookFriends";

        public const string cFacebookFriendInvitationPostNode = "facebookFriendInvitationPost";

        public const string cMailboxNode = "mailbox";
        public const string cHealthNode = "health";
        public const string cFinanceNode = "finance";
        public const string cNewsNode = "news";

        public const string cOffersNode = "offers";
        public const string cIsInFriendlyMatch = "isInFriendlyMatch";
        public const string cStagesCountNode = "stagesCount";
        public const string cIsRequiredNode = "isRequired";
        public const string cStageNode = "stage";
        public const string cIsConfirmedNode = "isConfirmed";

        /// <summary>
        /// cTeamLogoNode two lines down holds the same "userLogo" text. Both names map to one key
        /// despite the different words.
        /// </summary>
        public const string cUserLogoNode = "userLogo";

        public const string cTeamLogoNode = "userLogo";

        public const string cPlayerAuctionInitialPriceNode = "playerAuctionInitialPrice";
        public const string cIsPlayerInAuctionNode = "isPlayerInAuction";
        /// <summary>
        /// The value ends in upper-case "HC", and cFreeTransferPriceSoft ends in "SC". The suffix
        /// letters are part of the key and must keep their case.
        /// </summary>
        public const string cFreeTransferPriceHard = "freeTransferPriceHC";
        public const string cFreeTransferPriceSoft = "freeTransferPriceSC";

        public const string cDailyBonusInfoNode = "dailyBonusInfo";

        /// <summary>
        /// Same "selectedStrategy" text as cSelectedStrategiesNode. Equal constants cannot both be
        /// case labels in one switch.
        /// </summary>
        public const string cSelectedStrategyNode = "selectedStrategy";
        public const string cExperiencePointsGainedInMatchNode = "experiencePointsGainedInMatch";
        /// <summary>
        /// Plural "ballsFaced", not to be confused with cBallFacedNode's "ballFaced". Each matches
        /// only its own spelling.
        /// </summary>
        public const string cBallsFacedNode = "ballsFaced";
        public const string cTrainingCostInfoNode = "trainingCostInfo";

        public const string cMarkCountersNode = "markCounters";

        public const string cFinancePlayersNode = "financePlayers";
        public const string cBidAmountNode = "bidAmount";
        public const string cAuctionLotInfoNode = "auctionLotInfo";
        public const string cInitialPriceNode = "initialPrice";
        public const string cNextBidAmountNode = "nextBidAmount";
        public const string cAuctionBidIdNode = "auctionBidId";

        public const string cAuctionBidsNode = "auctionBids";
        public const string cAuctionLotsNode = "auctionLots";

        public const string cFreeAgentsNode = "freeAgents";

        public const string cSocialProviderInfoNode = "socialProviderInfo";
        public const string cFacebookNode = "facebook";

        public const string cSkillPointsInMatchNode = "skillPointsInMatch";

        public const string cIsInjuredNode = "isInjured";

        public const string cClassificationNode = "classification";

        public const string cIsBotNode = "isBot";

        public const string cValuesNode = "values";
        public const string cIsTakenNode = "isTaken";
        public const string cIsExpiredNode = "isExpired";

        public const string cBoostHardCurrencyNode = "boostHardCurrency";

        public const string cFitnessHealingCostNode = "fitnessHealingCost";
        public const string cFitnessHospitalBedInfoNode = "fitnessHospitalBedInfo";
        public const string cFitnessProgressInfoNode = "fitnessProgressInfo";

        public const string cMoraleHealingCostNode = "moraleHealingCost";
        public const string cMoraleHospitalBedInfoNode = "moraleHospitalBedInfo";
        public const string cMoraleProgressInfoNode = "moraleProgressInfo";

        public const string cIsPlayerInHospitalNode = "isPlayerInHospital";
        public const string cTimezoneOffsetNode = "timezoneOffset";
        public const string cAuctionLotHistoryInfoNode = "auctionLotHistoryInfo";
        public const string cAuctionLotHistoryIdNode = "auctionLotHistoryId";
        public const string cWinnerUserIdNode = "winnerUserId";
        public const string cDayIndexNode = "dayIndex";
        public const string cIsCollectedNode = "isCollected";
        public const string cBonusTypeNode = "bonusType";
        public const string cDayTypeNode = "dayType";
        public const string cCurrentDayIndexNode = "currentDayIndex";
        public const string cBonusItemsNode = "bonusItems";

        public const string cTotalProgressNode = "totalProgress";
        public const string cCurrentProgressNode = "currentProgress";

        public const string cSectionTypeNode = "sectionType";
        public const string cQuestsNode = "quests";
        public const string cMainQuestNode = "mainQuest";

        public const string cHintsNode = "hints";

        public const string cTextNode = "text";

        public const string cDisablePushNotificationsNode = "disablePushNotifications";
        public const string cDisableMatchResultNotificationsNode = "disableMatchResultNotifications";

        public const string cOptionsNode = "options";
        /// <summary>
        /// Repeats the text of cBundlePlatform. A value change has to be made to both if callers
        /// use different names for the same key.
        /// </summary>
        public const string cAssetBundleTargetPlatformNode = "assetBundleTargetPlatform";
    }
}
