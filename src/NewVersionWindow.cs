/*
 * Holds the player until the game version is accepted. The OK button opens the store link from
 * gm.urls instead of closing the window, while CheckToHide polls gm.VersionOK every 0.2 seconds
 * and hides the window once it turns true. After hiding, NetworkNewVersionAvailable is dispatched
 * through LeanTween's event system.
 */
using UnityEngine;
using System.Collections;
using tk2d;

namespace TELRELOR
{
    public class NewVersionWindow : Window
    {
        [Space(10)]
        public tk2dUIItem okButton;

        public NewVersionWindow() { }

        public override void Awake()
        {
            base.Awake();

            Libs.Assert.IsAssigned(okButton);
        }

        public override void OnEnable()
        {
            base.OnEnable();

            okButton.OnClick += DoHideWindow;
            StartCoroutine(CheckToHide());
        }

        public override void OnDisable()
        {
            base.OnDisable();

            okButton.OnClick -= DoHideWindow;
        }

        /// <summary>
        /// Only opens the URL; the window stays up until CheckToHide closes it.
        /// </summary>
        private void DoHideWindow()
        {
            Application.OpenURL(gm.urls.Get("google_play"));
        }

        private IEnumerator CheckToHide()
        {
            while (!gm.VersionOK)
            {
                yield return new WaitForSeconds(0.2f);
            }

            HideWindow();
        }

        public override void OnWindowHidden()
        {
            base.OnWindowHidden();

            LeanTween.dispatchEvent(SolvoTix.CEvent.NetworkNewVersionAvailable);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
