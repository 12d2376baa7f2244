/*
 * Sets up the people on the field for an innings: it loads character prefabs, creates the matching
 * player objects, places them, applies team kits, and records them in
 * InningsResultData.PlayersData. InitializeGameMode runs as a coroutine through the common root:
 * it builds a fresh PlayersData, waits for CreateTeam to load every character one after another,
 * creates the ball, and only then passes the completed data to the gameplay object. CreatePlayer
 * decides each character's role, slot and start position from the player type and from which slots
 * are still empty. Dispose undoes this and must follow InitializeGameMode, because it reads
 * _resultData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CricketManager.Game
{
    public class GameModeRoot
    {
        /// <summary>
        /// Size of the wicket keeper's Wicket array, which Dispose destroys element by element.
        /// </summary>
        private const int cWicketsCount = 2;
        private const string cCharactersAssetBundleName = "meshes/prefabs/characters";
        private const string cUmpirePrefabName = "Umpire";
        private const string cBallPointRightTransformName = "BallPoint_R";

        private InningsResultData _resultData;
        private ICommonRoot _commonRoot;
        private IUserGameData _gameData;
        private IPlayerModelRegionManager _modelRegionManager;
        private IGamePlay _gamePlay;
        private IResourcesManager _resourcesManager;

        /// <summary>
        /// Each step yields until the previous one finishes, so the ball and SetInningResultData
        /// only see a fully populated team.
        /// </summary>
        public IEnumerator InitializeGameMode(InningsResultData inningsResultData, IGamePlay gamePlay, ICommonRoot comonRoot, IUserGameData gameData, IPlayerModelRegionManager modelRegionManager, IResourcesManager resourcesManager)
        {
            _resultData = inningsResultData;
            _commonRoot = comonRoot;
            _gameData = gameData;
            _modelRegionManager = modelRegionManager;
            _resourcesManager = resourcesManager;
            _gamePlay = gamePlay;
            // Must be fresh before CreateTeam. CreatePlayer uses null StrikerBatsman and
            // FirstUmpire slots to decide which of two same-role characters is created first.
            _resultData.PlayersData = new PlayersList
            {
                FieldPlayers = new List<FieldPlayer>(),
                Players = new List<Player>()
            };
            yield return _commonRoot.YieldCoroutine(CreateTeam());
            var ball = new Ball(_resultData.CricketBall);
            _resultData.PlayersData.Ball = ball;
            _commonRoot.InitializeBall(ball);
            
            _gamePlay.SetInningResultData(_resultData);
        }

        /// <summary>
        /// Destroys the wicket objects and disposes gameplay. It then clears and drops the player
        /// lists and result data, and finally asks Unity to unload assets that are no longer
        /// referenced.
        /// </summary>
        public void Dispose()
        {
            for (var i = 0; i < cWicketsCount; i++)
            {
                Object.DestroyImmediate(_resultData.PlayersData.WicketKeeper.Wicket[i]);
            }
            _gamePlay.Dispose();
            _gamePlay = null;
            _resultData.PlayersData.FieldPlayers.Clear();
            _resultData.PlayersData.Players.Clear();
            _resultData.PlayersData = null;
            _resultData = null;
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Chooses a region's models by the user's team country, falling back to the first region.
        /// It then loads 9 fielders, two batsmen, a bowler, a wicket keeper and two umpires, in
        /// that order.
        /// </summary>
        private IEnumerator CreateTeam()
        {
            var regionInfo = _modelRegionManager.PlayerModelsContainer[0];
            foreach (var modelInfo in _modelRegionManager.PlayerModelsContainer)
            {
                if (modelInfo.Country == _gameData.UserInfo.TeamInfo.CountryName)
                {
                    regionInfo = modelInfo;
                    break;
                }
            }
            for (var i = 0; i < 9; i++)
            {
                // Fielders get player ids 0–8 and strategy position indexes 1–9, so each reads
                // Positions[1] through Positions[9] of the selected fielding strategy.
                var loadFielderEnumerator = GetPlayerPrefab(regionInfo, ESpecializationType.Fielding, i, EPlayerType.FieldPlayer, i + 1);
                yield return _commonRoot.YieldCoroutine(loadFielderEnumerator);
            }
            // Both batting loads pass id 0. The first one created becomes the striker because
            // CreatePlayer checks whether the striker slot is empty, so the load order sets who
            // strikes.
            var loadPlayerEnumerator = GetPlayerPrefab(regionInfo, ESpecializationType.Batting, 0, EPlayerType.StrikerBatsman);
            yield return _commonRoot.YieldCoroutine(loadPlayerEnumerator);
        
            loadPlayerEnumerator = GetPlayerPrefab(regionInfo, ESpecializationType.Batting, 0, EPlayerType.Batsman);
            yield return _commonRoot.YieldCoroutine(loadPlayerEnumerator);
            
            loadPlayerEnumerator = GetPlayerPrefab(regionInfo,ESpecializationType.Bowling, 0, EPlayerType.Bowler);
            yield return _commonRoot.YieldCoroutine(loadPlayerEnumerator);
            
            loadPlayerEnumerator = GetPlayerPrefab(regionInfo,ESpecializationType.Keeping, 0, EPlayerType.WicketKeeper);
            yield return _commonRoot.YieldCoroutine(loadPlayerEnumerator);

            loadPlayerEnumerator = GetUmpirePrefab();
            yield return _commonRoot.YieldCoroutine(loadPlayerEnumerator);
        }

        /// <summary>
        /// One umpire prefab is loaded and placed twice. The first call fills FirstUmpire and the
        /// second fills SecondUmpire.
        /// </summary>
        private IEnumerator GetUmpirePrefab()
        {
            var loadOperation = _resourcesManager.LoadOperation<GameObject>();
            yield return loadOperation.GetAsset(cCharactersAssetBundleName,  cUmpirePrefabName);
            CreatePlayer(0, EPlayerType.Umpire, loadOperation.LoadedAsset);
            CreatePlayer(0, EPlayerType.Umpire, loadOperation.LoadedAsset);
        }

        private IEnumerator GetPlayerPrefab(PlayerModelRegionInfo regionInfo, 
            ESpecializationType specializationType, 
            int playerId, 
            EPlayerType playerType, 
            int playerIndex = 0)
        {
            // Picks a random prefab name from the region's list for this specialization. The upper
            // bound is excluded, so every entry can be picked.
            var index = UnityEngine.Random.Range(0, regionInfo.PrefabsName[specializationType].Length);
            var loadOperation = _resourcesManager.LoadOperation<GameObject>();
            yield return loadOperation.GetAsset(cCharactersAssetBundleName, 
                regionInfo.PrefabsName[specializationType][index]);
            CreatePlayer(playerId, playerType, loadOperation.LoadedAsset, playerIndex);
        }

        /// <summary>
        /// Instantiates the prefab and creates the role object at that role's start position.
        /// Batsmen get the user's kit; bowler, keeper and fielders get the rival kit; umpires get
        /// no kit. Every created player is added to Players.
        /// </summary>
        private void CreatePlayer(int playerId, EPlayerType playerType, GameObject playerPrefab, int playerIndex = 0)
        {
            Player player;
            var model = Object.Instantiate(playerPrefab);
            var startPosition = Vector3.zero;
            var isBat = false;
            switch (playerType)
            {
                case EPlayerType.Batsman:
                case EPlayerType.StrikerBatsman:
                    // Striker or non-striker is decided by which slot is empty, not by the
                    // playerType passed in.
                    var isStrikerBatsman = _resultData.PlayersData.StrikerBatsman == null;
                    startPosition = isStrikerBatsman
                        ? _resultData.StrikerBatsmanStartPosition.position
                        : _resultData.BatsmanStartPosition.position;
                    if (isStrikerBatsman)
                    {
                        player = new StrikerBatsman(model, startPosition, _commonRoot, _resourcesManager);
                        _resultData.PlayersData.StrikerBatsman = (StrikerBatsman)player;
                    }
                    else
                    {
                        player = new Batsman(model, startPosition, _commonRoot, _resourcesManager, EPlayerType.Batsman);
                        _resultData.PlayersData.Batsman = (Batsman)player;
                    }
                    isBat = true;
                    break;
                case EPlayerType.Bowler:
                    startPosition = _resultData.BowlerStartPosition.position;
                    player = new Bowler(model, startPosition, _commonRoot, _resourcesManager);
                    _resultData.PlayersData.Bowler = (Bowler) player;
                    SetBowlerPoints(_resultData.PlayersData.Bowler);
                    break;
                case EPlayerType.WicketKeeper:
                    startPosition = _resultData.WicketKeeperStartPosition.position;
                    player = new WicketKeeper(model, startPosition, _commonRoot, _resourcesManager);
                    _resultData.PlayersData.WicketKeeper = (WicketKeeper) player;
                    SetWicketKeeperPoints(_resultData.PlayersData.WicketKeeper);
                    _resultData.PlayersData.WicketKeeper.Wicket = new GameObject[cWicketsCount];
                    break;
                case EPlayerType.Umpire:
                    var isFirstUmpire = _resultData.PlayersData.FirstUmpire == null;
                    startPosition = isFirstUmpire
                        ? _resultData.FirstUmpireStartPosition.position
                        : _resultData.SecondUmpireStartPosition.position;
                    player = new Umpire(model, startPosition, _commonRoot, _resourcesManager);
                    if (isFirstUmpire)
                    {
                        _resultData.PlayersData.FirstUmpire = (Umpire) player;
                    }
                    else
                    {
                        _resultData.PlayersData.SecondUmpire =  (Umpire) player;
                    }
                    break;
                // Fielders and any other type go here: the start point is looked up by name from
                // the selected fielding strategy at playerIndex.
                default:
                    var formatId = _gameData.SelectedFielderStrategy.StrategyId;
                    var pointName = _gameData.FieldingStrategies[formatId].Positions[playerIndex];
                    startPosition = GetFieldPosition(pointName);
                    player = new FieldPlayer(model, startPosition, _commonRoot, _resourcesManager, EPlayerType.FieldPlayer);
                    _resultData.PlayersData.FieldPlayers.Add((FieldPlayer) player);
                    SetFieldPlayerPoints((FieldPlayer) player);
                    break;
            }
            // Only batsmen count as the user's team here. Bowler, wicket keeper and fielders wear
            // the rival form, and umpires keep their prefab look.
            if (playerType != EPlayerType.Umpire)
            {
                player.SetFormMaterial(isBat ? _resultData.TeamForm : _resultData.RivalTeamForm);
                if (isBat)
                {
                    SetPlayersForm(player);
                }
                else
                {
                    SetRivalTeamPlayerForm(player);
                }
            }
            player.PlayerId = playerId;
            model.transform.position = startPosition;
            
            _resultData.PlayersData.Players.Add(player);
        }

        private void SetPlayersForm(Player player)
        {
            var shirtName = _gameData.PlayerForms.UserFormConstructorInfo.PlayerFormInfo.Title;
            var mainColorId = _gameData.PlayerForms.UserFormConstructorInfo.PrimaryColor;
            // Upper-cases the first character, so "red" becomes "Red". Empty colour ids would
            // throw on Substring.
            mainColorId = mainColorId.Substring(0, 1).ToUpper() + mainColorId.Substring(1);
            var additionalColorId = _gameData.PlayerForms.UserFormConstructorInfo.PatternColor;
            additionalColorId = additionalColorId.Substring(0, 1).ToUpper() + additionalColorId.Substring(1);
            var primaryColor = ColorConverter.StringToColor(mainColorId);
            var patternColor = ColorConverter.StringToColor(additionalColorId);
            player.InitializeForm(shirtName, primaryColor, patternColor);
        }

        private void SetRivalTeamPlayerForm(Player player)
        {
            var shirtName = _gameData.PlayerForms.FormConstructorInfos[0].Title;
            // Unity multiplies all four channels, so the pattern colour is (0.5, 0, 0, 0.5) and
            // its alpha is halved too.
            player.InitializeForm(shirtName, Color.gray, Color.red * 0.5f);
        }

        private void SetBowlerPoints(Bowler bowler)
        {
            // GetComponentsInChildren includes the root transform itself. With no break, the last
            // transform with the matching name is kept.
            var transforms = bowler.CricketPlayer.transform.GetComponentsInChildren<Transform>();
            foreach (var t in transforms)
            {
                if (t.name == cBallPointRightTransformName)
                {
                    bowler.BallPoint = t;
                }
            }
        }
        
        private void SetWicketKeeperPoints(WicketKeeper wicketKeeper)
        {
            var transforms = wicketKeeper.CricketPlayer.transform.GetComponentsInChildren<Transform>();
            foreach (var t in transforms)
            {
                if (t.name == cBallPointRightTransformName)
                {
                    wicketKeeper.BallPointR = t;
                }
            }
        }

        private void SetFieldPlayerPoints(FieldPlayer fieldPlayer)
        {
            // This loop breaks, so the first transform with the matching name is kept.
            var transforms = fieldPlayer.CricketPlayer.transform.GetComponentsInChildren<Transform>();
            foreach (var t in transforms)
            {
                if (t.name == cBallPointRightTransformName)
                {
                    fieldPlayer.BallPointR = t;
                    break;
                }
            }
        }
        private Vector3 GetFieldPosition(string pointName)
        {
            // Comparison ignores case and spaces, so "Deep Mid Wicket" matches "deep midwicket".
            var lowerStrategyPointName = pointName.ToLower().Replace(" ", string.Empty);
            foreach (var p in _resultData.FieldPoints)
            {
                var lowerPointName = p.PointName.ToLower().Replace(" ", string.Empty);
                if (string.Equals(lowerStrategyPointName, lowerPointName))
                {
                    return p.FieldPoint.position;
                }
            }
            // With no match the error is logged and the fielder is placed at the world origin.
            Debug.LogError($"Field point not found : {pointName}");
            return Vector3.zero;
        }
    }
}
