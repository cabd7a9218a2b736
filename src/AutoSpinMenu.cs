/*
 * A pop-up of auto-spin choices: buttons in roundButtons map by list position to the rounds array,
 * and a click hides the menu, sets the machine's round count and turns auto-spin on. Handlers
 * exist only while the object is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using Libs;

namespace TELRELOR
{
    /// <summary>
    /// Opened by holding the spin button: each button starts auto-spin for its number of rounds,
    /// 10, 25, 50 and 100 in order.
    /// </summary>
    [RequireComponent(typeof(AlphaHelper))]
    public class AutoSpinMenu : MonoBehaviour
    {
        [Space(10f)]
        public Machine machine;
        public List<tk2dUIItem> roundButtons = new List<tk2dUIItem>();

        /// <summary>
        /// Matched to roundButtons by index; a list longer than this reuses the last value, so a
        /// fifth button also gives 100.
        /// </summary>
        private int[] rounds = { 10, 25, 50, 100 };
        private AlphaHelper alphaHelper;

        void Awake()
        {
            Assert.IsAssigned(machine);
            alphaHelper = GetComponent<AlphaHelper>();
        }

        void Start()
        {
            // AlphaHelper sets alpha 0 in Awake without showOnAwake; this also switches the object
            // off so it starts fully hidden.
            if (!alphaHelper.Visible())
            {
                gameObject.SetActive(false);
            }
        }

        void OnEnable()
        {
            foreach (tk2dUIItem item in roundButtons)
            {
                item.OnClickUIItem += OnRoundsClick;
            }
        }

        void OnDisable()
        {
            foreach (tk2dUIItem item in roundButtons)
            {
                item.OnClickUIItem -= OnRoundsClick;
            }
        }

        public void ShowAutoSpin()
        {
            // A quicker fade-in than AlphaHelper's default of 0.3 seconds.
            alphaHelper.Show(null, 0.1f);
        }

        public void WannaHide()
        {
            // An inactive menu is already hidden, so no fade is started on it.
            if (gameObject.activeSelf)
            {
                alphaHelper.Hide();
            }
        }

        private void OnRoundsClick(tk2dUIItem item)
        {
            int index = roundButtons.IndexOf(item);
            WannaHide();
            machine.autoSpinRounds = rounds[Mathf.Min(index, rounds.Length - 1)];
            machine.SetAutoSpin(true, true);
        }

        void OnDestroy()
        {
            machine = null;
            roundButtons.Clear();
            alphaHelper = null;
        }
    }
}
