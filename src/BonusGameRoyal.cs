using System;
using UnityEngine;

namespace TELRELOR
{
	/// <summary>
	/// Bonus window shown showOffset pixels off the screen's middle.
	/// </summary>
	public class BonusGameRoyal : WindowGame
	{
		protected float showOffset;

		public override void Awake()
		{
			base.Awake();
		}

		public override void ShowWindow(bool show, Action OnActionEnd)
		{
			base.ShowWindow(show, OnActionEnd);
			if (show)
			{
				tk2d.tk2dCameraAnchor ca = this.gameObject.SetAnchorCamera(Camera.main);
				ca.AnchorOffsetPixels = new Vector2(0, showOffset);
			}
		}
	}
}
