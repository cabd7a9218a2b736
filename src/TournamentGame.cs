/*
 * Runs the client side of a timed tournament on a slot machine. It polls the server for the
 * player's standing, lays the players around them onto a fixed row of tiles, counts the remaining
 * time down and, at the end, sends the last points and waits for the result before sending the
 * player home. Server replies arrive through TCPConnection events subscribed in OnEnable, and
 * OnSceneVisibleEvent starts the polling and countdown coroutines. Boosts on this player live in
 * appliedBoosts, go to the server with every points update, and drive the spin button and the
 * freeze and sucker effects. In a tutorial game a TutorialTournament produces the standings
 * locally instead of the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Libs;
using SolvoTix;
using CielaSpike;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using tk2d;

namespace TELRELOR {
    public partial class TournamentGame : MonoBehaviourGM {
        [Space(10)]
        public GameController gameController;
        public Machine machine;
        public Windows windows;
        [Space(10)]
        public AlphaHelper infoWindow;
        public BoostMenu boostMenu;
        public Window winTable;
        [Space(10)]
        public Highlight timeLeftHighlight;
        [Space(10)]
        public CoinsEffect chipsEffect;
        public GameObject chipsValue;
        [Space(10)]
        public tk2dTextMesh timerText;
        public tk2dTextMesh timeAlert;
        public AlphaHelper bonusGameClocks;
        public tk2dTextMesh bonusGameClocksText;
        public Highlight bonusGameClocksTextHighlight;
        /// <summary>
        /// Set in Start when the machine defines a clock position other than Vector3.zero; ShowTime
        /// reads it before showing the clock over a bonus game window.
        /// </summary>
        private bool wannaShowBonusGameClocks = false;
        /// <summary>
        /// Keeps BonusGameClocksHighlightStart from restarting the effect until BonusGameClocksHide
        /// clears it.
        /// </summary>
        private bool bonusGameClocksTextHighlightStarted = false;

        [Header("Boosts")]
        public BoostFreezeEffect boostFreeze;
        public BoostFreezeBall freezeBall;
        public BoostFreezeBall freezeBall2;
        public GameObject snowBurst;
        public GameObject snowBurst2;
        public Sucker sucker;
        public AudioClip suckerSound;

        /// <summary>
        /// Tiles in display order, top to bottom; a standing refresh writes row i into players[i],
        /// and GetPlayer searches them by UserId.
        /// </summary>
        public List<TournamentPlayer> players = new List<TournamentPlayer>();
        /// <summary>
        /// Interval of the position polling, and also of HitForResults after the game ends.
        /// </summary>
        float secondsBetweenHits = 5f;
        /// <summary>
        /// True until the first accepted standing. RefreshTime waits on it outside the tutorial,
        /// and OnTournamentGetPosition runs CheckBoosts once when it clears.
        /// </summary>
        bool firstTime = true;

        /// <summary>
        /// Boosts active on this player; sent in both server formats with each points update and
        /// copied into the player's own row of each standing.
        /// </summary>
        BoostsCombination appliedBoosts = new BoostsCombination();
        /// <summary>
        /// Guids of sucker attacks already applied, so ApplySucker ignores an attack that arrives a
        /// second time.
        /// </summary>
        HashSet<string> appliedAttackBoosts = new HashSet<string>();


        public event Action<BoostType> OnStartBoostEvent;
        public event Action<BoostType> OnEndBoostEvent;


        /// <summary>
        /// Looked up on every access by gm.UserId; null while no tile carries the user's id.
        /// </summary>
        public TournamentPlayer mePlayer {
            get { return GetPlayer(gm.UserId); }
        }


        TutorialTournament tutorialTournament;
        bool wannaDisableSpinButton = false;

        /// <summary>
        /// Reads true while the flag is set or a freeze is active; the setter writes only the flag,
        /// so a freeze keeps the button disabled whatever is set here.
        /// </summary>
        public bool WannaDisableSpinButton {
            get {
                return wannaDisableSpinButton || BoostActive(BoostType.freeze);
            }
            set {
                wannaDisableSpinButton = value;
            }
        }

        bool gameStarted = false;
        /// <summary>
        /// gameDone turns on in TournamentEnd. doneOnServer turns on when a standing reports no
        /// time left; it ends the countdown and lets HitForResults ask for the result.
        /// </summary>
        bool gameDone = false;
        bool doneOnServer = false;

        public bool TournamentDone {
            get { return gameDone; }
        }

        int remainingSeconds = 0;
        public int RemainingSeconds {
            get { return remainingSeconds; }
        }

        public BoostsCombination AppliedBoosts {
            get { return appliedBoosts; }
        }

        /// <summary>
        /// Turned on when a position request comes back with error 16; together with doneOnServer
        /// it gates HitForResults.
        /// </summary>
        public bool CanHitForResults { get; private set; }
        /// <summary>
        /// Users count from the last accepted standing; a rise from under 2 to over 1 triggers
        /// CheckBoosts.
        /// </summary>
        public ObscuredInt UsersCount { get; private set; }

        TCPConnection tcp;


        /// <summary>
        /// Asserts the references, hides the timer and the alert until ShowTime brings them up, and
        /// parses the stored boost values.
        /// </summary>
        void Awake() {
            Assert.IsAssigned(gameController);
            Assert.IsAssigned(machine);
            Assert.IsAssigned(windows);

            Assert.IsAssigned(infoWindow);
            Assert.IsAssigned(boostMenu);
            Assert.IsAssigned(winTable);

            Assert.IsAssigned(timeLeftHighlight);
            
            Assert.IsAssigned(chipsEffect);
            Assert.IsAssigned(chipsValue);
            
            Assert.IsAssigned(timerText);
            timerText.SetAlpha(0f);
            timerText.Deactivate();
            
            Assert.IsAssigned(bonusGameClocks);
            Assert.IsAssigned(bonusGameClocksText);
            Assert.IsAssigned(bonusGameClocksTextHighlight);

            Assert.IsAssigned(timeAlert);
            timeAlert.SetAlpha(0f);
            timeAlert.Deactivate();
            
            Assert.IsAssigned(boostFreeze);
            Assert.IsAssigned(freezeBall);
            Assert.IsAssigned(freezeBall2);
            Assert.IsAssigned(snowBurst);
            Assert.IsAssigned(snowBurst2);
            Assert.IsAssigned(sucker);
            sucker.Visible = false;

            // Has to be set here because Unity calls OnEnable right after Awake, and OnEnable
            // subscribes to this connection's events.
            tcp = CSingleton<TCPConnection>.Instance;
            CanHitForResults = false;
            UsersCount = 0;

            gm.boosts.ParseBoosts2(gm.ActualBoostsValues);
        }

        void Start() {
            // Sends the opening points update with the changeBoost flag.
            UpdatePointsInTournament(false, true);

            // Vector3.zero means the machine has no clock position, and then the bonus game clock
            // is never shown.
            wannaShowBonusGameClocks = gm.machine.TournamentClockPos != Vector3.zero;
            if (wannaShowBonusGameClocks)
                bonusGameClocks.transform.localPosition = new Vector3(gm.machine.TournamentClockPos.x - Utils.GetMachineCameraOffsetX(), gm.machine.TournamentClockPos.y, gm.machine.TournamentClockPos.z);
        }

        /// <summary>
        /// Only the tutorial freeze countdown and targeting run per frame; outside the tutorial
        /// TutorialFreeze does nothing.
        /// </summary>
        void Update() {
            TutorialFreeze();
        }

        void OnEnable() {
            // Each handler added here is removed in OnDisable, so a disabled object receives no
            // server replies.
            machine.OnSceneVisibleEvent += OnSceneVisibleEvent;
            tcp.OnGetPosition += OnTournamentGetPosition;
            tcp.OnUpdatePoints += OnUpdatePoints;
            tcp.OnBoostItem += OnBoostItem;
            tcp.OnUserInfo += OnGetUserInfo;
            tcp.OnGetAction += OnGetAction;
            tcp.OnReconnected += OnReconnected;

            // Any LeanTween event 0 dispatched to this game object triggers a points update
            // through UpdatePointstCallback.
            LeanTween.addListener(this.gameObject, 0, UpdatePointstCallback);
        }

        void OnDisable() {
            machine.OnSceneVisibleEvent -= OnSceneVisibleEvent;
            tcp.OnGetPosition -= OnTournamentGetPosition;
            tcp.OnUpdatePoints -= OnUpdatePoints;
            tcp.OnBoostItem -= OnBoostItem;
            tcp.OnUserInfo -= OnGetUserInfo;
            tcp.OnGetAction -= OnGetAction;
            tcp.OnReconnected -= OnReconnected;

            LeanTween.removeListener(this.gameObject, 0, UpdatePointstCallback);
        }

        /// <summary>
        /// Handler for LeanTween event 0; sends a points update with default arguments.
        /// </summary>
        void UpdatePointstCallback(LTEvent ev) {
            UpdatePointsInTournament();
        }

        /// <summary>
        /// Runs when the machine scene becomes visible: user info outside the tutorial, one
        /// position request at once, then polling and the countdown.
        /// </summary>
        void OnSceneVisibleEvent() {
            if (!GameManagerStatics.tutorialGame) tcp.UserInfoHit();
            tcp.GetPositionHit();
            // Has to start before RefreshTime: StartCoroutine runs the body up to its first yield,
            // so in the tutorial PrepareTutorialGame sets remainingSeconds before RefreshTime
            // reads it.
            StartCoroutine(TournamentPositionHits());
            StartCoroutine(RefreshTime());
        }

        public void CheckBoosts() {
            boostMenu.CheckBoosts();
        }

        public bool BoostActive(BoostType bt) {
            return appliedBoosts.IsBoostOn(bt);
        }

        /// <summary>
        /// Matches the Action&lt;int&gt; that ShowSuckerEffect calls at its end; the number is
        /// ignored and a plain points update is sent.
        /// </summary>
        void UpdatePoints(int p) {
            UpdatePointsInTournament();
        }

        /// <summary>
        /// Reports the player's chips and boosts to the server. hitParameters are appended as key
        /// and value pairs, for example "boostGuid", guid from ApplySucker, and changeBoost adds
        /// "changeBoost", "1". clearOnUpdateEvent unsubscribes OnUpdatePoints before the report. In
        /// the tutorial nothing is sent; the local standings are refreshed instead, while more than
        /// tutorialLastHitsTime seconds remain.
        /// </summary>
        public void UpdatePointsInTournament(bool clearOnUpdateEvent = false, bool changeBoost = false, params string[] hitParameters) {
            // While the daily bonus is loading a bonus game, no update is made, in either mode.
            if (GameManagerStatics.dailyBonusLoadBonusGame)
                return;

            if (GameManagerStatics.tutorialGame) {
                if (remainingSeconds > tutorialLastHitsTime)
                    TutorialPositionHits();
            } else {
                if (clearOnUpdateEvent)
                    tcp.OnUpdatePoints -= OnUpdatePoints;
                // Without a tournament id nothing is sent and SpinWin stays as it was.
                if (string.IsNullOrEmpty(GameManagerStatics.tournamentId))
                    return;

                machine.SpinWin = 0f;

                // Flat list of alternating keys and values; points are the current chips, and the
                // boosts go in both of the server's formats.
                List<string> par = new List<string>() {
                    "uid", gm.UserId,
                    "tournamentId", GameManagerStatics.tournamentId,
                    "casinoId", gm.LastOpenedCasinoId.ToString(),
                    "points", gm.ActualChips.ToString(),
                    "boost", appliedBoosts.GetStringForServerVersion1(),
                    "bl", appliedBoosts.GetStringForServer()
                };

                par.AddRange(hitParameters);
                if (changeBoost) {
                    par.Add("changeBoost");
                    par.Add("1");
                }

                tcp.Hit("updatePoints", false, par.ToArray());
            }
        }
        /// <summary>
        /// In the tutorial, standings stop being regenerated once 2 or fewer seconds remain.
        /// </summary>
        float tutorialLastHitsTime = 2f;
        float timeToShowTutorial = 20f;

        /// <summary>
        /// In the tutorial it sets up the bots and refreshes the local standings every interval
        /// until 2 seconds remain. Otherwise it waits 3 seconds and then requests the position
        /// every interval without end; only StopAllCoroutines, on error 16, stops it.
        /// </summary>
        IEnumerator TournamentPositionHits() {
            if (GameManagerStatics.tutorialGame) {
                PrepareTutorialGame();
                while (remainingSeconds > tutorialLastHitsTime) {
                    TutorialPositionHits();
                    yield return new WaitForSeconds(secondsBetweenHits);
                }
            } else {

                yield return new WaitForSeconds(3f);

                while (true) {
                    tcp.GetPositionHit();
                    yield return new WaitForSeconds(secondsBetweenHits);
                }
            }
        }

        /// <summary>
        /// New bot simulation, with the clock set to the full tutorial length.
        /// </summary>
        void PrepareTutorialGame() {
            tutorialTournament = new TutorialTournament();
            remainingSeconds = (int)ConfigGame.tutorialTournamentLength;
        }


        /// <summary>
        /// The last tutorial standings; null until TutorialPositionHits first runs.
        /// </summary>
        public List<XMLResultTournamentUserInfo> GetBotsInfo() {
            return botsInfo;
        }

        /// <summary>
        /// User ids in tile order, including the ids of tiles that no standing has filled.
        /// </summary>
        public List<string> IdsInOrder() {
            List<string> ids = new List<string>();
            foreach (var player in players) {
                ids.Add(player.UserId);
            }
            return ids;
        }

        /// <summary>
        /// Needs a tile that carries the user's id, since mePlayer is dereferenced.
        /// </summary>
        public string GetMyPlayerId() {
            return mePlayer.UserId;
        }

        List<XMLResultTournamentUserInfo> botsInfo;
        /// <summary>
        /// Tutorial freeze state. tutorialFreeze is on from ShowFreezeFxFromMe until a refresh sees
        /// the time run out. The actual length counts down from 12 seconds, and the bot's emote is
        /// shown once, at 12 - 2.2 = 9.8 seconds left.
        /// </summary>
        bool tutorialFreeze = false;
        string tutorialFreezeId = string.Empty;
        float tutorialFreezeActualLength = 12f;
        int tutorialFreezeLength = 12;
        bool tutorialFreezeEmoteShowed = false;
        /// <summary>
        /// Counts the tutorial freeze down by frame time and, every fifth frame, chooses where the
        /// player's freeze aims. The countdown stops just below zero; the freeze itself ends only
        /// in the next TutorialPositionHits.
        /// </summary>
        private void TutorialFreeze() {
            if (GameManagerStatics.tutorialGame) {
                if (tutorialFreeze)
                    if (tutorialFreezeActualLength > 0) {
                        tutorialFreezeActualLength -= Time.deltaTime;
                        // Once 9.8 seconds or fewer are left, the bot's frozen emote is turned on
                        // and the tiles are refreshed at once instead of waiting for the next
                        // interval.
                        if (!tutorialFreezeEmoteShowed && tutorialFreezeActualLength <= tutorialFreezeLength - 2.2f) {
                            tutorialTournament.botFrozenEmote = true;
                            tutorialFreezeEmoteShowed = true;
                            TutorialPositionHits();
                        }
                    }

                // Target choice by 1-based position: first aims at players[1], last at
                // players[Count - 2], any other at the tile just above, players[position - 2].
                // With 6 tiles and the player 4th, that is players[2], the 3rd place.
                if ((Time.frameCount % 5 == 0) && remainingSeconds > tutorialLastHitsTime && mePlayer != null) {
                    if (mePlayer.GetTutorialPlayerPositionInMatch() == 1) {
                        gm.targetForFreezePosition = players[1].GetTutorialPlayerItemPosition();
                    } else if (mePlayer.GetTutorialPlayerPositionInMatch() == players.Count) {
                        gm.targetForFreezePosition = players[players.Count - 2].GetTutorialPlayerItemPosition();
                    } else {
                        gm.targetForFreezePosition = players[mePlayer.GetTutorialPlayerPositionInMatch() - 2].GetTutorialPlayerItemPosition();
                    }
                }
            }
        }

        /// <summary>
        /// Before the tiles are reassigned, the smiles and boosts shown are saved by user id, so a
        /// bot that moves to another tile keeps its emote and boost bubble.
        /// </summary>
        private void TutorialPositionHits() {
            //schovani pouzitych emoji a boostu
            Dictionary<string, int> smilesIds = new Dictionary<string, int>();
            Dictionary<string, BoostsCombination> boostsLists = new Dictionary<string, BoostsCombination>();

            foreach (var player in players) {
                if (player.UserId == null) continue;

                if (player.SmileysShown > 0)
                    smilesIds.Add(player.UserId, player.SmileysShown);
                if (player.BoostsShown.AnythingOn())
                    boostsLists.Add(player.UserId, player.BoostsShown);
            }

            // Each tile p takes standings[p], so the tutorial standings need at least as many
            // entries as there are tiles.
            List<XMLResultTournamentUserInfo> standings = tutorialTournament.UpdatePlayers(remainingSeconds);
            botsInfo = standings;

            if (tutorialFreeze) {
                // The frozen emote turns off at 12 / 3 * 1.7 = 6.8 seconds left.
                if (tutorialFreezeActualLength <= tutorialFreezeLength / 3f * 1.7f)
                    tutorialTournament.botFrozenEmote = false;

                if (tutorialFreezeActualLength <= 0) {
                    tutorialFreeze = false;
                    tutorialTournament.idFrozenBot = string.Empty;
                }

                // The bot under the player's freeze gets the freeze boost in its standing on every
                // refresh while the freeze lasts.
                foreach (var item in standings) {
                    if (item.UserId.Equals(tutorialFreezeId))
                        item.AppliedBoosts.SetBoost(BoostType.freeze, true);
                }
            }

            int botsCount = tutorialTournament.bots.Length;
            var bots = tutorialTournament.bots;

            for (int p = 0; p < players.Count; p++) {
                int smileyShown = 0; BoostsCombination boostsShown = null;
                // When another player moves onto this tile, that player's saved smiles and boosts
                // go with it and the tile's old bubble is hidden; when the same player stays, 0
                // and null are passed.
                if (standings[p].UserId != players[p].UserId) {
                    smileyShown = !smilesIds.ContainsKey(standings[p].UserId) ? 0 : smilesIds[standings[p].UserId];
                    if (boostsLists.ContainsKey(standings[p].UserId))
                        boostsShown = boostsLists[standings[p].UserId];

                    players[p].HideBubble();
                }
                players[p].Refresh(standings[p], p + 1, smileyShown, boostsShown);

                // Bots are matched to rows by name. The second smile is checked against
                // SmileysShown after the first ShowSmile call has had its effect.
                for (int i = 0; i < botsCount; i++) {
                    if (string.Equals(standings[p].Name, bots[i].name)) {
                        if (bots[i].firstSmileID != null)
                            if (players[p].SmileysShown == 0) {
                                players[p].ShowSmile((int)bots[i].firstSmileID);
                            }
                        if (bots[i].secondSmileID != null)
                            if (players[p].SmileysShown == 0)
                                players[p].ShowSmile((int)bots[i].secondSmileID);
                    }
                }
            }
        }

        /// <summary>
        /// A reply with SuckerFromUid set and SuckerChips other than -1 carries the result of the
        /// player's own sucker: the animation runs from the player to the one drained, and the
        /// chips go to the machine's credits when it ends.
        /// </summary>
        private void OnUpdatePoints(XMLResultTournamentUpdatePoints res) {
            if (res.SuckerFromUid != null && res.SuckerChips != -1) {
                TournamentPlayer fromPlayer = GetPlayer(res.SuckerFromUid);
                Debug.Log("#### OnUpdatePoints: " + res.SuckerFromUid + ", chips: " + res.SuckerChips + ", " + (fromPlayer != null ? fromPlayer.nameText.text : string.Empty));
                ShowSuckerEffect(mePlayer, fromPlayer, (int)res.SuckerChips, AddCreditsAfterSucker);
            }
        }

        void AddCreditsAfterSucker(int cr) {
            machine.AddCredits(cr);
        }

        public void ShowMySmilesTutorial(int indexOfSmile) {
            mePlayer.ShowSmile(indexOfSmile);
        }

        /// <summary>
        /// Smile sent by another player; ignored for another tournament or for a sender who is not
        /// on a tile.
        /// </summary>
        private void OnGetAction(XMLResultTournamentGetAction act) {
            if (act == null) return;
            if (act.TournamentId != GameManagerStatics.tournamentId)
                return;

            TournamentPlayer p = GetPlayer(act.FromUid);
            if (p == null)
                return;

            p.ShowSmile((int)act.Value);
        }

        /// <summary>
        /// Applies one server standing. Error 16 ends polling; a standing for another tournament is
        /// dropped; no time left only marks the game done on the server. Otherwise it fills six
        /// rows around the player and refreshes the tiles and the remaining time.
        /// </summary>
        private void OnTournamentGetPosition(XMLResultTournamentUserPosition posInfo) {
            if (posInfo == null) return;
            if (posInfo.Error > 0 && posInfo.Error == 16) {
                // StopAllCoroutines also stops RefreshTime. With time still left the player is
                // sent home at once; at zero the result is left to HitForResults, which
                // CanHitForResults now lets through.
                tcp.OnGetPosition -= OnTournamentGetPosition;
                StopAllCoroutines();
                tcp.SetSendHeartbeats(true);
                CanHitForResults = true;
                if (remainingSeconds > 0)
                    gameController.GoHome();
                return;
            }

            // A standing without a tournament id is accepted.
            if (posInfo.TournamentId != null && posInfo.TournamentId != GameManagerStatics.tournamentId)
                return;

            // Tiles and time are left as they are; RefreshTime's loop sees the flag on its next
            // check and runs TournamentEnd.
            if (posInfo.Remaining <= 0) {
                doneOnServer = true;
                return;
            }

            if (firstTime) {
                firstTime = false;
                CheckBoosts();
            }

            // Runs CheckBoosts again when the tournament grows from fewer than two users to more
            // than one.
            bool wasNotStarted = UsersCount < 2 && posInfo.UsersCount > 1;
            UsersCount = posInfo.UsersCount;
            if (wasNotStarted)
                CheckBoosts();

            // Tile state saved by user id, so that when players shift between tiles their smiles,
            // boosts and sucker marks shift with them. Only the first tile found for an id is
            // recorded for the sucker.
            Dictionary<string, int> smilesAtId = new Dictionary<string, int>();
            Dictionary<string, BoostsCombination> boostsAtId = new Dictionary<string, BoostsCombination>();
            Dictionary<string, bool> suckerVisibleAtId = new Dictionary<string, bool>();
            Dictionary<string, bool> suckerRunning = new Dictionary<string, bool>();

            foreach (var player in players) {
                if (string.IsNullOrEmpty(player.UserId)) continue;
                if (player.SmileysShown > 0)
                    smilesAtId.Add(player.UserId, player.SmileysShown);
                if (player.BoostsShown.AnythingOn())
                    boostsAtId.Add(player.UserId, player.BoostsShown);
                if (!suckerVisibleAtId.ContainsKey(player.UserId)) {
                    suckerVisibleAtId.Add(player.UserId, player.sucker.Visible);
                    suckerRunning.Add(player.UserId, player.sucker.Running);
                }
            }

            gm.actualPosition = (int)posInfo.Position;

            List<XMLResultTournamentUserInfo> rows = new List<XMLResultTournamentUserInfo>();

            // Rows above are capped at 3 when more than 2 players are below, at 5 when none are,
            // and at 4 otherwise, and the rows below fill up to six. With 10 above and 5 below: 3,
            // the player, 2. With 10 above and 1 below: 4, the player, 1. With 1 above and 5
            // below: 1, the player, 4.
            int itemsUp = posInfo.usersUp.Count;
            int itemsDown = posInfo.usersDown.Count;

            int actual = (int)posInfo.Position;

            int downItemsToTake = 4;
            if (itemsDown <= 0) downItemsToTake = 5;
            if (itemsDown > 2) downItemsToTake = 3;

            int aboveCount = Mathf.Min(downItemsToTake, itemsUp);
            // Takes the last aboveCount entries of usersUp.
            for (int i = itemsUp - aboveCount; i < itemsUp; i++) {
                rows.Add(posInfo.usersUp[i]);
            }

            // The player's own row is built locally from current chips and boosts, with chips cut
            // to int, and not taken from the server lists.
            XMLResultTournamentUserInfo meInfo = new XMLResultTournamentUserInfo((string)gm.UserId, (string)gm.PlayerName, (int)(long)gm.ActualChips, null);
            meInfo.AppliedBoosts.Set(appliedBoosts);
            rows.Add(meInfo);

            int itemsLeft = 6 - rows.Count;
            int belowCount = Mathf.Min(itemsLeft, itemsDown);
            for (int i = 0; i < belowCount; i++) {
                rows.Add(posInfo.usersDown[i]);
            }

            // Rank of the first row: position 7 with 4 rows above gives ranks 3 to 8.
            int rank = actual - aboveCount;
            for (int i = 0; i < players.Count; i++, rank++) {
                // Tiles beyond the rows built are left untouched.
                if (i > rows.Count - 1) continue;

                int smileyShown = 0; BoostsCombination boostsShown = null; bool suckerVisible = players[i].sucker.Visible;

                // On a change of player, the sucker mark is hidden if this tile's sucker is
                // running, if the incoming player had no tile before, or if that player's sucker
                // was running; otherwise it keeps the player's previous visibility. An unchanged
                // tile keeps its current mark.
                if (rows[i].UserId != players[i].UserId) {
                    smileyShown = !smilesAtId.ContainsKey(rows[i].UserId) ? 0 : smilesAtId[rows[i].UserId];
                    if (boostsAtId.ContainsKey(rows[i].UserId))
                        boostsShown = boostsAtId[rows[i].UserId];

                    if (players[i].sucker.Running)
                        suckerVisible = false;
                    else if (!suckerVisibleAtId.ContainsKey(rows[i].UserId)) {
                        suckerVisible = false;
                    } else if (suckerRunning.ContainsKey(rows[i].UserId) && suckerRunning[rows[i].UserId]) {
                        suckerVisible = false;
                    } else {
                        suckerVisible = suckerVisibleAtId[rows[i].UserId];
                    }

                    players[i].HideBubble();
                }
                players[i].Refresh(rows[i], rank, smileyShown, boostsShown, suckerVisible);
            }
            Exts.ClearItems(rows);

            // The server's time replaces the local countdown at every standing, and RefreshTime
            // goes on counting down from it.
            remainingSeconds = (int)posInfo.Remaining;

            RefreshPlayersBackgrounds();
        }

        /// <summary>
        /// True only when the player's score is strictly above every other tile's; a tie counts as
        /// not winning. Needs mePlayer.
        /// </summary>
        public bool AmIWinningBotTournament() {
            bool winning = true;
            for (int i = 0; i < players.Count; i++) {
                if (!mePlayer.UserId.Equals(players[i].UserId))
                    if (mePlayer.GetScoreOfPlayer() <= players[i].GetScoreOfPlayer())
                        winning = false;
            }
            return winning;
        }

        void RefreshPlayersBackgrounds() {
            for (int i = 0; i < players.Count; i++) {
                players[i].RefreshBGSprite();
            }
        }

        void OnBoostItem(XMLResultTournamentBoostItem bi) {
            if (bi == null) return;
            if (bi.TournamentId != GameManagerStatics.tournamentId)
                return;
        }

        /// <summary>
        /// Refreshes the boost inventory and casino data from the user info, which HitForResults
        /// also requests after the game.
        /// </summary>
        void OnGetUserInfo(XMLResultUserInfo ui) {
            if (ui == null) return;
            gm.boosts.ParseBoosts2(ui.Boosts2);
            gm.boosts.ParseCasinoData(ui.CasinoData);
        }

        public void ClearAppliedBoosts() {
            appliedBoosts.Clear();
        }

        /// <summary>
        /// Returns false for a guid already applied, and then takes no chips. Otherwise it takes
        /// the chips, reports the guid, and animates the loss from the attacker's tile with a
        /// negative amount, sending one more points update when the animation ends.
        /// </summary>
        bool ApplySucker(string fromId, float value, string guid) {
            if (appliedAttackBoosts.Contains(guid)) return false;
            int howMany = (int)value;
            gm.IncActualChips(-howMany);
            machine.RefreshCreditsInfo(0);
            appliedAttackBoosts.Add(guid);
            Debug.Log("#### ApplySucker: " + guid + ", chips: " + howMany);
            UpdatePointsInTournament(false, true, "boostGuid", guid);
            if (!string.IsNullOrEmpty(fromId)) {
                TournamentPlayer p = mePlayer;
                TournamentPlayer fromPlayer = GetPlayer(fromId);
                ShowSuckerEffect(fromPlayer, p, -howMany, UpdatePoints);
            }
            return true;
        }

        /// <summary>
        /// Marks the boost on the player and shows it on their tile, plays its effect, and shows it
        /// on the sender's tile for a freeze or a new sucker. Then the spin button rule is applied,
        /// the machine is told, the server gets an update with changeBoost, the boost menu is
        /// checked, and listeners and analytics are notified. A repeated sucker guid still goes
        /// through every step except the chips and the sender's bubble.
        /// </summary>
        public void ApplyBoostItem(BoostType bt, string fromId, float value, string guid) {
            appliedBoosts.SetBoost(bt, true);
            mePlayer.SetAppliedBoost(appliedBoosts);
            bool doMeRefresh = false;
            switch (bt) {
                case BoostType.freeze:
                    boostFreeze.Apply(value);
                    ShowFreezeFx(fromId);
                    doMeRefresh = true;
                break;
                case BoostType.sucker:
                    if (ApplySucker(fromId, value, guid))
                        doMeRefresh = true;
                break;
            }

            if (doMeRefresh) {
                var p = GetPlayer(fromId);
                if (p != null) {
                    p.RefreshBoostBubble(new BoostsCombination(bt));
                }
            }

            CheckDisableSpinButton(bt, false);

            machine.OnApplyBoost(bt);
			UpdatePointsInTournament(false, true);
			CheckBoosts();
            if (OnStartBoostEvent != null)
                OnStartBoostEvent(bt);

            Utils.GoogleAnalyticsEvent("UseBoost", bt.ToString(), gm.actualPosition.ToString());
        }

        /// <summary>
        /// enableWanted clears the flag for any boost type; otherwise only crazyWild, multiWilds
        /// and slot set it. A freeze is handled by WannaDisableSpinButton's getter, and any other
        /// type leaves the flag as it was.
        /// </summary>
        void CheckDisableSpinButton(BoostType bt, bool enableWanted) {
            if (enableWanted) {
                wannaDisableSpinButton = false;
                return;
            }

            if (bt == BoostType.crazyWild || bt == BoostType.multiWilds || bt == BoostType.slot)
                wannaDisableSpinButton = true;
        }

        /// <summary>
        /// After a reconnect the standing and the shop are requested again.
        /// </summary>
        void OnReconnected() {
            tcp.GetPositionHit();
            CSingleton<Store>.Instance.CheckShopHit();
        }

        /// <summary>
        /// First tile whose id equals id, or null. A null id matches a tile whose id is null.
        /// </summary>
        TournamentPlayer GetPlayer(string id) {
            return players.FirstOrDefault(p => p.UserId == id);
        }

        public void StopBoost(BoostType boost) {
            appliedBoosts.SetBoost(boost, false);
            RefreshPlayersBackgrounds();
            machine.OnStopBoost(boost);
            mePlayer.SetAppliedBoost(appliedBoosts);
            mePlayer.RefreshBoostBubble(null);
            // Clears the spin button flag whichever boost stopped.
            CheckDisableSpinButton(BoostType.none, true);
            CheckBoosts();
            UpdatePointsInTournament(false, true);
            if (OnEndBoostEvent != null)
                OnEndBoostEvent(boost);
        }

        /// <summary>
        /// Without a known sender, the burst plays on the player's tile. Otherwise a ball flies
        /// from the sender to the player in 0.3 seconds, facing right when the player is to the
        /// right of the sender, and the burst plays where it lands.
        /// </summary>
        void ShowFreezeFx(string fromId) {
            TournamentPlayer fromPlayer = GetPlayer(fromId);
            if (fromPlayer == null) {
                snowBurst.transform.localPosition = new Vector3(mePlayer.transform.position.x, mePlayer.transform.position.y, snowBurst.transform.localPosition.z);
                snowBurst.SetActive(true);
            } else {
                var fromPosition = fromPlayer.transform.position;
                fromPosition.z -= 1f;
                var toPosition = mePlayer.transform.position;
                toPosition.z -= 1f;

                freezeBall.transform.position = fromPosition;
                freezeBall.Show(toPosition.x > fromPosition.x);
                LeanTween.move(freezeBall.gameObject, toPosition, 0.3f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => {
                    freezeBall.Hide();
                    snowBurst.transform.localPosition = new Vector3(toPosition.x, toPosition.y, snowBurst.transform.localPosition.z);
                    snowBurst.SetActive(true);
                });
            }
        }

        /// <summary>
        /// In the tutorial, freezing a bot starts the local freeze: the timers reset to 12 seconds,
        /// and TutorialTournament gets the bot's id and its score before the freeze. The animation
        /// then runs like ShowFreezeFx, from the player to the target, with the second ball and
        /// burst.
        /// </summary>
        public void ShowFreezeFxFromMe(string toId) {
            TournamentPlayer toPlayer = GetPlayer(toId);

            if (GameManagerStatics.tutorialGame && toPlayer != null) {
                tutorialFreezeEmoteShowed = false;
                tutorialFreeze = true;
                tutorialFreezeId = toId;
                tutorialFreezeActualLength = tutorialFreezeLength;
                tutorialTournament.idFrozenBot = toId;
                tutorialTournament.botBeforefreezeChips = toPlayer.GetScoreOfPlayer();
                toPlayer.SetAppliedBoost(new BoostsCombination(BoostType.freeze));
            }

            if (toPlayer == null) {
                snowBurst2.transform.localPosition = new Vector3(mePlayer.transform.position.x, mePlayer.transform.position.y, snowBurst2.transform.localPosition.z);
                snowBurst2.SetActive(true);
            } else {
                var fromPosition = mePlayer.transform.position;
                fromPosition.z -= 1f;
                var toPosition = toPlayer.transform.position;
                toPosition.z -= 1f;

                freezeBall2.transform.position = fromPosition;
                freezeBall2.Show(toPosition.x > fromPosition.x);
                LeanTween.move(freezeBall2.gameObject, toPosition, 0.3f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => {
                    freezeBall2.Hide();
                    snowBurst2.transform.localPosition = new Vector3(toPosition.x, toPosition.y, snowBurst2.transform.localPosition.z);
                    snowBurst2.SetActive(true);
                });
            }
        }

        /// <summary>
        /// An unknown id is ignored.
        /// </summary>
        public void ShowSucker(string targetPlayerId) {
            TournamentPlayer targetPlayer = GetPlayer(targetPlayerId);
            if (targetPlayer != null) {
                targetPlayer.sucker.Visible = true;
            }
        }

        /// <summary>
        /// Plays a sucker's chip transfer. When the player attacks, the target's tile sucker runs
        /// and the target's win effect moves coins between the player's chips display and the
        /// target's tile, or the boost menu when there is no target. When another player attacks,
        /// the board's own sucker and the attacker's lose effect run between the attacker's score
        /// text and the chips display. Without a target, no sucker runs and the board's chips
        /// effect is used. Nothing plays without an attacker; the sound needs an AudioSource on
        /// this object.
        /// </summary>
        public void ShowSuckerEffect(TournamentPlayer attackerPlayer, TournamentPlayer targetPlayer, int howMany, Action<int> OnEnd) {
            if (attackerPlayer) {
                bool wasAttackerMe = attackerPlayer == mePlayer;
                Sucker sucker = targetPlayer ? wasAttackerMe ? targetPlayer.sucker : this.sucker : null;
                CoinsEffect coinsEffect = targetPlayer ? !wasAttackerMe ? attackerPlayer.chipsEffectLose : targetPlayer.chipsEffectWin : chipsEffect;
                GameObject toSprite = !wasAttackerMe ? chipsValue : targetPlayer ? targetPlayer.gameObject : boostMenu.gameObject;
                GameObject fromSprite = wasAttackerMe ? chipsValue : attackerPlayer ? attackerPlayer.scoreText.gameObject : boostMenu.gameObject;
                if (coinsEffect != null && toSprite != null && fromSprite != null) {
                    if (sucker != null)
                        sucker.Run();
                    coinsEffect.Show(howMany, toSprite, fromSprite, OnEnd, 1f, false);
                    AudioSource audio = GetComponent<AudioSource>();
                    if (audio != null) {
                        audio.clip = suckerSound;
                        audio.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the bonus game window that is hiding and fades the clock out.
        /// </summary>
        private void BonusGameWindowStartsToHide() {
            if (windows.WindowObject) windows.WindowObject.OnStartWindowHideEvent -= BonusGameWindowStartsToHide;
            BonusGameClocksHide();
        }

        void BonusGameClocksHide() {
            bonusGameClocks.Hide(1f, 0.3f);
            bonusGameClocksTextHighlight.StopEffect();
            bonusGameClocksTextHighlightStarted = false;
        }

        /// <summary>
        /// Starts only when the clock is active, the last minute has begun, and the effect is not
        /// already running. ShowTime calls it from both its branches, so whichever of the two
        /// conditions comes second starts it. The timer's color is copied first so both texts light
        /// up from the same color.
        /// </summary>
        void BonusGameClocksHighlightStart() {
            if (bonusGameClocks.gameObject.activeSelf && highlightStarted && !bonusGameClocksTextHighlightStarted) {
                bonusGameClocksText.color = timerText.color;
                bonusGameClocksTextHighlight.StartEffect(HighlightMode.lightUpOriginColorText);
                bonusGameClocksTextHighlightStarted = true;
            }
        }


        /// <summary>
        /// Set once when a minute or less is left, and never reset.
        /// </summary>
        bool highlightStarted = false;

        /// <summary>
        /// Drops the connection and the event subscribers. The history handler is not removed here;
        /// OnTournamentHistory removes itself when it finds this object gone.
        /// </summary>
        public override void OnDestroy() {
            base.OnDestroy();
            tcp = null;
            OnStartBoostEvent = null;
            OnEndBoostEvent = null;
            tutorialTournament = null;
        }

        /// <summary>
        /// The bonus game window already subscribed to, so each window is hooked once.
        /// </summary>
        Window bonusGameClocksWindow;

        /// <summary>
        /// Counts the time left down a second at a time, from the first standing on (the tutorial's
        /// time is set already), and ends the game when none is left or the server says so.
        /// </summary>
        IEnumerator RefreshTime() {
            // The tutorial does not wait, since PrepareTutorialGame has already set the time.
            while (firstTime && !doneOnServer && !GameManagerStatics.tutorialGame)
                yield return null;

            gameStarted = true;
            timerText.Activate();
            timerText.SetAlpha(1f);

            // The local decrement only covers the time between standings, each of which resets
            // remainingSeconds from the server.
            while (remainingSeconds > 0 && !doneOnServer) {
                ShowTime();
                if (GameManagerStatics.tutorialGame)
                    gameController.tutorial.CheckShowTutorial();
                yield return new WaitForSeconds(1f);
                remainingSeconds--;
            }

            // Set to zero so the last display reads 00:00 even when the server ended the game
            // first.
            remainingSeconds = 0;
            ShowTime();
            TournamentEnd();
        }

        void ShowTime() {
            // Minutes and seconds, two digits each: 75 shows as 01:15.
            string time = string.Format("{0:00}:{1:00}", remainingSeconds / 60, remainingSeconds % 60);
            timerText.text = time;
            bonusGameClocksText.text = time;

            // The last minute lights the time up and shows it as an alert once.
            if (remainingSeconds > 0 && remainingSeconds <= 60 && !highlightStarted) {
                highlightStarted = true;
                timeLeftHighlight.StartEffect(HighlightMode.lightUpOriginColorText);
                BonusGameClocksHighlightStart();

                timeAlert.text = time;
                timeAlert.Activate();
                // The alert fades in over 0.5 seconds, starts fading out 2.5 seconds later, and is
                // deactivated once hidden.
                LeanTween.value(timeAlert.gameObject, a => timeAlert.SetAlpha(a), 0f, 1f, 0.5f);
                LeanTween.value(timeAlert.gameObject, a => timeAlert.SetAlpha(a), 1f, 0f, 0.5f).setDelay(2.5f).setOnComplete(() => timeAlert.Deactivate());
            }

            // A bonus game window covers the timer, so the clock shows over it until it starts to hide.
            if (wannaShowBonusGameClocks && windows.WindowType == WindowType.bonusGame && windows.WindowObject && windows.WindowObject != bonusGameClocksWindow) {
                // Kept so that the next call sees the same window and does not subscribe again.
                bonusGameClocksWindow = windows.WindowObject;
                bonusGameClocksWindow.OnStartWindowHideEvent += BonusGameWindowStartsToHide;
                bonusGameClocks.Show(null, 0.3f);
                BonusGameClocksHighlightStart();
            }
        }

        /// <summary>
        /// The game's end: spins and boosts stop, the last points go to the server, and the
        /// tournamentDone window shows until the result comes; then the player goes home with it.
        /// </summary>
        void TournamentEnd() {
            gameDone = true;
            // Writes the flag directly, so the spin button stays disabled once the game has ended.
            wannaDisableSpinButton = true;
            machine.SetAutoSpin(false, false);
            timeLeftHighlight.StopEffect();
            CheckBoosts();
            windows.ShowWindow(WindowType.tournamentDone, null);

            if (GameManagerStatics.tutorialGame) {
                TutorialTournamentResult();
                return;
            }

            // Final points update; the result is then requested every interval, starting one
            // interval later. HitForResults is named as a string, so renaming the method breaks
            // this call and the CancelInvoke.
            UpdatePointsInTournament(false, true);
            tcp.OnGetHistory += OnTournamentHistory;
            InvokeRepeating("HitForResults", secondsBetweenHits, secondsBetweenHits);
        }

        /// <summary>
        /// The server has the result once the standing says no time is left or no longer knows the
        /// tournament; it comes in the history that the user info brings.
        /// </summary>
        void HitForResults() {
            if (doneOnServer || CanHitForResults)
                tcp.UserInfoHit();
        }

        void OnTournamentHistory(XMLResultTournamentHistory th) {
            // Left subscribed when the player went home before the result.
            if (!this) {
                CSingleton<TCPConnection>.Instance.OnGetHistory -= OnTournamentHistory;
                return;
            }
            if (th == null) return;

            // Only the entry for this tournament ends the wait; a history without it keeps the
            // polling going.
            foreach (var t in th.tournaments) {
                if (t.Id != GameManagerStatics.tournamentId)
                    continue;

                tcp.OnGetHistory -= OnTournamentHistory;
                CancelInvoke("HitForResults");
                // The lobby shows the prize from tournamentFinished, so the values that it compares
                // with the server's already hold it.
                gm.ActualDollars = (long)gm.ActualDollars + t.Dollars;
                gm.ActualWinnings = (long)gm.ActualWinnings + t.Wins;
                GameManagerStatics.tournamentFinished = new GameManagerStatics.TournamentFinished(true, t.Dollars, t.Wins);
                TournamentGoHome();
                return;
            }
        }

        /// <summary>
        /// The tutorial's prize is what its tile shows, the chips as dollars and a tenth of them as
        /// winnings, for the winner only.
        /// </summary>
        void TutorialTournamentResult() {
            // Integer division: 1005 chips give 1005 dollars and 100 winnings. A player who does
            // not win gets 0 and 0 and still passes the tutorial casino.
            int dollars = 0;
            int wins = 0;
            if (AmIWinningBotTournament()) {
                dollars = ConfigGame.tutorialMyChips;
                wins = dollars / 10;
                gm.tutorialGameValues.DollarsWon += dollars;
                gm.tutorialGameValues.WinsWon += wins;
                gm.tutorialGameValues.Save();
            }
            // The first tutorial tournament played passes the first tutorial casino, the next one the second.
            if (gm.FirstTutorialCasinoPass)
                gm.SecondTutorialCasinoPass = true;
            gm.FirstTutorialCasinoPass = true;
            Storage.Save();
            GameManagerStatics.tournamentFinished = new GameManagerStatics.TournamentFinished(true, dollars, wins);
            // The 3-second delay keeps the tournamentDone window up before going home; the method
            // is named as a string, so it must keep its name.
            Invoke("TournamentGoHome", 3f);
        }

        /// <summary>
        /// Target of Invoke by name from TutorialTournamentResult, and also called directly once
        /// the live result arrives.
        /// </summary>
        void TournamentGoHome() {
            gameController.GoHome();
        }
    }
}
