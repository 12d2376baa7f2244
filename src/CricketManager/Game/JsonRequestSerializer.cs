/*
 * Turns JSON text from the game server into typed response objects, chosen by the request type the
 * caller names. The public entry points parse the string with SimpleJSON. DeserializeResponse
 * first checks the envelope's success flag and passes on only its data node, while Deserialize
 * passes on the whole parsed tree. DeserializeData then finds a processor in the type map that the
 * constructor builds once, and wraps any failure in ServerApiDeserializeException. Many processors
 * also write to a local database through the static _database handle, before or after parsing, so
 * SetDatabaseController must run before those responses arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

namespace CricketManager.Game
{
	/// <summary>
	/// Implements IServerRequestSerializer with a per-instance table of processors. Among the
	/// processors, DeserializeDataAvailableSkills is the one instance method; the rest are static
	/// and share the database handle that SetDatabaseController sets.
	/// </summary>
	internal class JsonRequestSerializer : IServerRequestSerializer
	{
		/// <summary>
		/// Maps each response type to the function that builds that type from a JSON node. Only
		/// InitTypeMap fills it, from the constructor, and nothing shown changes it afterwards.
		/// Lookups go through GetProcessor, which can also fall back to a type's direct base class.
		/// </summary>
		private readonly Dictionary<System.Type, Func<JSONNode, object>> _typeMap = new Dictionary<System.Type, Func<JSONNode, object>>();

		/// <summary>
		/// Static, so one SetDatabaseController call serves every instance and every static
		/// processor. It stays null until that call. A processor that reaches InsertDataIntoTable
		/// before then fails inside DeserializeData, and the caller gets that failure as a
		/// ServerApiDeserializeException.
		/// </summary>
		private static IDatabase _database;

		public JsonRequestSerializer()
		{
			// The map must be complete before any Deserialize call. Dictionary.Add throws
			// ArgumentException on a repeated key, so registering a type twice makes construction
			// itself fail.
			InitTypeMap();
		}

        public void SetDatabaseController(IDatabase database)
        {
			// Replaces the static handle for all instances at once, so the last call wins.
			_database = database;
        }

        public T DeserializeResponse<T>(string response) where T : class, new()
		{
			// The cast succeeds only when the registered processor returns a T, a subclass of T,
			// or null. DeserializeDailyBonus can return null, and that arrives here as a null T.
			return (T)DeserializeResponse(typeof(T), response);
		}

		/// <summary>
		/// Reads only the status fields of a response envelope and never runs a processor, so a
		/// caller can get the server's error code and message without knowing the payload type.
		/// </summary>
		public void DeserializeResponseStatusData(string response, out int errorCode, out string errorMessage)
		{
			// These defaults come back unchanged when the string does not parse or a field is
			// absent, so -1 here means that no code was read.
			errorCode = -1;
			errorMessage = string.Empty;

			// Parsing happens separately from DeserializeResponse, so calling both parses the same
			// text twice.
			JSONNode responseNode = JSON.Parse(response);
			if (responseNode != null)	
			{
				JSONNode messageNode = responseNode[JsonHelpers.ResponseParamMessage];

				if (messageNode != null)
				{
					// The message is read as text whether the call succeeded or failed; nothing
					// here looks at the success flag.
					errorMessage = JsonDeserializationHelper.ReadJsonString(messageNode);
				}

				JSONNode errorCodeNode = responseNode[JsonHelpers.ResponseParamErrorCode];
				if (errorCodeNode != null)
				{
					// ReadJsonInt converts the node; on a success envelope that carries an error
					// code key, the caller still receives whatever that key holds.
					errorCode = JsonDeserializationHelper.ReadJsonInt(errorCodeNode);
				}
			}
		}

		/// <summary>
		/// Handles the full envelope. A success value of exactly "true" sends the data node to the
		/// processor. Any other value is a failure, reported through the message key. Four cases
		/// throw ServerApiDeserializeException, each with its own message: a missing success key, a
		/// failure with a message, a failure without one, and a string that parses to null.
		/// </summary>
		public object DeserializeResponse(System.Type dataType, string response)
		{
			JSONNode responseNode = JSON.Parse(response);			

			if (responseNode != null)
			{				
				JSONNode successNode = responseNode[JsonHelpers.ResponseParamSuccess];
				if (successNode == null)
				{
					// An envelope without a status key is rejected before any data is looked at,
					// even if it has a data key.
					throw new ServerApiDeserializeException("No response status specified");
				}

				// The comparison is on the raw string value, so only the exact text "true" counts
				// as success. A value such as "True" or "1" takes the failure branch.
				if (successNode.Value == "true")
				{
					// The data node is passed on even if the envelope has no data key; what
					// happens then depends on the processor. EmptyParser processors ignore the
					// node altogether.
					return DeserializeData(dataType, responseNode[JsonHelpers.ResponseParamData]);					
				}				
				else
				{					
					JSONNode messageNode = responseNode[JsonHelpers.ResponseParamMessage];
					if (messageNode != null)
					{
						// The server's message text becomes the exception message unchanged.
						throw new ServerApiDeserializeException(messageNode.Value);
					}
					else
					{
						throw new ServerApiDeserializeException("Undefined server error");
					}
				}
			}
			else
			{				
				// Raised when SimpleJSON parsing yields null for the whole response string.
				throw new ServerApiDeserializeException("Invalid response string");
			}
		}

		public T Deserialize<T>(string data) where T : class, new()
		{
			// Follows the same cast rule as DeserializeResponse<T>: the processor's result must be
			// a T, a subclass of T, or null.
			return (T)Deserialize(typeof(T), data);
		}

        /// <summary>
        /// Unlike DeserializeResponse, this expects the payload itself with no success or data
        /// envelope, and passes the whole parsed tree to the processor.
        /// </summary>
        public object Deserialize(System.Type dataType, string data)
        {           
            JSONNode dataNodeToParse = JSON.Parse(data);

            // If parsing yields null, the exception carries the target type and the input text;
            // null input is reported as an empty string.
            if (dataNodeToParse != null)
            {
                return DeserializeData(dataType, dataNodeToParse);
            }else
                throw new ServerApiDeserializeException(dataType, string.IsNullOrEmpty(data) ? string.Empty : data);
            
        }

		/// <summary>
		/// Central dispatch for both entry points. The processor lookup sits outside the try block,
		/// so an unregistered type surfaces as GetProcessor's own exception. Anything the processor
		/// throws is wrapped again with the target type, the node's value text and the original
		/// exception as the inner one. That includes a processor's own
		/// ServerApiDeserializeException.
		/// </summary>
		private object DeserializeData(System.Type dataType, JSONNode dataNode)
		{
			Func<JSONNode, object> processor = GetProcessor(dataType);

			try
			{
				return processor.Invoke(dataNode);
			}
			catch(Exception ex)
			{
				// The node's Value, or an empty string, goes into the exception so the failing
				// input can be seen alongside the type.
				throw new ServerApiDeserializeException(dataType, string.IsNullOrEmpty(dataNode.Value) ? string.Empty : dataNode.Value, ex);
			}			
		}

		/// <summary>
		/// Tries an exact match first, then scans the keys for the requested type's direct base
		/// class. Only one level is tried: if C derives from B, B derives from A, and only A is
		/// registered, a request for C throws. The fallback runs the base type's processor
		/// unchanged, so the object returned is whatever that processor creates.
		/// </summary>
		private Func<JSONNode, object> GetProcessor(System.Type dataType)
		{			
			if (_typeMap.ContainsKey(dataType))
			{
				return _typeMap[dataType];
			}else
			{
				// At most one key can equal the single BaseType, so the order of iteration does
				// not change the result.
				foreach (System.Type item in _typeMap.Keys)
				{
					if(item != null &&  item == dataType.BaseType)
					{
						return _typeMap[item];
					}
				}
				// Thrown outside DeserializeData's try block, so it reaches the caller without an
				// extra layer of wrapping.
				throw new ServerApiDeserializeException(string.Format("The referenced type '{0}' is not registered", dataType.Name));
			}
		}		

		/// <summary>
		/// Registers one processor for each response type. Three kinds appear. Some are dedicated
		/// static methods. Some are generic helpers closed over a concrete type, such as
		/// DeserializeAuthData&lt;T&gt; or DeserializeBuildingInfo&lt;T&gt;, which build T and fill
		/// fields of a shared base class. The rest are EmptyParser&lt;T&gt;() closures for
		/// responses whose data is not read. A new request type needs its own line here; otherwise
		/// GetProcessor falls back to the base class or throws.
		/// </summary>
		private void InitTypeMap()
		{
			// The client version response is registered first; its processor reads the whole data
			// node as a ClientVersionData.
			_typeMap.Add(typeof(ServerApiData.GetClientVersion), DeserializeDataGetClientVersion);
			
			// All six auth and registration responses share one processor. Its generic constraint
			// requires each of these types to be AuthByDevice or derive from it, so they share the
			// Token, UserInfo, ProfileInfo, TeamInfo and FacebookId fields.
			_typeMap.Add(typeof(ServerApiData.AuthByDevice), DeserializeAuthData<ServerApiData.AuthByDevice>);
			_typeMap.Add(typeof(ServerApiData.AuthByEmailData), DeserializeAuthData<ServerApiData.AuthByEmailData>);
			_typeMap.Add(typeof(ServerApiData.AuthByFacebook), DeserializeAuthData<ServerApiData.AuthByFacebook>);
			_typeMap.Add(typeof(ServerApiData.AuthByGoogle), DeserializeAuthData<ServerApiData.AuthByGoogle>);
			_typeMap.Add(typeof(ServerApiData.RegisterByEmail), DeserializeAuthData<ServerApiData.RegisterByEmail>);
			_typeMap.Add(typeof(ServerApiData.RegisterTeam), DeserializeAuthData<ServerApiData.RegisterTeam>);
            // EmptyParser is called once, here, to create the closure. Each later response of this
            // type then gets a new ResendRegistrationEmail from that one closure.
            _typeMap.Add(typeof(ServerApiData.ResendRegistrationEmail), EmptyParser<ServerApiData.ResendRegistrationEmail>());


            // Save, skip and reset tutorial responses go straight to DeserializeTutorialData.
            // GetTutorialState goes through DeserializeGetTutorialState, which also stores the raw
            // JSON.
            _typeMap.Add(typeof(ServerApiData.SaveTutorialState), DeserializeTutorialData<ServerApiData.SaveTutorialState>);
			_typeMap.Add(typeof(ServerApiData.SkipTutorialState), DeserializeTutorialData<ServerApiData.SkipTutorialState>);
			_typeMap.Add(typeof(ServerApiData.GetTutorialState), DeserializeGetTutorialState);
			_typeMap.Add(typeof(ServerApiData.ResetTutorialState), DeserializeTutorialData<ServerApiData.ResetTutorialState>);


			// Buying market players needs no data back, while the market list itself is parsed
			// into two player arrays.
			_typeMap.Add(typeof(ServerApiData.BuyMarketPlayers), EmptyParser<ServerApiData.BuyMarketPlayers>());
			_typeMap.Add(typeof(ServerApiData.GetMarketPlayers), DeserializeDataGetMarketPlayers);			
			_typeMap.Add(typeof(ServerApiData.Logout), EmptyParser<ServerApiData.Logout>());
			_typeMap.Add(typeof(ServerApiData.GetAssetBundleInfo), DeserializeGetAssetBundleInfo);
            _typeMap.Add(typeof(ServerApiData.RegisterPushNotification), EmptyParser<ServerApiData.RegisterPushNotification>());

            _typeMap.Add(typeof(ServerApiData.GetLoadingHints), DeserializeGetLoadingHints);
			// User info and profile info use different processors; only the profile one writes to
			// the database.
			_typeMap.Add(typeof(ServerApiData.GetUserInfo), DeserializeDataUserInfo);
			_typeMap.Add(typeof(ServerApiData.GetProfileInfo), DeserializeDataProfileInfo);
			_typeMap.Add(typeof(ServerApiData.ChangeUserName), EmptyParser<ServerApiData.ChangeUserName>());
			_typeMap.Add(typeof(ServerApiData.UpdateMarkCounters), DeserializeMarkCounters);

			_typeMap.Add(typeof(ServerApiData.GetAvailableAvatars), DeserializeAvailableAvatars);
			_typeMap.Add(typeof(ServerApiData.ChooseAvatar), EmptyParser<ServerApiData.ChooseAvatar>());
            _typeMap.Add(typeof(ServerApiData.SaveAvatarInfo), EmptyParser<ServerApiData.SaveAvatarInfo>());
			_typeMap.Add(typeof(ServerApiData.GetAvatarInfo), DeserializeAvatarInfo);

			_typeMap.Add(typeof(ServerApiData.GetAvailableFrames), DeserializeAvailableFrames);
			_typeMap.Add(typeof(ServerApiData.BuyFrame), EmptyParser<ServerApiData.BuyFrame>());
			_typeMap.Add(typeof(ServerApiData.SaveFrame), EmptyParser<ServerApiData.SaveFrame>());

			_typeMap.Add(typeof(ServerApiData.GetDailyQuestInfo), DeserializeGetDailyQuestInfo);
			_typeMap.Add(typeof(ServerApiData.GetDailyBonusesInfo), DeserializeGetDailyBonusesInfo);
			_typeMap.Add(typeof(ServerApiData.CollectDailyQuest), EmptyParser<ServerApiData.CollectDailyQuest>());
			_typeMap.Add(typeof(ServerApiData.CollectDailyBonus), EmptyParser<ServerApiData.CollectDailyBonus>());

			_typeMap.Add(typeof(ServerApiData.GetUserOptions), DeserializeGetUserOptions);
			_typeMap.Add(typeof(ServerApiData.SetUserOptions), EmptyParser<ServerApiData.SetUserOptions>());

			// The daily and season reports share DeserializeFinanceReport, so GetSeasonReport must
			// derive from GetDailyReport to satisfy its constraint.
			_typeMap.Add(typeof(ServerApiData.GetDailyReport), DeserializeFinanceReport<ServerApiData.GetDailyReport>);
			_typeMap.Add(typeof(ServerApiData.GetSeasonReport), DeserializeFinanceReport<ServerApiData.GetSeasonReport>);

			_typeMap.Add(typeof(ServerApiData.GetFinanceStadiumInfo), DeserializeDataGetStadiumInfo);
			_typeMap.Add(typeof(ServerApiData.GetFinancePlayers), DeserializeDataGetFinancePlayers);
			_typeMap.Add(typeof(ServerApiData.GetFinancePlayerInfo), DeserializeFinancePlayerInfo);

			_typeMap.Add(typeof(ServerApiData.ChangeTicketPrice), EmptyParser<ServerApiData.ChangeTicketPrice>());
			_typeMap.Add(typeof(ServerApiData.ChangePlayerSalary), EmptyParser<ServerApiData.ChangePlayerSalary>());

			_typeMap.Add(typeof(ServerApiData.GetContracts), DeserializeDataGetContracts);
			// Confirming a contract returns share popup data, while declining returns nothing that
			// is read.
			_typeMap.Add(typeof(ServerApiData.ConfirmContract), DeserializeConfirmedContract);
			_typeMap.Add(typeof(ServerApiData.DeclineContract), EmptyParser<ServerApiData.DeclineContract>());

			_typeMap.Add(typeof(ServerApiData.GetDailyBonusInfo), DeserializeDailyBonus);
			
			_typeMap.Add(typeof(ServerApiData.GetFacebookFriends), DeserializeGetFacebookFriends);
			// Facebook friends and the in-game friend list have separate processors with different
			// shapes; only the friend list is stored locally.
			_typeMap.Add(typeof(ServerApiData.GetFriendsList), DeserializeGetFriends);
			_typeMap.Add(typeof(ServerApiData.SendFriendIds), EmptyParser<ServerApiData.SendFriendIds>());

			_typeMap.Add(typeof(ServerApiData.SetMessageRead), EmptyParser<ServerApiData.SetMessageRead>());
			_typeMap.Add(typeof(ServerApiData.DeleteMessage), EmptyParser<ServerApiData.DeleteMessage>());
			_typeMap.Add(typeof(ServerApiData.GetMailMessages), DeserializeGetMailMessages);
			_typeMap.Add(typeof(ServerApiData.ClearMessages), EmptyParser<ServerApiData.ClearMessages>());

			_typeMap.Add(typeof(ServerApiData.SendFeedback), EmptyParser<ServerApiData.SendFeedback>());

			// Soft and hard currency lists share DeserializeShopCurrencyList. It picks its table
			// with typeof(T), so each list is stored in its own table.
			_typeMap.Add(typeof(ServerApiData.GetSoftCurrencyList), DeserializeShopCurrencyList<ServerApiData.GetSoftCurrencyList>);
			_typeMap.Add(typeof(ServerApiData.GetHardCurrencyList), DeserializeShopCurrencyList<ServerApiData.GetHardCurrencyList>);
			_typeMap.Add(typeof(ServerApiData.GetBoostersList), DeserializeDataGetBoostersList);

			_typeMap.Add(typeof(ServerApiData.BuyCurrency), EmptyParser<ServerApiData.BuyCurrency>());
			_typeMap.Add(typeof(ServerApiData.BuyBooster), EmptyParser<ServerApiData.BuyBooster>());
			_typeMap.Add(typeof(ServerApiData.ReceiveGift), EmptyParser<ServerApiData.ReceiveGift>());

			_typeMap.Add(typeof(ServerApiData.StartCommercial), DeserializeCommercial);
			_typeMap.Add(typeof(ServerApiData.RewardCommercial), EmptyParser<ServerApiData.RewardCommercial>());

			// Team search results carry paging info from _meta as well as the teams.
			_typeMap.Add(typeof(ServerApiData.FindTeams), DeserializeTeamList);
			_typeMap.Add(typeof(ServerApiData.UserPlayers), DeserializeDataUserPlayers);
			_typeMap.Add(typeof(ServerApiData.GetProfileTrophies), DeserializeGetProfileTrophies);
			
			_typeMap.Add(typeof(ServerApiData.BuyLogoElements), EmptyParser<ServerApiData.BuyLogoElements>());
			_typeMap.Add(typeof(ServerApiData.LoadLogoConstructorInfo), DeserializeLoadLogoConstructorInfo);
			_typeMap.Add(typeof(ServerApiData.SaveLogoConstructorInfo), EmptyParser<ServerApiData.SaveLogoConstructorInfo>());
			_typeMap.Add(typeof(ServerApiData.UploadTeamLogo), DeserializeUploadedTeamLogo);

			// The player form catalogue is reordered by DeserializePlayerForms; saving and buying
			// forms return nothing that is read.
			_typeMap.Add(typeof(ServerApiData.GetPlayerForms), DeserializePlayerForms);
			_typeMap.Add(typeof(ServerApiData.SavePlayerForm), EmptyParser<ServerApiData.SavePlayerForm>());
			_typeMap.Add(typeof(ServerApiData.BuyPlayerForm), EmptyParser<ServerApiData.BuyPlayerForm>());

			_typeMap.Add(typeof(ServerApiData.GetUserAchievements), DeserializeDataUserAchievements);
			_typeMap.Add(typeof(ServerApiData.CollectAchievementReward), EmptyParser<ServerApiData.CollectAchievementReward>());

			_typeMap.Add(typeof(ServerApiData.SaveDefaultTactics), EmptyParser<ServerApiData.SaveDefaultTactics>());
			_typeMap.Add(typeof(ServerApiData.SaveDefaultBowlers), EmptyParser<ServerApiData.SaveDefaultBowlers>());
			_typeMap.Add(typeof(ServerApiData.SaveDefaultBatsmenOrder), EmptyParser<ServerApiData.SaveDefaultBatsmenOrder>());
			// The default tactics processors store the raw data JSON in the database. The match
			// tactics processors further down call them directly.
			_typeMap.Add(typeof(ServerApiData.GetDefaultStrategy), DeserializeGetDefaultTactics);
			_typeMap.Add(typeof(ServerApiData.GetDefaultBowlers), DeserializeGetDefaultBowlers);			
			_typeMap.Add(typeof(ServerApiData.GetDefaultBatsmenOrder), DeserializeGetDefaultBatsmenOrder);
			_typeMap.Add(typeof(ServerApiData.FieldingStrategy), DeserializeDataFieldingStrategies);

			// These three call the default tactics processors and copy the result into the match
			// types. Because of that, their data is stored under the default types' tables.
			_typeMap.Add(typeof(ServerApiData.GetMatchStrategy), DeserializeGetMatchTactics);
			_typeMap.Add(typeof(ServerApiData.GetMatchBowlers), DeserializeMatchBowlers);
			_typeMap.Add(typeof(ServerApiData.GetMatchBatsmenOrder), DeserializeMatchBatsmenOrder);
			_typeMap.Add(typeof(ServerApiData.SaveGameTactics), EmptyParser<ServerApiData.SaveGameTactics>());
			_typeMap.Add(typeof(ServerApiData.ChangeBowler), EmptyParser<ServerApiData.ChangeBowler>());
			_typeMap.Add(typeof(ServerApiData.QuitFromMatch), EmptyParser<ServerApiData.QuitFromMatch>());

            // Both match log responses read the same ThrowBallResult shape.
            _typeMap.Add(typeof(ServerApiData.GetMatchLogResult), DeserializeMatchLogResult);
            _typeMap.Add(typeof(ServerApiData.MatchKeyMoment), DeserializeMatchKeyMomentResult);

            _typeMap.Add(typeof(ServerApiData.GetLeaguesList), DeserializeDataLeaguesList);
			_typeMap.Add(typeof(ServerApiData.GetTournamentStatistics), DeserializeTournamentStatistics);
			_typeMap.Add(typeof(ServerApiData.GetScheduledMatches), DeserializeScheduledMatches);
			_typeMap.Add(typeof(ServerApiData.GetCurrentTournamentInfo), DeserializeDataCurrentTournamentInfo);
			_typeMap.Add(typeof(ServerApiData.GetPlayOffMatches), DeserializeDataPlayOffMatches);

			// The three building info requests store an entry in the database and then parse.
			// Stadium info has its own shape; training and hospital info go through
			// DeserializeBuildingInfo.
			_typeMap.Add(typeof(ServerApiData.GetStadiumInfo), DeserializeStadiumInfo);
			_typeMap.Add(typeof(ServerApiData.GetTrainingInfo), DeserializeTrainingInfo);
			_typeMap.Add(typeof(ServerApiData.GetHospitalInfo), DeserializeHospitalInfo);
			_typeMap.Add(typeof(ServerApiData.SaveStadiumInfo), DeserializeSaveStadiumInfo);
			// The save and upgrade responses for the buildings share DeserializeBuildingInfo,
			// which reads only buildingInfo and sharePopupInfo. SaveStadiumInfo has its own
			// processor that also reads stadiumInfo.
			_typeMap.Add(typeof(ServerApiData.SaveTrainingInfo), DeserializeBuildingInfo<ServerApiData.SaveTrainingInfo>);			
			_typeMap.Add(typeof(ServerApiData.SaveHospitalInfo), DeserializeBuildingInfo<ServerApiData.SaveHospitalInfo>);
			_typeMap.Add(typeof(ServerApiData.UpgradeStadium), DeserializeBuildingInfo<ServerApiData.UpgradeStadium>);
			_typeMap.Add(typeof(ServerApiData.UpgradeTraining), DeserializeBuildingInfo<ServerApiData.UpgradeTraining>);
			_typeMap.Add(typeof(ServerApiData.UpgradeHospital), DeserializeBuildingInfo<ServerApiData.UpgradeHospital>);
			_typeMap.Add(typeof(ServerApiData.BoostBuildingUpgrade), EmptyParser<ServerApiData.BoostBuildingUpgrade>());
			_typeMap.Add(typeof(ServerApiData.ApplyBuildingUpgrade), DeserializeBuildingInfo<ServerApiData.ApplyBuildingUpgrade>);

			// Registered as a method group bound to this instance, since
			// DeserializeDataAvailableSkills is not static.
			_typeMap.Add(typeof(ServerApiData.AvailableSkills), DeserializeDataAvailableSkills);
			_typeMap.Add(typeof(ServerApiData.GetTrainingSlots), DeserializeDataTrainingSlots);
			_typeMap.Add(typeof(ServerApiData.AddSkillTraining), EmptyParser<ServerApiData.AddSkillTraining>());
			_typeMap.Add(typeof(ServerApiData.AddCharacteristicTraining), EmptyParser<ServerApiData.AddCharacteristicTraining>());
			_typeMap.Add(typeof(ServerApiData.StartTraining), EmptyParser<ServerApiData.StartTraining>());
			_typeMap.Add(typeof(ServerApiData.BoostTraining), EmptyParser<ServerApiData.BoostTraining>());
			_typeMap.Add(typeof(ServerApiData.CancelTraining), EmptyParser<ServerApiData.CancelTraining>());
			_typeMap.Add(typeof(ServerApiData.AcceptTraining), DeserializeAcceptedTraining);
			_typeMap.Add(typeof(ServerApiData.BuyPremiumTraining), EmptyParser<ServerApiData.BuyPremiumTraining>());

			_typeMap.Add(typeof(ServerApiData.GetHospitalPlayers), DeserializeGetHospitalPlayers);
			_typeMap.Add(typeof(ServerApiData.GetHealingSlots), DeserializeDataHealingSlots);			
			_typeMap.Add(typeof(ServerApiData.StartHealing), EmptyParser<ServerApiData.StartHealing>());
			_typeMap.Add(typeof(ServerApiData.BoostHealing), EmptyParser<ServerApiData.BoostHealing>());
			// Cancelling and accepting a healing both return player info, while starting, boosting
			// and adding one return nothing that is read.
			_typeMap.Add(typeof(ServerApiData.CancelHealing), DeserializeCanceledHealing);
			_typeMap.Add(typeof(ServerApiData.AcceptHealing), DeserializeAcceptedHealing);
			_typeMap.Add(typeof(ServerApiData.AddHealing), EmptyParser<ServerApiData.AddHealing>());

			_typeMap.Add(typeof(ServerApiData.GetMatchStatistics), DeserializeDataGetMatchStatistics);

			// Balance wraps DeserializeDataUserBalance, which throws when either currency node is
			// missing.
			_typeMap.Add(typeof(ServerApiData.Balance), DeserializeDataBalance);
			_typeMap.Add(typeof(ServerApiData.CheckTransfersAvailability), DeserializeDataCheckTransfersAvailability);
			_typeMap.Add(typeof(ServerApiData.GetTransferOffers), DeserializeGetTransferOffers);
			_typeMap.Add(typeof(ServerApiData.SendOfferResponse), DeserializeOfferResponse);
			// This processor is also used directly by the transfer offer list and by offer letters
			// in the mailbox.
			_typeMap.Add(typeof(ServerApiData.GetTransferOfferDelails), DeserializeGetTransferOfferDelails);
			_typeMap.Add(typeof(ServerApiData.SendTransferBuyOffer), EmptyParser<ServerApiData.SendTransferBuyOffer>());
			_typeMap.Add(typeof(ServerApiData.SendTransferSellOffer), EmptyParser<ServerApiData.SendTransferSellOffer>());
			_typeMap.Add(typeof(ServerApiData.GetAuctionLots), DeserializeGetAuctionLots);
			_typeMap.Add(typeof(ServerApiData.CreateBid), EmptyParser<ServerApiData.CreateBid>());
			_typeMap.Add(typeof(ServerApiData.SellPlayerToAuction), EmptyParser<ServerApiData.SellPlayerToAuction>());
			_typeMap.Add(typeof(ServerApiData.CancelLot), EmptyParser<ServerApiData.CancelLot>());
			_typeMap.Add(typeof(ServerApiData.GetFreeAgents), DeserializeGetFreeAgents);
			// BuyFreeAgent reads share popup info from its response; SellFreeAgent ignores its
			// data.
			_typeMap.Add(typeof(ServerApiData.BuyFreeAgent), DeserializeBuyFreeAgent);
			_typeMap.Add(typeof(ServerApiData.SellFreeAgent), EmptyParser<ServerApiData.SellFreeAgent>());
		}		

		#region Auth

		private static object DeserializeDataGetClientVersion(JSONNode dataNode)
		{
			var data = new ServerApiData.GetClientVersion();
			// The whole data node is handed to the generic reader without choosing a key.
			data.Version = JsonDeserializationHelper.GetsReferenceType<ClientVersionData>(dataNode);
			return data;
		}		

		/// <summary>
		/// Shared by every auth and registration response. Token, user, profile and team info are
		/// read from their own keys. The Facebook id comes from socialProviderInfo.facebook.id.
		/// </summary>
		private static T DeserializeAuthData<T>(JSONNode data) where T : ServerApiData.AuthByDevice, new()
		{			
			// The social provider node is fetched once so that its facebook child can be indexed
			// in the initializer below.
			JSONNode facebookNode = JsonDeserializationHelper.GetChildNode(data, "socialProviderInfo", false);
			var result = new T() {
				Token = JsonDeserializationHelper.GetsReferenceType<string>(data, "token", false),
				UserInfo = JsonDeserializationHelper.GetsReferenceType<BaseUserInfo>(data, "userInfo", false),
				ProfileInfo = JsonDeserializationHelper.GetsReferenceType<ProfileUserInfo>(data, "userProfileInfo", false),
				TeamInfo = JsonDeserializationHelper.GetsReferenceType<TeamInfo>(data, "teamInfo", false),

				// Facebook social data
				FacebookId = JsonDeserializationHelper.GetsReferenceType<string>(facebookNode["facebook"], "id", false),							
			};

			return result;
		}
		#endregion

		#region Tutorial

		/// <summary>
		/// Public, unlike the other processors. It reads tutorialInfo.name and passes it through
		/// StringHelper.UppercaseFirstLetter. It then stores the whole data node's JSON in the
		/// GetTutorialState table under that name. Only after that does it build the result with
		/// the same helper the other tutorial responses use.
		/// </summary>
		public static object DeserializeGetTutorialState(JSONNode dataNode)
		{
			JSONNode tutorialInfoNode = dataNode["tutorialInfo"];
			string name = JsonDeserializationHelper.GetsReferenceType<string>(tutorialInfoNode, "name", false);
			name = StringHelper.UppercaseFirstLetter(name);

			// ToString gives the node's JSON text, which is what the table stores.
			string data = dataNode.ToString();

			// The insert comes before the result is built, so the data is stored even if
			// DeserializeTutorialData then throws.
			InsertDataIntoTable(typeof(ServerApiData.GetTutorialState), data, name);

			return DeserializeTutorialData<ServerApiData.GetTutorialState>(dataNode);
		}

		/// <summary>
		/// The constraint means every T here is SaveTutorialState or a subclass, so TutorialInfo is
		/// a shared field. The whole node is read as one UserTutorialInfo.
		/// </summary>
		private static T DeserializeTutorialData<T>(JSONNode data) where T : ServerApiData.SaveTutorialState, new()
		{
			var result = new T();
			result.TutorialInfo = JsonDeserializationHelper.GetsReferenceType<UserTutorialInfo>(data);
			return result;
		}
		#endregion Tutorial				

		#region World
		/// <summary>
		/// Two lists come from one payload: marketPlayers for the players on offer and userPlayers
		/// for those the user already holds.
		/// </summary>
		private static object DeserializeDataGetMarketPlayers(JSONNode dataNode)
		{
			var data = new ServerApiData.GetMarketPlayers();
			data.Players = JsonDeserializationHelper.GetsReferenceTypeArray<PlayerInfo>(dataNode, "marketPlayers");
			data.BoughtPlayers = JsonDeserializationHelper.GetsReferenceTypeArray<PlayerInfo>(dataNode, "userPlayers");
			return data;
		} 
        #endregion

        #region AssetBundle
        private static object DeserializeGetAssetBundleInfo(JSONNode dataNode)
        {
            var data = new ServerApiData.GetAssetBundleInfo();
            // Reads the files array as AssetBundleInfo entries; nothing is stored locally.
            data.AssetBundles = JsonDeserializationHelper.GetsReferenceTypeArray<AssetBundleInfo>(dataNode, "files");
            return data;
        }
        #endregion AssetBundle

        #region Loading
        /// <summary>
        /// Builds a string array from each hint element's text field, then stores the full data
        /// JSON under the key hints.
        /// </summary>
        private static object DeserializeGetLoadingHints(JSONNode dataNode)
		{
			var data = new ServerApiData.GetLoadingHints();
			
			JSONArray hintsArray = dataNode["hints"].AsArray;
			// The array is sized from the hints count, so each element gets exactly one slot and
			// the order matches the JSON.
			data.Hints = new string[hintsArray.Count];
			
			for (int i = 0; i < hintsArray.Count; i++)
			{
				data.Hints[i] = JsonDeserializationHelper.GetsReferenceType<string>(hintsArray[i], "text",false);
			}

			string jsonData = dataNode.ToString();
			// The insert follows parsing, so a parse failure leaves nothing stored. Most other
			// storing processors insert first.
			InsertDataIntoTable(typeof(ServerApiData.GetLoadingHints), jsonData, "hints");

			return data;
		}
		#endregion Loading

		#region Daily rewards

		private static object DeserializeGetDailyQuestInfo(JSONNode dataNode)
		{
			var data = new ServerApiData.GetDailyQuestInfo();
			// The whole data node is read as one DailyQuestInfo; no key is chosen.
			data.QuestsInfo = JsonDeserializationHelper.GetsReferenceType<DailyQuestInfo>(dataNode);			
			return data;
		}

		private static object DeserializeGetDailyBonusesInfo(JSONNode dataNode)
		{
			var data = new ServerApiData.GetDailyBonusesInfo();
			// Reads the whole node as one DailyBonusesInfo; this is a different response from
			// GetDailyBonusInfo further down.
			data.DailyBonuses = JsonDeserializationHelper.GetsReferenceType<DailyBonusesInfo>(dataNode);			
			return data;
		}

		#endregion Daily rewards

		#region Profile
		private static object DeserializeDataUserInfo(JSONNode dataNode)
		{			
			var data = new ServerApiData.GetUserInfo();			
			// The whole data node is read as one UserInfo.
			data.UserInfoData = JsonDeserializationHelper.GetsReferenceType<UserInfo>(dataNode);			
			return data;
		}			

		/// <summary>
		/// Records an entry with empty data under userProfileInfo in the GetProfileInfo table, then
		/// reads the whole node as ProfileUserData.
		/// </summary>
		private static object DeserializeDataProfileInfo(JSONNode dataNode)
		{
			InsertDataIntoTable(typeof(ServerApiData.GetProfileInfo), string.Empty, "userProfileInfo");
			var data = new ServerApiData.GetProfileInfo();
			data.ProfileData = JsonDeserializationHelper.GetsReferenceType<ProfileUserData>(dataNode);
			return data;
		}

		/// <summary>
		/// Flattens four groups of counters. The finance and training counters sit at the top
		/// level, while mailbox, hospital and stadium each have their own child node with their own
		/// counters. Every count is read as an int.
		/// </summary>
		private static object DeserializeMarkCounters(JSONNode dataNode)
		{
			// The table entry is written before any counter is read, so it exists even if parsing
			// fails.
			InsertDataIntoTable(typeof(ServerApiData.UpdateMarkCounters), string.Empty, "markCounters");
			var data = new ServerApiData.UpdateMarkCounters();

			// The three child nodes are fetched up front and shared by the initializers below.
			JSONNode mailJsonNode = JsonDeserializationHelper.GetChildNode(dataNode, "mailbox", false);
			JSONNode hospitalJsonNode = JsonDeserializationHelper.GetChildNode(dataNode, "hospital", false);
			JSONNode stadiumJsonNode = JsonDeserializationHelper.GetChildNode(dataNode, "stadium", false);

			// The top-level object is created first so that its Mailbox, Hospital and Stadium
			// members can be assigned afterwards.
			data.MarkCountersInfo = new MarkCountersInfo
			{
				FinanceCounter = JsonDeserializationHelper.GetsValueType<int>(dataNode, "finance", false),
				TrainingCounter = JsonDeserializationHelper.GetsValueType<int>(dataNode, "training", false),
			};
			data.MarkCountersInfo.Mailbox = new MailboxMarkCounterData()
			{
				FinanceCounter = JsonDeserializationHelper.GetsValueType<int>(mailJsonNode, "finance", false),
				NewsCounter = JsonDeserializationHelper.GetsValueType<int>(mailJsonNode, "news", false),
				OffersCounter = JsonDeserializationHelper.GetsValueType<int>(mailJsonNode, "offers", false),
				StadiumCounter = JsonDeserializationHelper.GetsValueType<int>(mailJsonNode, "stadium", false),
				TeamCounter = JsonDeserializationHelper.GetsValueType<int>(mailJsonNode, "team", false)
			};
			data.MarkCountersInfo.Hospital = new HospitalMarkCounterData()
			{
				TotalCounter = JsonDeserializationHelper.GetsValueType<int>(hospitalJsonNode, "total", false),
				HealthCounter = JsonDeserializationHelper.GetsValueType<int>(hospitalJsonNode, "health", false),
				MoraleCounter = JsonDeserializationHelper.GetsValueType<int>(hospitalJsonNode, "morale", false)
			};
			data.MarkCountersInfo.Stadium = new StadiumMarkCounterData()
			{
				TotalCounter = JsonDeserializationHelper.GetsValueType<int>(stadiumJsonNode, "total", false),
				StadiumCounter = JsonDeserializationHelper.GetsValueType<int>(stadiumJsonNode, "stadium", false),
				HospitalCounter = JsonDeserializationHelper.GetsValueType<int>(stadiumJsonNode, "hospital", false),
				TrainingCounter = JsonDeserializationHelper.GetsValueType<int>(stadiumJsonNode, "training", false)
			};

			return data;
		}

		/// <summary>
		/// Writes its table entry first, then reads both avatar lists and orders the stock list by
		/// Cost, lowest first. OrderBy is stable, so stock avatars with equal cost keep server
		/// order: costs 50, 0, 50 become 0, 50, 50. Bought avatars stay in server order.
		/// </summary>
		private static object DeserializeAvailableAvatars(JSONNode dataNode)
		{
			InsertDataIntoTable(typeof(ServerApiData.GetAvailableAvatars), string.Empty, "stockAvatars");

			var response = new ServerApiData.GetAvailableAvatars
			{
				BoughtAvatar = JsonDeserializationHelper.GetsReferenceTypeArray<UserAvatarInfo>(dataNode, "boughtAvatars"),
				StockAvatar = JsonDeserializationHelper.GetsReferenceTypeArray<UserAvatarInfo>(dataNode, "stockAvatars")
			};

			response.StockAvatar = response.StockAvatar.OrderBy(avatar => avatar.Cost).ToArray();
			
			return response;
		}

		/// <summary>
		/// Descends into avatarConstructor.avatarInfo and returns the UserAvatarInfo itself rather
		/// than a ServerApiData object.
		/// </summary>
		private static object DeserializeAvatarInfo(JSONNode dataNode)
		{
			JSONNode avatarConstructor = JsonDeserializationHelper.GetChildNode(dataNode, "avatarConstructor", false);
			JSONNode avatarInfo = JsonDeserializationHelper.GetChildNode(avatarConstructor, "avatarInfo", false);

			var resultUserInfo = new UserAvatarInfo()
			{
				AvatarId = JsonDeserializationHelper.GetsValueType<int>(avatarInfo, "avatarId", false),
				AvatarUrl = JsonDeserializationHelper.GetsReferenceType<string>(avatarInfo, "url", false),				
				Cost = JsonDeserializationHelper.GetsValueType<int>(avatarInfo, "cost", false),
				IsDefault = JsonDeserializationHelper.GetsValueType<bool>(avatarInfo, "isDefault", false)
			};

			return resultUserInfo;
		}

		/// <summary>
		/// Stores an entry under avatarFrames before reading the same key as an array of
		/// UserFrameInfo.
		/// </summary>
		private static object DeserializeAvailableFrames(JSONNode dataNode)
		{
			InsertDataIntoTable(typeof(ServerApiData.GetAvailableFrames), string.Empty, "avatarFrames");			

			var data = new ServerApiData.GetAvailableFrames();
			data.UserFrameInfos = JsonDeserializationHelper.GetsReferenceTypeArray<UserFrameInfo>(dataNode, "avatarFrames");
			return data;
		}
		#endregion Profile

		#region User options
		/// <summary>
		/// Reads two flags straight into the response; nothing is stored locally.
		/// </summary>
		private static object DeserializeGetUserOptions(JSONNode dataNode)
		{
			var data = new ServerApiData.GetUserOptions();
			data.DisableMatchResultNotifications = JsonDeserializationHelper.GetsValueType<bool>(dataNode, "disableMatchResultNotifications", false);
			data.DisablePushNotifications = JsonDeserializationHelper.GetsValueType<bool>(dataNode, "disablePushNotifications", false);
			return data;
		}	
		#endregion User options

		#region Finance

		/// <summary>
		/// Reads the whole node as one FinanceReportData. The constraint lets daily and season
		/// reports share the ReportData field.
		/// </summary>
		private static T DeserializeFinanceReport<T>(JSONNode data) where T : ServerApiData.GetDailyReport, new()
		{ 
			var result = new T();
			result.ReportData = JsonDeserializationHelper.GetsReferenceType<FinanceReportData>(data);
			return result;
		}

		/// <summary>
		/// Builds FinanceStadiumData field by field from the top level of the data node. The JSON
		/// key fansAmount feeds FansCount and stadiumId feeds Id; every other field uses the same
		/// name as its key.
		/// </summary>
		private static object DeserializeDataGetStadiumInfo(JSONNode dataNode)
		{
			var data = new ServerApiData.GetFinanceStadiumInfo
			{
				StadiumData = new FinanceStadiumData
				{
					Id = JsonDeserializationHelper.GetsValueType<int>(dataNode, "stadiumId", true),
					Name = JsonDeserializationHelper.GetsReferenceType<string>(dataNode, "name", true),
					Level = JsonDeserializationHelper.GetsValueType<int>(dataNode, "level", true),
					TicketPrice = JsonDeserializationHelper.GetsValueType<int>(dataNode, "ticketPrice", true),
					FansCount = JsonDeserializationHelper.GetsValueType<int>(dataNode, "fansAmount", true),
					CurrentFansCount = JsonDeserializationHelper.GetsValueType<int>(dataNode, "currentFansCount", true),
					MinTicketPrice = JsonDeserializationHelper.GetsValueType<int>(dataNode, "minTicketPrice", true),
					MaxTicketPrice = JsonDeserializationHelper.GetsValueType<int>(dataNode, "maxTicketPrice", true)
				}
			};
			return data;
		}

		/// <summary>
		/// Stores an empty entry under financePlayers first, then reads the player list together
		/// with the total salary.
		/// </summary>
		private static object DeserializeDataGetFinancePlayers(JSONNode dataNode)
		{
			InsertDataIntoTable(typeof(ServerApiData.GetFinancePlayers), string.Empty, "financePlayers");
			var data = new ServerApiData.GetFinancePlayers
			{
				FinancePlayers = new FinancePlayers
				{
					Players = JsonDeserializationHelper.GetsReferenceTypeArray<GeneralPlayerInfo>(dataNode, "players"),
                    TotalSalary = JsonDeserializationHelper.GetsValueType<int>(dataNode, "totalSalary", false)
                }
			};
			return data;
		}

		private static object DeserializeFinancePlayerInfo(JSONNode dataNode)
		{
			var data = new ServerApiData.GetFinancePlayerInfo();
			// The whole node is read as one PlayerInfo.
			data.FinancePlayerInfo = JsonDeserializationHelper.GetsReferenceType<PlayerInfo>(dataNode);
			return data;
		}

		/// <summary>
		/// Passes no key, unlike most array reads here, so the array is taken from the data node
		/// itself.
		/// </summary>
		private static object DeserializeDataGetContracts(JSONNode dataNode)
		{
			var data = new ServerApiData.GetContracts();
			data.Contracts = JsonDeserializationHelper.GetsReferenceTypeArray<FinanceContractItem>(dataNode);
			return data;
		}

		private static object DeserializeConfirmedContract(JSONNode dataNode)
		{
			var data = new ServerApiData.ConfirmContract();
			// Only the share popup is read from a confirmed contract.
			data.SharePopupInfo = JsonDeserializationHelper.GetsReferenceType<SharePopupInfo>(dataNode, "sharePopupInfo", false);
			return data;
		}

		#endregion Finance

		#region Daily bonus info

		/// <summary>
		/// Returns null, not an empty object, when the bonus child fails IsValidNode. Callers of
		/// the generic overload then receive null. Otherwise the share popup and the bonus list are
		/// read from inside bonus, not from the top level.
		/// </summary>
		private static object DeserializeDailyBonus(JSONNode dataNode)
        {
            JSONNode bonusData = JsonDeserializationHelper.GetChildNode(dataNode, "bonus", false);
            if (!JsonDeserializationHelper.IsValidNode(bonusData))
            {
                return null;
            }

			var data = new ServerApiData.GetDailyBonusInfo();
			data.SharePopupInfo = JsonDeserializationHelper.GetsReferenceType<SharePopupInfo>(bonusData, "sharePopupInfo", false);
			// The daily bonus entries sit in the dailyBonusInfo array inside bonus.
			data.DailyBonus = JsonDeserializationHelper.GetsReferenceTypeArray<DailyBonusInfo>(bonusData, "dailyBonusInfo");
			return data;
		}

		#endregion Daily bonus info

		#region Friends

		/// <summary>
		/// Reads the invitation post info and the Facebook friend list from two top-level keys;
		/// nothing is stored.
		/// </summary>
		private static object DeserializeGetFacebookFriends(JSONNode data)
        {
			var result = new ServerApiData.GetFacebookFriends();
			result.PostInfo = JsonDeserializationHelper.GetsReferenceType<FriendInvitationPostInfo>(data, "facebookFriendInvitationPost", false);
			result.Friends = JsonDeserializationHelper.GetsReferenceTypeArray<FriendInfo>(data, "facebookFriends");
			return result;
		}

		/// <summary>
		/// Writes its table entry, then maps each element of friends through
		/// DeserializeUserDetails, keeping array order.
		/// </summary>
		private static object DeserializeGetFriends(JSONNode data)
		{
			InsertDataIntoTable(typeof(ServerApiData.GetFriendsList), string.Empty, "friends");

			var result = new ServerApiData.GetFriendsList();
			JSONArray friends = data["friends"].AsArray;
			
			// The array is sized from the JSON count, so an empty friends array gives an empty
			// result rather than null.
			result.Friends = new UserDetails[friends.Count];

			for (int i = 0; i < friends.Count; i++)
			{
				result.Friends[i] = DeserializeUserDetails(friends[i]);
			}			
			return result;
		}

		/// <summary>
		/// Builds the nested UserInfo and BaseUserInfo objects by hand from the flat fields of one
		/// friend entry. Registration status and login method are parsed from strings with
		/// StringToEnum.
		/// </summary>
		private static UserDetails DeserializeUserDetails(JSONNode data)
		{						
			var result = new UserDetails();

			// Both levels of the nested object are created before any field is set, because the
			// assignments below write into them.
			result.UserInfo = new UserInfo();
			result.UserInfo.BaseInfo = new BaseUserInfo();
			result.UserInfo.BaseInfo.UserId = JsonDeserializationHelper.GetsValueType<int>(data, "userId", false);
			result.UserInfo.BaseInfo.Email = JsonDeserializationHelper.GetsReferenceType<string>(data, "email", false);
			result.UserInfo.BaseInfo.DisplayName = JsonDeserializationHelper.GetsReferenceType<string>(data, "displayName", false);			
			result.UserInfo.BaseInfo.IsOnline = JsonDeserializationHelper.GetsValueType<bool>(data, "isOnline", false);
            result.UserInfo.BaseInfo.RegistrationStatus = JsonDeserializationHelper.StringToEnum<ERegistrationStatus>(data, "registrationStatus");
            result.UserInfo.BaseInfo.LoginMethod = JsonDeserializationHelper.StringToEnum<ELoginMethod>(data, "loginMethod");
            result.UserInfo.BaseInfo.IsConfirmed = JsonDeserializationHelper.GetsValueType<bool>(data, "isConfirmed", false);
            result.UserInfo.TeamInfo = JsonDeserializationHelper.GetsReferenceType<TeamInfo>(data, "teamInfo", false);
            result.UserInfo.ProfileUserInfo = JsonDeserializationHelper.GetsReferenceType<ProfileUserInfo>(data, "teamInfo", false);

            return result;
		}
		#endregion Friends

		#region Mail
		/// <summary>
		/// A missing or invalid messages node yields an empty letter array and leaves MetaInfo
		/// unset. Otherwise each message goes through DeserializeLetter in order, and paging info
		/// comes from _meta.
		/// </summary>
		private static object DeserializeGetMailMessages(JSONNode dataNode)
		{			
			var result = new ServerApiData.GetMailMessages();

			JSONNode messages = dataNode["messages"];

			if (!JsonDeserializationHelper.IsValidNode(messages))
			{		
				// An empty array rather than null, so callers can iterate the result without a
				// check.
				result.Letters = new LetterData[0];
				return result;
			}

			JSONArray letters = messages.AsArray;			

			result.Letters = new LetterData[letters.Count];

			for (int i = 0; i < letters.Count; i++)
			{
				result.Letters[i] = DeserializeLetter(letters[i]);						
			}

			// DeserializeMetaInfo assigns no fields when given a null node, so a response without
			// _meta still gets a MetaInfo object.
			result.MetaInfo = DeserializeMetaInfo(dataNode["_meta"]);
			
			return result;
		}

		/// <summary>
		/// Builds one LetterData. The content type comes from type and the icon defaults to image.
		/// When params is valid, it can override the icon and refine the content type before
		/// SetupLetter fills the parameter dictionary. Without a valid params node the dictionary
		/// stays empty. CreatedAt is parsed with the fixed yyyy-MM-dd HH:mm:ss format.
		/// </summary>
		private static LetterData DeserializeLetter(JSONNode dataNode)
		{
			ELetterContentType contentType = JsonDeserializationHelper.StringToEnum<ELetterContentType>(dataNode, "type");
			// Created even when there are no params, so ContentParams is never null.
			Dictionary<ELetterParamType, object> contentParams = new Dictionary<ELetterParamType, object>();			
			string iconUrl = JsonDeserializationHelper.GetsReferenceType<string>(dataNode,"image",false);
			JSONNode parameterNode = JsonDeserializationHelper.GetChildNode(dataNode, "params", false);

			if (JsonDeserializationHelper.IsValidNode(parameterNode))
			{
				// Only these three content types look at params before SetupLetter. Every other
				// type keeps the image icon and its original content type.
				switch (contentType)
				{
					case ELetterContentType.ReceivingTrainingReport:
					case ELetterContentType.ReceivingHealingReport:
					{
						JSONNode player = JsonDeserializationHelper.GetChildNode(parameterNode, "playerInfo",false);
						// Training and healing report letters show the player's avatar instead of
						// the image field.
						iconUrl = JsonDeserializationHelper.GetsReferenceType<string>(player, "avatarPath", false);
						break;
					}
					case ELetterContentType.InvitingToLeague:
					{
						JSONNode leagueInfo = JsonDeserializationHelper.GetChildNode(parameterNode, "senderInfo",false);
						// League invitations show the sender league's logo instead of the image
						// field.
						iconUrl = JsonDeserializationHelper.GetsReferenceType<string>(leagueInfo, "logoUrl", false);
						break;
					}
					// Stadium level-up letters are split by params.type. training_camp and
					// hospital give their own content types; any other value stays a stadium
					// letter. The refined type is what SetupLetter and the LetterData receive.
					case ELetterContentType.LevelGrowthOfStadium:
					{
						string type = JsonDeserializationHelper.GetsReferenceType<string>(parameterNode, "type", false);
						contentType = GetBuildingTypeByString(type);
						break;
					}
				}
				// Runs after the switch so that it sees the refined content type.
				SetupLetter(contentType, parameterNode, contentParams);
			}

			// Category comes from groupName, separate from the content type chosen above.
			LetterData letter = new LetterData
			{
				Type = JsonDeserializationHelper.StringToEnum<ELetterCategory>(dataNode, "groupName"),
				CreatedAt = JsonDeserializationHelper.ParseDateTimeWithFormat(dataNode, "createdAt", "yyyy-MM-dd HH:mm:ss"),
				IsRead = JsonDeserializationHelper.GetsValueType<bool>(dataNode, "isRead", false),
				MessageId = JsonDeserializationHelper.GetsValueType<int>(dataNode, "messageId", false),
				MessageText = JsonDeserializationHelper.GetsReferenceType<string>(dataNode, "body", false),
				RecipientUserId = JsonDeserializationHelper.GetsValueType<int>(dataNode, "recipientUserId", false),
				SenderId = JsonDeserializationHelper.GetsValueType<int>(dataNode, "senderUserId", false),
				SenderName = JsonDeserializationHelper.GetsReferenceType<string>(dataNode, "senderName", false),
				IconUrl = iconUrl,
				ContentType = contentType,				
				MessageTitle = JsonDeserializationHelper.GetsReferenceType<string>(dataNode, "subject", false),								
				ContentParams = contentParams
			};

			return letter;
		}

		/// <summary>
		/// Fills letterParams for the content types that carry extra data; any other type adds
		/// nothing. Each case adds distinct keys, and the dictionary comes fresh from
		/// DeserializeLetter, so Add never meets a duplicate key here.
		/// </summary>
		private static void SetupLetter(ELetterContentType contentType, JSONNode paramsNode, Dictionary<ELetterParamType, object> letterParams)
		{
			switch (contentType)
			{
				case ELetterContentType.TrainingFinished:
					// Training-finished letters carry only the training id.
					int trainingId = JsonDeserializationHelper.GetsValueType<int>(paramsNode, "trainingId", false);					
					letterParams.Add(ELetterParamType.TrainingId, trainingId);
				break;
				
				case ELetterContentType.ReceivingMatchReport:
				{
					// Match report letters carry host, guest and common match info as three
					// separate objects.
					MatchTeamInfo hostInfo = JsonDeserializationHelper.GetsReferenceType<MatchTeamInfo>(paramsNode, "hostInfo", false);
					MatchTeamInfo guestInfo = JsonDeserializationHelper.GetsReferenceType<MatchTeamInfo>(paramsNode, "guestInfo", false);
					MatchCommonInfo commonInfo = JsonDeserializationHelper.GetsReferenceType<MatchCommonInfo>(paramsNode, "commonInfo", false);
					letterParams.Add(ELetterParamType.HostTeamInfo, hostInfo);
					letterParams.Add(ELetterParamType.GuestTeamInfo, guestInfo);
					letterParams.Add(ELetterParamType.MatchCommonInfo, commonInfo);
					break;
				}
				case ELetterContentType.AcceptedNonBidTransfer:
				{
					// Transfer letters nest the match under matchInfo.matchInfo. Host and guest
					// are read from the inner node, and only its matchId goes into a new
					// MatchCommonInfo.
					JSONNode matchInfo = paramsNode["matchInfo"];
					matchInfo = matchInfo["matchInfo"];
					MatchTeamInfo hostTeamInfo = JsonDeserializationHelper.GetsReferenceType<MatchTeamInfo>(matchInfo, "hostInfo", false);
					MatchTeamInfo guestTeamInfo = JsonDeserializationHelper.GetsReferenceType<MatchTeamInfo>(matchInfo, "guestInfo", false);
					MatchCommonInfo commonInfo = new MatchCommonInfo()
					{
						MatchId = JsonDeserializationHelper.GetsValueType<int>(matchInfo, "matchId", false)
					};
					letterParams.Add(ELetterParamType.HostTeamInfo, hostTeamInfo);
					letterParams.Add(ELetterParamType.GuestTeamInfo, guestTeamInfo);
					letterParams.Add(ELetterParamType.MatchCommonInfo, commonInfo);
					break;
				}
				case ELetterContentType.PromoActionStarted:
				{
					PromoActionData promoInfo = JsonDeserializationHelper.GetsReferenceType<PromoActionData>(paramsNode, "promoActionInfo", false);
					letterParams.Add(ELetterParamType.PromoActionInfo, promoInfo);
					break;
				}
				case ELetterContentType.PlayerTransferOfferSent:
				case ELetterContentType.PlayerTransferOfferReceived:
				case ELetterContentType.PlayerTransferOfferCanceled:
				{
					// Offer letters reuse the transfer offer processor on playerTransferOfferInfo
					// and keep only its Offer, so offers in letters and in GetTransferOffers are
					// built the same way.
					ServerApiData.GetTransferOfferDelails offerInfo =
						(ServerApiData.GetTransferOfferDelails)DeserializeGetTransferOfferDelails(paramsNode["playerTransferOfferInfo"]);

					// The players involved come from playerInfo.players as a PlayerInfo array.
					var playersInfo = JsonDeserializationHelper.GetsReferenceTypeArray<PlayerInfo>(paramsNode["playerInfo"], "players");

					letterParams.Add(ELetterParamType.PlayerTransferOfferInfo, offerInfo.Offer);
					letterParams.Add(ELetterParamType.PlayerInfo, playersInfo);
				}
				break;

				case ELetterContentType.AuctionLotPlayerBought:
				{
					// Auction purchase letters store the lot history record built by
					// DeserializeAuctionLotHistoryInfo.
					AuctionLotHistoryInfo historyItem = DeserializeAuctionLotHistoryInfo(paramsNode["auctionLotHistoryInfo"]);												
					letterParams.Add(ELetterParamType.AuctionLotHistoryInfo, historyItem);
				}
				break;
			}
		}

		private static AuctionLotHistoryInfo DeserializeAuctionLotHistoryInfo(JSONNode dataNode)
		{
			// Copies six integer fields of one auction history record; no field is optional here.
			return new AuctionLotHistoryInfo
			{
				AuctionLotHistoryId = JsonDeserializationHelper.GetsValueType<int>(dataNode, "auctionLotHistoryId", false),
				BidAmount = JsonDeserializationHelper.GetsValueType<int>(dataNode, "bidAmount", false),
				InitialPrice = JsonDeserializationHelper.GetsValueType<int>(dataNode, "initialPrice", false),
				PlayerId = JsonDeserializationHelper.GetsValueType<int>(dataNode, "playerId", false),
				UserId = JsonDeserializationHelper.GetsValueType<int>(dataNode, "userId", false),
				WinnerUserId = JsonDeserializationHelper.GetsValueType<int>(dataNode, "winnerUserId", false)
			};
		}

		/// <summary>
		/// Maps the building key from a stadium level-up letter to a content type. A switch on a
		/// null string takes the default branch, so null and unknown keys both give
		/// LevelGrowthOfStadium. For example hospital gives LevelGrowthOfHospital and training_camp
		/// gives LevelGrowthOfTrainingCamp.
		/// </summary>
		private static ELetterContentType GetBuildingTypeByString(string type)
		{
			switch (type)
			{
				case "training_camp":
					return ELetterContentType.LevelGrowthOfTrainingCamp;
				case "hospital":
					return ELetterContentType.LevelGrowthOfHospital;
				default:
					return ELetterContentType.LevelGrowthOfStadium;
			}
		}

		#endregion Mail

		#region Shop

		/// <summary>
		/// Shared by both currency lists. The table is chosen by typeof(T), so soft and hard lists
		/// land in separate tables, each under the key currency. The constraint requires T to be
		/// GetSoftCurrencyList or derive from it.
		/// </summary>
		private static T DeserializeShopCurrencyList<T>(JSONNode data) where T : ServerApiData.GetSoftCurrencyList, new()
		{
			InsertDataIntoTable(typeof(T), string.Empty, "currency");
			var result = new T();
			result.Items = JsonDeserializationHelper.GetsReferenceTypeArray<ShopCurrencyItem>(data, "items");
			return result;
		}

		private static object DeserializeDataGetBoostersList(JSONNode dataNode)
		{
			// Stores an entry under boosters before reading items as ShopBoosterItem entries.
			InsertDataIntoTable(typeof(ServerApiData.GetBoostersList), string.Empty, "boosters");
			ServerApiData.GetBoostersList data = new ServerApiData.GetBoostersList();
			data.Items = JsonDeserializationHelper.GetsReferenceTypeArray<ShopBoosterItem>(dataNode, "items");

			return data;
		}

		private static object DeserializeCommercial(JSONNode dataNode)
		{
			var result = new ServerApiData.StartCommercial();
			// The commercial token comes from the tokenId key.
			result.CommercialToken = JsonDeserializationHelper.GetsReferenceType<string>(dataNode, "tokenId", false);
			return result;
		} 
		#endregion Shop

		#region Teams
		/// <summary>
		/// Paging info is parsed from _meta and attached to the team list read from teams.
		/// </summary>
		private static object DeserializeTeamList(JSONNode dataNode)
		{
			JSONNode metaNode = JsonDeserializationHelper.GetChildNode(dataNode, "_meta", false);

			MetaInfo metaInfo = DeserializeMetaInfo(metaNode);

			var data = new ServerApiData.FindTeams();		
			data.Teams = JsonDeserializationHelper.GetsReferenceTypeArray<TeamInfo>(dataNode, "teams");			
			data.MetaInfo = metaInfo;			

			return data;
		}

		/// <summary>
		/// Returns a fresh MetaInfo even for a null node; in that case no field is assigned, so the
		/// caller still gets an object rather than null.
		/// </summary>
		private static MetaInfo DeserializeMetaInfo(JSONNode metaNode)
		{
			MetaInfo metaInfo = new MetaInfo();

			if (metaNode != null)
			{
				metaInfo.TotalCount = JsonDeserializationHelper.GetsValueType<int>(metaNode, "totalCount", false);
				metaInfo.PageCount = JsonDeserializationHelper.GetsValueType<int>(metaNode, "pageCount", false);
				metaInfo.CurrentPage = JsonDeserializationHelper.GetsValueType<int>(metaNode, "currentPage", false);
				metaInfo.PerPage = JsonDeserializationHelper.GetsValueType<int>(metaNode, "perPage", false);
			}

			return metaInfo;
		}

		private static object DeserializeDataUserPlayers(JSONNode dataNode)
		{
			var data = new ServerApiData.UserPlayers();
			// Reads the players array as PlayerInfo entries; nothing is stored locally.
			data.Players = JsonDeserializationHelper.GetsReferenceTypeArray<PlayerInfo>(dataNode, "players");
			return data;
		}
		#endregion Teams

		#region Trophies
		/// <summary>
		/// Stores an entry under trophies, then reads the same key as ProfileTrophyData entries.
		/// </summary>
		private static object DeserializeGetProfileTrophies(JSONNode dataNode)
		{
			InsertDataIntoTable(typeof(ServerApiData.GetProfileTrophies), string.Empty, "trophies");
			var result = new ServerApiData.GetProfileTrophies();
			result.Trophies = JsonDeserializationHelper.GetsReferenceTypeArray<ProfileTrophyData>(dataNode, "trophies");
			return result;
		}
		#endregion Trophies

		#region Logo

		/// <summary>
		/// Reads four element lists from elements and the user's current choices from
		/// constructorInfo. Patterns, shapes and symbols are ordered by Cost, lowest first, after
		/// parsing; ties keep server order because OrderBy is stable. Colors stay in server order.
		/// </summary>
		private static object DeserializeLoadLogoConstructorInfo(JSONNode dataNode)
		{
			var data = new ServerApiData.LoadLogoConstructorInfo();
			data.LogoConstructorInfo = new LogoConstructorInfo();

			JSONNode elementsNode = JsonDeserializationHelper.GetChildNode(dataNode, "elements", false);
			JSONNode constructorInfoNode = JsonDeserializationHelper.GetChildNode(dataNode, "constructorInfo", false);

			JSONNode patternsNode = JsonDeserializationHelper.GetChildNode(elementsNode, "patterns", false);
			JSONNode shapesNode = JsonDeserializationHelper.GetChildNode(elementsNode, "shapes", false);
			JSONNode symbolsNode = JsonDeserializationHelper.GetChildNode(elementsNode, "symbols", false);           
			JSONNode colorsNode = JsonDeserializationHelper.GetChildNode(elementsNode, "colors", false);

			// Each array sizes its target below, so each target array holds exactly one item per
			// JSON element.
			JSONArray patternsArray = patternsNode.AsArray;
			JSONArray shapesArray = shapesNode.AsArray;
			JSONArray symbolsArray = symbolsNode.AsArray;
			JSONArray colorsArray = colorsNode.AsArray;

			data.LogoConstructorInfo.Patterns = new LogoConstructorItemInfo[patternsArray.Count];
			data.LogoConstructorInfo.Shapes = new LogoConstructorItemInfo[shapesArray.Count];
			data.LogoConstructorInfo.Symbols = new LogoConstructorItemInfo[symbolsArray.Count];
			data.LogoConstructorInfo.Colors = new ColorInfo[colorsArray.Count];

			for (int i = 0; i < patternsArray.Count; i++)
			{
				data.LogoConstructorInfo.Patterns[i] = DeserializeLogoConstructorItemInfo(patternsArray[i]);
			}

			// Sorting replaces the array with a new one: pattern costs 30, 0, 10 end up as 0, 10,
			// 30.
			data.LogoConstructorInfo.Patterns = data.LogoConstructorInfo.Patterns.OrderBy(pattern => pattern.Cost).ToArray();

			for (int i = 0; i < shapesArray.Count; i++)
			{
				data.LogoConstructorInfo.Shapes[i] = DeserializeLogoConstructorItemInfo(shapesArray[i]);
			}

			data.LogoConstructorInfo.Shapes = data.LogoConstructorInfo.Shapes.OrderBy(shape => shape.Cost).ToArray();

			for (int i = 0; i < symbolsArray.Count; i++)
			{
				data.LogoConstructorInfo.Symbols[i] = DeserializeLogoConstructorItemInfo(symbolsArray[i]);
			}
            data.LogoConstructorInfo.Symbols = data.LogoConstructorInfo.Symbols.OrderBy(symbol => symbol.Cost).ToArray();

            for (int i = 0; i < colorsArray.Count; i++)
			{
				// Colors are filled but not sorted.
				data.LogoConstructorInfo.Colors[i] = DeserializeColorInfo(colorsArray[i]);
			}

			// The user's selection is parsed last, from the constructorInfo node fetched above.
			data.LogoConstructorInfo.UserConstructorInfo = DeserializeUserLogoConstructorInfo(constructorInfoNode);
			return data;
		}

		private static object DeserializeUploadedTeamLogo(JSONNode sourceNode)
		{
			ServerApiData.UploadTeamLogo result = new ServerApiData.UploadTeamLogo
			{
				TeamInfo = JsonDeserializationHelper.GetsReferenceType<TeamInfo>(sourceNode, "teamInfo", false),
			};
			return result;
		}

		private static ColorInfo DeserializeColorInfo(JSONNode dataNode)
		{
			// Reads one color's cost and name; also used by DeserializePlayerForms.
			ColorInfo result = new ColorInfo()
			{
				ColorCost = JsonDeserializationHelper.GetsValueType<int>(dataNode, "cost", false),
				ColorName = JsonDeserializationHelper.GetsReferenceType<string>(dataNode, "name", false)
			};

			return result;
		}

        /// <summary>
        /// The user's current pattern, shape and symbol each go through
        /// DeserializeLogoConstructorItemInfo, so an unset choice becomes the placeholder with Id
        /// -1. The two colors are kept as strings.
        /// </summary>
        private static UserLogoConstructorInfo DeserializeUserLogoConstructorInfo(JSONNode dataNode)
        {
            JSONNode colorsNode = JsonDeserializationHelper.GetChildNode(dataNode, "colors", false);

            UserLogoConstructorInfo result = new UserLogoConstructorInfo
            {
				Pattern = DeserializeLogoConstructorItemInfo(JsonDeserializationHelper.GetChildNode(dataNode, "patterns", false)),
				Shape = DeserializeLogoConstructorItemInfo(JsonDeserializationHelper.GetChildNode(dataNode, "shapes", false)),
				Symbol = DeserializeLogoConstructorItemInfo(JsonDeserializationHelper.GetChildNode(dataNode, "symbols", false)),
				PrimaryColor = JsonDeserializationHelper.GetsReferenceType<string>(colorsNode, "primaryColor", false),
                PatternColor = JsonDeserializationHelper.GetsReferenceType<string>(colorsNode, "patternColor", false)
            };

            return result;
        }

		/// <summary>
		/// Parses one logo element. An invalid node, or one with no children, yields a placeholder
		/// with Id -1, Cost 0 and IsBought false. Otherwise it reads id, title, type, cost, url and
		/// isBought, converts the type text to ELogoElementTypes, and takes the mask URL from
		/// either key spelling.
		/// </summary>
		private static LogoConstructorItemInfo DeserializeLogoConstructorItemInfo(JSONNode dataNode)
		{
			if (!JsonDeserializationHelper.IsValidNode(dataNode) || !dataNode.Childs.Any())
			{
				return new LogoConstructorItemInfo
				{
					Id = -1,
					Cost = 0,
					IsBought = false
				};
			}

			var result = new LogoConstructorItemInfo();

			JSONNode idNode = JsonDeserializationHelper.GetChildNode(dataNode, "id", false);
			JSONNode titleNode = JsonDeserializationHelper.GetChildNode(dataNode, "title", false);
			JSONNode typeNode = JsonDeserializationHelper.GetChildNode(dataNode, "type", false);
			JSONNode costNode = JsonDeserializationHelper.GetChildNode(dataNode, "cost", false);
			JSONNode urlNode = JsonDeserializationHelper.GetChildNode(dataNode, "url", false);
			JSONNode isBoughtNode = JsonDeserializationHelper.GetChildNode(dataNode, "isBought", false);

			result.Id = JsonDeserializationHelper.ReadJsonInt(idNode, 0);
			result.Title = JsonDeserializationHelper.ReadJsonString(titleNode);
			string type = JsonDeserializationHelper.ReadJsonString(typeNode);
			// Enum.Parse is case-sensitive here, so only the first letter is raised; the rest must
			// already match a member name, so abc becomes Abc. An empty or missing type throws at
			// the indexing, and a name with no matching member throws in Enum.Parse.
			// DeserializeData wraps either exception.
			type = char.ToUpper(type[0]) + type.Substring(1); ;
			result.Type = (ELogoElementTypes)System.Enum.Parse(typeof(ELogoElementTypes), type);
			result.Cost = JsonDeserializationHelper.ReadJsonInt(costNode, 0);
			result.ItemUrl = JsonDeserializationHelper.ReadJsonString(urlNode);
			result.IsBought = JsonDeserializationHelper.ReadJsonBool(isBoughtNode);

			// Accepts the mask under either mask_url or maskUrl and prefers the snake_case key;
			// with neither present, MaskUrl stays unset.
			string valueName = (dataNode["mask_url"] != null) ? "mask_url" : "maskUrl";

			if (dataNode[valueName] != null)
			{
				JSONNode maskUrlNode = JsonDeserializationHelper.GetChildNode(dataNode, valueName, false);
				result.MaskUrl = JsonDeserializationHelper.ReadJsonString(maskUrlNode);
			}

			return result;
		}

		#endregion Logo

		#region PlayerForms

		/// <summary>
		/// Deserializes the player forms.
		/// </summary>
		/// <returns>The player forms.</returns>
		/// <param name="dataNode">Data node.</param>
		private static object DeserializePlayerForms(JSONNode dataNode)
		{
			// Builds the form catalogue from elements.patterns, then reorders it. Bought forms
			// come first in server order, followed by forms not yet bought, sorted by Cost from
			// lowest up. For example bought A, not-bought B costing 50, bought C and not-bought D
			// costing 20 become A, C, D, B. Colors and the user's current template, pattern and
			// colors are read afterwards.
			var result = new ServerApiData.GetPlayerForms();
			result.PlayerForms = new MarketPlayerForms();
			result.PlayerForms.FormConstructorInfos = new List<PlayerFormInfo>();

			// Player form items
			JSONNode elementsNode = JsonDeserializationHelper.GetChildNode(dataNode, "elements", false);
			JSONArray patternArray = JsonDeserializationHelper.GetChildNode(elementsNode, "patterns", false).AsArray;

			for (int i = 0; i < patternArray.Count; i++)
			{
				result.PlayerForms.FormConstructorInfos.Add(DeserializePlayerFormInfo(patternArray[i]));
			}

			// The catalogue is split into two lists so that only the part not yet bought is
			// reordered.
			var boughtFormInfos = new List<PlayerFormInfo>();
			var notBoughtFormInfos = new List<PlayerFormInfo>();

			foreach (PlayerFormInfo form in result.PlayerForms.FormConstructorInfos)
			{
				if (form.IsBought)
				{
					boughtFormInfos.Add(form);
				}
				else
				{
					notBoughtFormInfos.Add(form);	
				}				
			}

			// Appending the sorted list to the bought list gives the final order, which then
			// replaces the catalogue.
			notBoughtFormInfos = notBoughtFormInfos.OrderBy(form => form.Cost).ToList();
			boughtFormInfos.AddRange(notBoughtFormInfos);

			result.PlayerForms.FormConstructorInfos = boughtFormInfos;

			// Color items
			JSONArray colorsArray = JsonDeserializationHelper.GetChildNode(elementsNode, "colors", false).AsArray;
			// Colors are kept in server order, with one entry per JSON element.
			result.PlayerForms.Colors = new ColorInfo[colorsArray.Count];

			for (int i = 0; i < colorsArray.Count; i++)
			{
				result.PlayerForms.Colors[i] = DeserializeColorInfo(colorsArray[i]);
			}

			// User data

			result.PlayerForms.UserFormConstructorInfo = new PlayerFormConstructorInfo();

			// The user's current choice lives under constructorInfo: a template URL, one pattern
			// and two color strings.
			JSONNode userFormNode = JsonDeserializationHelper.GetChildNode(dataNode, "constructorInfo", false);

			string formTemplateUrl = JsonDeserializationHelper.GetsReferenceType<string>(userFormNode, "template", false);
			result.PlayerForms.UserFormConstructorInfo.TemplateUrl = formTemplateUrl;

			JSONNode patternsNode = JsonDeserializationHelper.GetChildNode(userFormNode, "patterns", false);

			// The selected pattern uses the same reader as catalogue entries, so it has the same
			// fields.
			result.PlayerForms.UserFormConstructorInfo.PlayerFormInfo = DeserializePlayerFormInfo(patternsNode);

			JSONNode colorsNode = JsonDeserializationHelper.GetChildNode(userFormNode, "colors", false);

			result.PlayerForms.UserFormConstructorInfo.PrimaryColor = JsonDeserializationHelper.GetsReferenceType<string>(colorsNode, "primaryColor", false);
			result.PlayerForms.UserFormConstructorInfo.PatternColor = JsonDeserializationHelper.GetsReferenceType<string>(colorsNode, "patternColor", false);

			return result;
		}

		/// <summary>
		/// Deserializes the player form info.
		/// </summary>
		/// <returns>The player form info.</returns>
		/// <param name="dataNode">Data node.</param>
		private static PlayerFormInfo DeserializePlayerFormInfo(JSONNode dataNode)
		{
			// Reads the five fields of one form; used both for catalogue entries and for the
			// user's selected pattern.
			var result = new PlayerFormInfo()
			{
				Id = JsonDeserializationHelper.GetsValueType<int>(dataNode, "id", false),
				Cost = JsonDeserializationHelper.GetsValueType<int>(dataNode, "cost", false),
				Url = JsonDeserializationHelper.GetsReferenceType<string>(dataNode, "url", false),
				IsBought = JsonDeserializationHelper.GetsValueType<bool>(dataNode, "isBought", false),
				Title = JsonDeserializationHelper.GetsReferenceType<string>(dataNode, "title", false)
			};

			return result;
		}

		#endregion PlayerForms

		#region Achievments

		private static object DeserializeDataUserAchievements(JSONNode dataNode)
		{
			// Stores an entry under achievements before reading the same key as
			// ProfileAchievementItem entries.
			InsertDataIntoTable(typeof(ServerApiData.GetUserAchievements), string.Empty, "achievements");
			var data = new ServerApiData.GetUserAchievements();
			data.Achievements = JsonDeserializationHelper.GetsReferenceTypeArray<ProfileAchievementItem>(dataNode, "achievements");
			return data;
		}
		#endregion Achievments

		#region Default tactics

		private static object DeserializeGetDefaultTactics(JSONNode dataNode)
		{
			// Stores the whole data JSON in the GetDefaultStrategy table under strategyId, then
			// reads the id. DeserializeGetMatchTactics also calls this, so a match strategy
			// response is stored in this same table.
			InsertDataIntoTable(typeof(ServerApiData.GetDefaultStrategy), dataNode.ToString(), "strategyId");
			var response = new ServerApiData.GetDefaultStrategy();
			response.DefaultTacticsId = JsonDeserializationHelper.GetsValueType<int>(dataNode, "strategyId", false);
			return response;
		}

		private static object DeserializeGetDefaultBowlers(JSONNode dataNode)
		{
			// Stores the raw JSON under bowlingOrder in the GetDefaultBowlers table.
			// DeserializeMatchBowlers also runs this, so match bowler data lands here as well.
			InsertDataIntoTable(typeof(ServerApiData.GetDefaultBowlers), dataNode.ToString(), "bowlingOrder");
			var response = new ServerApiData.GetDefaultBowlers();
			response.DefaultBowlers = JsonDeserializationHelper.GetsReferenceTypeArray<TacticsItem>(dataNode, "bowlingOrder");
			return response;
		}

		private static object DeserializeGetDefaultBatsmenOrder(JSONNode dataNode)
		{
			// Stores the raw JSON under battingOrder in the GetDefaultBatsmenOrder table.
			// DeserializeMatchBatsmenOrder also runs this, so match batting orders land here as
			// well.
			InsertDataIntoTable(typeof(ServerApiData.GetDefaultBatsmenOrder), dataNode.ToString(), "battingOrder");
			var response = new ServerApiData.GetDefaultBatsmenOrder();
			response.DefaultBatsmenOrder = JsonDeserializationHelper.GetsReferenceTypeArray<TacticsItem>(dataNode, "battingOrder");
			return response;

		}																								
		#endregion Default tactics

		#region MatchTactics

		private static object DeserializeDataFieldingStrategies(JSONNode dataNode)
		{
			// Stores the raw JSON under strategies, then reads the selected id and the list of
			// strategies from the same node.
			InsertDataIntoTable(typeof(ServerApiData.FieldingStrategy), dataNode.ToString(), "strategies");
			var response = new ServerApiData.FieldingStrategy();
			response.SelectedFielderStrategyId = JsonDeserializationHelper.GetsValueType<int>(dataNode, "selectedStrategy", false);
			response.FieldingStrategies = JsonDeserializationHelper.GetsReferenceTypeArray<FieldingStrategyInfo>(dataNode, "strategies");
			return response;
		}

		private static object DeserializeGetMatchTactics(JSONNode dataNode)
		{
			// Reuses the default tactics processor, including its database write, and copies only
			// its id into a GetMatchStrategy.
			ServerApiData.GetDefaultStrategy defaultTactics = (ServerApiData.GetDefaultStrategy)DeserializeGetDefaultTactics(dataNode);
			var response = new ServerApiData.GetMatchStrategy();
			response.DefaultTacticsId = defaultTactics.DefaultTacticsId;			
			return response;
		}

		private static object DeserializeMatchBowlers(JSONNode dataNode)
		{
			// The default bowlers array is passed on by reference, not copied.
			ServerApiData.GetDefaultBowlers defaultTactics = (ServerApiData.GetDefaultBowlers)DeserializeGetDefaultBowlers(dataNode);
			var response = new ServerApiData.GetMatchBowlers();
			response.DefaultBowlers = defaultTactics.DefaultBowlers;
			return response;
		}

		private static object DeserializeMatchBatsmenOrder(JSONNode dataNode)
		{
			// As with bowlers, the batting order array is shared between the temporary default
			// object and the match response.
			ServerApiData.GetDefaultBatsmenOrder defaultTactics = (ServerApiData.GetDefaultBatsmenOrder)DeserializeGetDefaultBatsmenOrder(dataNode);
			var response = new ServerApiData.GetMatchBatsmenOrder();
			response.DefaultBatsmenOrder = defaultTactics.DefaultBatsmenOrder;
			return response;
		}											   
		#endregion MatchTactics

		#region MatchLog

        private static object DeserializeMatchLogResult(JSONNode dataNode)
        {
            ServerApiData.GetMatchLogResult response = new ServerApiData.GetMatchLogResult();
            // The whole node is read as one ThrowBallResult; DeserializeMatchKeyMomentResult reads
            // the same shape into a different response type.
            response.ThrowBallResult = JsonDeserializationHelper.GetsReferenceType<ThrowBallResult>(dataNode);

            return response;
        }

		private static object DeserializeMatchKeyMomentResult(JSONNode dataNode)
        {
            ServerApiData.MatchKeyMoment response = new ServerApiData.MatchKeyMoment();
            response.ThrowBallResult = JsonDeserializationHelper.GetsReferenceType<ThrowBallResult>(dataNode);

            return response;
        }
		#endregion MatchLog

		#region Tournament

		private static object DeserializeDataLeaguesList(JSONNode dataNode)
		{
			var response = new ServerApiData.GetLeaguesList();
			// Reads the leagues array as LeagueInfo entries; nothing is stored locally.
			response.LeaguesInfo = JsonDeserializationHelper.GetsReferenceTypeArray<LeagueInfo>(dataNode, "leagues");
			return response;
		}

		private static object DeserializeTournamentStatistics(JSONNode dataNode)
		{
			// Writes its entry first, then combines the tournament info from tournamentInfo with
			// the stats array.
			InsertDataIntoTable(typeof(ServerApiData.GetTournamentStatistics), string.Empty, "tournamentStatistics");
			
			JSONNode tournamentInfoNode = dataNode["tournamentInfo"];
			TournamentInfo tournamentInfo = DeserializeToutnamentInfo(tournamentInfoNode);
			var data = new ServerApiData.GetTournamentStatistics
			{
				TournamentStatistics = new TournamentStatistics
				{
					Info = tournamentInfo,
					Statistic = JsonDeserializationHelper.GetsReferenceTypeArray<TournamentStatistic>(dataNode, "stats")
				}
			};
			return data;
		}

		/// <summary>
		/// Reads id, name and league from one tournament node; LeagueLevel is not set here, unlike
		/// in DeserializeDataCurrentTournamentInfo.
		/// </summary>
		private static TournamentInfo DeserializeToutnamentInfo(JSONNode tournamentInfoNode)
		{
			return new TournamentInfo
			{
				TournamentId = JsonDeserializationHelper.GetsValueType<int>(tournamentInfoNode, "id", false),
				TournamentName = JsonDeserializationHelper.GetsReferenceType<string>(tournamentInfoNode, "name", false),												
				LeagueInfo = JsonDeserializationHelper.GetsReferenceType<LeagueInfo>(tournamentInfoNode, "league", false),
			};			
		}

		/// <summary>
		/// The matches node holds one child per group, and each group is an array of match entries
		/// whose matchInfo is read as a ScheduledMatchInfo. Each group's date is the MatchTime of
		/// its last match, or DateTime.Now when the group is empty. The groups are then ordered by
		/// that date.
		/// </summary>
		private static object DeserializeScheduledMatches(JSONNode dataNode)
		{			
			InsertDataIntoTable(typeof(ServerApiData.GetScheduledMatches), string.Empty, "scheduledTime");

			JSONNode matchesNode = JsonDeserializationHelper.GetChildNode(dataNode, "matches", false);
			// The match type comes from tournamentType at the top level; MatchMessage starts
			// empty.
			EMatchType matchType = JsonDeserializationHelper.StringToEnum<EMatchType>(dataNode, "tournamentType");
			ScheduledMatchesInfo scheduledMatchData = new ScheduledMatchesInfo() 
			{
				MatchType = matchType,
				MatchMessage = string.Empty,
				ScheduleDateMatchInfo = new ScheduleDateMatchInfo[matchesNode.Childs.Count()]
			};			
			
			for (int i = 0; i < matchesNode.Childs.Count(); i++)
			{
				// Each child of matches is treated as an array of match entries, whatever its key.
				JSONArray matchArray = matchesNode.Childs.ElementAt(i).AsArray;
				scheduledMatchData.ScheduleDateMatchInfo[i] = new ScheduleDateMatchInfo()
				{
					ScheduledMatchInfo = new ScheduledMatchInfo[matchArray.Count]
				};

				// DateTime.Now is only the fallback for an empty group. A non-empty group
				// overwrites it on every match, so the last one wins: matches at 10:00 and then
				// 12:00 give 12:00.
				DateTime date = DateTime.Now;
				for (int k = 0; k < matchArray.Count; k++)
				{
					ScheduledMatchInfo match = JsonDeserializationHelper.GetsReferenceType<ScheduledMatchInfo>(matchArray[k], ("matchInfo"), false);
					scheduledMatchData.ScheduleDateMatchInfo[i].ScheduledMatchInfo[k] = match;
					date = match.MatchTime;
				}
				scheduledMatchData.ScheduleDateMatchInfo[i].ScheduledMatchDate = date;
			}
			
			// Sorting happens after all groups are built, so the group order in the JSON does not
			// matter.
			scheduledMatchData.ScheduleDateMatchInfo = scheduledMatchData.ScheduleDateMatchInfo.OrderBy(date => date.ScheduledMatchDate).ToArray();

			var response = new ServerApiData.GetScheduledMatches();
			response.ScheduledMatches = scheduledMatchData;

			return response;
		}

		/// <summary>
		/// Deserialize data of current tournament
		/// </summary>
		/// <param name="dataNode">Data node.</param>
		private static object DeserializeDataCurrentTournamentInfo(JSONNode dataNode)
		{
			// Id, name and level come from tournamentInfo.league, not from tournamentInfo itself;
			// the full league is also read through DeserializeLeagueInfo. The match type comes
			// from the top-level type key.
			InsertDataIntoTable(typeof(ServerApiData.GetCurrentTournamentInfo), string.Empty, "tournamentInfo");
			var response = new ServerApiData.GetCurrentTournamentInfo();
			
			JSONNode tournamentInfoNode = JsonDeserializationHelper.GetChildNode(dataNode, "tournamentInfo", false);
			JSONNode leagueInfoNode = JsonDeserializationHelper.GetChildNode(tournamentInfoNode, "league", false);

			var tournament = new TournamentInfo()
			{
				TournamentId = JsonDeserializationHelper.GetsValueType<int>(leagueInfoNode, "id", false),
				TournamentName = JsonDeserializationHelper.GetsReferenceType<string>(leagueInfoNode, "name",false),
				LeagueLevel = JsonDeserializationHelper.GetsValueType<int>(leagueInfoNode, "level", false),				
				LeagueInfo = JsonDeserializationHelper.DeserializeLeagueInfo(leagueInfoNode),
			};

			response.CurrentTournamentInfo = new CurrentTournamentInfo() {
				MatchType = JsonDeserializationHelper.StringToEnum<EMatchType>(dataNode, "type"),
				TournamentInfo = tournament
			};

			return response;
		}

		/// <summary>
		/// Deserialize data for play-off
		/// </summary>
		/// <returns>The data play off matches.</returns>
		/// <param name="dataNode">Data node.</param>
		private static object DeserializeDataPlayOffMatches(JSONNode dataNode)
		{
			// Both nets have the same shape: an object whose keys name the round and whose values
			// are arrays of CareerPlayOffItem. Each round becomes one TournamentNetInfo, in the
			// object's order.
			InsertDataIntoTable(typeof(ServerApiData.GetPlayOffMatches), string.Empty, "playoffMatches");
			var response = new ServerApiData.GetPlayOffMatches();

			// The JSON keys are leaders_net and loosers_net, spelled as the server sends them.
			JSONNode leaderNetNode = JsonDeserializationHelper.GetChildNode(dataNode, "leaders_net", false);
			JSONNode loosersNetINode = JsonDeserializationHelper.GetChildNode(dataNode, "loosers_net", false);

            // Init net info

            response.LeadersNetInfo = new TournamentNetInfo[leaderNetNode.Childs.Count()];
            response.LosersNetInfo = new TournamentNetInfo[loosersNetINode.Childs.Count()];

            // Set leaders info
            for (int i = 0; i < leaderNetNode.Childs.Count(); i++) 
			{
                response.LeadersNetInfo[i] = new TournamentNetInfo();
                // The round is taken from the child's key. CheckFractionType matches only exact
                // strings, so a round it does not match becomes Unknown.
                response.LeadersNetInfo[i].PlayOffType = CheckFractionType(GetChildKey(leaderNetNode, i));

                // Childs and GetChildKey walk the same object, so index i pairs each array with
                // its own key.
                JSONArray itemArray = leaderNetNode.Childs.ElementAt(i).AsArray;
                response.LeadersNetInfo[i].CareerNet = new List<CareerPlayOffItem>();
                for (int j = 0; j < itemArray.Count; j++)
				{
                    response.LeadersNetInfo[i].CareerNet.Add(JsonDeserializationHelper.GetsReferenceType<CareerPlayOffItem>(itemArray[j]));
				}
			}

            // Set loosers info 
            for (int i = 0; i < loosersNetINode.Childs.Count(); i++)
            {
                response.LosersNetInfo[i] = new TournamentNetInfo();
                // The losers' net gets its round from its own key, just as the leaders' net does.
                response.LosersNetInfo[i].PlayOffType = CheckFractionType(GetChildKey(loosersNetINode, i));

                JSONArray itemArray = loosersNetINode.Childs.ElementAt(i).AsArray;
                response.LosersNetInfo[i].CareerNet = new List<CareerPlayOffItem>();
                for (int j = 0; j < itemArray.Count; j++)
                {
                    response.LosersNetInfo[i].CareerNet.Add(JsonDeserializationHelper.GetsReferenceType<CareerPlayOffItem>(itemArray[j]));
                }
            }
            return response;
		}

		/// <summary>
		/// Returns the key of the child at the given position, in the same order as Childs.
		/// </summary>
		private static string GetChildKey(JSONNode node, int index)
		{
			// Walks AsObject, counting positions. An index past the last child returns an empty
			// string, which CheckFractionType maps to Unknown. Each call starts again from the
			// first child.
			int current = 0;
			foreach (KeyValuePair<string, JSONNode> pair in node.AsObject)
			{
				if (current == index)
				{
					return pair.Key;
				}
				current++;
			}
			return string.Empty;
		}

		/// <summary>
		/// Checks the play off fraction type
		/// (1/2, 1/4, 1/8, 1/16)
		/// </summary>
		/// <returns>The fration type.</returns>
		/// <param name="fractionName">Fraction name.</param>
		private static EFractionTypes CheckFractionType(string fractionName)
		{
			// Only exact strings match: 1/4 gives QuarterFinals, while 1/32 or a key with spaces
			// stays Unknown.
			EFractionTypes fractionType = EFractionTypes.Unknown;
			switch (fractionName)
			{
				case "1/2":
					fractionType = EFractionTypes.SemiFinals;
					break;
				case "1/4":
					fractionType = EFractionTypes.QuarterFinals;
					break;
				case "1/8":
					fractionType = EFractionTypes.EightFinals;
					break;
				case "1/16":
					fractionType = EFractionTypes.SixTeenthFinals;
					break;

				default:
					break;
			}

			return fractionType;
		}
        #endregion Tournament                          		

		#region Stadium

		/// <summary>
		/// Deserializes the stadium info.
		/// </summary>
		/// <returns>The stadium info.</returns>
		/// <param name="dataNode">Data node.</param>
		private static object DeserializeStadiumInfo(JSONNode dataNode)
        {
            // Stores an entry under stadium first, then delegates to the same reader used for the
            // stadium info shape.
            InsertDataIntoTable(typeof(ServerApiData.GetStadiumInfo), string.Empty, "stadium");
            return DeserializeGetStadiumInfo(dataNode);
        }

		/// <summary>
		/// Deserializes the training info.
		/// </summary>
		/// <returns>The training info.</returns>
		/// <param name="dataNode">Data node.</param>
		private static object DeserializeTrainingInfo(JSONNode dataNode)
        {
            // The key here is training_camp, the same text GetBuildingTypeByString matches in mail
            // letters.
            InsertDataIntoTable(typeof(ServerApiData.GetTrainingInfo), string.Empty, "training_camp");
            return DeserializeBuildingInfo<ServerApiData.GetTrainingInfo>(dataNode);
        }

		/// <summary>
		/// Deserializes the hospital info.
		/// </summary>
		/// <returns>The hospital info.</returns>
		/// <param name="dataNode">Data node.</param>
		private static object DeserializeHospitalInfo(JSONNode dataNode)
        {
            // Stores an entry under hospital, then builds the generic building response.
            InsertDataIntoTable(typeof(ServerApiData.GetHospitalInfo), string.Empty, "hospital");
            return DeserializeBuildingInfo<ServerApiData.GetHospitalInfo>(dataNode);
        }

		/// <summary>
		/// Deserializes the save stadium info.
		/// </summary>
		/// <returns>The save stadium info.</returns>
		/// <param name="dataNode">Data node.</param>
		private static object DeserializeSaveStadiumInfo(JSONNode dataNode)
		{
			// Unlike the other save responses, this reads both buildingInfo and stadiumInfo.
			var data = new ServerApiData.SaveStadiumInfo();
			data.BuildingInfo = JsonDeserializationHelper.GetsReferenceType<BuildingInfo>(dataNode, "buildingInfo", false);
			data.StadiumInfo = JsonDeserializationHelper.GetsReferenceType<StadiumInfo>(dataNode, "stadiumInfo", false);
			return data;
		}

		/// <summary>
		/// Deserializes the get stadium info.
		/// </summary>
		/// <returns>The get stadium info.</returns>
		/// <param name="dataNode">Data node.</param>
		private static object DeserializeGetStadiumInfo(JSONNode dataNode)
		{
			// Reads the same two fields as DeserializeSaveStadiumInfo but builds a GetStadiumInfo.
			var data = new ServerApiData.GetStadiumInfo();
			data.BuildingInfo = JsonDeserializationHelper.GetsReferenceType<BuildingInfo>(dataNode, "buildingInfo", false);
			data.StadiumInfo = JsonDeserializationHelper.GetsReferenceType<StadiumInfo>(dataNode, "stadiumInfo", false);
			return data;
		}

		private static T DeserializeBuildingInfo<T>(JSONNode data) where T : ServerApiData.GetBuildingInfo, new()
		{			
			// The constraint lets one method build every building response that shares
			// GetBuildingInfo's BuildingInfo and SharePopupInfo fields.
			var result = new T();			
			result.BuildingInfo = JsonDeserializationHelper.GetsReferenceType<BuildingInfo>(data, "buildingInfo", false);			
			result.SharePopupInfo = JsonDeserializationHelper.GetsReferenceType<SharePopupInfo>(data, "sharePopupInfo", false);
			return result;
		}
		#endregion Stadium

		#region Training

		/// <summary>
		/// Deserializes the data available skills.
		/// </summary>
		/// <returns>The data available skills.</returns>
		/// <param name="dataNode">Data node.</param>
		private object DeserializeDataAvailableSkills(JSONNode dataNode)
        {
            ServerApiData.AvailableSkills response = new ServerApiData.AvailableSkills();
            // Reads the skills array as PlayerSkill entries; this is the only instance method
            // among the processors.
            response.Skills = JsonDeserializationHelper.GetsReferenceTypeArray<PlayerSkill>(dataNode, "skills");

            return response;
        }

		/// <summary>
		/// Deserializes the data training slots.
		/// </summary>
		/// <returns>The data training slots.</returns>
		/// <param name="dataNode">Data node.</param>
		private static object DeserializeDataTrainingSlots(JSONNode dataNode)
		{
			// Training slots come from trainingGrounds, read through GetDataArray and GetDataNode
			// with this response type passed along. Every slot gets its index, premium flag,
			// unlock level and status. Busy slots also get player, training, cost and timing data.
			System.Type type = typeof(ServerApiData.GetTrainingSlots);
			var response = new ServerApiData.GetTrainingSlots();
            JSONArray slotsArray = JsonDeserializationHelper.GetDataArray(type, dataNode, "trainingGrounds");

            response.SlotItems = new TrainingSlotItem[slotsArray.Count];
            for (int i = 0; i < slotsArray.Count; i++)
            {
                JSONNode itemNode = JsonDeserializationHelper.GetDataNode(type, slotsArray, i);

                response.SlotItems[i] = new TrainingSlotItem();
                response.SlotItems[i].Index = JsonDeserializationHelper.GetsValueType<int>(itemNode, "trainingGroundIndex", true);
                // isPremium sets the slot type: true gives Premium, false gives Default.
                response.SlotItems[i].Type = JsonDeserializationHelper.GetsValueType<bool>(itemNode, "isPremium", true) ? ETrainingSlotType.Premium : ETrainingSlotType.Default;
                response.SlotItems[i].UnlockLevel = JsonDeserializationHelper.GetsValueType<int>(itemNode, "trainingCampLevelUnlock", true);
                response.SlotItems[i].CurrencyType = ECurrencyType.HardCurrency;
                response.SlotItems[i].SoftCurrencyCost = JsonDeserializationHelper.GetsValueType<int>(itemNode, "costHardCurrency", true);

                string slotState = JsonDeserializationHelper.GetsReferenceType<string>(itemNode, "status", true);
                // TrainingType starts as Unknown and changes only for a busy slot whose training
                // type is recognised.
                response.SlotItems[i].TrainingType = ETrainingType.Unknown;
                // A status other than free, locked or busy sets no State, so the slot keeps the
                // default value of its State field.
                switch (slotState)
                {
                    case "free":
                        response.SlotItems[i].State = ETrainingSlotState.Free;
                        break;

                    case "locked":
                        response.SlotItems[i].State = ETrainingSlotState.Locked;
                        break;

                    case "busy":
                        JSONNode playerNode = JsonDeserializationHelper.GetChildNode(itemNode, "playerInfo", false);
                        response.SlotItems[i].PlayerId = JsonDeserializationHelper.GetsValueType<int>(playerNode, "playerId", false);
                        response.SlotItems[i].PlayerName = JsonDeserializationHelper.GetsReferenceType<string>(playerNode, "playerName", false);

                        JSONNode trainingNode = JsonDeserializationHelper.GetChildNode(itemNode, "trainingInfo", false);
                        // For a busy slot the training id, status and type all come from
                        // trainingInfo.
                        response.SlotItems[i].TrainingId = JsonDeserializationHelper.GetsValueType<int>(trainingNode, "trainingId", false);
                        string state = JsonDeserializationHelper.GetsReferenceType<string>(trainingNode, "status", false);

                        string trainingType = JsonDeserializationHelper.GetsReferenceType<string>(trainingNode, "type", false);

                        // Training, hard currency and boost costs are read from trainingCostInfo,
                        // separately from the slot's own costHardCurrency.
                        JSONNode costNode = JsonDeserializationHelper.GetChildNode(itemNode, "trainingCostInfo", false);
                        response.SlotItems[i].TrainingCost = JsonDeserializationHelper.GetsValueType<int>(costNode, "softCurrency", false);
                        response.SlotItems[i].HardCurrencyCost = JsonDeserializationHelper.GetsValueType<int>(costNode, "hardCurrency", false);
                        response.SlotItems[i].BoostHardCost = JsonDeserializationHelper.GetsValueType<int>(costNode, "boostHardCurrency", false);

                        // started and finished map to their own states; any other training status,
                        // including a missing one, counts as a training that was added but not
                        // started.
                        if (state == "started")
                        {
                            response.SlotItems[i].State = ETrainingSlotState.TrainingInProgress;
                        }
                        else if (state == "finished")
                        {
                            response.SlotItems[i].State = ETrainingSlotState.TrainingFinished;
                        }
                        else
                        {
                            response.SlotItems[i].State = ETrainingSlotState.TrainingAdded;
                        }

                        // player_characteristic and player_skill decide which detail node is read;
                        // any other type keeps Unknown and reads neither.
                        if (trainingType == "player_characteristic")
                        {
                            response.SlotItems[i].TrainingType = ETrainingType.Characteristic;
                            JSONNode characteristicNode = JsonDeserializationHelper.GetChildNode(itemNode, "characteristicInfo", false);
                            response.SlotItems[i].CharacteristicName = JsonDeserializationHelper.GetsReferenceType<string>(characteristicNode, "name", false);
                            // Both the current value and the value after training are kept, so the
                            // slot can show the change.
                            response.SlotItems[i].PrevCharacteristicValue = JsonDeserializationHelper.GetsValueType<int>(characteristicNode, "currentlyValue", false);
                            response.SlotItems[i].NewCharacteristicValue = JsonDeserializationHelper.GetsValueType<int>(characteristicNode, "afterValue", false);
                        }
                        else if (trainingType == "player_skill")
                        {
                            response.SlotItems[i].TrainingType = ETrainingType.Skill;
                            JSONNode skillNode = JsonDeserializationHelper.GetChildNode(itemNode, "skillInfo", false);
                            response.SlotItems[i].SkillId = JsonDeserializationHelper.GetsValueType<int>(skillNode, "skillId", false);
                            response.SlotItems[i].SkillName = JsonDeserializationHelper.GetsReferenceType<string>(skillNode, "name", false);
                        }

                        
                        JSONNode progressNode = JsonDeserializationHelper.GetChildNode(itemNode, "progressInfo", false);
                        // timeToTrain is in seconds, startedTime is a timestamp that
                        // TimeSpanFromTimeStamp turns into a TimeSpan, and the end is their sum. A
                        // start S with timeToTrain 3600 ends at S plus one hour.
                        response.SlotItems[i].TrainingDuration = TimeSpan.FromSeconds(JsonDeserializationHelper.GetsValueType<int>(progressNode, "timeToTrain", false));
						response.SlotItems[i].TrainingStartTime = JsonDeserializationHelper.TimeSpanFromTimeStamp(JsonDeserializationHelper.GetsValueType<int>(progressNode, "startedTime", false));
						response.SlotItems[i].TrainingEndTime = response.SlotItems[i].TrainingStartTime + response.SlotItems[i].TrainingDuration;
						// The end date is a DateTime with the same tick count as the end TimeSpan.
						response.SlotItems[i].TrainingEndDate = new DateTime(response.SlotItems[i].TrainingEndTime.Ticks);
                        break;
                }
            }

            return response;
        }

		/// <summary>
		/// Deserializes the accepted training.
		/// </summary>
		/// <returns>The accepted training.</returns>
		/// <param name="dataNode">Data node.</param>
		private static object DeserializeAcceptedTraining(JSONNode dataNode)
        {
            

			// Reads share popup info and player info from their child nodes, each handed whole to
			// the generic reader.
			var response = new ServerApiData.AcceptTraining();
            JSONNode shareNode = JsonDeserializationHelper.GetChildNode(dataNode, "sharePopupInfo", false);
            response.SharePopupInfo = JsonDeserializationHelper.GetsReferenceType<SharePopupInfo>(shareNode);

            JSONNode playerNode = JsonDeserializationHelper.GetChildNode(dataNode, "playerInfo", false);
            response.PlayerInfoData = JsonDeserializationHelper.GetsReferenceType<GeneralPlayerInfo>(playerNode);

            return response;
        }

		/// <summary>
		/// Deserializes the get hospital players.
		/// </summary>
		/// <returns>The get hospital players.</returns>
		/// <param name="dataNode">Data node.</param>
		private static object DeserializeGetHospitalPlayers(JSONNode dataNode)
		{
			// Writes its table entry first. The data node itself is the array of players. Each
			// player gets fitness and morale bed info that starts as Free, with times and costs
			// from its cost node. When the matching bed node is valid, the bed's amounts, status
			// and id are filled in, along with the progress timing. Fitness and Moral come from
			// playerInfo.bodySkills.
			InsertDataIntoTable(typeof(ServerApiData.GetHospitalPlayers), string.Empty, "hospitalPlayers");

			var data = new ServerApiData.GetHospitalPlayers 
			{
				Players = new HospitalPlayerInfo[dataNode.AsArray.Count]
			};
			
			// The same node was already read as an array to size Players, so the loop and the
			// array agree on count.
			JSONArray playerArray = dataNode.AsArray;

            for (int i = 0; i < playerArray.Count; i++)
			{
				JSONNode playerNode = playerArray[i];
				JSONNode playerInfoNode = JsonDeserializationHelper.GetChildNode(playerNode, "playerInfo", false);
				JSONNode fitnessBedNode = JsonDeserializationHelper.GetChildNode(playerNode, "fitnessHospitalBedInfo", false);
				JSONNode fitnessProgressNode = JsonDeserializationHelper.GetChildNode(playerNode, "fitnessProgressInfo", false);
				JSONNode fitnessCostNode = JsonDeserializationHelper.GetChildNode(playerNode, "fitnessHealingCost", false);
				JSONNode moraleBedNode = JsonDeserializationHelper.GetChildNode(playerNode, "moraleHospitalBedInfo", false);
				JSONNode moraleProgressNode = JsonDeserializationHelper.GetChildNode(playerNode, "moraleProgressInfo", false);
				JSONNode moraleCostNode = JsonDeserializationHelper.GetChildNode(playerNode, "moraleHealingCost", false);

				// Body skills are read once and supply both Fitness and Moral below.
				PlayerBodySkills skills = JsonDeserializationHelper.GetsReferenceType<PlayerBodySkills>(playerInfoNode, "bodySkills", false);

				data.Players[i] = new HospitalPlayerInfo()
				{
					PlayerId = JsonDeserializationHelper.GetsValueType<int>(playerInfoNode, "playerId", false),
					Fitness = skills.Health,
					Moral = skills.Morale,
					FirstName = JsonDeserializationHelper.GetsReferenceType<string>(playerInfoNode, "firstName", false),
					LastName = JsonDeserializationHelper.GetsReferenceType<string>(playerInfoNode, "lastName", false),
					AvatarUrl = JsonDeserializationHelper.GetsReferenceType<string>(playerInfoNode, "avatarPath", false)
				};

				// Fitness
				data.Players[i].FitnessHospitalBedInfo = new HospitalBedInfo
				{
					Status = EHealingSlotState.Free,
					TimeToRestore = JsonDeserializationHelper.GetsValueType<int>(fitnessCostNode, "timeToRestore", false),
					HealingCost = JsonDeserializationHelper.GetsValueType<int>(fitnessCostNode, "costSoftCurrency", false),
					BoostCost = JsonDeserializationHelper.GetsValueType<int>(fitnessCostNode, "costHardCurrency", false),
				};

				if (JsonDeserializationHelper.IsValidNode(fitnessBedNode))
				{

					data.Players[i].FitnessHospitalBedInfo.AmountStarted = JsonDeserializationHelper.GetsValueType<int>(fitnessBedNode, "amountStarted", false);
					data.Players[i].FitnessHospitalBedInfo.AmountToRestore = JsonDeserializationHelper.GetsValueType<int>(fitnessBedNode, "amountToRestore", false);
					data.Players[i].FitnessHospitalBedInfo.TimeToRestore = JsonDeserializationHelper.GetsValueType<int>(fitnessCostNode, "timeToRestore", false);
					data.Players[i].FitnessHospitalBedInfo.HealingCost = JsonDeserializationHelper.GetsValueType<int>(fitnessCostNode, "costSoftCurrency", false);
					data.Players[i].FitnessHospitalBedInfo.BoostCost = JsonDeserializationHelper.GetsValueType<int>(fitnessCostNode, "costHardCurrency", false);
					// The status text goes through GetHealingSlotState, so an unknown status
					// leaves the bed Free even though a bed node exists.
					data.Players[i].FitnessHospitalBedInfo.Status = GetHealingSlotState((string)fitnessBedNode["status"]);
					data.Players[i].FitnessHospitalBedInfo.HospitalBedId = JsonDeserializationHelper.GetsValueType<int>(fitnessBedNode, "hospitalBedId", false);

					// True only when the status is started; added and finished beds keep it false.
					data.Players[i].FitnessInProgress = data.Players[i].FitnessHospitalBedInfo.Status == EHealingSlotState.HealingInProgress;
					data.Players[i].FitnessHealingDuration = TimeSpan.FromSeconds(JsonDeserializationHelper.GetsValueType<int>(fitnessProgressNode, "timeToRestore", false));
					data.Players[i].FitnessHealingStartTime = JsonDeserializationHelper.TimeSpanFromTimeStamp(JsonDeserializationHelper.GetsValueType<int>(fitnessProgressNode, "startedTime", false));
					// End time is start plus duration, the same computation as for training slots:
					// a start S with timeToRestore 600 ends at S plus ten minutes.
					data.Players[i].FitnessHealingEndTime = data.Players[i].FitnessHealingStartTime + data.Players[i].FitnessHealingDuration;
					data.Players[i].FitnessHealingEndDate = new DateTime(data.Players[i].FitnessHealingEndTime.Ticks);
				}

				// Morale
				data.Players[i].MoraleHospitalBedInfo = new HospitalBedInfo
				{
					Status = EHealingSlotState.Free,
					TimeToRestore = JsonDeserializationHelper.GetsValueType<int>(moraleCostNode, "timeToRestore", false),
					HealingCost = JsonDeserializationHelper.GetsValueType<int>(moraleCostNode, "costSoftCurrency", false),
					BoostCost = JsonDeserializationHelper.GetsValueType<int>(moraleCostNode, "costHardCurrency", false),
				};

				// Morale mirrors the fitness block and keeps the times and costs already taken
				// from the morale cost node.
				if (JsonDeserializationHelper.IsValidNode(moraleBedNode))
				{
					data.Players[i].MoraleHospitalBedInfo.AmountStarted = JsonDeserializationHelper.GetsValueType<int>(moraleBedNode, "amountStarted", false);
					data.Players[i].MoraleHospitalBedInfo.AmountToRestore = JsonDeserializationHelper.GetsValueType<int>(moraleBedNode, "amountToRestore", false);
					data.Players[i].MoraleHospitalBedInfo.Status = GetHealingSlotState((string)moraleBedNode["status"]);
					data.Players[i].MoraleHospitalBedInfo.HospitalBedId = JsonDeserializationHelper.GetsValueType<int>(moraleBedNode, "hospitalBedId", false);

					data.Players[i].MoraleInProgress = data.Players[i].MoraleHospitalBedInfo.Status == EHealingSlotState.HealingInProgress;
					data.Players[i].MoraleHealingDuration = TimeSpan.FromSeconds(JsonDeserializationHelper.GetsValueType<int>(moraleProgressNode, "timeToRestore", false));
					data.Players[i].MoraleHealingStartTime = JsonDeserializationHelper.TimeSpanFromTimeStamp(JsonDeserializationHelper.GetsValueType<int>(moraleProgressNode, "startedTime", false));
					data.Players[i].MoraleHealingEndTime = data.Players[i].MoraleHealingStartTime + data.Players[i].MoraleHealingDuration;
					data.Players[i].MoraleHealingEndDate = new DateTime(data.Players[i].MoraleHealingEndTime.Ticks);
				}
			}

			return data;
		}

		/// <summary>
		/// Deserializes the accepted healing.
		/// </summary>
		/// <returns>The accepted healing.</returns>
		/// <param name="dataNode">Data node.</param>
		private static object DeserializeAcceptedHealing(JSONNode dataNode)
		{
			var response = new ServerApiData.AcceptHealing();
			// Reads only playerInfo, as a full PlayerInfo.
			response.PlayerInfoData = JsonDeserializationHelper.GetsReferenceType<PlayerInfo>(dataNode, "playerInfo", false);
			return response;
		}

		/// <summary>
		/// Deserializes the canceled healing.
		/// </summary>
		/// <returns>The canceled healing.</returns>
		/// <param name="dataNode">Data node.</param>
		private static object DeserializeCanceledHealing(JSONNode dataNode)
		{
			var response = new ServerApiData.CancelHealing();
			// A cancelled healing returns the player's PlayerInfo from the same key as an accepted
			// one.
			response.PlayerInfo = JsonDeserializationHelper.GetsReferenceType<PlayerInfo>(dataNode, "playerInfo", false);
			return response;
		} 

		/// <summary>
		/// Writes its table entry, then reads each slot from hospitalSlots. Every slot is typed
		/// Default with a purchase cost of 0. Busy slots also read player, bed amounts, duration
		/// and costs, and only a started bed gets start and end times.
		/// </summary>
		private static object DeserializeDataHealingSlots(JSONNode dataNode)
		{
			InsertDataIntoTable(typeof(ServerApiData.GetHealingSlots), string.Empty, "hospitalSlots");

			System.Type type = typeof(ServerApiData.GetHealingSlots);
			var response = new ServerApiData.GetHealingSlots();
            JSONArray slotsArray = JsonDeserializationHelper.GetDataArray(type, dataNode, "hospitalSlots");

            response.SlotItems = new HealingSlotItem[slotsArray.Count];
            for (int i = 0; i < slotsArray.Count; i++)
            {
                JSONNode itemNode = JsonDeserializationHelper.GetDataNode(type, slotsArray, i);

                response.SlotItems[i] = new HealingSlotItem();
                response.SlotItems[i].Index = JsonDeserializationHelper.GetsValueType<int>(itemNode, "hospitalSlotIndex", true);
                response.SlotItems[i].Type = EHealingSlotType.Default;
                response.SlotItems[i].UnlockLevel = JsonDeserializationHelper.GetsValueType<int>(itemNode, "hospitalLevelUnlock", true);
                response.SlotItems[i].CurrencyType = ECurrencyType.HardCurrency;
                // Purchase cost is fixed at 0 for every slot rather than read from the JSON.
                response.SlotItems[i].PurchaseCost = 0;

                string slotState = JsonDeserializationHelper.GetsReferenceType<string>(itemNode, "status", true);

                response.SlotItems[i].HealingType = EHealingType.None;
                switch (slotState)
                {
                    case "free":
                        response.SlotItems[i].State = EHealingSlotState.Free;
                        break;

                    case "locked":
                        response.SlotItems[i].State = EHealingSlotState.Locked;
                        break;

                    case "busy":
                        {
                            JSONNode playerNode = JsonDeserializationHelper.GetChildNode(itemNode, "playerInfo", false);
                            response.SlotItems[i].PlayerId = JsonDeserializationHelper.GetsValueType<int>(playerNode, "playerId", false);
                            // Here the player's name comes from the name key, while training slots
                            // use playerName.
                            response.SlotItems[i].PlayerName = JsonDeserializationHelper.GetsReferenceType<string>(playerNode, "name", false);

                            JSONNode hospitalNode = JsonDeserializationHelper.GetChildNode(itemNode, "hospitalBedInfo", false);
                            response.SlotItems[i].HospitalBedId = JsonDeserializationHelper.GetsValueType<int>(hospitalNode, "hospitalBedId", false);
                            string status = JsonDeserializationHelper.GetsReferenceType<string>(hospitalNode, "status", false);

                            response.SlotItems[i].AmountStarted = JsonDeserializationHelper.GetsValueType<int>(hospitalNode, "amountStarted", false);
                            response.SlotItems[i].AmountRestored = JsonDeserializationHelper.GetsValueType<int>(hospitalNode, "amountRestored", false);
                            response.SlotItems[i].AmountToRestore = JsonDeserializationHelper.GetsValueType<int>(hospitalNode, "amountToRestore", false);
                            // The healing duration is read for every busy bed, but it feeds the
                            // end time only for started beds.
                            response.SlotItems[i].HealingDuration = TimeSpan.FromSeconds(JsonDeserializationHelper.GetsValueType<int>(hospitalNode, "timeToRestore", false));
                            response.SlotItems[i].RestorationCost = JsonDeserializationHelper.GetsValueType<int>(hospitalNode, "costSoftCurrency", false);
                            response.SlotItems[i].BoostCost = JsonDeserializationHelper.GetsValueType<int>(hospitalNode, "costHardCurrency", false);


                            if (status == "started")
                            {
                                response.SlotItems[i].State = EHealingSlotState.HealingInProgress;
                                JSONNode progressNode = JsonDeserializationHelper.GetChildNode(itemNode, "progressInfo", false);
	                            // Start and end times are set only for started beds; finished and
	                            // added beds leave them at their defaults.
	                            response.SlotItems[i].HealingStartTime = JsonDeserializationHelper.TimeSpanFromTimeStamp(JsonDeserializationHelper.GetsValueType<int>(progressNode, "startedTime", false));
	                            response.SlotItems[i].HealingEndTime = response.SlotItems[i].HealingStartTime + response.SlotItems[i].HealingDuration;
	                            response.SlotItems[i].HealingEndDate = new DateTime(response.SlotItems[i].HealingEndTime.Ticks);
                            }
                            else if (status == "finished")
                            {
                                response.SlotItems[i].State = EHealingSlotState.HealingFinished;
                            }
                            else
                            {
                                // Any status other than started or finished counts as added.
                                response.SlotItems[i].State = EHealingSlotState.HealingAdded;
                            }
                        }
                        break;                       
	                default:break;
                }
            }

            return response;
        }

        /// <summary>
        /// Maps bed status text to a slot state; any other text, including null, gives Free.
        /// </summary>
        private static EHealingSlotState GetHealingSlotState(string sloteState)
        {
            switch (sloteState)
            {
                case "added":
                    return EHealingSlotState.HealingAdded;
                case "started":
                    return EHealingSlotState.HealingInProgress;
                case "finished":
                    return EHealingSlotState.HealingFinished;
                default:
                    return EHealingSlotState.Free;
            }
        }
        #endregion Training

        #region Match statistics

		/// <summary>
		/// Match id, league and the start and finish times come from the matchInfo child. Both team
		/// blocks and the key moments are read from the top level.
		/// </summary>
		private static object DeserializeDataGetMatchStatistics(JSONNode dataNode)
        {
            JSONNode statisticsNode = JsonDeserializationHelper.GetChildNode(dataNode, "matchInfo", false);

            var statistics = new MatchStatisticsData()
            {
                MatchId = JsonDeserializationHelper.GetsValueType<int>(statisticsNode, "matchId", false),
                LeagueType = JsonDeserializationHelper.GetsReferenceType<string>(statisticsNode, "league", false),
                StartedAt = JsonDeserializationHelper.ParseDateTimeWithFormat(statisticsNode, "startedAt", "yyyy-MM-dd HH:mm:ss"),
                FinishedAt = JsonDeserializationHelper.ParseDateTimeWithFormat(statisticsNode, "finishedAt", "yyyy-MM-dd HH:mm:ss"),
                HostTeam = JsonDeserializationHelper.GetsReferenceType<TeamStatisticsData>(dataNode, "hostTeamInfo", false),
                GuestTeam = JsonDeserializationHelper.GetsReferenceType<TeamStatisticsData>(dataNode, "guestTeamInfo", false),
				Highlights = JsonDeserializationHelper.GetsReferenceTypeArray<LastOverItem>(dataNode, "matchKeyMoments")
            };

            var response = new ServerApiData.GetMatchStatistics();
            response.Statistics = statistics;
            return response;
        }

        #endregion Match statistics

        #region User balance

        /// <summary>
        /// Requires both coins and boosters: soft currency comes from coins and hard currency from
        /// boosters. If either is missing, the exception thrown here is raised inside
        /// DeserializeData's try block. Callers then receive it wrapped again as a
        /// ServerApiDeserializeException for Balance.
        /// </summary>
        private static object DeserializeDataUserBalance(JSONNode dataNode)
        {
            JSONNode coinsNode = JsonDeserializationHelper.GetChildNode(dataNode, "coins", false);
            JSONNode boostersNodels = JsonDeserializationHelper.GetChildNode(dataNode, "boosters", false);

            if (null != coinsNode && null != boostersNodels)
            {
                int softCurrency = JsonDeserializationHelper.ReadJsonInt(coinsNode);
                int hardCurrency = JsonDeserializationHelper.ReadJsonInt(boostersNodels);

                return new UserBalance(softCurrency, hardCurrency);
            }
            throw new ServerApiDeserializeException(typeof(UserBalance), dataNode.Value);
        }

		private static object DeserializeDataBalance(JSONNode dataNode)
        {
            var response = new ServerApiData.Balance();
            // The cast matches the UserBalance that DeserializeDataUserBalance builds on success.
            response.UserBalance = (UserBalance)DeserializeDataUserBalance(dataNode);
            return response;
        }

        #endregion User balance

        #region Transfers

        private static object DeserializeDataCheckTransfersAvailability(JSONNode dataNode)
        {
            ServerApiData.CheckTransfersAvailability response = new ServerApiData.CheckTransfersAvailability();
            response.TransfersAvailable = JsonDeserializationHelper.GetsValueType<bool>(dataNode, "isTransferWindowOpen", false);
			// The start time uses the same fixed yyyy-MM-dd HH:mm:ss format as mail dates.
			response.AuctionStartTime = JsonDeserializationHelper.ParseDateTimeWithFormat(dataNode, "startTime", "yyyy-MM-dd HH:mm:ss");
			return response;
        }

        /// <summary>
        /// A missing or invalid list yields an empty array. Each entry goes through
        /// DeserializeGetTransferOfferDelails and only its Offer is kept, so list entries and
        /// single offers are built alike.
        /// </summary>
        private static object DeserializeGetTransferOffers(JSONNode dataNode)
        {
            var data = new ServerApiData.GetTransferOffers();
            JSONNode offersNode = dataNode["playerTransferOffers"];

            if (!JsonDeserializationHelper.IsValidNode(offersNode))
            {
                data.Offers = new MailContactsItem[0];
                return data;
            }

            var offersArray = offersNode.AsArray;
            data.Offers = new MailContactsItem[offersArray.Count];

            for (int i = 0; i < offersArray.Count; i++)
            {
                data.Offers[i] = ((ServerApiData.GetTransferOfferDelails)DeserializeGetTransferOfferDelails(offersArray[i])).Offer;
            }

            return data;
        }

		/// <summary>
		/// Builds one MailContactsItem from an offer entry; letter type and transfer status are
		/// parsed from strings. UserName and TeamName are set to empty strings rather than read
		/// from the JSON.
		/// </summary>
		private static object DeserializeGetTransferOfferDelails(JSONNode dataNode)
        {
			ServerApiData.GetTransferOfferDelails response = new ServerApiData.GetTransferOfferDelails();
			response.Offer = new MailContactsItem()
			{
				OfferId = JsonDeserializationHelper.GetsValueType<int>(dataNode, "playerTransferOfferId", false),
				UserId = JsonDeserializationHelper.GetsValueType<int>(dataNode, "senderUserId", false),
				PlayerId = JsonDeserializationHelper.GetsValueType<int>(dataNode, "playerId", false),
				LetterType = JsonDeserializationHelper.StringToEnum<ELetterType>(dataNode, "type"),
				TransferStatus = JsonDeserializationHelper.StringToEnum<ETransferStatus>(dataNode, "status"),
				Price = JsonDeserializationHelper.GetsValueType<int>(dataNode, "cost", false),
				UserName = string.Empty,
				TeamName = string.Empty,
			};

			return response;
		}

		private static object DeserializeGetAuctionLots(JSONNode data)
		{
			var response = new ServerApiData.GetAuctionLots();
			// Reads auctionLots as AuctionItem entries; nothing is stored locally.
			response.Lots = JsonDeserializationHelper.GetsReferenceTypeArray<AuctionItem>(data, "auctionLots");
			return response;
		}

        private static object DeserializeGetFreeAgents(JSONNode data)
        {
			var response = new ServerApiData.GetFreeAgents();
			// Uses the overload of GetsReferenceTypeArray that takes two keys, freeAgents and
			// playerInfo.
			response.Agents = JsonDeserializationHelper.GetsReferenceTypeArray<PlayerInfo>(data, "freeAgents", "playerInfo");
			return response;
        }

        private static object DeserializeOfferResponse(JSONNode dataNode)
        {
            var response = new ServerApiData.SendOfferResponse();
            // Only the share popup is read from an offer response.
            response.SharePopupInfo = JsonDeserializationHelper.GetsReferenceType<SharePopupInfo>(dataNode,"sharePopupInfo",false);

            return response;
		}

		private static object DeserializeBuyFreeAgent(JSONNode dataNode)
        {
			var response = new ServerApiData.BuyFreeAgent();
			response.SharePopupInfo = JsonDeserializationHelper.GetsReferenceType<SharePopupInfo>(dataNode, "sharePopupInfo", false);
            return response;
		} 

        #endregion Transfers

        #region Helpers
        /// <summary>
        /// Returns a closure that ignores its node and creates a new T on each call, for responses
        /// whose data is never read. The new() constraint is what allows new T() inside the lambda.
        /// </summary>
        private static Func<JSONNode, object> EmptyParser<T>() where T : class, new()
		{
			return node =>
			{
				return new T();
			};
		}

		/// <summary>
		/// Inserts the data into table.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="data">Data.</param>
		/// <param name="id">Identifier.</param>
		private static void InsertDataIntoTable(System.Type type, string data, string id)
		{
			// Creates the table for this type on first use, so processors never create tables
			// themselves. Every call depends on _database having been set through
			// SetDatabaseController.
			if (!_database.IsTableExist(type))
			{
				_database.CreateTable(type);
			}
			// The id argument is the key each processor passes; the data argument is either the
			// node's JSON text or an empty string, depending on the caller.
			_database.InsertData(type, id, data);
		}
		#endregion Helpers
	}
}
