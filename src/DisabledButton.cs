/*
 * Switches a tk2d up/down button between an enabled and a disabled look by turning its UI item on
 * or off and setting its up-state sprite to normalSpriteName or disabledSpriteName. It can also
 * tint the button's child label. Awake caches the button, its up-state sprite and the first child
 * text mesh, and the UiItem property fetches the tk2dUIItem on first use.
 */
using UnityEngine;

namespace TELRELOR
{
    public class DisabledButton : MonoBehaviour
    {
        public string normalSpriteName;
        public string disabledSpriteName;

        private tk2dUIUpDownButton button;
        private tk2dSprite upStateSprite;
        /// <summary>
        /// Looked up on first access and cached; if the object has no tk2dUIItem it stays null and
        /// the lookup is tried again on the next access.
        /// </summary>
        public tk2dUIItem UiItem {
            get {
                if (_uiItem == null){
                    _uiItem = GetComponent<tk2dUIItem>();
                }
                return _uiItem;
            }
        }
        private tk2dUIItem _uiItem;
        private tk2dTextMesh textMesh;
        
        void Awake ()
        {
            button = gameObject.GetComponent<tk2dUIUpDownButton>();
            Libs.Assert.IsAssigned(button);

            if (button.upStateGO)
            {
                upStateSprite = button.upStateGO.GetComponent<tk2dSprite>();
            }
            
            Libs.Assert.IsAssigned(upStateSprite);

            textMesh = gameObject.GetComponentInChildren<tk2dTextMesh>();
        }

        /// <summary>
        /// With itemOnly true only input is toggled, so EnableButton(false, true) blocks clicks
        /// while the button still shows normalSpriteName.
        /// </summary>
        public void EnableButton(bool en, bool itemOnly = false)
        {
            if (button)
            {
                button.uiItem.enabled = en;
            }

            if (!upStateSprite || itemOnly)
            {
                return;
            }
            
            upStateSprite.SetSprite(en ? normalSpriteName : disabledSpriteName);
        }
        
        public void SetTextColor(int r, int g, int b)
        {
            if (!textMesh)
            {
                return;
            }
            
            // Channels come in as 0 to 255 and Color takes 0 to 1, so 255 gives 1.0 and 128 about
            // 0.502; alpha is set to 1.
            float channelScale = 1f / 255f;
            textMesh.color = new Color(r * channelScale, g * channelScale, b * channelScale);
        }
        
        void OnDestroy ()
        {
            button = null;
            upStateSprite = null;
            _uiItem = null;
        }
    }
}
