using System;
using UnityEngine;
using tk2d;

namespace TELRELOR
{
	/// <summary>
	/// One slot of the bonus wheel: its prize, shown on its text; the two opposite top prizes use
	/// the max sprite.
	/// </summary>
	public class WheelItem : MonoBehaviour
	{
		public tk2dSprite sprite;
		public tk2dTextMesh winText;

		public string normalSprite = "wheelItem";
		public string maxSprite = "wheelItemMax";

		public int winAmount;
		public bool isDiamond;

		public void SetItem(int amount, bool isMax)
		{
			winAmount = amount;
			winText.text = Utils.GetNumber(amount);
			sprite.SetSprite(isMax ? maxSprite : normalSprite);
		}

		/// <summary>
		/// The slot the wheel stopped on pulses once; OnEnd runs after it.
		/// </summary>
		public void ShowWinEffect(Action OnEnd)
		{
			Vector3 scale = transform.localScale;
			LeanTween.scale(gameObject, scale * 1.3f, 0.3f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
			{
				LeanTween.scale(gameObject, scale, 0.3f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => { Utils.CallAction(OnEnd); });
			});
		}
	}
}
