/*
 * Runs a four-cup bonus round. Cups are shuffled over a set number of losing items, the player
 * picks cups while tries last, and each pick moves a running total up or down by a fixed step.
 * Awake lowers and hides the scene, Start records each cup's spread position and stacks the cups,
 * and ShowWindow hides the slots with ShowStuff as their callback to raise the scene.
 * AnimatePositions, RevealAll and Shake then spread, flash and shake the cups before setting
 * choosing, the only state in which Cup.Click is accepted. Cup.Pick runs GetWin and then either
 * shakes again or calls End; ShowWindow(false) settles the prize in HideAll, and OnHidden brings
 * the slots back so OnSlotsShown can credit it and destroy the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Libs;
using TELRELOR;
using SolvoTix;
using tk2d;

namespace TELRELOR
{
    /// <summary>
    /// Uses gm, animationTime and the slot and window helpers it inherits from WindowGame
    /// throughout.
    /// </summary>
    public class BonusGameCleopatra : WindowGame
    {

        /// <summary>
        /// Callback handed to ShowWindow; OnStuffShown or OnSlotsShown invokes it at most once and
        /// then clears it, so a later caller finds it null.
        /// </summary>
        private System.Action OnWindowActionEnd;

        /////////////////////Prefab Variables/////////////////////
        public TryController tryController;
        [Space(10)]
        /// Assignable audio
        public AudioClip shakingSound, cupFrictionSound, revealAllSound, loseItemSound, tap;
        [Space(10)]
        public tk2dSprite display;
        public Highlight infoBoxHighLight;
        public tk2dSprite infoBox;
        public tk2dTextMesh infoText;
        public tk2dTextMesh totalValueText;
        public tk2dSprite lightLeft, lightRight;
        public tk2dSprite cleopatra, tray;
        public GameObject background;
        public GameObject cupsParent;
        public Cup[] cups = new Cup[4];
        public Highlight[] cupHighlights = new Highlight[4];
        ///////////////Prefab Variables End///////////////////////

        private AudioSource kleopLoopSound;
        private AudioSource enviromentSound;
        /// <summary>
        /// Running result of the picks, in steps of min; HideAll turns it into the credited prize
        /// by scaling it with the win coefficient and the bet.
        /// </summary>
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt totalValue = 0;
        private bool infoBoxHidden = true;
        /// <summary>
        /// Spread positions recorded in Start; every animation that stacks the cups at (0, 80)
        /// brings them back here.
        /// </summary>
        public Vector3[] cupLocalPositions = new Vector3[4];
        private int min;  /// Stores the minimum amount you can win
        private int bet;  /// Stores the total bet the player puts in
        /// <summary>
        /// Capped at 3 by SetItems, which keeps at least one winning cup and lets the lose-picking
        /// loop in RandomizeCups finish.
        /// </summary>
        private int numOfLoses;  /// Stores the number of losing cups
        /// <summary>
        /// Gates the flow: Cup.Click accepts only choosing, GetWin settles nothing while waiting or
        /// changing, and AnimatePositions skips the reveal while shaking or changing.
        /// </summary>
        private gameState state;  /// Stores the state of the game

        [Space(10)]
        public tk2dSprite coverBonusGame;

        /// <summary>
        /// Exposes the inherited animationTime, the base unit for the tweens and waits in this
        /// class.
        /// </summary>
        public float AnimationTime
        {
            get { return animationTime; }
        }

        public gameState GameState
        {
            get { return state; }
        }

        /// <summary>
        /// Checks the wiring, picks the cover icon from the daily-bonus flag, and puts each scene
        /// piece below view or at zero alpha so ShowStuff can raise and fade it in.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            // Asserts
            Assert.IsAssigned(background);
            Assert.IsAssigned(display);
            Assert.IsAssigned(totalValueText);
            Assert.IsAssigned(tryController);
            Assert.IsAssigned(lightLeft);
            Assert.IsAssigned(lightRight);
            Assert.IsAssigned(cleopatra);
            Assert.IsAssigned(tray);
            Assert.IsAssigned(cupsParent);
            Assert.IsAssigned(cups);
            Assert.IsAssigned(infoBox);
            Assert.IsAssigned(infoText);
            Assert.IsAssigned(cupHighlights);

            // Audio asserts
            Assert.IsAssigned(cupFrictionSound);
            kleopLoopSound = gameObject.GetComponent<AudioSource>();
            Assert.IsAssigned(kleopLoopSound);
            Assert.IsAssigned(shakingSound);

            // ----- AUDIO -------
            enviromentSound = gameObject.AddComponent<AudioSource>();
            Assert.IsAssigned(enviromentSound);

            //---COVER--- ON LOAD
            Assert.IsAssigned(coverBonusGame);
            if (GameManagerStatics.dailyBonusLoadBonusGame)
            {
                coverBonusGame.SetSprite("Dolar_Icon");
            }
            else
            {
                coverBonusGame.SetSprite("Coin_Icon");
            }

            // Setting background
            background.SetActive(false);

            // Infobox
            infoBox.gameObject.SetLocalPositionY(-810);
            infoText.text = CTranslation.Instance.GetText("BonusGame.Cleopatra.ChooseOneCup");  /// Translation.

            // Cupstack
            cleopatra.gameObject.SetLocalPositionY(-810);
            // ShowStuff raises these by 810, so Cleopatra and the info box end at 0, the tray at
            // 150 and the cups parent at 170.
            tray.gameObject.SetLocalPositionY(-660);
            cupsParent.gameObject.SetLocalPositionY(-640);

            // Floor light and desplay
            lightLeft.SetAlpha(0);
            lightRight.SetAlpha(0);
            display.SetAlpha(0);

            // Total value
            totalValueText.SetActive(true);
            totalValueText.text = "0";
            totalValueText.SetAlpha(0);

            //---COVER--- Setting alpha on load
            coverBonusGame.SetAlpha(0);

            //TRY--- Setting alpha on load
            tryController.SetAlpha(0);

            // Fixed for the round here: a coefficient of 1 and a last spin bet of 5 give 10 * 1 *
            // 5 = 50, the multiplier HideAll applies to the settled total.
            bet = Mathf.RoundToInt(10 * gm.GetBonusGameWinCoefficient() * (int)gm.lastSpinBet);
        }

        // Highlighting the infoBox areaa
        void Highlight()
        {
            // Runs as the onComplete of the info box's rise in ShowStuff; the Running check keeps
            // a second call from restarting an effect already in progress.
            if (!infoBoxHighLight.Running)
            {
                infoBoxHighLight.StartEffect(HighlightMode.upDown);
            }
        }

        /// <summary>
        /// Records the spread positions before stacking; with the loops swapped every cup would
        /// record (0, 80) and AnimatePositions would never spread them.
        /// </summary>
        public override void Start()
        {
			

            base.Start();

            for (int i = 0; i < 4; i++)
            {
                cupLocalPositions[i] = cups[i].gameObject.transform.localPosition;
            }

            for (int i = 0; i < 4; i++)
            {
                // Keeps each cup's own z, so stacking changes only x and y.
                cups[i].gameObject.transform.localPosition = new Vector3(0, 80, cups[i].gameObject.transform.localPosition.z);
            }


        }


        /// <summary>
        /// Fires when the scene starts rising, not when its tweens finish, because ShowStuff calls
        /// it right after starting them.
        /// </summary>
        void OnStuffShown()
        {
            if (OnWindowActionEnd != null)
            {
                OnWindowActionEnd();
                OnWindowActionEnd = null;
            }
        }

        /// <summary>
        /// Sets sound and plays the sound effect.
        /// </summary>
        public void PlayTapSound()
        {
            // All one-shot effects share enviromentSound, so this replaces whatever clip it was
            // playing.
            enviromentSound.clip = tap;
            enviromentSound.Play();
        }

        /// <summary>
        /// Sets the game state to ending, fades out the audio and calls the HideWindow function.
        /// </summary>
        public void End()
        {
            // Set before HideWindow so any state check during the hide sees ending; Cup.Pick calls
            // this after the last try or once GetWin has set ending.
            state = gameState.ending;
            // Fades the looping music over two seconds and stops it when the fade completes.
            kleopLoopSound.FadeOut(2f, kleopLoopSound.Stop);
            HideWindow();
        }

        /// <summary>
        /// Shows the credit amount you've won.
        /// </summary>
        void OnSlotsShown()
        {
            // Runs as the completion callback of ShowSlots(true) from OnHidden, so the prize is
            // credited only after the slots are back; the object is destroyed last.
            if (OnWindowActionEnd != null)
            {
                OnWindowActionEnd();
                OnWindowActionEnd = null;
            }
            CheckAddCredits(totalValue);
            OnWindowHidden();
            Destroy(gameObject);
        }

        /// <summary>
        /// Shows the machine and slots.
        /// </summary>
        void OnHidden()
        {
            ShowMachine(true);
            ShowSlots(true, OnSlotsShown);
        }

        /// <summary>
        /// Drops the callback so it is not invoked once the window is gone.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            OnWindowActionEnd = null;
        }

        /// <summary>
        /// Method responsible for the animated positions of the cups.
        /// </summary>
        void AnimatePositions()
        {
            // Spreads the stacked cups back to their recorded spots over 0.6 seconds, matching the
            // 0.6-second wait at the start of RevealAll.
            for (int i = 0; i < 3; i++)
            {
                LeanTween.moveLocal(cups[i].gameObject, cupLocalPositions[i], 0.6f).setEase(LeanTweenType.easeInOutQuad);
            }
            LeanTween.moveLocal(cups[3].gameObject, cupLocalPositions[3], 0.6f).setEase(LeanTweenType.easeInOutQuad);

            // RandomizeCups sets shaking first, so its spread ends here; the call from ShowStuff
            // goes on to reveal the cups unless the state is already shaking or changing.
            if (state != gameState.shaking && state != gameState.changing)
            {
                StartCoroutine(RevealAll());
            }
        }

        // Revealing all cups one by one with addtional sounds and inseting the shake.
        IEnumerator RevealAll()
        {
            // Waits out the spread before lifting the cups. Outside choosing, Cup.Reveal shows the
            // item and drops the cup back after 0.6 seconds, so this is a preview, not a pick.
            yield return new WaitForSeconds(0.6f);
            for (int i = 0; i < 4; i++)
            {
                cups[i].Reveal();
            }

            if (state != gameState.ending)
            {
                enviromentSound.clip = revealAllSound;
                enviromentSound.Play();
            }

            // Ending shakes with startShake true, which uses slower swings and one extra turn;
            // otherwise the plain shake runs, and both paths set choosing at the end.
            if (state == gameState.ending)
            {
                StartCoroutine(Shake(0.2f, true));
            }
            else
            {
                StartCoroutine(Shake(0.2f, false));
            }
        }

        /// <summary>
        /// Called from the lose-cup branch of GetWin and from ShowWindow(false); both set ending
        /// first, so in those calls it settles the prize and hands over to OnHidden.
        /// </summary>
        IEnumerator HideAll(bool startShake = false)
        {

            // Sequence: settle the prize when the game ends, hide the cups, wait, mark each with
            // the right/wrong icon by type, restore alpha, return to the recorded spots, then
            // either show the machine again or reshuffle.
            float time = animationTime;
            if (state == gameState.ending)
            {
                // With coefficient 1 and bet 50, a total of 3 becomes 3 and then 150; a total of 0
                // or below is replaced by min, so the player still gets 1 * 50 = 50.
                totalValue = (int)totalValue > 0 ? Mathf.RoundToInt(totalValue * gm.GetBonusGameWinCoefficient()) : Mathf.RoundToInt(min * gm.GetBonusGameWinCoefficient());
                totalValue *= bet;
            }
            for (int i = 0; i < 4; i++)
            {
                cups[i].Hide();
            }

			// startShake is true only from the lose-cup branch of GetWin, which plays the reveal
			// sound here.
			if(startShake){
			  enviromentSound.clip = revealAllSound;
			  enviromentSound.Play();
			}
            // Cup.Hide fades the cup back only on cups that were revealed, and those fades run
            // during this wait.
            yield return new WaitForSeconds(time);

            for (int i = 0; i < 4; i++)
            {
                // Swaps each item for a right or wrong icon by its current type, so the final view
                // shows where the wins were.
                if (cups[i].Type == itemType.win)
                {
                    cups[i].SetSprite("Icon_Right");
                }
                else
                {
                    cups[i].SetSprite("Icon_Wrong");
                }
            }

            for (int i = 0; i < 4; i++)
            {
                cups[i].SetAlpha(1);
            }

            for (int i = 0; i < 4; i++)
            {
                LeanTween.moveLocal(cups[i].gameObject, cupLocalPositions[i], animationTime).setEase(LeanTweenType.easeInOutQuad);
            }

            yield return new WaitForSeconds(animationTime);

            // If bonus game has been won, get the current value and add wincredits along with the statement "YOU WON X,XXXX, CREDITS".
            if (state == gameState.ending)
            {
                // Ending brings the slots back and pays out through OnSlotsShown; any other state
                // reshuffles.
                OnHidden();
            }
            else
            {
                StartCoroutine(RandomizeCups());
            }

        }

        /// <summary>
        /// Method that happens when a cup is clicked, gets where the cup is, retrieves the tag
        /// from that cup and increments/decrements the totalValue depending on if it is a win or a lose,
        /// then checks if you've lost 3 times and then ends the bonus game.
        /// </summary>
        public IEnumerator GetWin(Cup cup, bool setLoseCup = false)
        {


            // Second frame that happens when a cup is clicked (after the first frame scales the cup up)
            float time = animationTime / 2f;
            // Cup.Pick calls this on every pick with setLoseCup false. The item grows to full size
            // and, for a normal pick, fades almost out over half an animation time.
            LeanTween.scale(cup.item.gameObject, new Vector2(1f, 1f), time).setEase(LeanTweenType.easeInOutQuad);
            if (!setLoseCup)
            {
                LeanTween.alpha(cup.item.gameObject, 0.06f, time).setEase(LeanTweenType.easeInOutQuad);
            }

            // A call while waiting or changing only plays the opening tweens and settles nothing.
            // Otherwise waiting is set at once, so later calls fall into that case until Shake
            // sets choosing again.
            if (state != gameState.waiting && state != gameState.changing)
            {
                state = gameState.waiting;
                yield return new WaitForSeconds(time);

                // Third frame that happens after the cup is scaled up (the first frame)
                time = animationTime;
                // Expands the item to 1.9 times and fades it over three animation times, but only
                // one is waited, so the next steps overlap this tween.
                LeanTween.scale(cup.item.gameObject, new Vector2(1.9f, 1.9f), time * 3f).setEase(LeanTweenType.easeOutQuad);
                LeanTween.alpha(cup.item.gameObject, 0, time * 3f).setEase(LeanTweenType.easeOutQuad);


                yield return new WaitForSeconds(time);

                // Fourth frame, obvious stuff that happens after.
                time = animationTime / 2f;
                if (!setLoseCup)
                {
                    cup.CFX_EffectPrefab.SetActive(false);
                }
                else
                {
                    LeanTween.alpha(cup.item.gameObject, 0, time * 6f).setEase(LeanTweenType.easeOutQuad);
                    LeanTween.scale(cup.item.gameObject, new Vector2(0.1f, 0.1f), time * 6f).setEase(LeanTweenType.easeOutQuad);
                    enviromentSound.clip = loseItemSound;
                    enviromentSound.Play();
                }
                yield return new WaitForSeconds(time);

                // Leaves the item invisible at zero scale; the next Reveal sets alpha 1 and unit
                // scale, so it starts from a known state.
                cup.item.SetAlpha(0);
                cup.item.gameObject.transform.localScale = new Vector2(0f, 0f);
                if (!setLoseCup)
                {
                    cup.CFX_EffectPrefab.SetActive(false);
                }

                yield return new WaitForSeconds(animationTime * 2f);

                if (!setLoseCup)
                {
                    // With min 1 and a total of 2, a win stores 2 in gm.lastSpinWin and raises the
                    // total to 3, and a lose drops it to 1. The total can fall below zero, and
                    // HideAll then replaces it with min.
                    if (cup.Type == itemType.win)
                    {
                        gm.lastSpinWin = (int)totalValue;
                        totalValue += min;
                        cup.shine.gameObject.SetActive(true); //Sprite highlight method
                    }
                    if (cup.Type == itemType.lose)
                    {
                        totalValue -= min;
                    }
                    // gm.numOfLoses counts picks in this round and ShowStuff sets it to 0. It is
                    // checked before it is incremented, so the fourth pick sees 3 and sets ending,
                    // and Cup.Pick then calls End.
                    if (gm.numOfLoses == 3)
                    {
                        state = gameState.ending;
                    }

                    gm.numOfLoses++;
                }
                else
                {
                    // The lose-cup path ends the round at once and settles the prize through
                    // HideAll.
                    gm.numOfLoses = 0;
                    state = gameState.ending;
                    StartCoroutine(HideAll(true));
                }
            }
        }

        /// <summary>
        /// Stacks the cups, shakes their highlights, redraws the types and spreads the cups again
        /// without revealing them; the shaking state set here makes AnimatePositions skip
        /// RevealAll.
        /// </summary>
        IEnumerator RandomizeCups(bool startShake = false)
        {
            // startShake halves this one-second wait.
            float time = 1f;

            state = gameState.shaking;

            yield return new WaitForSeconds(animationTime);

            for (int i = 0; i < 4; i++)
            {
                LeanTween.moveLocal(cups[i].gameObject, new Vector3(0, 80, cups[i].gameObject.transform.localPosition.z), animationTime).setEase(LeanTweenType.easeInOutQuad);
            }

            yield return new WaitForSeconds(animationTime);
            for (int i = 0; i < 4; i++)
            {
                if (!cupHighlights[i].Running)
                {
                    cupHighlights[i].StartEffect(HighlightMode.shake);
                }
            }

            enviromentSound.clip = shakingSound;
            enviromentSound.Play();

            // Every cup is reset to win, then numOfLoses different cups are turned to lose. Each
            // draw retries until it hits a cup that is not yet lose, so the loop ends only while
            // numOfLoses is 4 or less, and SetItems keeps it at 3 or less.
            for (int i = 0; i < 4; i++)
            {
                cups[i].SetType(itemType.win);
            }

            for (int i = 0; i < numOfLoses; i++)
            {
                int k;
                do
                {
                    k = UnityEngine.Random.Range(0, 4);
                }
                while (cups[k].Type == itemType.lose);
                cups[k].SetType(itemType.lose);
            }

            yield return new WaitForSeconds(!startShake ? time : time / 2);
            for (int i = 0; i < 4; i++)
            {
                cupHighlights[i].StopEffect();
                cups[i].transform.localRotation = new Quaternion(0, 0, 0, 0);
            }

            yield return new WaitForSeconds(time / 10);

            AnimatePositions();


        }

        /// <summary>
        /// Shrinks and fades the cups, swings them about the forward axis ten times, restores them,
        /// then sets choosing and enables tries. time is replaced by animationTime before its first
        /// use, so the value passed in does not change the timing.
        /// </summary>
        public IEnumerator Shake(float time, bool startShake = false)
        {
            int i;

            // Set at once so Cup.Click, which needs choosing, ignores taps for the whole shake.
            state = gameState.shaking;

            time = animationTime;
            yield return new WaitForSeconds(time);
            time = animationTime;
            for (int k = 0; k < 4; k++)
            {
                // 0.09 scale and 0.04 alpha give the shrunken look during the swings; the end of
                // Shake returns the cups to 0.1 and full alpha.
                LeanTween.scale(cups[k].gameObject, new Vector2(0.09f, 0.09f), time / 2);
                LeanTween.alpha(cups[k].gameObject, 0.04f, time / 2);
            }
            yield return new WaitForSeconds(time / 2);

            if (startShake)
            {
                // Each of the ten rounds swings +10, -10, -10 and +10 degrees, which nets zero, at
                // 1.5 animation times per swing. One last -10 follows, and the rotation is then
                // set directly rather than unwound.
                for (i = 0; i < 10; i++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        LeanTween.rotateAroundLocal(cups[k].gameObject, transform.forward, 10f, animationTime * 1.5f).setEase(LeanTweenType.easeInOutQuad);
                    }
                    yield return new WaitForSeconds(animationTime * 1.5f);

                    for (int k = 0; k < 4; k++)
                    {
                        LeanTween.rotateAroundLocal(cups[k].gameObject, transform.forward, -10f, animationTime * 1.5f).setEase(LeanTweenType.easeInOutQuad);
                    }
                    yield return new WaitForSeconds(animationTime * 1.5f);

                    for (int k = 0; k < 4; k++)
                    {
                        LeanTween.rotateAroundLocal(cups[k].gameObject, transform.forward, -10f, animationTime * 1.5f).setEase(LeanTweenType.easeInOutQuad);
                    }
                    yield return new WaitForSeconds(animationTime * 1.5f);

                    for (int k = 0; k < 4; k++)
                    {
                        LeanTween.rotateAroundLocal(cups[k].gameObject, transform.forward, 10f, animationTime * 1.5f).setEase(LeanTweenType.easeInOutQuad);
                    }
                    yield return new WaitForSeconds(animationTime * 1.5f);
                }

                for (int k = 0; k < 4; k++)
                {
                    LeanTween.rotateAroundLocal(cups[k].gameObject, transform.forward, -10f, animationTime).setEase(LeanTweenType.easeInOutQuad);
                }
                yield return new WaitForSeconds(animationTime);


                enviromentSound.clip = shakingSound;
                infoText.text = CTranslation.Instance.GetText("BonusGame.Cleopatra.ChooseOneCup");
                enviromentSound.Play();

                for (int k = 0; k < 4; k++)
                {
                    cups[k].transform.localRotation = new Quaternion(0, 0, 0, 0);
                }

                for (int k = 0; k < 4; k++)
                {
                    LeanTween.scale(cups[k].gameObject, new Vector2(0.1f, 0.1f), animationTime / 2);
                    LeanTween.alpha(cups[k].gameObject, 1, animationTime);
                }
                yield return new WaitForSeconds(animationTime / 2);
            }
            else
            {

                // Each round starts five swings, +10, -10, -10, +10 and -10, but waits after only
                // four, so the fifth runs into the next round's first swing; the rotation is set
                // directly after the loop.
                for (i = 0; i < 10; i++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        LeanTween.rotateAroundLocal(cups[k].gameObject, transform.forward, 10f, animationTime).setEase(LeanTweenType.easeInOutQuad);
                    }
                    yield return new WaitForSeconds(animationTime);
                    for (int k = 0; k < 4; k++)
                    {
                        LeanTween.rotateAroundLocal(cups[k].gameObject, transform.forward, -10f, animationTime).setEase(LeanTweenType.easeInOutQuad);
                    }
                    yield return new WaitForSeconds(animationTime);
                    for (int k = 0; k < 4; k++)
                    {
                        LeanTween.rotateAroundLocal(cups[k].gameObject, transform.forward, -10f, animationTime).setEase(LeanTweenType.easeInOutQuad);
                    }
                    yield return new WaitForSeconds(animationTime);
                    for (int k = 0; k < 4; k++)
                    {
                        LeanTween.rotateAroundLocal(cups[k].gameObject, transform.forward, 10f, animationTime).setEase(LeanTweenType.easeInOutQuad);
                    }
                    yield return new WaitForSeconds(animationTime);
                    for (int k = 0; k < 4; k++)
                    {
                        LeanTween.rotateAroundLocal(cups[k].gameObject, transform.forward, -10f, animationTime).setEase(LeanTweenType.easeInOutQuad);
                    }

                }

                yield return new WaitForSeconds(animationTime);
                for (int k = 0; k < 4; k++)
                {
                    cups[k].transform.localRotation = new Quaternion(0, 0, 0, 0);
                }

                for (int k = 0; k < 4; k++)
                {
                    LeanTween.scale(cups[k].gameObject, new Vector2(0.1f, 0.1f), animationTime / 2);
                    LeanTween.alpha(cups[k].gameObject, 1, animationTime);
                }
                yield return new WaitForSeconds(animationTime / 2);
                infoText.text = CTranslation.Instance.GetText("BonusGame.Cleopatra.ChooseOneCup");  /// Translation.

            }

            // Only from here does Cup.Click accept a pick, and the try controller is enabled for
            // it.
            state = gameState.choosing;

            // TRY --- enabling items
            tryController.Enable();
        }

        /// <summary>
        /// Once the slots are away, Cleopatra, the tray, the cups and the info box come up by the
        /// 810 they were lowered in Awake and the displays fade in. One cup is set to lose and the
        /// cups spread, reveal and shuffle.
        /// </summary>
        void ShowStuff()
        {
            // Resets the step and the pick counter for a new round. Each raise below adds 810 to
            // the current y, so the scene lands in place only from Awake's lowered positions.
            min = 1;
            gm.numOfLoses = 0;
            background.SetActive(true);
            LeanTween.moveLocalY(cleopatra.gameObject, cleopatra.transform.localPosition.y + 810f, animationTime).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.moveLocalY(tray.gameObject, tray.transform.localPosition.y + 810f, animationTime).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.moveLocalY(cupsParent, cupsParent.transform.localPosition.y + 810f, animationTime).setEase(LeanTweenType.easeInOutQuad);
            // The info box's tween calls Highlight when it arrives.
            LeanTween.moveLocalY(infoBox.gameObject, infoBox.transform.localPosition.y + 810f, animationTime).setEase(LeanTweenType.easeInOutQuad).setOnComplete(Highlight);
            lightLeft.AnimateAlpha(0, 1, animationTime, null);
            lightRight.AnimateAlpha(0, 1, animationTime, null);
            display.AnimateAlpha(0, 1, animationTime, null);
            coverBonusGame.AnimateAlpha(0, 1, animationTime, null);
            LeanTween.value(totalValueText.gameObject, totalValueText.SetAlpha, 0, 1, animationTime);
            kleopLoopSound.loop = true;
            kleopLoopSound.Play();
            // Marks one more lose cup before the first spread; the delayed AnimatePositions then
            // spreads and reveals the cups once the rise is done.
            SetItems();
            OnStuffShown();
            LeanTween.delayedCall(animationTime, AnimatePositions);
        }

        /// <summary>
        /// Randomizes which cup should be a lose.
        /// </summary>
        void SetItems()
        {
            int i;
            // Draws 0 to 3 until it finds a cup that is not already lose. Cup.Awake sets every cup
            // to win, so the first call ends after one draw.
            do
            {
                i = UnityEngine.Random.Range(0, 4);
            }
            while (cups[i].Type == itemType.lose);
            cups[i].SetType(itemType.lose);
            // With one call per round from ShowStuff, the count is 1 after the first round and
            // stops at 3.
            if (numOfLoses < 3)
            {
                numOfLoses++;
            }
        }

        /// <summary>
        /// Showing calls the base and hides the slots with ShowStuff as their callback. Hiding sets
        /// ending, settles through HideAll, shows the prize banner and schedules HideGame.
        /// </summary>
        public override void ShowWindow(bool show, System.Action OnActionEnd)
        {
            // The window itself is hidden by OnHidden once HideAll has settled the prize.
            if (show)
            {
                base.ShowWindow(show, null);
            }
            // Stored in both directions: showing fires it in OnStuffShown, hiding in OnSlotsShown.
            OnWindowActionEnd = OnActionEnd;

            if (show)
            {
                // During a daily bonus the close button stays hidden, and the hide branch leaves
                // it that way.
                if (GameManagerStatics.dailyBonusLoadBonusGame)
                {
                    ShowCloseButton(false);
                }
                else
                {
                    ShowCloseButton(true);
                }

                ShowMachine(false);
                ShowSlots(false, ShowStuff);
            }
            else
            {
                state = gameState.ending;
                if (!GameManagerStatics.dailyBonusLoadBonusGame)
                {
                    ShowCloseButton(false);
                }
                // HideAll settles the prize before its first yield, so this shows what is credited.
                StartCoroutine(HideAll());
                // The banner gets the total already multiplied by the bet, and DoHideWindow runs
                // as its callback.
                winBonusEffect.ShowYouWin(WinBonusTime, Utils.GetNumberWithSign((int)totalValue), DoHideWindow);
                HideGameDelayed();
            }
        }

        private void HideGameDelayed()
        {
            // Two seconds after the banner starts, HideGame passes the settled total to
            // WannaGoHome.
            LeanTween.delayedCall(2.0f, HideGame);
        }

        private void HideGame()
        {
            if (WannaGoHome((int)totalValue))
            {
                return;
            }
        }
    }


}
