/*
 * Bet and menu panel for a slot machine: bet plus and minus, the win table button and the smiley
 * menu toggle. Each bet change goes through gm, then refreshes the bet text and the plus button,
 * and enables the spin button only when the bet does not exceed the chips. A coroutine rate-limits
 * the smiley button: smileys that finish are counted through LeanTween's SmileyAction.End event,
 * and after two of them the button stays off until 30 seconds pass.
 */
using System;
using System.Collections;
using UnityEngine;

using SolvoTix;

namespace TELRELOR
{   
    public class InfoPanel : MonoBehaviourGM
    {
        [Space(10f)]
        public Machine machine;
        
        public Windows windows;

        [Space(10f)]
        public ButtonBasic plusButton;
        public ButtonBasic minusButton;
        public tk2dUIItem winTableButton;

        [Space(10f)]
        public tk2dTextMesh betTextMesh;
        public SpinButton spinButton;
        
        public GameObject particlesGroup;

        [Space(10f)]
        public SmileysMenu smileysMenu;
        public ButtonGeneral smileyMenuButton;
        
        /// <summary>
        /// Counts smileys finished since the last reset; lastSmileTime holds the time of the latest
        /// smiley or of the latest reset.
        /// </summary>
        private int smileCounter;
        private DateTime lastSmileTime;

        void Awake ()
        {
            Libs.Assert.IsAssigned(windows);
            Libs.Assert.IsAssigned(machine);
            Libs.Assert.IsAssigned(plusButton);
            Libs.Assert.IsAssigned(minusButton);
            Libs.Assert.IsAssigned(winTableButton);
            Libs.Assert.IsAssigned(particlesGroup);
            Libs.Assert.IsAssigned(spinButton);
            Libs.Assert.IsAssigned(betTextMesh);
            Libs.Assert.IsAssigned(smileysMenu);
            Libs.Assert.IsAssigned(smileyMenuButton);

            // Starting 60 s in the past puts the first check already beyond the 30-second window.
            lastSmileTime = UnbiasedTime.Instance.Now().AddSeconds(-60);
            
            // The check loop is started only here; Unity stops it if the object is deactivated,
            // and OnEnable does not start it again.
            UpdatePanel();
            StartCoroutine(CheckSmileyMenu());
        }

        void OnEnable()
        {
            winTableButton.OnClick += ShowWinTable;

            minusButton.UIItem.OnClick += MinusBet;
            plusButton.UIItem.OnClick += PlusBet;
            smileyMenuButton.UIItem.OnClick += ShowSmileyMenu;

            // LeanTween dispatches the end event to listeners registered for this object and event
            // id; the listener is removed in OnDisable.
            LeanTween.addListener(gameObject, (int)SmileyAction.End, RefreshCountCallback);
        }
        
        void OnDisable()
        {
            winTableButton.OnClick -= ShowWinTable;

            minusButton.UIItem.OnClick -= MinusBet;
            plusButton.UIItem.OnClick -= PlusBet;
            smileyMenuButton.UIItem.OnClick -= ShowSmileyMenu;

            LeanTween.removeListener(gameObject, (int)SmileyAction.End, RefreshCountCallback);
        }

        private void RefreshCountCallback(LTEvent obj)
        {
            smileCounter++;
            lastSmileTime = UnbiasedTime.Instance.Now();
        }
        
        public void UpdatePanel()
        {   
            UpdateBetInfo();
        }

        private void PlusBet()
        {
            gm.SetBetToNext();

            UpdateBetInfo();
            // A bet of 50 with 40 chips turns the spin button off.
            spinButton.EnableButton((int) gm.ActualBet <= gm.ActualChips);

            Exts.PlaySoundWithVolumeCheck(plusButton.gameObject, "betPlus");
        }

        private void MinusBet()
        {
            // At a bet of 1, minus wraps to the maximum bet; this path skips the spin button
            // check, the sound and WannaHideNeedCoins.
            if (gm.ActualBet == 1)
            {
                gm.SetActualBet(gm.ActualMaxBet);
                UpdateBetInfo();
                return;
            }
            
            gm.SetBetToPrev();

            UpdateBetInfo();
            spinButton.EnableButton((int) gm.ActualBet <= gm.ActualChips);

            Exts.PlaySoundWithVolumeCheck(minusButton.gameObject, "betMinus");
            machine.WannaHideNeedCoins();
        }
        
        public void UpdateBetInfo()
        {
            betTextMesh.text = Utils.GetNumberWithSign(gm.ActualBet);

            UpdateBetButtons();
        }

        public void UpdateBetButtons()
        {
            // Plus is turned off only at the maximum bet; minus is never turned off here.
            plusButton.EnableButton(gm.ActualBet == gm.ActualMaxBet ? false: true);
        }
        
        public void UpdateBetButtonsMaxBet()
        {
            plusButton.EnableButton(true);
            minusButton.EnableButton(true);
        }

        public void EnableMachineButtons(bool en)
        {
            machine.EnableButtons(en);
        }

        private void ShowWinTable()
        {
            windows.ShowWindow(WindowType.winTable);
        }

        private IEnumerator CheckSmileyMenu()
        {
            int maxSmileys = 2;
            float minSeconds = 30.0f;

            while (true)
            {
                var ts = UnbiasedTime.Instance.Now().Subtract(lastSmileTime);

                // Two smileys 10 s apart set the counter to 2 and turn the button off; 30 s after
                // the second one the counter resets and the button turns on again.
                if (ts.TotalSeconds >= minSeconds && smileCounter > 0)
                {
                    smileCounter = 0;
                    lastSmileTime = UnbiasedTime.Instance.Now();
                }

                bool en = smileCounter < maxSmileys || ts.TotalSeconds >= minSeconds;
                smileyMenuButton.EnableButton(en);
                
                yield return new WaitForSeconds(0.5f);
            }
        }

        private void ShowSmileyMenu()
        {
            // Toggles the menu: a visible menu is hidden, and a hidden one is shown only when no
            // window is open.
            if (smileysMenu.IsVisible())
            {
                smileysMenu.WannaHide();
            }
            else if (!windows.WindowOpened())
            {
                smileysMenu.WannaShow();
            }
        }

        private void SetToMaxBet()
        {
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            machine = null;
            
            plusButton = null;
            minusButton = null;
            
            betTextMesh = null;
            spinButton = null;

            particlesGroup = null;
        }
    }
}
