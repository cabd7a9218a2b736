/*
 * Runs a red-or-black gamble on a win. StartGame stores the amount and fades the window in, and
 * the Animate coroutine then swaps the red and black objects between two heights. The stop button
 * picks the outcome through gm.WinActionWanted, and Animate slows down until that colour is on
 * top; EvaluateWin then doubles and spins again, or clears the win and closes. The take button
 * closes with the current win. Closing reports startWin and currentWin to machine.OnRiskGameEnd.
 * CheckAnotherWindows fades the loop music out while another window is open and starts it again
 * afterwards.
 */
using UnityEngine;
using System.Collections;

namespace TELRELOR
{
    public partial class RiskGame : MonoBehaviourGM
    {
        public AudioAction audioAction;

        public Windows windows;

        public Machine machine;

        public SpinButton spinButton;

        public tk2dUIItem stopButton;
        public tk2dUIItem takeButton;

        public GameObject red;
        public GameObject black;
    
        public tk2dTextMesh winText;
        public tk2dTextMesh redText;
        public tk2dTextMesh zeroText;

        private bool spin = false;

        /// <summary>
        /// The two object heights are yMiddle ± yDiff: a positioner of 1 puts an object at 75, and
        /// -1 puts it at -35.
        /// </summary>
        private float yMiddle = 20;
        private float yDiff = 55;

        /// <summary>
        /// Red and black always hold opposite signs and both flip on each tick, so exactly one of
        /// them sits on top.
        /// </summary>
        private int redPositioner = 1;
        private int blackPositioner = -1;

        /// <summary>
        /// startWin keeps the amount the gamble began with; currentWin changes with each result and
        /// both go to machine.OnRiskGameEnd.
        /// </summary>
        private int currentWin = 0;
        private int startWin = 0;

        private tk2dSprite window;

        private int numWinsInSession = 0;

        private enum WantedResult
        {
            none,
            red,
            black
        }

        /// <summary>
        /// Stays none during free spinning; StopSpin sets it, and Animate then runs until that
        /// colour lands on top.
        /// </summary>
        private WantedResult wantedResult = WantedResult.none;

        private bool gamePlayed = false;

        private int clickCount = 0;

        private float fadeOutTime = 0.2f;

        /// <summary>
        /// True when the music was faded out because another window opened, so the checker knows to
        /// start it again.
        /// </summary>
        private bool wannaSoundBack = false;
    
        #region Monobehaviour
        private void Start()
        {
            Libs.Assert.IsAssigned(audioAction);

            Libs.Assert.IsAssigned(windows);
            Libs.Assert.IsAssigned(machine);

            Libs.Assert.IsAssigned(spinButton);
            Libs.Assert.IsAssigned(stopButton);
            Libs.Assert.IsAssigned(takeButton);

            Libs.Assert.IsAssigned(red);
            Libs.Assert.IsAssigned(black);

            Libs.Assert.IsAssigned(winText);
            Libs.Assert.IsAssigned(redText);
            Libs.Assert.IsAssigned(zeroText);

            window = gameObject.GetComponent<tk2dSprite>();

            Libs.Assert.IsAssigned(window);
        }

        private AlphaHelper alphaHelper;

        private void Awake()
        {
            alphaHelper = GetComponent<AlphaHelper>();

            Libs.Assert.IsAssigned(alphaHelper);
        }

        /// <summary>
        /// Starts hidden at alpha 0 with the buttons off; Animate turns them on after the fade-in.
        /// </summary>
        private void OnEnable()
        {
            stopButton.OnClick += StopSpin;
            takeButton.OnClick += SbalPrachyAVypadni;

            alphaHelper.SetAlpha(0f);

            animationWanted = true;

            EnableButtons(false);

            GetComponent<AudioSource>().volume = 1f;

            StartCoroutine(CheckAnotherWindows());
        }

        /// <summary>
        /// Stopping the coroutines ends both Animate and the window checker, and cancelling the
        /// tweens stops any running fade.
        /// </summary>
        private void OnDisable()
        {
            stopButton.OnClick -= StopSpin;
            takeButton.OnClick -= SbalPrachyAVypadni;
        
            StopAllCoroutines();

            LeanTween.cancel(gameObject);

            GetComponent<AudioSource>().Stop();
        }

        /// <summary>
        /// Polls every 0.5 s and switches between two states. While no other window is open, a
        /// newly opened one fades the music out over fadeOutTime. After that, once the window
        /// closes, risk_loop is scheduled 0.2 s ahead on the DSP clock.
        /// </summary>
        IEnumerator CheckAnotherWindows()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);

                if (wannaSoundBack)
                {
                    if (!windows.WindowOpened())
                    {
                        GetComponent<AudioSource>().PlayScheduledWithVolumeCheck("risk_loop", AudioSettings.dspTime + 0.2f);
                        wannaSoundBack = false;
                    }
                }
                else
                {
                    if (windows.WindowOpened())
                    {
                        GetComponent<AudioSource>().FadeOut(fadeOutTime, GetComponent<AudioSource>().Stop);
                        wannaSoundBack = true;
                    }
                }
            }
        }
        #endregion

        private void EnableButtons(bool en)
        {
            stopButton.enabled = en;
            takeButton.enabled = en;
        }

        /// <summary>
        /// redText shows twice the value, which is what a red result would pay, and is fitted to a
        /// width of 200. The other two texts copy its scale so all three match. The machine gets
        /// the value cast to int.
        /// </summary>
        private void SetWinTexts(float val)
        {
            redText.SetTextWithSign(val * 2);
            redText.ScaleToSize(200, 0.75f);

            winText.SetTextWithSign(val); 
            winText.scale = redText.scale;
            zeroText.scale = redText.scale;

            machine.SetActualWinText((int)val);
        }

        public void StartGame(int amount)
        {
            currentWin = amount;

            SetWinTexts(amount);

            startWin = amount;

            clickCount = 0;

            ShowWindow(true);
        }

        #region Showing window

        /// <summary>
        /// Hiding turns the buttons off first so that nothing can be clicked during the fade. Only
        /// the hide path uses fromA, which starts the fade from the current alpha.
        /// </summary>
        public void ShowWindow(bool show)
        {
            if (!show)
            {
                EnableButtons(false);
            }

            float fromA = !show ? window.color.a : 0f;
            float time = 0.5f;

            if (show)
            {
                // A new showing resets the session counters before Animate starts after the 0.5 s
                // fade-in.
                numWinsInSession = 0;
                gm.globalStats.IncStat(GlobalStatsConstants.RISK_GAME_SHOWN, 1);
                gamePlayed = false;

                alphaHelper.Show(() => { StartCoroutine(Animate()); }, time);
            }
            else
            {
                // Clearing animationWanted ends the Animate loop on its next tick.
                animationWanted = false;

                GetComponent<AudioSource>().FadeOut(time, GetComponent<AudioSource>().Stop);

                alphaHelper.Hide(() =>
                {
                    gameObject.SetActive(false);

                    // These run after the fade completes; currentWin is 0 after a loss and keeps
                    // the amount taken otherwise.
                    gm.ActualWin = 0;
                    machine.OnRiskGameEnd(startWin, currentWin);
                }, fromA, 0f, time);
            }
        }
        #endregion

        private bool animationWanted;

        /// <summary>
        /// Waits 0.1 s before turning the buttons on. The loop music starts here only when no other
        /// window is open; otherwise CheckAnotherWindows starts it later.
        /// </summary>
        IEnumerator Animate()
        {
            yield return new WaitForSeconds(0.1f);

            EnableButtons(true);

            spin = true;

            GetComponent<AudioSource>().loop = true;

            if (!windows.WindowOpened())
            {
                GetComponent<AudioSource>().PlayWithVolumeCheck("risk_loop");
            }

            wantedResult = WantedResult.none;

            int endCounter = 0;
            int endCount = 0;

            bool hasResult = false;

            float spinTime = 0.07f;

            // Runs while spinning freely or while settling on a chosen colour. If animationWanted
            // is cleared during a free spin, the loop ends with spin still true and no result, so
            // no evaluation happens.
            while (animationWanted && (spin || wantedResult != WantedResult.none))
            {
                red.transform.localPosition = new Vector3(red.transform.localPosition.x, yMiddle + redPositioner * yDiff, red.transform.localPosition.z);
                black.transform.localPosition = new Vector3(black.transform.localPosition.x, yMiddle + blackPositioner * yDiff, black.transform.localPosition.z);

                if (wantedResult != WantedResult.none)
                {
                    // Each settling tick waits 1.3 times longer: 0.07 s, then 0.091 s, then about
                    // 0.118 s. This slows the swapping down visibly.
                    spinTime *= 1.3f;

                    // With endCount at 0, the check starts on the first settling tick and ends on
                    // the first frame where the chosen colour has just been drawn on top.
                    if (endCounter >= endCount)
                    {
                        if (wantedResult == WantedResult.red)
                        {
                            if (redPositioner == 1)
                            {
                                hasResult = true;
                                break;
                            }
                        }
                        else
                        {
                            if (blackPositioner == 1)
                            {
                                hasResult = true;
                                break;
                            }
                        }
                    }

                    endCounter++;
                }

                redPositioner *= -1;
                blackPositioner *= -1;

                yield return new WaitForSeconds(spinTime);
            }

            // Evaluates either after a hit or when the loop ended with spin already false.
            if (!spin || hasResult)
            {
                spin = false;

                EvaluateWin();
            }
        }

        /// <summary>
        /// Picks red, which doubles the win, when gm.WinActionWanted returns true for
        /// WinAction.global with 0.5; otherwise it picks black, which loses the win. Buttons stay
        /// off until the next Animate turns them on.
        /// </summary>
        private void StopSpin()
        {
            spin = false;
            EnableButtons(false);

            wantedResult = gm.WinActionWanted(WinAction.global, 0.5f) ? WantedResult.red : WantedResult.black;

            if (!gamePlayed)
            {
                gamePlayed = true;
            }

            clickCount++;
        }

        /// <summary>
        /// Take button: closes the window and keeps currentWin as it stands.
        /// </summary>
        private void SbalPrachyAVypadni()
        {
            EnableButtons(false);
            ShowWindow(false);
        }

        private void PlayLost()
        {
            audioAction.PlayClip("risk_lost");
        }

        /// <summary>
        /// After a double the next round spins at once, and gm.ActualWin tracks the doubled amount.
        /// </summary>
        private void StartAnimate()
        {
            StartCoroutine(Animate());

            gm.ActualWin = currentWin;

            machine.AddCredits(0, true);
        }

        /// <summary>
        /// After a loss the spin button is turned off when no chips are left or the bet is larger
        /// than the chips.
        /// </summary>
        private void HideWindow()
        {
            ShowWindow(false);

            if (gm.ActualChips == 0 || gm.ActualBet > gm.ActualChips)
            {
                spinButton.EnableButton(false, false);
            }

            return;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            window = null;
            alphaHelper = null;
        }

        /// <summary>
        /// Red doubles the win and spins again; black loses it and closes the window.
        /// </summary>
        private void EvaluateWin()
        {
            if (wantedResult == WantedResult.red)
            {
                // For example, a 50 win becomes 100, and redText then offers 200.
                currentWin *= 2;
                numWinsInSession++;
                SetWinTexts(currentWin);
                StartAnimate();
            }
            else
            {
                // Zero is what machine.OnRiskGameEnd receives as currentWin when the window
                // closes.
                currentWin = 0;
                SetWinTexts(0);
                PlayLost();
                HideWindow();
            }
        }
    }
}
