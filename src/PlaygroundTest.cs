/*
 * Builds fixed sample instances of the game's data types: single ball results for batting, bowling
 * and fielding, a full over snapshot, fielding strategies, auction players and shop currency and
 * booster lists. Every method is a static factory that keeps no state between calls, so they can
 * be called in any order and each call returns newly built objects. Only two methods depend on
 * others: SetOverData calls SetBattingResult for each ball entry, and SetAuctionsPlayers and
 * SetAuctionItems both call CreatePlayerInfo. The shop methods fill their items from parallel
 * arrays indexed by position.
 */
using System.Collections.Generic;
using CricketManager.Game;

public static class PlaygroundTest
{
    /// <summary>
    /// Returns a four-run hit toward the straight-drive direction, with striker id 2 and
    /// non-striker id 1. A new object is built on every call, so callers may change it without
    /// affecting other results.
    /// </summary>
    public static BattingResult SetBattingResult()
    {
        var res = new BattingResult
        {
            Direction = EBatsmanDirectionType.StraightDrive,
            DismissalPlayerId = 0,
            DismissalReason = EBatsmanDismissals.Attempt,
            Runs = 4,
            Result = EBatsmanHitResult.Hit,
            NonStrikerPlayerId = 1,
            StrikerPlayerId = 2,
            StrikerPlayerName = "Test Striker"
        };
        return res;
    }

    /// <summary>
    /// Returns an illegal delivery by player 5 of team 0, marked as a wide with a short-pitch
    /// penalty, so the extra-ball and penalty fields are both populated at once.
    /// </summary>
    public static BowlingResult SetBowlingResult()
    {
        var res = new BowlingResult
        {
            TeamId = 0,
            Result = EBowlingResult.Illegal,
            DeliveryType = EBowlerDeliveryType.PaceHalfVolleyShortGutsy,
            ExtraBall = EExtraBallType.Wide,
            Penalty = EBowlerPenalty.BlatantShortPitch,
            PlayerId = 5
        };
        return res;
    }

    /// <summary>
    /// Returns a running match summary for innings 1, over 1, ball 50, with team 0 batting on 150
    /// runs.
    /// </summary>
    public static CommonResults SetCommonResults()
    {
        var result = new CommonResults
        {
            Ball = 50,
            Over = 1,
            Runs = 150,
            BattingTeamId = 0,
            CountOfHitWickets = 5,
            Injuries = 5,
            Innings = 1
        };
        return result;
    }

    /// <summary>
    /// Returns a caught result at the boundary in region 1, with four fielder ids listed for that
    /// region and the ball not returned to the pitch.
    /// </summary>
    public static FieldingResult SetFieldingResult()
    {
        var fieldRes = new FieldingResult
        {
            Result = EFieldingResult.Caught,
            CatcherPlayerID = 0,
            FieldDistance = EFieldDistance.Boundary,
            FieldRegion = 1,
            FieldersInRegion = new[] {1, 5, 3, 6},
            IsBallReturnedToPitch = false
        };
        return fieldRes;
    }

    /// <summary>
    /// Assembles a full over snapshot from locally built parts and returns it.
    /// </summary>
    public static OverData SetOverData()
    {
        // This one instance fills all six slots of BowlersData below, so a change to any slot
        // shows in every slot.
        var bowlingItem = new StatisticsBowlingItem
        {
            Wickets = 3,
            Runs = 3,
            PlayerName = "Name",
            PlayerId = 0,
            Overs = 1,
            Balls = 2,
            EconomyRate = 0.5f,
            Maidens = 3,
            RunRate = 3,
            StrikeRate = 2,
            Wides = 2
        };
        // The guest and host entries differ only in TeamName; both carry TeamId 1 and identical
        // scores.
        var teamInfoGuest = new MatchTeamInfo
        {
            Runs = 4,
            Balls = 2,
            IsInGame = true,
            Overs = 3,
            TeamId = 1,
            TeamName = "guest team",
            Wickets = 2
        };
        var teamInfoHost = new MatchTeamInfo
        {
            Runs = 4,
            Balls = 2,
            IsInGame = true,
            Overs = 3,
            TeamId = 1,
            TeamName = "host team",
            Wickets = 2
        };
        // The same player object is used below as Bowler, Striker and NonStriker, so editing it
        // changes all three roles together.
        var player = new PlayerInfo
        {
            Cost = new PlayerCost {SoftCurrency = 0, HardCurrency = 0},
            Aggression = EAggressionLevel.Normal,
            AuctionPrice = 0,
            AvailableSkillIndexes = new[] {0, 0, 0},
        };
        ((GeneralPlayerInfo)player).FirstName = "f name";
        ((GeneralPlayerInfo)player).LastName = "l name";
        player.NickName = "nickName";

        // Each LastOverItem receives the result of its own SetBattingResult call. Only this first
        // item is tagged as a hit-wicket key moment; the other five use RareShot.
        var overResults = new LastOverItem
        {
            KeyMoment = new MatchKeyMomentInfo {MomentType = ESpecialMoments.HitWicket},
            Result = new ThrowBallResult {BattingResult = SetBattingResult()}
        };

        var overResults1 = new LastOverItem
        {
            KeyMoment = new MatchKeyMomentInfo {MomentType = ESpecialMoments.RareShot},
            Result = new ThrowBallResult {BattingResult = SetBattingResult()}
        };
        var overResults2 = new LastOverItem
        {
            KeyMoment = new MatchKeyMomentInfo {MomentType = ESpecialMoments.RareShot},
            Result = new ThrowBallResult {BattingResult = SetBattingResult()}
        };

        var overResults3 = new LastOverItem
        {
            KeyMoment = new MatchKeyMomentInfo { MomentType = ESpecialMoments.RareShot },
            Result = new ThrowBallResult { BattingResult = SetBattingResult() }
        };


        var overResults4 = new LastOverItem
        {
            KeyMoment = new MatchKeyMomentInfo { MomentType = ESpecialMoments.RareShot },
            Result = new ThrowBallResult { BattingResult = SetBattingResult() }
        };

        var overResults5 = new LastOverItem
        {
            KeyMoment = new MatchKeyMomentInfo { MomentType = ESpecialMoments.RareShot },
            Result = new ThrowBallResult { BattingResult = SetBattingResult() }
        };


        // OverResults, Runs, HitDirections and BowlersData each hold six entries.
        var res = new OverData
        {
            BatsmenData = new StatisticsBattingItem[2],
            Bowler = player,
            Striker = player,
            OverResults = new[] {overResults, overResults1, overResults2, overResults3, overResults4, overResults5},
            Runs = new[] {0, 1, 2, 3, 4, 5},
            StrikerId = 2,
            NonStrikerId = 0,
            StrategyId = 3,
            HitDirections = new[]
            {
                EBatsmanDirectionType.None, EBatsmanDirectionType.SquareCut, EBatsmanDirectionType.SquareCut,
                EBatsmanDirectionType.None, EBatsmanDirectionType.StraightDrive, EBatsmanDirectionType.Hook
            },
            BowlerId = 0,
            BowlersData =
                new[] {bowlingItem, bowlingItem, bowlingItem, bowlingItem, bowlingItem, bowlingItem},
            GuestTeam = teamInfoGuest,
            HostTeam = teamInfoHost,
            NextBowlerId = 0,
            NonStriker = player,
            NonStrikerAggression = EAggressionLevel.Normal,
            OpponentLeft = false,
            StrikerAggression = EAggressionLevel.Normal,
            InningType = EInningType.FirstInnings,
        };
        return res;
    }

    /// <summary>
    /// Returns a selected strategy with id 1 named "Default". In GetFieldingStrategyInfos, strategy
    /// id 1 is named "Name 1", and only id 0 has IsDefault set.
    /// </summary>
    public static SelectedFielderStrategyInfo GetSelectedFielderStrategyInfo()
    {
        var res = new SelectedFielderStrategyInfo
        {
            Name = "Default", StrategyId = 1
        };
        return res;
    }

    /// <summary>
    /// Returns ten fielding strategies whose ids equal their array index.
    /// </summary>
    public static FieldingStrategyInfo[] GetFieldingStrategyInfos()
    {
        var res = new FieldingStrategyInfo[10];
        // A single dictionary is built once, keyed 0 to 9, and assigned to every strategy in the
        // loop, so all ten share one Positions instance.
        var fieldPositions = new Dictionary<int, string>();
        fieldPositions.Add(0, "Deep point");
        fieldPositions.Add(1, "Deep Fine Leg");
        fieldPositions.Add(2, "Slip 2");
        fieldPositions.Add(3, "Cover point");
        fieldPositions.Add(4, "Short Fine Leg");
        fieldPositions.Add(5, "Deep square leg");
        fieldPositions.Add(6, "Mid wicket");
        fieldPositions.Add(7, "Long on");
        fieldPositions.Add(8, "Long off");
        fieldPositions.Add(9, "Long off");

        for (int i = 0; i < res.Length; i++)
        {
            // IsDefault is true only when i is 0. For example, i = 4 gives Name "Name 4",
            // StrategyId 4 and IsDefault false.
            res[i] = new FieldingStrategyInfo
            {
                IsDefault = i == 0,
                Name = string.Format("Name {0}", i),
                StrategyId = i,
                Side = "batting",
                Positions = fieldPositions
            };
        }
        return res;
    }

    /// <summary>
    /// Returns five players built by CreatePlayerInfo with indexes 0 to 4, so their prices rise in
    /// steps of 100 starting from 0.
    /// </summary>
    public static PlayerInfo[] SetAuctionsPlayers()
    {
        var res = new PlayerInfo[5];
        for (int i = 0; i < res.Length; i++)
        {
            res[i] = CreatePlayerInfo(i);
        }
        return res;
    }

    /// <summary>
    /// Every monetary field scales linearly with index. For index 2: AuctionPrice 200, HardCurrency
    /// 100 and SoftCurrency 300. Index 0 yields a player whose prices are all zero.
    /// </summary>
    public static PlayerInfo CreatePlayerInfo(int index)
    {
        var player = new PlayerInfo
        {
            Aggression = EAggressionLevel.Normal,
            AuctionPrice = index*100,
            AvailableSkillIndexes = new[] {0, 1, 2, 3},
            Cost = new PlayerCost {HardCurrency = index*50, SoftCurrency = index*150},
        };
        ((GeneralPlayerInfo)player).AvatarPath = "http://avatars.example/v000000/0000/avatar.jpg";
        // Every player gets both the Batting and Bowling specializations, whatever the index.
        player.Specializations = new[]{ESpecializationType.Batting, ESpecializationType.Bowling };
        return player;
    }

    /// <summary>
    /// Each auction's AuctionId equals its array index and holds a new player from CreatePlayerInfo
    /// with that same index. For example, auction 3 holds a player with AuctionPrice 300.
    /// </summary>
    public static AuctionItem[] SetAuctionItems()
    {
        var res = new AuctionItem[5];
        for (int i = 0; i < res.Length; i++)
        {
            res[i] = new AuctionItem();
            res[i].AuctionId = i;
            res[i].Player = CreatePlayerInfo(i);
        }
        return res;
    }

    /// <summary>
    /// Builds eleven soft-currency items from four parallel arrays.
    /// </summary>
    public static ShopCurrencyItem[] SetShopItems()
    {
        var names = new[] { "Pack 1 (20000 SC)", "Pack 2 (40000 SC + 5000 SC bonus)", "Pack 3 (100000 SC + 15000 SC bonus)", "Pack 4 (200000 SC + 30000 SC bonus)", "Pack 5 (400000  SC + 60000 SC bonus)", "Pack 6 (1000000 SC + 250000 SC bonus)",
                               "Pack 1 (20000 SC)", "Pack 2 (40000 SC + 5000 SC bonus)", "Pack 3 (100000 SC + 15000 SC bonus)", "Pack 4 (200000 SC + 30000 SC bonus)", "Pack 5 (400000  SC + 60000 SC bonus)"};

        var icons = new[] { "http://staging.cricket.example/img/shop-items/icon_buy_sc_1.png", "http://staging.cricket.example/img/shop-items/icon_buy_sc_2.png", "http://staging.cricket.example/img/shop-items/icon_buy_sc_3.png", "http://staging.cricket.example/img/shop-items/icon_buy_sc_4.png", "http://staging.cricket.example/img/shop-items/icon_buy_sc_5.png", "http://staging.cricket.example/img/shop-items/icon_buy_sc_6.png",
                               "http://staging.cricket.example/img/shop-items/icon_buy_sc_1.png", "http://staging.cricket.example/img/shop-items/icon_buy_sc_2.png", "http://staging.cricket.example/img/shop-items/icon_buy_sc_3.png", "http://staging.cricket.example/img/shop-items/icon_buy_sc_4.png", "http://staging.cricket.example/img/shop-items/icon_buy_sc_5.png"};

        var skuId = new[] { "20000.soft.coins", "40000.soft.coins", "100000.soft.coins", "200000.soft.coins", "400000.soft.coins", "1000000.soft.coins",
                               "20000.soft.coins", "40000.soft.coins", "100000.soft.coins", "200000.soft.coins", "400000.soft.coins" };

        var itemIds = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };

        // The item count comes from names.Length. If icons, skuId or itemIds has fewer entries,
        // the loop throws IndexOutOfRangeException.
        var items = new ShopCurrencyItem[names.Length];
        for (int i = 0; i < items.Length; i++)
        {
            // Even indexes set IsMostPopular and odd indexes set IsBestPrice, so each item has
            // exactly one flag set. Price, Bonus and Amount come from the index, not from the pack
            // text. For example, i = 3 gives price 300, bonus 30 and amount 150, and i = 0 gives
            // zeros.
            items[i] = new ShopCurrencyItem()
            {
                Name = names[i],
                ImageUrl = icons[i],
                ProductId = skuId[i],
                ItemId = itemIds[i],
                IsMostPopular = i % 2 == 0,
                IsBestPrice = !(i % 2 == 0),
                Price = i * 100,
                Bonus = i * 10,
                Amount = i * 50
            };
        }

        return items;
    }

	/// <summary>
	/// Builds ten hard-currency items the same way SetShopItems does. Its product ids are reused
	/// soft-coin ids, and its numeric fields depend only on the index.
	/// </summary>
	public static ShopCurrencyItem[] SetShopHCItems()
	{
		var names = new[] { "Pack 1 (15 HC)", "Pack 2 (35 HC + 3 HC bonus)", "Pack 3 (90 HC + 10 HC bonus)", "Pack 4 (200 HC + 30 HC bonus)", "Pack 5 (500  HC + 90 HC bonus)", "Pack 6 (1200 HC + 200 HC bonus)",
                               "Pack 7 (15 HC)", "Pack 8 (35 HC + 3 HC bonus)", "Pack 9 (90 HC + 10 HC bonus)", "Pack 10 (200 HC + 30 HC bonus)" };

		var icons = new[] { "http://staging.cricket.example/img/shop-items/icon_buy_hc_1.png", "http://staging.cricket.example/img/shop-items/icon_buy_hc_2.png", "http://staging.cricket.example/img/shop-items/icon_buy_hc_3.png", "http://staging.cricket.example/img/shop-items/icon_buy_hc_4.png", "http://staging.cricket.example/img/shop-items/icon_buy_hc_5.png", "http://staging.cricket.example/img/shop-items/icon_buy_hc_6.png",
                               "http://staging.cricket.example/img/shop-items/icon_buy_hc_1.png", "http://staging.cricket.example/img/shop-items/icon_buy_hc_2.png", "http://staging.cricket.example/img/shop-items/icon_buy_hc_3.png", "http://staging.cricket.example/img/shop-items/icon_buy_hc_4.png"};

		var skuId = new[] { "20000.soft.coins", "40000.soft.coins", "100000.soft.coins", "200000.soft.coins", "400000.soft.coins", "1000000.soft.coins",
                               "20000.soft.coins", "40000.soft.coins", "20000.soft.coins", "40000.soft.coins"};

		var itemIds = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

		// As in SetShopItems, names.Length sets the count, and every other parallel array must be
		// at least that long.
		var items = new ShopCurrencyItem[names.Length];
		for (int i = 0; i < items.Length; i++)
		{
			// The flag alternation and index-scaled numbers match SetShopItems. For example, i = 9
			// gives IsBestPrice true, price 900, bonus 90 and amount 450.
			items[i] = new ShopCurrencyItem()
			{
				Name = names[i],
				ImageUrl = icons[i],
				ProductId = skuId[i],
				ItemId = itemIds[i],
				IsMostPopular = i % 2 == 0,
				IsBestPrice = !(i % 2 == 0),
				Price = i * 100,
				Bonus = i * 10,
				Amount = i * 50
			};
		}

		return items;
	}

    /// <summary>
    /// Returns four boosters, two for health and two for morale, with BoosterId running from 1 to
    /// 4.
    /// </summary>
    public static ShopBoosterItem[] GetShopBoosterItems()
    {
        var names = new[] { "Full Health", "Full Health", "Full Morale", "Full Morale" };

        var icons = new[] { "http://staging.cricket.example/img/shop-items/icon_boost_health_1.png",
                                "http://staging.cricket.example/img/shop-items/icon_boost_health_2.png", "http://staging.cricket.example/img/shop-items/icon_boost_morale_1.png",
                                "http://staging.cricket.example/img/shop-items/icon_boost_morale_2.png"};

        var boosterIds = new[] { 1,2,3,4 };

        var items = new ShopBoosterItem[names.Length];

        for (int i = 0; i < items.Length; i++)
        {
            // Price is the index times ten, so the first health booster costs 0 and the last
            // morale booster costs 30.
            items[i] = new ShopBoosterItem()
            {
                Name = names[i],
                IconUrl = icons[i],
                BoosterId = boosterIds[i],
                Price = i * 10
            };
        }

        return items;
    }

}
