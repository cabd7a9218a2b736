/*
 * Royal bonus game variant whose only change is a show offset of -30.
 */
using UnityEngine;

namespace TELRELOR
{
	public class BonusGameZombie : BonusGameRoyal 
	{
		public override void Awake()
		{
			base.Awake();
			showOffset = -30;
		}
	}
}
