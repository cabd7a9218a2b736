/*
 * One reward row: an icon sprite with uniform x-y scale, a caption, and a "new" badge toggled by
 * showNew. CheckInfoTextSize shrinks the caption to fit xLimit wide, with scale capped at
 * maxScale.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using tk2d;

namespace TELRELOR
{
	public class ProfileMenuNewItem : MonoBehaviour
	{
        [Space(10)]
        public tk2dSprite icon;
        public tk2dTextMesh infoText;
        public GameObject iconNew;

        public ProfileMenuNewItem() { }

        private void Awake()
        {
            Libs.Assert.IsAssigned(icon);
            Libs.Assert.IsAssigned(infoText);
            Libs.Assert.IsAssigned(iconNew);
        }

        /// <summary>
        /// z scale stays 1, so only the icon's width and height change.
        /// </summary>
        public void SetInfo(string spriteName, string text, bool showNew, float iconScale = 1.0f)
        {
            icon.SetSprite(spriteName);
            icon.scale = new Vector3(iconScale, iconScale, 1.0f);
            infoText.text = text;
            iconNew.SetActive(showNew);
        }

        public void CheckInfoTextSize(float xLimit, float maxScale)
        {
            infoText.ScaleCheckSize(infoText.text, xLimit, maxScale);
        }
	}
}
