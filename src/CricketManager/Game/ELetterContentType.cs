namespace CricketManager.Game {
	/// <summary>
	/// Values are explicit and mapped to the template names in the trailing comments, so never
	/// renumber them.
	/// </summary>
	public enum ELetterContentType {
		Undefined = 0,
		
		TrainingFinished = 1,										// Party_Training_Finished
		PlayerTransferOfferCancel = 2,								// Player_Transfer_Canceled_Seller 
		HospitalRestoreMoraleFinished = 3,							// Party_Healing_Finished
		HospitalRestoreFitnessFinished = 4,							// Party_Healing_Finished
		PlayerTransferOfferNewSale = 5,								// Player_Request
		PlayerTransferOfferNewBuy = 6,								// Player_Request
		NewPlayerTransferOffer = 7,			/* NOT USED*/			// Player_Request

		AcceptedPlayerTransferOffer = 8,		/*NOT USED*/		// Player_Transfer_Accepted
		PlayerTransferOfferAcceptedBuy = 9,							// Player_Transfer_Info_Buyer
		PlayerTransferOfferAccepted = 10,		/*NOT USED*/		// Player_Transfer_Accepted
		PlayerTransferOfferAcceptedSale = 11,						// Player_Transfer_Info_Seller 
		PlayerTransferOfferRefused = 12,							// Player_Transfer_Refused_Seller 

		MatchFriendlyInviteNew = 13,								// Friendly_Invite
		MatchFriendlyInviteAccepted = 14,							// Friendly_Accepted
		MatchFriendlyInviteRefused = 15,							// Friendly_Refused
		MatchFriendlyInviteCanceled = 16,							// Friendly_Canceled

		TournamentStarted = 17,	/*NOT USED*/						// Tournament_Info
		TournamentFinished = 18,	/*NOT USED*/					// Tournament_Info
		TournamentMatchFinished = 19,	/*NOT USED*/				// Tournament_Info
		PlayoffParticipant = 20,	/*NOT USED*/					// Tournament_Info


		HospitalBuildingUpgraded = 21,				/*NOT USED*/	// Building_Upgrade_Finished
		TrainingBuildingUpgraded = 22,				/*NOT USED*/	// Building_Upgrade_Finished
		StadiumBuildingUpgraded = 23,				/*NOT USED*/	// Building_Upgrade_Finished

		PlayoffStarted = 24,	/*NOT USED*/						// Playoff_Started
		PlayoffWon = 25,		/*NOT USED*/						// Playoff_Won
		Finished = 26,			/*NOT USED*/						// Finished

		Promoaction = 27,		/*NOT USED*/						// Actions

		PlayerLowFitnessIndicator = 28,				/*NOT USED*/	// Player_Low_Fitness_Indicator	
		PlayerLowMoraleIndicator = 29,				/*NOT USED*/	// Player_Low_Morale_Indicator

		PlayerInjured = 30,											// Player_Injured

		LotRaisedBid = 31,											// Lot_Raised_Bid

		LotWon = 32,												// Lot_Won

		ContractHasAlreadyExpired = 33,				/*NOT USED*/	// Contract_Has_Already_Expired
		ContractIsAboutToExpire = 34,				/*NOT USED*/	// Contract_Is_About_To_Expire

		AchievementCompleted = 35,	/*DEPRECATED*/					// Achivement_Completed

		/// <summary>
		/// PlayerTransferOfferNew is 36 and comes after the deprecated entry, so new values go
		/// after it.
		/// </summary>
		PlayerTransferOfferNew = 36,
		ReceivingTrainingReport = 37,
		ReceivingHealingReport = 38,
		InvitingToLeague = 39,
		LevelGrowthOfStadium = 40,
		LevelGrowthOfTrainingCamp = 41,
		LevelGrowthOfHospital = 42,
		ReceivingMatchReport = 43,
		AcceptedNonBidTransfer = 44,
		PromoActionStarted = 45,
		PlayerTransferOfferSent = 46,
		PlayerTransferOfferReceived = 47,
		PlayerTransferOfferCanceled = 48,
		AuctionLotPlayerBought = 49,
		INSURANCE_READY = 50,
		STADIUM_REVENUE = 51,
		TICKET_SELLING = 52,

		// The letters under the names the mail screens show them by
		READY_TO_TRAIN = LevelGrowthOfTrainingCamp,
		STADIUM_EXPANDED = LevelGrowthOfStadium,
		HOSPITAL_READY = LevelGrowthOfHospital,
		BECAME_HEALTHY = ReceivingHealingReport,
		MATCH_RESULT = ReceivingMatchReport,
		PLAYOFF_MATCH = AcceptedNonBidTransfer,
		AUCTION_LOT_PURCHASED = AuctionLotPlayerBought,
		PromoAction = PromoActionStarted
	}
}
