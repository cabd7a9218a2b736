/*
 * Wires the game scene: game-mode sounds on Awake, scene visibility passed on to the machine, and
 * a home button whose handler is attached only while enabled.
 */
using UnityEngine;
using SolvoTix;
using Libs;

namespace TELRELOR
{
    /// <summary>
    /// The game scene's controller. Home asks through the done-playing window; leaving loads the
    /// lobby.
    /// </summary>
    public class GameController : MonoBehaviourSceneController
    {
        [Space(10f)]
        public Machine machine;
        public Windows windows;
        public tk2dUIItem homeButton;

        public override void Awake()
        {
            base.Awake();

            Assert.IsAssigned(machine);
            Assert.IsAssigned(windows);
            Assert.IsAssigned(homeButton);

            CSingleton<SoundManager>.Instance.InitSoundManager(SoundManager.LoadMode.game);
        }

        void OnEnable()
        {
            homeButton.OnClick += ShowDonePlaying;
        }

        void OnDisable()
        {
            homeButton.OnClick -= ShowDonePlaying;
        }

        public override void OnSceneVisible()
        {
            machine.OnSceneVisible();
        }

        private void ShowDonePlaying()
        {
            // A click while any window is open does nothing, so the done-playing window never
            // opens on top of another one.
            if (!windows.WindowOpened())
            {
                windows.ShowWindow(WindowType.donePlaying, null);
            }
        }

        public void GoHome()
        {
            // Auto-spin is stopped and the machine's buttons disabled before the load so no spin
            // starts while the scene changes.
            machine.SetAutoSpin(false, true);
            machine.EnableButtons(false);
            LoadLevelSelectScene();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            machine = null;
            windows = null;
        }
    }
}
