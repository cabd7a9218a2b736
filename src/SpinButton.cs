/*
 * Turns presses on the spin button into either a single spin or the auto-spin menu. OnButtonDown
 * starts a hold that Update times; once it reaches downTimeWanted (one second) the auto-spin menu
 * opens and the hold ends, and the release then finds autoSpinShowed set and starts no spin. A
 * release before that calls Machine.StartSpin. Without an autoSpinMenu no hold is tracked, so
 * every enabled release spins. Enable switches the tk2dUIItem, the sprite and the optional
 * Highlight together.
 */
using UnityEngine;
using Lean;
using Libs;

namespace TELRELOR
{
    /// <summary>
    /// The SpinButton calls Machine.StartSpin()
    /// </summary>

    [RequireComponent(typeof(BoxCollider))]
    public class SpinButton : MonoBehaviourGM
    {
        [Space(10f)]
        public Machine machine;
        float downTimeWanted = 1.0f;
        public tk2d.tk2dTextMesh remainingTextMesh;
        [Space(10f)]
        public AutoSpinMenu autoSpinMenu;

        Highlight highlight;
        tk2d.tk2dSprite sprite;
        float downTime = 0;
        bool isDown = false;
        bool autoSpinShowed = false;
        bool cacheEnabled = true; // IsEnabled() was too expensive because it was called often

        private tk2d.tk2dUIItem _uiItem;
        public tk2d.tk2dUIItem UIItem
        {
            get
            {
                if (_uiItem == null)
                {
                    _uiItem = GetComponent<tk2d.tk2dUIItem>();
                }
                return _uiItem;
            }
        }

        void Awake()
        {
            Assert.IsAssigned(machine);
            highlight = GetComponent<Highlight>();
            sprite = GetComponent<tk2d.tk2dSprite>();
            Assert.IsAssigned(sprite);
        }

        void Update()
        {
            if (isDown)
            {
                downTime += Time.deltaTime;
                // Example: at 60 frames per second downTime reaches 1.0 after about 60 frames;
                // clearing isDown makes the menu open only once per hold.
                if (downTime >= downTimeWanted)
                {
                    autoSpinShowed = true;
                    autoSpinMenu.ShowAutoSpin();
                    isDown = false;
                }
            }
        }

        void OnEnable()
        {
            // OnDown only feeds the hold-to-open path, so it is subscribed only when a menu
            // exists; OnDisable checks the same field when unsubscribing.
            if (autoSpinMenu != null)
            {
                UIItem.OnDown += OnButtonDown;
            }
            UIItem.OnRelease += OnButtonRelease;
        }

        void OnDisable()
        {
            if (autoSpinMenu != null)
            {
                UIItem.OnDown -= OnButtonDown;
            }
            UIItem.OnRelease -= OnButtonRelease;
        }

        void OnButtonDown()
        {
            // A disabled button ignores a press, and its release only ends the hold.
            if (!UIItem.enabled)
            {
                return;
            }
            autoSpinShowed = false;
            isDown = true;
        }

        void OnButtonRelease()
        {
            if (!UIItem.enabled)
            {
                downTime = 0;
                isDown = false;
                return;
            }
            // A hold that opened the auto-spin menu uses up the press, so releasing does not also
            // spin.
            if (!autoSpinShowed)
            {
                StartSpin();
            }
            downTime = 0;
            isDown = false;
        }

        public void EnableButton(bool enable, bool uiItemOnly = false)
        {
            Enable(enable);
        }

        public void Enable(bool enable)
        {
            // Only a change of state is applied; since the cache starts true, an Enable(true)
            // before any Enable(false) does nothing.
            if (cacheEnabled == enable)
                return;
            cacheEnabled = enable;

            UIItem.enabled = enable;
            // The sprite name picks the normal or the greyed-out look to match the enabled state.
            sprite.SetSprite(enable ? "Btn_Spin" : "Btn_Spin_D");
            if (highlight)
            {
                if (enable)
                {
                    highlight.RestartEffect();
                }
                else
                {
                    highlight.StopEffect();
                }
            }
        }

        void StartSpin()
        {
            machine.StartSpin();
        }

        /// <summary>
        /// Turns auto-spin off on the machine and clears its remaining round count.
        /// </summary>
        public void StopAutoSpin()
        {
            machine.SetAutoSpin(false, true);
            machine.autoSpinRounds = 0;
        }

        public void SetRemaingTextMesh(int val)
        {
            // The remaining-count text is optional; without one the call does nothing.
            if (!remainingTextMesh)
                return;
            remainingTextMesh.text = Utils.GetNumber(val);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            highlight = null;
            sprite = null;
            _uiItem = null;
        }
    }
}
