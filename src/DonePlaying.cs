/*
 * Window about leaving a special game, with a text chosen by the machine's special game type. The
 * home button returns through GameController.GoHome, the continue button closes the window, and
 * once the window is hidden the whole object is deactivated.
 */
using UnityEngine;
using SolvoTix;

namespace TELRELOR
{
    public class DonePlaying : Window
    {
        [Space(10f)]
        public GameController gameController;

        [Space(10f)]
        public tk2dTextMesh infoText;
        public tk2dUIItem homeButton;
        public tk2dUIItem contButton;

        void Start()
        {
            Libs.Assert.IsAssigned(gameController);
            Libs.Assert.IsAssigned(infoText);
            Libs.Assert.IsAssigned(homeButton);
            Libs.Assert.IsAssigned(contButton);

            // The text is picked once, at Start; any other special game type keeps the text set in
            // the scene.
            switch (gm.machineInfo.specialGameType){
                case SpecialGameType.megaWin:
                    infoText.text = CTranslation.Instance.GetText("Game.LoseMegaWinItems");
                    break;
                case SpecialGameType.megaWinProgress:
                    infoText.text = CTranslation.Instance.GetText("Game.LoseMegaWinProgress");
                    break;
                case SpecialGameType.wilds:
                    infoText.text = CTranslation.Instance.GetText("Game.LoseSpecialGame");
                    break;
            }
        }

        public override void OnEnable()
        {
            base.OnEnable();

            homeButton.OnClick += Exit;
            // Continue only closes the window through the base class's HideWindow.
            contButton.OnClick += HideWindow;
        }

        public override void OnDisable()
        {
            base.OnDisable();

            homeButton.OnClick -= Exit;
            contButton.OnClick -= HideWindow;
        }

        private void Exit()
        {
            gameController.GoHome();
        }

        public override void OnWindowHidden()
        {
            base.OnWindowHidden();

            // Deactivating the object also runs OnDisable, which detaches both button handlers.
            Exts.Deactivate(gameObject);
        }
    }
}
