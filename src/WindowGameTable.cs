/*
 * Table bonus window whose win is read from winValues at the focused position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TELRELOR
{
	
	public class WindowGameTable : WindowGame
	{
		public PlayerController playerController;

		protected List<int> winValues = new List<int>();
		protected int actFocusPos = 0;
		
		protected void Activate(tk2dSprite sprite)
		{
			sprite.gameObject.Activate();
		}
		
		public override int GetGameWin()
		{
			gameWin = 0;
			
			// actFocusPos counts from 1; 0 gives no win, and 3 reads winValues[2].
			int ind = actFocusPos - 1;
			
			if (ind >= 0)
			{
				gameWin = winValues[ind];
			}
			
			return gameWin;
		}
	}
}
