/*
 * A select item that reveals itself when clicked and fades both of its sprites together. On reveal
 * it shows its win text only when the win amount is positive.
 */
using UnityEngine;
using TELRELOR;
using SolvoTix;
using Libs;

namespace TELRELOR
{
	public class Cover : BonusGameSelectItem
	{
        public Cover()
        {

        }

        public override void Start()
		{
			base.Start();
			uiItem.OnClick += Reveal;
		}

        public override void SetAlpha(float a)
        {
            sprite.SetAlpha(a);
            spriteDown.SetAlpha(a);
        }

        public override void OnRevealed()
        {
            base.OnRevealed();
            if(winAmount > 0)
            {
                winTextMesh.SetActive(true);
            }
        }
	}
}
