using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Libs;

namespace TELRELOR
{
    /// <summary>
    /// The slot machine: 5 reels of 3 symbols read along the pay lines. A spin takes the bet from
    /// the chips, draws the outcome, lets the reels run and stop on it, and pays each line's run.
    /// Symbols W (wild), G (bonus game) and M (special game) have fixed letters; the rest are
    /// normal symbols.
    /// </summary>
    public class Machine : MonoBehaviourGM
    {
        [Space(10f)]
        public InfoPanel infoPanel;
        public Windows windows;
        public TournamentGame tournamentGame;
        public RiskGame riskGame;
        public NeedChipsBubble needChipsBubble;

        [Space(10f)]
        public tk2dTextMesh creditsText;
        public tk2dTextMesh winText;
        public tk2dUIItem riskButton;
        public LineWinHighlight lineWinHighlight;
        public WinLinesSounds winLinesSounds;

        [Space(10f)]
        public GameObject specialGame;
        public StopWatch stopWatch;

        [Space(10f)]
        public tk2dSpriteCollectionData collectionData;
        /// <summary>
        /// Reel by reel, top to bottom: slot reel * 3 + row.
        /// </summary>
        public List<tk2dSprite> slots = new List<tk2dSprite>();

        public event Action OnSceneVisibleEvent;

        public bool autoSpin;
        public int autoSpinRounds;
        /// <summary>
        /// Won since the last points update; TournamentGame clears it when it sends the points.
        /// </summary>
        public float SpinWin;

        public Dictionary<char, SlotItemInfo> specialItems = new Dictionary<char, SlotItemInfo>();
        public Dictionary<string, TextureInfo> Textures = new Dictionary<string, TextureInfo>();

        private Dictionary<char, SlotItemInfo> items = new Dictionary<char, SlotItemInfo>();
        private List<MatrixPattern> patterns = new List<MatrixPattern>();
        private PayLinesMode payLinesMode;
        private char[,] reels = new char[3, 5];

        private bool spinning;
        private bool bonusGameRunning;
        private bool windowPaused;
        private bool megaWinRunning;
        private int specialProgress;
        private int riskableWin;

        private const int specialProgressNeeded = 5;

        public int NumberOfSlots
        {
            get { return 5; }
        }

        public Dictionary<char, SlotItemInfo> NormalItems
        {
            get { return items.Where(p => p.Key != 'W' && p.Key != 'G').ToDictionary(p => p.Key, p => p.Value); }
        }

        public bool BonusGameGoesToRisk { get; private set; }

        /// <summary>
        /// A zero position means the tournament's bonus game clock is not shown.
        /// </summary>
        public Vector3 TournamentClockPos { get; private set; }

        private WinLineHighlightMode HighlightMode
        {
            get
            {
                if (gm.QuickSpin || tournamentGame.BoostActive(BoostType.fastSpins))
                {
                    return WinLineHighlightMode.veryFast;
                }
                return autoSpin ? WinLineHighlightMode.fast : WinLineHighlightMode.normal;
            }
        }

        /// <summary>
        /// Seconds one line's win is shown: 1 normally, 0.6 in auto-spin, 0.3 with quick spins.
        /// </summary>
        public float WinHighlightTime
        {
            get
            {
                switch (HighlightMode)
                {
                    case WinLineHighlightMode.veryFast:
                        return 0.3f;
                    case WinLineHighlightMode.fast:
                        return 0.6f;
                }
                return 1f;
            }
        }

        #region Unity
        void Awake()
        {
            Assert.IsAssigned(infoPanel);
            Assert.IsAssigned(windows);
            Assert.IsAssigned(tournamentGame);
            Assert.IsAssigned(riskGame);
            Assert.IsAssigned(needChipsBubble);
            Assert.IsAssigned(creditsText);
            Assert.IsAssigned(winText);
            Assert.IsAssigned(riskButton);
            Assert.IsAssigned(lineWinHighlight);
            Assert.IsAssigned(winLinesSounds);
            Assert.IsAssigned(specialGame);
            Assert.IsAssigned(stopWatch);
            if (slots.Count < NumberOfSlots * 3)
            {
                Debug.LogError("Machine slots: " + slots.Count + " of " + NumberOfSlots * 3);
            }

            gm.machine = this;
            LoadMachine();
        }

        void Start()
        {
            riskGame.gameObject.SetActive(false);
            stopWatch.gameObject.SetActive(false);
            specialGame.SetActive(gm.machineInfo.specialGame);
            riskableWin = 0;

            gm.ActualWin = 0;
            RefreshCreditsInfo(0);
            SetActualWinText(0);
            EnableButtons(true);
        }

        void OnEnable()
        {
            riskButton.OnClick += RiskSpinWin;
        }

        void OnDisable()
        {
            riskButton.OnClick -= RiskSpinWin;
        }
        #endregion

        /// <summary>
        /// Reads the machine's symbols, win patterns and textures from the machines file: the
        /// machine's own items, or the shared ones. M is kept only for a machine with a special
        /// game and G only for one with a bonus game.
        /// </summary>
        private void LoadMachine()
        {
            MachineInfo mi = gm.machineInfo;
            XElement root = Utils.LoadConfigXML("machines").Root;
            XElement xmachine = root.Elements("machine").First(x => x.IntAttribute("assetNum", 0) == mi.assetNum);

            XElement xitems = xmachine.Element("items") ?? root.Element("items");
            foreach (var xitem in xitems.Elements("item"))
            {
                SlotItemInfo si = new SlotItemInfo(xitem);
                if (si.symbol == 'M')
                {
                    if (mi.specialGame)
                    {
                        specialItems.Add(si.symbol, si);
                    }
                }
                else if (si.symbol != 'G' || !string.IsNullOrEmpty(mi.bonusGame))
                {
                    items.Add(si.symbol, si);
                }
            }

            XElement xpatterns = xmachine.Element("patterns") ?? root.Element("patterns");
            foreach (var xpattern in xpatterns.Elements("pattern"))
            {
                MatrixPattern mp = new MatrixPattern();
                mp.id = xpattern.IntAttribute("id", 0);
                mp.probWeight = xpattern.FloatAttribute("weight", 1f);
                mp.longRot = xpattern.BoolAttribute("longRot", false);
                mp.pattern = new int[3, NumberOfSlots];
                string[] rows = xpattern.Value.Trim().Split(';');
                for (int row = 0; row < 3; row++)
                {
                    for (int reel = 0; reel < NumberOfSlots; reel++)
                    {
                        mp.pattern[row, reel] = rows[row].Trim()[reel] - '0';
                        mp.wilds |= mp.pattern[row, reel] == 2;
                    }
                }
                patterns.Add(mp);
            }

            foreach (var xtexture in xmachine.Elements("texture"))
            {
                Textures.Add(xtexture.StringAttribute("name"), new TextureInfo(xtexture));
            }

            switch (xmachine.StringAttribute("payLinesMode", string.Empty))
            {
                case "half":
                    payLinesMode = PayLinesMode.half;
                    break;
                case "full":
                    payLinesMode = PayLinesMode.full;
                    break;
            }
            BonusGameGoesToRisk = xmachine.BoolAttribute("bonusGameToRisk", false);
            TournamentClockPos = new Vector3(xmachine.FloatAttribute("clockX", 0f), xmachine.FloatAttribute("clockY", 0f), 0f);
        }

        /// <summary>
        /// Run by the loader once the game scene is in: hands the machine's art and bonus game to
        /// the game manager and puts a losing screen on the reels.
        /// </summary>
        public IEnumerator PrepareMachine()
        {
            gm.MachineCollectionData = collectionData;
            gm.BonusGamePrefab = null;
            if (!string.IsNullOrEmpty(gm.machineInfo.bonusGame))
            {
                gm.BonusGamePrefab = Resources.Load("bonusGames/" + gm.machineInfo.bonusGame) as GameObject;
            }
            yield return null;

            Draw(BoostType.none, false);
            ShowReels(NumberOfSlots);
        }

        public void OnSceneVisible()
        {
            if (OnSceneVisibleEvent != null)
            {
                OnSceneVisibleEvent();
            }
        }

        #region Symbols
        public string GetSpriteName(char symbol)
        {
            SlotItemInfo si = GetItem(symbol);
            return si == null ? null : si.spriteName;
        }

        private SlotItemInfo GetItem(char symbol)
        {
            SlotItemInfo si;
            if (items.TryGetValue(symbol, out si) || specialItems.TryGetValue(symbol, out si))
            {
                return si;
            }
            return null;
        }

        private char RandomSymbol()
        {
            int sum = items.Values.Sum(p => p.weight) + specialItems.Values.Sum(p => p.weight);
            int r = UnityEngine.Random.Range(0, sum);
            foreach (SlotItemInfo si in items.Values.Concat(specialItems.Values))
            {
                r -= si.weight;
                if (r < 0)
                {
                    return si.symbol;
                }
            }
            return items.Keys.First();
        }

        private void ShowReels(int stoppedReels)
        {
            for (int reel = 0; reel < NumberOfSlots; reel++)
            {
                for (int row = 0; row < 3; row++)
                {
                    char c = reel < stoppedReels ? reels[row, reel] : RandomSymbol();
                    slots[reel * 3 + row].SetSprite(gm.MachineCollectionData, GetSpriteName(c));
                }
            }
        }
        #endregion

        #region Outcome
        /// <summary>
        /// basic plays the first 5 lines, half the first half of them, full all.
        /// </summary>
        private int ActiveLines
        {
            get
            {
                int count = gm.payLines.Lines.Count;
                switch (payLinesMode)
                {
                    case PayLinesMode.half:
                        return (count + 1) / 2;
                    case PayLinesMode.full:
                        return count;
                }
                return Mathf.Min(5, count);
            }
        }

        /// <summary>
        /// Fills the reels. A winning spin (the spin chance, or the slot boost) lays a win pattern
        /// over a random screen: its 1s take one normal symbol, its 2s a wild. A losing spin draws
        /// screens until one pays no line. The wild boosts then add wilds. Returns the pattern used.
        /// </summary>
        private MatrixPattern Draw(BoostType boost, bool wantWin)
        {
            MatrixPattern mp = new MatrixPattern();
            for (int tries = 0; tries < 50; tries++)
            {
                for (int reel = 0; reel < NumberOfSlots; reel++)
                {
                    for (int row = 0; row < 3; row++)
                    {
                        reels[row, reel] = RandomSymbol();
                    }
                }
                if (wantWin || Evaluate(1).Count == 0)
                {
                    break;
                }
            }

            if (wantWin)
            {
                mp = DrawPattern();
                char symbol = NormalItems.Keys.ToList().RandomItem();
                for (int reel = 0; reel < NumberOfSlots; reel++)
                {
                    for (int row = 0; row < 3; row++)
                    {
                        if (mp.pattern[row, reel] == 1)
                        {
                            reels[row, reel] = symbol;
                        }
                        else if (mp.pattern[row, reel] == 2)
                        {
                            reels[row, reel] = 'W';
                        }
                    }
                }
            }

            switch (boost)
            {
                case BoostType.crazyWild:
                    for (int row = 0; row < 3; row++)
                    {
                        reels[row, 2] = 'W';
                    }
                    break;
                case BoostType.multiWilds:
                    for (int i = 0; i < 3; i++)
                    {
                        reels[UnityEngine.Random.Range(0, 3), UnityEngine.Random.Range(0, NumberOfSlots)] = 'W';
                    }
                    break;
            }
            return mp;
        }

        private MatrixPattern DrawPattern()
        {
            float r = UnityEngine.Random.value * patterns.Sum(p => p.probWeight);
            foreach (MatrixPattern mp in patterns)
            {
                r -= mp.probWeight;
                if (r < 0f)
                {
                    return mp;
                }
            }
            return patterns.LastItem();
        }

        /// <summary>
        /// Reads each active pay line as a string of symbols and keeps its best run: one symbol
        /// with wilds standing in (and M too on a wilds machine), paying winValues[length] times
        /// the bet. G pays no line. A line paying nothing is left out.
        /// </summary>
        private List<WinInfo> Evaluate(int bet)
        {
            List<WinInfo> wins = new List<WinInfo>();
            bool specialWild = specialItems.Count > 0 && gm.machineInfo.specialGameType == SpecialGameType.wilds;
            for (int l = 0; l < ActiveLines; l++)
            {
                int[] line = gm.payLines.Lines[l];
                char[] chars = new char[NumberOfSlots];
                for (int reel = 0; reel < NumberOfSlots; reel++)
                {
                    chars[reel] = reels[line[reel], reel];
                }
                string s = new string(chars);

                WinInfo best = new WinInfo();
                for (int start = 0; start < s.Length; start++)
                {
                    char symbol = 'W';
                    int length = 0;
                    bool isWild = false;
                    bool special = false;
                    for (int i = start; i < s.Length; i++)
                    {
                        char c = s[i];
                        bool wild = c == 'W' || (specialWild && c == 'M');
                        if (!wild && symbol == 'W' && c != 'G')
                        {
                            symbol = c;
                        }
                        else if (!wild && c != symbol)
                        {
                            break;
                        }
                        isWild |= wild;
                        special |= wild && c == 'M';
                        length++;
                    }
                    SlotItemInfo si = GetItem(symbol);
                    if (si == null || length >= si.winValues.Count)
                    {
                        continue;
                    }
                    float value = si.winValues[length] * bet;
                    if (value > best.winValue)
                    {
                        best.found = s.Substring(start, length);
                        best.index = start;
                        best.length = length;
                        best.symbol = symbol;
                        best.isWild = isWild;
                        best.winValue = value;
                        best.specialCase = special;
                        best.specialCaseType = (int)gm.machineInfo.specialGameType;
                    }
                }

                if (best.winValue > 0f)
                {
                    best.winPositions = new int[3, NumberOfSlots];
                    for (int i = best.index; i < best.index + best.length; i++)
                    {
                        best.winPositions[line[i], i] = 1;
                    }
                    best.matrix = new int[3, NumberOfSlots];
                    best.matrix[line[0], 0] = l + 1;
                    wins.Add(best);
                }
            }
            return wins;
        }

        private int CountSymbol(char symbol)
        {
            int count = 0;
            foreach (char c in reels)
            {
                if (c == symbol)
                {
                    count++;
                }
            }
            return count;
        }
        #endregion

        #region Spin
        /// <summary>
        /// The spin button's tap: stops auto-spin when it runs, else spins once.
        /// </summary>
        public void StartSpin()
        {
            if (autoSpin)
            {
                infoPanel.spinButton.StopAutoSpin();
                return;
            }
            TrySpin();
        }

        private bool CanSpin()
        {
            return !spinning && !bonusGameRunning && !riskGame.gameObject.activeSelf && !windows.WindowOpened()
                && !tournamentGame.WannaDisableSpinButton && !tournamentGame.TournamentDone;
        }

        private void TrySpin()
        {
            if (!CanSpin())
            {
                return;
            }
            if (gm.ActualBet > gm.ActualChips)
            {
                SetAutoSpin(false, true);
                gm.globalStats.IncStat(GlobalStatsConstants.CREDITS_NO_CREDITS);
                needChipsBubble.WannaShow();
                return;
            }
            StartCoroutine(Spin(BoostType.none));
        }

        /// <summary>
        /// One spin. A boost spin (crazyWild, multiWilds, slot) is free.
        /// </summary>
        private IEnumerator Spin(BoostType boost)
        {
            spinning = true;
            needChipsBubble.WannaHide();
            infoPanel.smileysMenu.WannaHide();
            infoPanel.spinButton.autoSpinMenu.WannaHide();
            riskableWin = 0;
            riskButton.enabled = false;

            int bet = gm.ActualBet;
            if (boost == BoostType.none)
            {
                gm.IncActualChips(-bet);
            }
            gm.lastSpinBet = bet;
            gm.ActualWin = 0;
            gm.globalStats.IncStat(GlobalStatsConstants.SPINS);
            RefreshCreditsInfo(0);
            SetActualWinText(0);
            lineWinHighlight.SetText(string.Empty);

            bool wantWin = boost == BoostType.slot || gm.WinActionWanted(WinAction.spin);
            MatrixPattern mp = Draw(boost, wantWin);

            // The reels stop one by one; a long-rotation pattern holds the last reel back.
            float spinTime = gm.QuickSpin || tournamentGame.BoostActive(BoostType.fastSpins) ? 0.4f : 1f;
            float reelDelay = spinTime * 0.2f;
            float startTime = Time.time;
            int stopped = 0;
            while (stopped < NumberOfSlots)
            {
                float elapsed = Time.time - startTime;
                stopped = 0;
                for (int reel = 0; reel < NumberOfSlots; reel++)
                {
                    float stopAt = spinTime + reel * reelDelay + (mp.longRot && reel == NumberOfSlots - 1 ? spinTime : 0f);
                    if (elapsed >= stopAt)
                    {
                        stopped++;
                    }
                }
                ShowReels(stopped);
                yield return null;
            }

            List<WinInfo> wins = Evaluate(bet);
            int win = (int)wins.Sum(p => p.winValue);
            win *= SpecialGameMultiplier();
            if (win > 0)
            {
                gm.IncActualChips(win);
                gm.ActualWin = win;
                gm.lastSpinWin = win;
                SpinWin += win;
                gm.globalStats.IncStat(GlobalStatsConstants.WINS);
                gm.globalStats.SetStatFromAnother(GlobalStatsConstants.LAST_WIN_SPIN, GlobalStatsConstants.SPINS);
                yield return StartCoroutine(ShowWins(wins, win));
            }
            tournamentGame.UpdatePointsInTournament();

            CheckSpecialGame();
            if (CountSymbol('G') >= 3 && gm.BonusGamePrefab != null)
            {
                gm.BunusGameCalledByBoost = boost != BoostType.none;
                ShowBonusGame();
            }
            else if (win > 0 && !autoSpin)
            {
                riskableWin = win;
                riskButton.enabled = true;
            }

            spinning = false;
            if (boost != BoostType.none)
            {
                tournamentGame.StopBoost(boost);
            }
            if (autoSpin)
            {
                autoSpinRounds--;
                infoPanel.spinButton.SetRemaingTextMesh(autoSpinRounds);
                if (autoSpinRounds <= 0)
                {
                    SetAutoSpin(false, true);
                }
                else
                {
                    StartCoroutine(NextAutoSpin());
                }
            }
        }

        /// <summary>
        /// Shows the paying lines one after another, counting the win up on the line highlight
        /// while the credits count up to the chips already paid.
        /// </summary>
        private IEnumerator ShowWins(List<WinInfo> wins, int win)
        {
            int shown = 0;
            int multiplier = SpecialGameMultiplier();
            RefreshCreditsInfo(win);
            foreach (WinInfo wi in wins)
            {
                int lineWin = Mathf.Min((int)wi.winValue * multiplier, win - shown);
                winLinesSounds.Play(wi.isWild);
                lineWinHighlight.Animate(lineWin, shown, null);
                yield return new WaitForSeconds(WinHighlightTime);
                shown += lineWin;
                RefreshCreditsInfo(win - shown);
                SetActualWinText(shown);
            }
            RefreshCreditsInfo(0);
            SetActualWinText(win);
        }

        /// <summary>
        /// Waits out a bonus game, the risk game and windows that keep auto-spin going; any other
        /// window stops it.
        /// </summary>
        private IEnumerator NextAutoSpin()
        {
            yield return new WaitForSeconds(0.3f);
            while (bonusGameRunning || riskGame.gameObject.activeSelf || windows.WindowOpened() || tournamentGame.WannaDisableSpinButton)
            {
                if (windows.WindowOpened() && !windowPaused && !bonusGameRunning)
                {
                    SetAutoSpin(false, true);
                }
                if (!autoSpin)
                {
                    yield break;
                }
                yield return null;
            }
            if (autoSpin)
            {
                TrySpin();
            }
        }

        public void SetAutoSpin(bool on, bool resetRounds)
        {
            autoSpin = on;
            if (!on && resetRounds)
            {
                autoSpinRounds = 0;
            }
            infoPanel.spinButton.SetRemaingTextMesh(autoSpinRounds);
            if (on)
            {
                riskableWin = 0;
                riskButton.enabled = false;
                if (!spinning)
                {
                    TrySpin();
                }
            }
        }
        #endregion

        #region Special game
        /// <summary>
        /// A running mega win doubles the spin; on a multiply machine each M on the reels adds one
        /// more time the win.
        /// </summary>
        private int SpecialGameMultiplier()
        {
            if (specialItems.Count == 0)
            {
                return 1;
            }
            if (megaWinRunning)
            {
                return 2;
            }
            if (gm.machineInfo.specialGameType == SpecialGameType.multiply)
            {
                return 1 + CountSymbol('M');
            }
            return 1;
        }

        /// <summary>
        /// A mega win starts on 3 M in one spin (megaWin) or on 5 M gathered over spins
        /// (megaWinProgress), and lasts the mega-win time.
        /// </summary>
        private void CheckSpecialGame()
        {
            if (specialItems.Count == 0 || megaWinRunning || !gm.machineInfo.SpecialGameIsMegaWin)
            {
                return;
            }
            int count = CountSymbol('M');
            specialProgress = gm.machineInfo.specialGameType == SpecialGameType.megaWinProgress ? specialProgress + count : count;
            if (specialProgress >= (gm.machineInfo.specialGameType == SpecialGameType.megaWin ? 3 : specialProgressNeeded))
            {
                specialProgress = 0;
                megaWinRunning = true;
                gm.globalStats.IncStat(GlobalStatsConstants.SPECIAL_GAME_MEGAWIN);
                windows.ShowWindow(WindowType.megaWin, null);
                stopWatch.Start(OnMegaWinEnd);
            }
        }

        private void OnMegaWinEnd()
        {
            megaWinRunning = false;
        }
        #endregion

        #region Credits and wins
        /// <summary>
        /// The credits show the chips less what is still to be counted up.
        /// </summary>
        public void RefreshCreditsInfo(int notShown)
        {
            creditsText.text = Utils.GetNumber(gm.ActualChips - notShown);
        }

        public void SetActualWinText(int val)
        {
            winText.text = Utils.GetNumber(val);
        }

        /// <summary>
        /// Adds to the chips; toActualWin also adds it to the shown win.
        /// </summary>
        public void AddCredits(int credits, bool toActualWin = false)
        {
            gm.IncActualChips(credits);
            if (toActualWin)
            {
                gm.ActualWin = gm.ActualWin + credits;
                SpinWin += credits;
                SetActualWinText(gm.ActualWin);
            }
            RefreshCreditsInfo(0);
            if (credits != 0)
            {
                tournamentGame.UpdatePointsInTournament();
            }
        }

        public void WannaHideNeedCoins()
        {
            needChipsBubble.WannaHide();
        }

        public void EnableButtons(bool en)
        {
            infoPanel.spinButton.Enable(en && !tournamentGame.WannaDisableSpinButton);
            infoPanel.plusButton.EnableButton(en && gm.ActualBet != gm.ActualMaxBet);
            infoPanel.minusButton.EnableButton(en);
            riskButton.enabled = en && riskableWin > 0;
        }
        #endregion

        #region Risk and bonus games
        /// <summary>
        /// The risk button: the last spin's win leaves the chips and goes to the risk game.
        /// </summary>
        private void RiskSpinWin()
        {
            if (riskableWin <= 0 || spinning)
            {
                return;
            }
            int val = riskableWin;
            gm.IncActualChips(-val);
            gm.ActualWin = 0;
            RefreshCreditsInfo(0);
            StartRiskGame(val);
        }

        public void StartRiskGame(int val)
        {
            SetAutoSpin(false, true);
            riskableWin = 0;
            EnableButtons(false);
            riskGame.StartGame(val);
        }

        /// <summary>
        /// The risk game has closed; whatever it left is paid.
        /// </summary>
        public void OnRiskGameEnd(int startWin, int currentWin)
        {
            gm.lastSpinWin = currentWin;
            AddCredits(currentWin, true);
            if (currentWin == 0)
            {
                tournamentGame.UpdatePointsInTournament();
            }
            EnableButtons(true);
        }

        private void ShowBonusGame()
        {
            bonusGameRunning = true;
            needChipsBubble.Hide(0.3f);
            windows.ShowWindow(WindowType.bonusGame, null);
        }

        /// <summary>
        /// The rewarded video's bonus game, played for the current bet.
        /// </summary>
        public void ShowBonusGameFromAd()
        {
            if (gm.BonusGamePrefab == null)
            {
                return;
            }
            SetAutoSpin(false, true);
            gm.lastSpinBet = gm.ActualBet;
            gm.BunusGameCalledByBoost = true;
            ShowBonusGame();
        }

        public void OnBonusGameEnd()
        {
            bonusGameRunning = false;
            EnableButtons(true);
        }
        #endregion

        #region Boosts and windows
        /// <summary>
        /// Freeze stops the machine until it ends; crazyWild, multiWilds and slot play one free
        /// spin of their own, after which the boost is stopped.
        /// </summary>
        public void OnApplyBoost(BoostType bt)
        {
            switch (bt)
            {
                case BoostType.freeze:
                    SetAutoSpin(false, true);
                    EnableButtons(false);
                    break;
                case BoostType.crazyWild:
                case BoostType.multiWilds:
                case BoostType.slot:
                    EnableButtons(false);
                    StartCoroutine(BoostSpin(bt));
                    break;
            }
        }

        private IEnumerator BoostSpin(BoostType bt)
        {
            while (spinning || bonusGameRunning || riskGame.gameObject.activeSelf || windows.WindowOpened())
            {
                yield return null;
            }
            StartCoroutine(Spin(bt));
        }

        public void OnStopBoost(BoostType bt)
        {
            EnableButtons(!windows.WindowOpened() && !riskGame.gameObject.activeSelf);
        }

        /// <summary>
        /// A window that keeps auto-spin going has started to show: auto-spin waits for it.
        /// </summary>
        public void OnShowWindowStart()
        {
            windowPaused = true;
        }

        public void OnHideWindowEnd()
        {
            windowPaused = false;
        }
        #endregion

        public override void OnDestroy()
        {
            if (!GameManager.IsNull && gm.machine == this)
            {
                gm.machine = null;
            }
            base.OnDestroy();
            OnSceneVisibleEvent = null;
            infoPanel = null;
            windows = null;
            tournamentGame = null;
            riskGame = null;
            slots.Clear();
        }
    }
}
