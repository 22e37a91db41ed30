/*
 * Collects gameplay and garage-panel analytics for the local user and reports them through
 * FlurryStatManager. Game code calls the public On* hooks as events happen. OnClickPlayButton
 * stamps the wait start, and OnEnterInBattle sends the enter event and resets every battle
 * counter. The move, shot, hit, death, spawn and bonus hooks add to those counters, mostly
 * filtered to the local user id. SendBattleProgress and OnEndBattle turn the counters into
 * parameter dictionaries. All state lives in static fields shared by these calls, so the counters
 * describe one battle only if OnEnterInBattle ran at its start.
 */
namespace UnityClient.Managers
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Common.Geometry;
    using Common.Nexus;
    using UnityClient.Configs;
    using UnityClient.GUI_Scripts.InGameGUI;
    using UnityClient.Network;
    using UnityClient.Utility;
    using TorriRex.Model;
    using TorriRex.Model.Battle;
    using TorriRex.Model.Config;
    using TorriRex.Model.Types;

    internal static class StatManager
    {
        #region Private types

        /// <summary>
        /// Only Icon and Shortcut are counted by OnUseAbility; ProcessingBattleParams derives None,
        /// Icon, Shortcut or IconAndShortcut from the two counters, and Unknown is the value
        /// LastAbilityUseWay gets at battle entry.
        /// </summary>
        internal enum AbilityUseWay
        {
            Unknown,
            None,
            Icon,
            Shortcut,
            IconAndShortcut
        }

        /// <summary>
        /// Keys for the open-time and logged-flag dictionaries; FlurryUtils.PanelTypeEventName
        /// turns each value into an open or close event name.
        /// </summary>
        internal enum PanelType
        {
            Unknown,
            ShopPanel,
            PremiumPanel,
            BuySlotPanel,
            ChatPanel,
            AchievementsPanel,
            ShipsTree,
            FisherInfo
        }

        #endregion
        #region Private data

        /// <summary>
        /// Play presses since the last battle entry; only OnEnterInBattle resets it, while the
        /// "today" counter below is incremented alongside it but not reset in this class.
        /// </summary>
        private static int                           _playButtonClicks;
        private static int                           _playButtonClicksToday;
        /// <summary>
        /// Set on a fresh Play press; both the press-play event and the enter-battle event measure
        /// their waiting time from it.
        /// </summary>
        private static DateTime                      _startAwaitingTime;

        /// <summary>
        /// One entry per use rather than counters, so totals come from Count and per-weapon totals
        /// from filtering _weaponUses by type.
        /// </summary>
        private static readonly List<AbilityId>      _abilitiesUses       = new List<AbilityId>();
        private static readonly List<WeaponType>     _weaponUses          = new List<WeaponType>();
        private static readonly List<HitInfo>        _hits                = new List<HitInfo>();

        /// <summary>
        /// OnSpawn sets this to the spawn point, so the distance after a respawn is measured from
        /// there and the jump from the death spot is not counted.
        /// </summary>
        private static Vector3Net                    _lastPosition;
        private static float                         _distancePassed;

        private static int                           _boostUses;
        private static int                           _tramplinUses;

        private static int                           _bonusTaken;

        /// <summary>
        /// Start of the battle; BattleDuration in ProcessingBattleParams2 is measured from it.
        /// </summary>
        private static DateTime                      _startBattleTime;

        /// <summary>
        /// Each local death adds the time since the last spawn to _timeAlive, which EndBattleParams
        /// divides by the death count.
        /// </summary>
        private static DateTime                      _lastSpawnTime;
        private static TimeSpan                      _timeAlive;
        private static int                           _deaths;
        private static int                           _kills;

        /// <summary>
        /// Keeps the first local-user spawn info of a battle; later spawns don't replace it.
        /// </summary>
        private static PlayerInfo?                   _currentPlayer;
        /// <summary>
        /// Latest server-side stats row for the local user; once set, GetPlayerStat prefers it over
        /// the locally counted deaths and kills.
        /// </summary>
        private static BattleStatsShort              _lastPlayerStat;
        /// <summary>
        /// A set, so a spawn whose PlayerInfo equals one already stored does not raise PlayersNum
        /// again.
        /// </summary>
        private static readonly HashSet<PlayerInfo>  _otherPlayers        = new HashSet<PlayerInfo>();

        private static int                           _abilitiesUsedByHotKey;
        private static int                           _abilitiesUsedByIcon;

        public static AbilityUseWay                  LastAbilityUseWay { get; private set; }

        /// <summary>
        /// Open times are overwritten on every opening; in the two logged maps only key presence is
        /// checked, so a panel type's event is sent at most once while the process runs.
        /// </summary>
        private static readonly Dictionary<PanelType, DateTime> _lastOpenTimes   = new Dictionary<PanelType, DateTime>();
        private static readonly Dictionary<PanelType, bool>     _openingLogged   = new Dictionary<PanelType, bool>();
        private static readonly Dictionary<PanelType, bool>     _closingLogged   = new Dictionary<PanelType, bool>();

        private static int                           _messagesSent;

        /// <summary>
        /// Remembered at opening so the close event can report where the shop or upgrade panel was
        /// opened from.
        /// </summary>
        private static GarageSceneManager.OpeningSource _shopPanelSource        = GarageSceneManager.OpeningSource.Unknown;
        private static GarageSceneManager.OpeningSource _upgradeShipPanelSource = GarageSceneManager.OpeningSource.Unknown;

        #endregion
        #region Private properties

        private static User User
        {
            get
            {
                return Share.Client.User;
            }
        }

        /// <summary>
        /// The social network id when a social network is connected, otherwise the numeric user id
        /// as a string.
        /// </summary>
        private static string UserId
        {
            get
            {
                return Share.Socnet != null
                    ? Share.Socnet.MySocialId
                    : User.Id.ToString();
            }
        }

        /// <summary>
        /// Journal counter used as the numeric value of every battle event, to pick the progress
        /// delay and to limit panel events to users with no battles.
        /// </summary>
        private static int BattlesStarted
        {
            get
            {
                return User.Journal.Counter(UserJournalCounter.BattlesStarted);
            }
        }

        /// <summary>
        /// Whole days since registration; the cast truncates, so 1.9 days gives 1.
        /// </summary>
        private static int DayNum
        {
            get
            {
                return (int)(DateTime.UtcNow - Share.Client.User.Journal.Registration).TotalDays;
            }
        }

        #endregion
        #region Private methods

        /// <summary>
        /// success picks the success or fail event name; both report the press counters and the
        /// time since _startAwaitingTime.
        /// </summary>
        private static void SendPressPlayButton(bool success)
        {
            var args = FlurryUtils.LogarifmicTimeParams();
            args.Add(FlurryParameterType.ShipType,              User.CurrentShipId.ToString());
            args.Add(FlurryParameterType.SilverBefore,          FlurryUtils.FlurrySilverValue(User.Wallet[Currency.Money]));
            args.Add(FlurryParameterType.StarsBefore,           FlurryUtils.FlurryStarsValue(User.Wallet[Currency.Stars]));
            args.Add(FlurryParameterType.PressNum,              _playButtonClicks.ToString());
            args.Add(FlurryParameterType.PressTodayNum,         _playButtonClicksToday.ToString());
            args.Add(FlurryParameterType.FoundFight,            success.ToString());
            args.Add(FlurryParameterType.AwaitingTime,          FlurryUtils.FlurryTimeValue(DateTime.UtcNow - _startAwaitingTime));
            args.Add(FlurryParameterType.UserId,                UserId);
            var eventName = success ? FlurryEventName.PressPlaySuccess : FlurryEventName.PressPlayFail;
            FlurryStatManager.LogNumericEvent(eventName, BattlesStarted, args);
        }

        private static void SendStartBattle()
        {
            var args = FlurryUtils.LogarifmicTimeParams();
            args.Add(FlurryParameterType.AwaitAndLoadTime,      FlurryUtils.FlurryTimeValue(DateTime.UtcNow - _startAwaitingTime));
            args.Add(FlurryParameterType.ShipType,              User.CurrentShipId.ToString());
            args.Add(FlurryParameterType.BattleNum,             FlurryUtils.FlurryBattleNumValue(BattlesStarted));
            args.Add(FlurryParameterType.DayNum,                FlurryUtils.FlurryDayValue(DayNum));
            args.Add(FlurryParameterType.SceneName,             Share.GameScene.Scene.ToString());
            args.Add(FlurryParameterType.ScreenState,           UnityEngine.Screen.fullScreen.ToString());
            args.Add(FlurryParameterType.UserId,                UserId);
            FlurryStatManager.LogNumericEvent(FlurryEventName.EnterBattle, BattlesStarted, args);
        }

        /// <summary>
        /// With no server stats yet, falls back to local deaths and kills with zero earnings. Stars
        /// count only when reason is BattleEnd, so a battle left early reports 0 stars even if the
        /// server row has some.
        /// </summary>
        private static void GetPlayerStat(LeaveReason reason, out int deaths, out int kills, out int silverEarned, out int starsEarned)
        {
            if (_lastPlayerStat == null)
            {
                deaths = _deaths;
                kills = _kills;

                silverEarned = 0;
                starsEarned  = 0;
            }
            else
            {
                deaths = _lastPlayerStat.DeathCount;
                kills = _lastPlayerStat.KillCount;

                silverEarned = _lastPlayerStat.MoneyEarned;
                starsEarned  = reason == LeaveReason.BattleEnd ? _lastPlayerStat.StarsEarned : 0;
            }
        }

        /// <summary>
        /// SilverAfter and StarsAfter add the earned amounts to the current wallet values. The
        /// alive-time divisor is clamped to 1: 90 s alive over 3 deaths gives 30 s, and 0 deaths
        /// gives the total. _timeAlive grows only at deaths, so time since the last spawn is not
        /// included.
        /// </summary>
        private static Dictionary<FlurryParameterType, string> EndBattleParams(LeaveReason reason)
        {
            int deaths, kills, silverEarned, starsEarned;
            GetPlayerStat(reason, out deaths, out kills, out silverEarned, out starsEarned);

            var args = new Dictionary<FlurryParameterType, string>
            {
                {FlurryParameterType.LeaveReason,           reason.ToString()},
                {FlurryParameterType.SilverEarned,          FlurryUtils.FlurrySilverValue(silverEarned)},
                {FlurryParameterType.StarsEarned,           FlurryUtils.FlurryStarsValue(starsEarned)},
                {FlurryParameterType.SilverAfter,           FlurryUtils.FlurrySilverValue(User.Wallet[Currency.Money] + silverEarned)},
                {FlurryParameterType.StarsAfter,            FlurryUtils.FlurryStarsValue(User.Wallet[Currency.Stars] + starsEarned)},
                {FlurryParameterType.DayNum,                FlurryUtils.FlurryDayValue(DayNum)},
                {FlurryParameterType.AverageAliveTime,      FlurryUtils.FlurryTimeValue(_timeAlive.Div(deaths > 0 ? deaths : 1))},
                {FlurryParameterType.UserId,                UserId}
            };
            return args;
        }

        /// <summary>
        /// Weapons the current ship cannot mount are skipped, so their parameter is absent rather
        /// than zero. Laser use is reported as time, the shot count times LaserShootDeltaTime;
        /// other weapons report the shot count.
        /// </summary>
        private static void AddWeaponUsageIfSettable(WeaponType weaponType, FlurryParameterType flurryParamType, Dictionary<FlurryParameterType, string> flurryParams)
        {
            if (!User.CurrentShip.Template.SettableWeapons.CanSetWeapon(weaponType)) return;

            int shootsNum = _weaponUses.Count(wt => wt == weaponType);
            flurryParams.Add(flurryParamType, weaponType == WeaponType.Laser
                ? FlurryUtils.FlurryTimeValue(WeaponConfig.LaserShootDeltaTime.Mul(shootsNum))
                : FlurryUtils.FlurryShotNumValue(shootsNum)
            );
        }

        private static Dictionary<FlurryParameterType, string> ProcessingBattleParams()
        {
            // For example, 2 icon uses and 0 hotkey uses give Icon, and uses of both kinds give
            // IconAndShortcut.
            AbilityUseWay wayUsed = 
                _abilitiesUsedByIcon > 0 ? (_abilitiesUsedByHotKey > 0 ? AbilityUseWay.IconAndShortcut : AbilityUseWay.Icon) :
                (_abilitiesUsedByHotKey > 0 ? AbilityUseWay.Shortcut : AbilityUseWay.None);
            var args = new Dictionary<FlurryParameterType, string>
            {
                {FlurryParameterType.DistancePassed, FlurryUtils.FlurryDistanceValue(_distancePassed)},
                {FlurryParameterType.AbilityUsage,   FlurryUtils.FlurryShotNumValue(_abilitiesUses.Count)},
                {FlurryParameterType.AbilityUseWay,  wayUsed.ToString()},
                {FlurryParameterType.ShotsNum,       FlurryUtils.FlurryShotNumValue(_weaponUses.Count)},
                {FlurryParameterType.HitsNum,        FlurryUtils.FlurryShotNumValue(_hits.Count)},
                {FlurryParameterType.UserId,         UserId},
                {FlurryParameterType.Fps,            FlurryUtils.FlurryFpsValue((int)FPSCounter.AverageValue)},
                {FlurryParameterType.Ping,           FlurryUtils.FlurryPingValue(GameSceneManager.AveragePing) }
            };
            AddWeaponUsageIfSettable(WeaponType.Cannon, FlurryParameterType.CannonUsage, args);
            AddWeaponUsageIfSettable(WeaponType.Grenade, FlurryParameterType.LauncherUsage, args);
            AddWeaponUsageIfSettable(WeaponType.Rocket, FlurryParameterType.RocketUsage, args);
            AddWeaponUsageIfSettable(WeaponType.Laser, FlurryParameterType.LaserUsage, args);
            return args;
        }

        /// <summary>
        /// Second progress event, split from the first: player counts, movement extras, kills and
        /// duration.
        /// </summary>
        private static Dictionary<FlurryParameterType, string> ProcessingBattleParams2()
        {
            int playerRatio = User.CurrentShip.Rating();
            // Strict comparison, so players whose rating equals the user's are not counted as
            // stronger.
            int strongers = _otherPlayers.Count(anotherPlayer => playerRatio < anotherPlayer.Ship.Rating());

            int deaths, kills, silverEarned, starsEarned;
            // The reason only affects stars, which this method doesn't use; deaths and kills still
            // prefer the server stats.
            GetPlayerStat(LeaveReason.Unknown, out deaths, out kills, out silverEarned, out starsEarned);
            var args = new Dictionary<FlurryParameterType, string>
            {
                {FlurryParameterType.PlayersNum,       (_otherPlayers.Count + 1).ToString() },
                {FlurryParameterType.StrongerPlayerNum, strongers.ToString() },
                {FlurryParameterType.BoostUsage,       FlurryUtils.FlurryShotNumValue(_boostUses)},
                {FlurryParameterType.TramplinUsage,    FlurryUtils.FlurryShotNumValue(_tramplinUses)},
                {FlurryParameterType.BonusTaken,       FlurryUtils.FlurryShotNumValue(_bonusTaken)},
                {FlurryParameterType.Deaths,           FlurryUtils.FlurryKillsValue(deaths)},
                {FlurryParameterType.Kills,            FlurryUtils.FlurryKillsValue(kills)},
                {FlurryParameterType.BattleDuration,   FlurryUtils.FlurryTimeValue(DateTime.UtcNow - _startBattleTime)},
                {FlurryParameterType.UserId,           UserId}
            };
            return args;
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Grows with experience: for example, 4 battles started gives 45 and 11 or more gives 150.
        /// </summary>
        public static float BattleProgressDelaySending()
        {
            if (BattlesStarted <= 2)    return 20f;
            if (BattlesStarted <= 5)    return 45f;
            if (BattlesStarted <= 10)   return 90f;

            return 150f;
        }

        /// <summary>
        /// Sends the same pair of progress events that OnEndBattle sends at the end, from the
        /// counters as they stand now.
        /// </summary>
        public static void SendBattleProgress()
        {
            FlurryStatManager.LogNumericEvent(FlurryEventName.BattleProcess, BattlesStarted, ProcessingBattleParams());
            FlurryStatManager.LogNumericEvent(FlurryEventName.BattleProcess2, BattlesStarted, ProcessingBattleParams2());
        }

        public static void OnClickPlayButton(bool alreadyAwait)
        {
            // A press while already waiting doesn't count again and doesn't restart the wait
            // timer.
            if (alreadyAwait) return;

            ++_playButtonClicks;
            ++_playButtonClicksToday;
            _startAwaitingTime = DateTime.UtcNow;
        }

        public static void OnCancelWaitingFight()
        {
            SendPressPlayButton(false);
        }

        public static void OnStartBattle()
        {
            SendPressPlayButton(true);
        }

        /// <summary>
        /// SendStartBattle reads only _startAwaitingTime, the user and the scene, so sending it
        /// before the resets is safe. _lastSpawnTime starts at entry so a death before any spawn
        /// hook is still measured.
        /// </summary>
        public static void OnEnterInBattle()
        {
            _startBattleTime = DateTime.UtcNow;

            _playButtonClicks = 0;
            SendStartBattle();

            _distancePassed = 0;
            _abilitiesUses.Clear();
            _weaponUses.Clear();
            _hits.Clear();

            _boostUses = 0;
            _tramplinUses = 0;

            _bonusTaken = 0;

            _lastSpawnTime = DateTime.UtcNow;
            _timeAlive = TimeSpan.Zero;
            _deaths = 0;
            _kills = 0;

            _otherPlayers.Clear();
            _currentPlayer = null;
            _lastPlayerStat = null;

            _abilitiesUsedByHotKey = 0;
            _abilitiesUsedByIcon = 0;
            LastAbilityUseWay = AbilityUseWay.Unknown;
        }

        /// <summary>
        /// Doesn't reset anything; the counters stay as they are until the next OnEnterInBattle.
        /// </summary>
        public static void OnEndBattle(LeaveReason reason)
        {
            FlurryStatManager.LogNumericEvent(FlurryEventName.BattleProcess, BattlesStarted, ProcessingBattleParams());

            FlurryStatManager.LogNumericEvent(FlurryEventName.BattleProcess2, BattlesStarted, ProcessingBattleParams2());

            FlurryStatManager.LogNumericEvent(FlurryEventName.EndBattle, BattlesStarted, EndBattleParams(reason));
        }

        public static void OnMove(ObjectId actor, Vector3Net newPos)
        {
            // Movement of other actors is ignored; before the first local spawn, distance is
            // measured from whatever _lastPosition still holds.
            if (actor != User.Id) return;
            _distancePassed += Vector3Net.Distance(_lastPosition, newPos);
            _lastPosition = newPos;
        }

        public static void OnUseAbility(AbilityUseWay useWay, AbilityId abilityId)
        {
            // Every use goes into the list, including unexpected ways, which are logged as
            // warnings and raise neither way counter.
            _abilitiesUses.Add(abilityId);
            if (useWay == AbilityUseWay.Icon)
                ++_abilitiesUsedByIcon;
            else if (useWay == AbilityUseWay.Shortcut)
                ++_abilitiesUsedByHotKey;
            else
                MonoBehaviourUtils.LogWarn(GameManager.Instance, "wrong ability use way {0}, abil {1}", useWay, abilityId);
            // Set for any way, including ones that were only warned about.
            LastAbilityUseWay = useWay;
        }

        /// <summary>
        /// Only boost moves by the local user are counted.
        /// </summary>
        public static void OnUseMoving(ObjectId actor, MoveType type)
        {
            if (actor == User.Id && type == MoveType.Boost)
            {
                ++_boostUses;
            }
        }

        /// <summary>
        /// No actor check here, so every call counts.
        /// </summary>
        public static void OnUseTramplin()
        {
            ++_tramplinUses;
        }

        public static void OnShot(ShotInfo shot)
        {
            if (shot.ActorId == User.Id)
            {
                _weaponUses.Add(shot.WeaponType);
            }
        }

        public static void OnHit(HitInfo hit)
        {
            if (hit.Actor == User.Id)
            {
                _hits.Add(hit);
            }
        }

        /// <summary>
        /// The two checks are independent, so a self-kill adds both a death and a kill.
        /// </summary>
        public static void OnDeath(ObjectId victim, ObjectId killer)
        {
            if (victim == User.Id)
            {
                ++_deaths;
                _timeAlive += DateTime.UtcNow - _lastSpawnTime;
            }
            if (killer == User.Id)
            {
                ++_kills;
            }
        }

        /// <summary>
        /// Local spawns restart the alive timer and the distance origin; any other player's spawn
        /// is added to _otherPlayers.
        /// </summary>
        public static void OnSpawn(PlayerInfo info, Vector3Net pos)
        {
            if (info.Id == User.Id)
            {
                if (_currentPlayer == null)
                    _currentPlayer = info;

                _lastSpawnTime = DateTime.UtcNow;
                _lastPosition = pos;
            }
            else
                _otherPlayers.Add(info);
        }

        /// <summary>
        /// If the table has no row for the user, the previous stats stay in place.
        /// </summary>
        public static void OnGetStat(GameStatistic gameStat)
        {
            var playerStat = gameStat.PlayersStat.FirstOrDefault(stat => stat.Id == User.Id);
            if (playerStat != null)
            {
                _lastPlayerStat = playerStat;
            }
        }

        /// <summary>
        /// The bonus type isn't used; every bonus the local user takes counts once.
        /// </summary>
        public static void OnTakeBonus(ObjectId playerId, BonusType type)
        {
            if (playerId == User.Id)
            {
                ++_bonusTaken;
            }
        }

        /// <summary>
        /// Open events are sent only outside test runs, once per panel type, for users with a valid
        /// nickname who have started no battle.
        /// </summary>
        private static bool NeedToSendOpenPanelEvent(PanelType type)
        {
            return !GameManager.IsTestRun && !_openingLogged.ContainsKey(type) && User.IsValidNick(User.NickName) && BattlesStarted == 0;
        }

        private static bool NeedToSendClosePanelEvent(PanelType type)
        {
            return !GameManager.IsTestRun && !_closingLogged.ContainsKey(type) && User.IsValidNick(User.NickName) && BattlesStarted == 0;
        }

        /// <summary>
        /// The open time is stored even when no event is sent, so a later close can still measure
        /// how long the panel was open.
        /// </summary>
        private static void OnOpenPanel(PanelType type, GarageSceneManager.OpeningSource source)
        {
            _lastOpenTimes[type] = DateTime.UtcNow;
            if (NeedToSendOpenPanelEvent(type))
            {
               var flurryEvent = FlurryUtils.PanelTypeEventName(type, true);
               var flurryArgs = new Dictionary<FlurryParameterType, string> {
                    {FlurryParameterType.AwaitingBattle, Share.Client.Rooms.AwaitingFight.ToString()}
               };
               // Unknown sources are left out of the open event.
               if (source != GarageSceneManager.OpeningSource.Unknown)
                   flurryArgs.Add(FlurryParameterType.OpeningSource, source.ToString());
               FlurryStatManager.LogEvent(flurryEvent, flurryArgs);
                _openingLogged[type] = true;
            }
        }

        public static void OnOpenPanel(PanelType type)
        {
            // Panels with no source go through the same path with Unknown, which keeps
            // OpeningSource out of the event.
            OnOpenPanel(type, GarageSceneManager.OpeningSource.Unknown);
        }

        public static void OnOpenShopPanel(GarageSceneManager.OpeningSource source)
        {
            _shopPanelSource = source;
            OnOpenPanel(PanelType.ShopPanel, source);
        }

        public static void OnOpenUpgradeShipPanel(GarageSceneManager.OpeningSource source)
        {
            _upgradeShipPanelSource = source;
            // The upgrade-ship panel is tracked under the FisherInfo panel type.
            OnOpenPanel(PanelType.FisherInfo, source);
        }

        /// <summary>
        /// Only the count is used; the ChatPanel close event reports whether it is above zero.
        /// </summary>
        public static void OnSendChatMessage(string msg)
        {
            ++_messagesSent;
        }

        public static void OnClosePanel(PanelType type)
        {
            if (NeedToSendClosePanelEvent(type))
            {
                var flurryEvent = FlurryUtils.PanelTypeEventName(type, false);
                // A panel closed without a recorded opening reports a zero duration.
                TimeSpan timeOpenning = _lastOpenTimes.ContainsKey(type) ? DateTime.UtcNow - _lastOpenTimes[type] : TimeSpan.Zero;
                var flurryArgs = new Dictionary<FlurryParameterType, string>
                {
                    {FlurryParameterType.AwaitingBattle,    Share.Client.Rooms.AwaitingFight.ToString()},
                    {FlurryParameterType.Time,              FlurryUtils.FlurryTimeValue(timeOpenning)},
                    {FlurryParameterType.AppFocusState,     GameManager.Instance.FocusState.ToString()}
                };
                // Only the shop, upgrade and chat panels get an extra parameter; the sources come
                // from the last OnOpenShopPanel and OnOpenUpgradeShipPanel calls.
                switch (type)
                {
                    case PanelType.ShopPanel:   flurryArgs.Add(FlurryParameterType.OpeningSource, _shopPanelSource.ToString());           break;
                    case PanelType.FisherInfo:  flurryArgs.Add(FlurryParameterType.OpeningSource, _upgradeShipPanelSource.ToString());    break;
                    case PanelType.ChatPanel:   flurryArgs.Add(FlurryParameterType.Chatted, (_messagesSent > 0).ToString());              break;
                }
                FlurryStatManager.LogEvent(flurryEvent, flurryArgs);
                // Marked only after logging, so while the gating conditions fail the close event
                // can still be sent later.
                _closingLogged[type] = true;
            }
        }

        #endregion
    }
}
