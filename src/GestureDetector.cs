/*
 * Detects horizontal swipes from the first touch and raises OnSwipe. Update records the start
 * position when the touch begins. When the touch ends, it fires the event if horizontal movement
 * is larger than vertical movement and also larger than swipeMinDistance.
 */
using System;
using Beebyte.Obfuscator;
using SolvoTix;
using UnityEngine;

namespace TELRELOR
{	
	[SkipRename]
	[CSingleton(false)]
	public class GestureDetector : CSingleton<GestureDetector>
	{
		
		public enum SwipeDirection
		{
			left,
			right,
		}

		protected float swipeMinDistance = 50.0f;
		Vector2 swipeStartPos;

		
		public event Action<SwipeDirection,Vector2,float> OnSwipe;

		
		/// <summary>
		/// The implicit Vector3 to Vector2 conversion drops z.
		/// </summary>
		Vector2 GetPosition(Vector3 pos) {return pos;}

		void Update()
		{
			if(Input.touchCount == 0)
				return;

			var touch = Input.touches[0];
			switch(touch.phase)
			{
			case TouchPhase.Began:
				swipeStartPos = GetPosition(touch.position);
				break;
			case TouchPhase.Ended:
				var endPos = GetPosition(touch.position);
				var fx = endPos.x - swipeStartPos.x;
				var fy = endPos.y - swipeStartPos.y;

				// For a start of (100,100) and an end of (40,120), fx is -60 and fy is 20, so the
				// result is a left swipe with a distance of about 63.2.
				if(Mathf.Abs(fx) > Mathf.Abs(fy) && Mathf.Abs(fx) > swipeMinDistance)
				{
					if(OnSwipe != null)
						OnSwipe(fx > 0 ? SwipeDirection.right : SwipeDirection.left, swipeStartPos, (touch.position-swipeStartPos).magnitude);
				}
				break;
			}
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Subscribers are cleared so they are not kept alive after the singleton is destroyed.
			OnSwipe = null;
		}
	}
}
