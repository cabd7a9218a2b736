/*
 * Handles a tap on one smiley in the smiley menu: it sends an action hit with the smiley id
 * through TCPConnection, dispatches the menu-selection event through LeanTween, and asks the menu
 * to hide. In a tutorial game it first shows the tutorial smile. The item is disabled on every
 * enable; SmileysMenu enables the items in its list when its show fade is done.
 */
using SolvoTix;
using UnityEngine;
using Lean;
using P31RestKit;
using Libs;
/// <summary>
/// 表情互动的SCRIPT
/// </summary>
namespace TELRELOR
{
    public class SmileyAction : MonoBehaviourGM
    {
        [Space(10f)]
        public SmileysMenu smileyMenu;

        [Space(10f)]
        public int smileyId = 0;
        private tk2d.tk2dUIItem uiItem;
        [Space(10f)]
        public TournamentGame tournamentGame;

        private void Awake()
        {
            Assert.IsAssigned(tournamentGame);
            Assert.IsAssigned(smileyMenu);
            uiItem = GetComponent<tk2d.tk2dUIItem>();
            Assert.IsAssigned(uiItem);
        }

        private void OnEnable()
        {
            uiItem.enabled = false;
            uiItem.OnClick += SmileyClick;
        }

        private void OnDisable()
        {
            uiItem.OnClick -= SmileyClick;
        }

        /// <summary>
        /// The event of a smiley sent from the menu, the one SmileyClick dispatches; InfoPanel counts it.
        /// </summary>
        public const int End = (int)Events.SMILE_SELECTED_IN_MENU;

        private void SmileyClick()
        {
            if (GameManagerStatics.tutorialGame)
            {
                tournamentGame.ShowMySmilesTutorial(smileyId);
            }

            // Disabled before the hit is sent; the menu's next show-done event is what enables its
            // items again.
            uiItem.enabled = false;
            TCPConnection.Instance.Hit("action", false, "uid", gm.UserId, "tournamentId", GameManagerStatics.tournamentId, "type", "smile", "val", smileyId.ToString());
            LeanTween.dispatchEvent((int)Events.SMILE_SELECTED_IN_MENU);
            smileyMenu.WannaHide();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            uiItem = null;
        }
    }
}
