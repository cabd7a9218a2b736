using UnityEngine;
using tk2d;

namespace TELRELOR
{
	/// <summary>
	/// One item of a pick-an-item bonus game. A pick draws a multiplier or a coefficient from the
	/// game and adds it to the win; once the picks are used up the game reveals the rest with
	/// forceReveal, which only shows their values.
	/// </summary>
	public class BonusGameSelectItem : MonoBehaviour
	{
		public tk2dUIItem uiItem;
		public tk2dSprite sprite;
		public tk2dSprite spriteDown;
		public tk2dTextMesh winTextMesh;

		public WindowGameSelect gameSelectObject;

		public int winAmount;
		public bool forceReveal;

		private bool revealed;

		public virtual void Start()
		{
			Libs.Assert.IsAssigned(uiItem);
			Libs.Assert.IsAssigned(sprite);
			Libs.Assert.IsAssigned(winTextMesh);
			Libs.Assert.IsAssigned(gameSelectObject);

			winTextMesh.text = string.Empty;
			// Revealing twice is ignored, so a subclass may add Reveal to the click as well.
			uiItem.OnClick += Reveal;
		}

		public virtual void SetAlpha(float a)
		{
			sprite.SetAlpha(a);
		}

		public void Enable(bool en)
		{
			uiItem.enabled = en;
		}

		public void Reveal()
		{
			if (revealed)
			{
				return;
			}
			if (!forceReveal && gameSelectObject.revealedItems >= gameSelectObject.revealedItemsMax)
			{
				return;
			}
			revealed = true;
			Enable(false);

			bool coeffMode;
			gameSelectObject.GetRandomItemValue(out winAmount, out coeffMode);
			winTextMesh.text = coeffMode ? "x" + Utils.GetNumber(winAmount) : Utils.GetNumber(winAmount);

			if (!forceReveal)
			{
				if (coeffMode)
				{
					gameSelectObject.AddCoeffient(winAmount);
				}
				else
				{
					gameSelectObject.AddMultiplier(winAmount);
				}
				gameSelectObject.IncGamePlayed();
				gameSelectObject.revealedItems++;
				gameSelectObject.RefreshInfoText();
				if (gameSelectObject.revealedItems == gameSelectObject.revealedItemsMax)
				{
					gameSelectObject.RevealOthers();
				}
			}

			sprite.AnimateAlpha(1f, 0f, 0.3f, OnRevealed);
		}

		public virtual void OnRevealed()
		{
			sprite.gameObject.Deactivate();
		}
	}
}
