/*
 * Holds game state as one CSingleton: Init calls InitGameManager, which reads the game, machines,
 * bonusGames, suitcases, payLines, urls and myCasino files once and builds the info objects other
 * classes take from its public fields. Player values are properties over Storage keys, with long
 * amounts stored as text, while tournament chips stay in GameManagerStatics. Bets are clamped
 * between minimalBet and the highest step or tournament max, and chances are drawn with
 * UnityEngine.Random.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using UnityEngine;
using SolvoTix;
using CodeStage.AntiCheat.ObscuredTypes;
using tk2d;

namespace TELRELOR
{
    /// <summary>
    /// The game's state and rules, kept across scenes. Player values live in Storage so they
    /// survive a restart; the rest is read from the data files in Resources.
    /// </summary>
    [CSingleton(true)]
    public class GameManager : CSingleton<GameManager>
    {
        /// <summary>
        /// Set before reading begins, so later calls skip the files even when a reader threw during
        /// the first one.
        /// </summary>
        private bool inited;
        /// <summary>
        /// The scene mode the loaded tutorials belong to; compared with
        /// GameManagerStatics.sceneMode on each call.
        /// </summary>
        private SceneMode tutorialsMode;

        /// <summary>
        /// Bet steps in file order; SetBetToNext and SetBetToPrev rely on rising order, and
        /// ActualMaxBet uses the last entry.
        /// </summary>
        private List<int> bets = new List<int>();
        /// <summary>
        /// Obscured types convert implicitly to and from plain ints and floats, so the code below
        /// uses them as numbers.
        /// </summary>
        private ObscuredInt minimalBet = 1;
        /// <summary>
        /// The chosen bet as stored; read it through ActualBet, which clamps it to the current
        /// range.
        /// </summary>
        private ObscuredInt actualBet = 1;
        private ObscuredFloat levelCoefficientStep = 0f;
        private ObscuredFloat bonusGameWinCoefficient = 1f;
        /// <summary>
        /// One chance per WinAction member, filled by LoadSettings with 0.5 for any missing
        /// attribute.
        /// </summary>
        private Dictionary<WinAction, float> winActionChances = new Dictionary<WinAction, float>();
        /// <summary>
        /// Keyed by MachineInfo.assetNum; a repeated assetNum in the file makes Dictionary.Add
        /// throw.
        /// </summary>
        private Dictionary<int, MachineInfo> machines = new Dictionary<int, MachineInfo>();

        public Boosts boosts;
        public Casinos casinos;
        public LevelBonuses levelBonuses;
        public Dictionary<string, BonusGameInfo> bonusGames = new Dictionary<string, BonusGameInfo>();
        public Suitcase.Infos suitcaseInfos;
        public TutorialsByScene tutorials;
        public TutorialGameValues tutorialGameValues;
        public PayLines payLines;
        public GlobalStats globalStats;
        public Urls urls;
        public BundleManager bundle;
        public MyCasino.MyCasinoInfo myCasino;

        public Machine machine;
        public tk2dSpriteCollectionData MachineCollectionData;
        public GameObject BonusGamePrefab;
        public bool BunusGameCalledByBoost;

        public ObscuredInt lastSpinBet = 0;
        public ObscuredInt lastSpinWin = 0;
        public ObscuredInt lastBetBeforeDailyBonus = 0;
        public int numOfLoses;
        public int actualPosition;
        public Vector2 targetForFreezePosition;

        public ObscuredInt ActualWin { get; set; }
        public ObscuredInt ActualHourBonus { get; set; }
        public ObscuredString ActualBoostsValues { get; set; }
        public int GoldMedails { get; set; }
        public int SilverMedails { get; set; }
        public int BronzeMedails { get; set; }
        public int LevelSelectBonusTimeNext { get; set; }
        public bool VersionOK { get; set; }

        public int MegaWinTime { get; private set; }
        public ObscuredInt ScreenTimeOut { get; private set; }
        public ObscuredInt PromoAppReward { get; private set; }

        protected override void Init()
        {
            InitGameManager();
        }

        /// <summary>
        /// Reads the data files on the first call. The tutorials hold only the current scene's
        /// steps, so they are read again whenever the scene mode has changed.
        /// </summary>
        public void InitGameManager()
        {
            if (!inited)
            {
                inited = true;

                XElement xgame = Utils.LoadConfigXML("game").Root;
                LoadSettings(xgame);
                levelBonuses = new LevelBonuses(xgame);

                boosts = new Boosts(null);
                casinos = new Casinos();
                globalStats = new GlobalStats();
                tutorialGameValues = new TutorialGameValues();
                tutorialGameValues.Load();

                foreach (var xmachine in Utils.LoadConfigXML("machines").Root.Elements("machine"))
                {
                    MachineInfo mi = new MachineInfo(xmachine);
                    machines.Add(mi.assetNum, mi);
                }

                XElement xbonusGames = Utils.LoadConfigXML("bonusGames").Root;
                bonusGameWinCoefficient = xbonusGames.FloatAttribute("winCoefficient", 1f);
                foreach (var xbonusGame in xbonusGames.Elements("game"))
                {
                    // A game without a name is stored under the empty string; a second game with
                    // the same name makes Add throw.
                    string name = xbonusGame.StringAttribute("name", string.Empty);
                    // mine and stone have their own info types; any other name gets the base
                    // BonusGameInfo.
                    switch (name)
                    {
                        case "mine":
                            bonusGames.Add(name, new BonusGameMineInfo(xbonusGame));
                            break;
                        case "stone":
                            bonusGames.Add(name, new BonusGameStoneInfo(xbonusGame));
                            break;
                        default:
                            bonusGames.Add(name, new BonusGameInfo(xbonusGame));
                            break;
                    }
                }

                suitcaseInfos = new Suitcase.Infos(Utils.LoadConfigXML("suitcases").Root);
                payLines = new PayLines(Utils.LoadConfigXML("payLines").Root);
                urls = new Urls(Utils.LoadConfigXML("urls").Root);
                // BundleManager takes the urls built just above, so this line must stay after
                // them.
                bundle = new BundleManager(urls);
                myCasino = new MyCasino.MyCasinoInfo(Utils.LoadConfigXML("myCasino").Root);

                // minimalBet is known only after LoadSettings, so the bet is reset here at the end
                // of the first load.
                actualBet = minimalBet;
            }

            if (tutorials == null || tutorialsMode != GameManagerStatics.sceneMode)
            {
                tutorialsMode = GameManagerStatics.sceneMode;
                tutorials = new TutorialsByScene();
                tutorials.Load(Utils.LoadConfigXML("tutorials").Root);
            }
        }

        private void LoadSettings(XElement xgame)
        {
            // The game file must hold settings, bets and winActions elements; reading from a
            // missing one throws NullReferenceException.
            XElement xsettings = xgame.Element("settings");
            minimalBet = xsettings.IntAttribute("minimalBet", 1);
            levelCoefficientStep = xsettings.FloatAttribute("levelCoefficientStep", 0f);
            // Defaults apply when an attribute is missing or not a whole number: 30 for
            // megaWinTime, 4 for screenTimeOut, 0 for promoAppReward.
            MegaWinTime = xsettings.IntAttribute("megaWinTime", 30);
            ScreenTimeOut = xsettings.IntAttribute("screenTimeOut", 4);
            PromoAppReward = xsettings.IntAttribute("promoAppReward", 0);

            // Bet steps in rising order, e.g. "1,2,5,10".
            foreach (string bet in xgame.Element("bets").Value.Split(','))
            {
                // int.Parse throws on an empty or non-number entry, so a trailing comma as in
                // "1,2," fails the load.
                bets.Add(int.Parse(bet.Trim()));
            }

            XElement xwinActions = xgame.Element("winActions");
            // Each attribute name must equal the WinAction member's name as ToString gives it.
            foreach (WinAction action in Enum.GetValues(typeof(WinAction)))
            {
                winActionChances[action] = xwinActions.FloatAttribute(action.ToString(), 0.5f);
            }
        }

        #region player values

        public ObscuredString UserId
        {
            // An unset id reads as an empty string.
            get { return Storage.GetString("userId", string.Empty); }
            set { Storage.SetString("userId", value); }
        }

        public ObscuredString PlayerName
        {
            get { return Storage.GetString("playerName", string.Empty); }
            set { Storage.SetString("playerName", value); }
        }

        /// <summary>
        /// Made on first use and kept, so analytics see the same id after a restart.
        /// </summary>
        public string GoogleAnalyticsId
        {
            get
            {
                // Reading has a side effect: the first read stores a new GUID.
                string id = Storage.GetString("googleAnalyticsId", string.Empty);
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString();
                    Storage.SetString("googleAnalyticsId", id);
                }
                return id;
            }
        }

        public ObscuredInt ActualLevel
        {
            // A new player starts at level 1.
            get { return Storage.GetInt("actualLevel", 1); }
            set { Storage.SetInt("actualLevel", value); }
        }

        public ObscuredLong ActualDollars
        {
            // Stored as decimal text through GetLong and SetLong, so the full long range is kept.
            get { return GetLong("actualDollars"); }
            set { SetLong("actualDollars", value); }
        }

        public ObscuredLong ActualBricks
        {
            get { return GetLong("actualBricks"); }
            set { SetLong("actualBricks", value); }
        }

        public ObscuredLong ActualWinnings
        {
            get { return GetLong("actualWinnings"); }
            set { SetLong("actualWinnings", value); }
        }

        public ObscuredInt ActualSuitcaseSpins
        {
            get { return Storage.GetInt("actualSuitcaseSpins", 0); }
            set { Storage.SetInt("actualSuitcaseSpins", value); }
        }

        public ObscuredInt NewLevelBonus
        {
            get { return Storage.GetInt("newLevelBonus", 0); }
            set { Storage.SetInt("newLevelBonus", value); }
        }

        /// <summary>
        /// The chips of the tournament being played; they live only for the session.
        /// </summary>
        public ObscuredInt ActualChips
        {
            get { return GameManagerStatics.tournamentChips; }
            set { GameManagerStatics.tournamentChips = value; }
        }

        public void IncActualChips(int howMany)
        {
            // A negative howMany takes chips away; no lower bound is applied.
            ActualChips = ActualChips + howMany;
        }

        /// <summary>
        /// Chips inside a tournament, dollars elsewhere.
        /// </summary>
        public long ActualDollarsOrChipsValue
        {
            get
            {
                if (string.IsNullOrEmpty(GameManagerStatics.tournamentId))
                {
                    return ActualDollars;
                }
                return ActualChips;
            }
        }

        public string StartDate
        {
            get { return Storage.GetString("startDate", string.Empty); }
            set { Storage.SetString("startDate", value); }
        }

        public string LastAppVersion
        {
            get { return Storage.GetString("lastAppVersion", string.Empty); }
            set { Storage.SetString("lastAppVersion", value); }
        }

        public int PlayerDataResetValue
        {
            get { return Storage.GetInt("playerDataResetValue", 0); }
            set { Storage.SetInt("playerDataResetValue", value); }
        }

        public bool InitialTutorialStateChecked
        {
            get { return Storage.GetBool("initialTutorialStateChecked", false); }
            set { Storage.SetBool("initialTutorialStateChecked", value); }
        }

        public bool FirstTutorialCasinoPass
        {
            get { return Storage.GetBool("firstTutorialCasinoPass", false); }
            set { Storage.SetBool("firstTutorialCasinoPass", value); }
        }

        public bool SecondTutorialCasinoPass
        {
            get { return Storage.GetBool("secondTutorialCasinoPass", false); }
            set { Storage.SetBool("secondTutorialCasinoPass", value); }
        }

        public bool FirstCasinosAnimationShown
        {
            get { return Storage.GetBool("firstCasinosAnimationShown", false); }
            set { Storage.SetBool("firstCasinosAnimationShown", value); }
        }

        /// <summary>
        /// -1 while no casino is open.
        /// </summary>
        public int LastOpenedCasinoId
        {
            get { return Storage.GetInt("lastOpenedCasinoId", -1); }
            set { Storage.SetInt("lastOpenedCasinoId", value); }
        }

        public DateTime StartHotDealTime
        {
            get { return Utils.GetDateTimePref("startHotDealTime"); }
            set { Utils.SetDateTimePref("startHotDealTime", value); }
        }

        public DateTime NextHotDealTime
        {
            get { return Utils.GetDateTimePref("nextHotDealTime"); }
            set { Utils.SetDateTimePref("nextHotDealTime", value); }
        }

        public bool QuickSpin
        {
            get { return Storage.GetBool("quickSpin", false); }
            set { Storage.SetBool("quickSpin", value); }
        }

        private long GetLong(string key)
        {
            // A missing key reads as "0", and unparsable text gives 0 because TryParse sets the
            // out value to 0 on failure.
            long value = 0;
            long.TryParse(Storage.GetString(key, "0"), out value);
            return value;
        }

        private void SetLong(string key, long value)
        {
            Storage.SetString(key, value.ToString());
        }

        #endregion

        #region bets

        public int MinimalBet
        {
            get { return minimalBet; }
        }

        /// <summary>
        /// The tournament's max bet while one is set, otherwise the highest bet step.
        /// </summary>
        public int ActualMaxBet
        {
            get
            {
                // A value of 0 or less is ignored and the last bet step applies.
                if (GameManagerStatics.tournamentMaxBet > 0)
                {
                    return GameManagerStatics.tournamentMaxBet;
                }
                // After a successful LoadSettings bets holds at least one step, since an empty
                // bets text makes int.Parse throw there.
                return bets[bets.Count - 1];
            }
        }

        public ObscuredInt ActualBet
        {
            // With bets 1,2,5,10, minimalBet 1 and a tournament max of 5, a stored bet of 10 reads
            // as 5.
            get { return Mathf.Clamp(actualBet, MinimalBet, ActualMaxBet); }
        }

        public void SetActualBet(int bet)
        {
            // Clamped when stored as well as when read, so 50 with a max of 10 is kept as 10.
            actualBet = Mathf.Clamp(bet, MinimalBet, ActualMaxBet);
        }

        /// <summary>
        /// Goes to the next bet step, or to the max bet when the next step is past it. At the max
        /// bet it stays there.
        /// </summary>
        public void SetBetToNext()
        {
            int bet = ActualBet;
            int next = ActualMaxBet;
            // With steps 1,2,5,10 and bet 2 the first larger step is 5; with a tournament max of 4
            // the result is 4 instead. The loop stops at the first larger step, which needs bets
            // in rising order.
            foreach (int step in bets)
            {
                if (step > bet)
                {
                    if (step < next)
                    {
                        next = step;
                    }
                    break;
                }
            }
            actualBet = next;
        }

        /// <summary>
        /// Goes to the previous bet step, never below MinimalBet. InfoPanel wraps from 1 to the max
        /// bet itself.
        /// </summary>
        public void SetBetToPrev()
        {
            int bet = ActualBet;
            int prev = MinimalBet;
            // Scans from the end for the first step below the bet: with steps 1,2,5,10 a bet of 5
            // gives 2, and a bet of 3 between steps also gives 2.
            for (int i = bets.Count - 1; i >= 0; i--)
            {
                if (bets[i] < bet)
                {
                    if (bets[i] > prev)
                    {
                        prev = bets[i];
                    }
                    break;
                }
            }
            actualBet = prev;
        }

        #endregion

        #region coefficients and chances

        /// <summary>
        /// 1 at level 1, growing by levelCoefficientStep with each level; with a step of 0.1 level
        /// 11 gives 2.
        /// </summary>
        public float GetLevelCoefficient(int level)
        {
            // Levels below 1 count as 1, so level 0 gives the same coefficient as level 1.
            return 1f + levelCoefficientStep * (Mathf.Max(level, 1) - 1);
        }

        /// <summary>
        /// Scales a reward by the player's level coefficient, e.g. 1000 dollars at coefficient 1.5
        /// gives 1500.
        /// </summary>
        public int GetValueByLevelCoeffient(int value)
        {
            // The product is rounded to the nearest integer: 333 at coefficient 1.2 is 399.6 and
            // gives 400.
            return Mathf.RoundToInt(value * GetLevelCoefficient(ActualLevel));
        }

        public float GetBonusGameWinCoefficient()
        {
            return bonusGameWinCoefficient;
        }

        /// <summary>
        /// True with the given probability, 0 never and 1 always.
        /// </summary>
        public bool ActionWanted(float probability)
        {
            return UnityEngine.Random.value < probability;
        }

        /// <summary>
        /// Draws with the chance set for the action in the game file.
        /// </summary>
        public bool WinActionWanted(WinAction action)
        {
            return ActionWanted(winActionChances[action]);
        }

        public bool WinActionWanted(WinAction action, float probability)
        {
            return ActionWanted(probability);
        }

        #endregion

        #region machines

        /// <summary>
        /// Null for an asset number the machines file does not hold.
        /// </summary>
        public MachineInfo GetMachineInfoByAssetNum(int assetNum)
        {
            MachineInfo mi;
            if (machines.TryGetValue(assetNum, out mi))
            {
                return mi;
            }
            return null;
        }

        /// <summary>
        /// The machine the game scene loads.
        /// </summary>
        public MachineInfo machineInfo
        {
            // machineAssetToLoad is read on each access, so the result follows changes to it and
            // is null for an unknown number.
            get { return GetMachineInfoByAssetNum(GameManagerStatics.machineAssetToLoad); }
        }

        #endregion

        #region others

        /// <summary>
        /// Shows an interstitial when one is ready; a cross-sell promo is left to the caller.
        /// </summary>
        public AdManager.ShowAdType CheckShowAd()
        {
            // Only interstitial and cross-sell promo lead to an action here; any other result is
            // just returned.
            AdManager.ShowAdType showAdType = CSingleton<AdManager>.Instance.IsAdAvailable();
            if (showAdType == AdManager.ShowAdType.interstitial)
            {
                CSingleton<AdManager>.Instance.ShowAd();
            }
            else if (showAdType == AdManager.ShowAdType.crossSellPromo)
            {
                // A cross-sell promo opens its window through the object tagged "windows" in the
                // current scene.
                Utils.GetComponentByObjectTag<Windows>("windows").ShowWindow(WindowType.crossSellPromo);
            }
            return showAdType;
        }

        public void OpenRateUs()
        {
            // Opens the entry named google_play from the urls file.
            urls.OpenUrl("google_play");
        }

        public void UnloadAssets()
        {
            // UnloadUnusedAssets starts an asynchronous operation that is not awaited here.
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        public void GameAnalyticsDNA(string eventName, params object[] parameters)
        {
            GameAnalyticsDNA(eventName, false, parameters);
        }

        /// <summary>
        /// Records an analytics event given as name/value pairs; with userInfo the player's id and
        /// level go with it.
        /// </summary>
        public void GameAnalyticsDNA(string eventName, bool userInfo, params object[] parameters)
        {
            // Builds one text line: with userInfo false, ("spin", "bet", 10, "win", 50) gives
            // "spin bet=10 win=50".
            StringBuilder sb = new StringBuilder(eventName);
            if (userInfo)
            {
                sb.Append(" userID=").Append((string)UserId).Append(" userLevel=").Append((int)ActualLevel);
            }
            // An odd trailing parameter has no partner and is dropped.
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                sb.Append(" ").Append(parameters[i]).Append("=").Append(parameters[i + 1]);
            }
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(sb.ToString());
        }

        #endregion
    }
}
