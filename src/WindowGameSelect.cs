/*
 * Runs a pick-a-prize bonus window whose win is bet × multiplier × coefficient. GetRandomItemValue
 * draws values from the winMult and winCoeffs pools. AddMultiplier or AddCoeffient fold a value
 * into the running factors, and a rise in win is tweened onto the text mesh. Awake resets the
 * factors and reads the number of attempts. RevealOthers disables every item and, two seconds
 * later, sets revealingOthers and force-reveals them all.
 */
using System.Collections.Generic;
using tk2d;
using UnityEngine;

namespace TELRELOR
{

	public class WindowGameSelect : WindowGame
	{

		[Space(10)]
		public tk2dTextMesh winTextMesh;

		[Space(10)]
		public int revealedItems = 0;
		public bool revealingOthers = false;
		public int revealedItemsMax = 2;

		protected int actMultiplier = 1;
		protected int actCoefficient = 1;
		
		public List<BonusGameSelectItem> chooseItems = new List<BonusGameSelectItem>();

		private int actWin = 0;
		
		protected int numCoefficients;
		
		protected List<int> winMult;
		protected List<int> winCoeffs;

		public override void Start()
		{
			base.Start();

			Libs.Assert.IsAssigned(winTextMesh);
		}
		
		public override void Awake()
		{
			base.Awake();
			
			// Both factors still hold their initializer value 1 here, so gameWin starts at the
			// bet; with a bet of 10 it is 10.
			gameWin = GetResult();
			
			actWin = 0;
			
			actMultiplier = 1;
			actCoefficient = 1;
			
			revealingOthers = false;
			revealedItems = 0;
			
			revealedItemsMax = (int)bgi.numberOfAttempts;
			
			numCoefficients = (int)bgi.numCoeffs;

            if (winTextMesh)
            {
                winTextMesh.text = GetWinText(0);
            }

		}
		
		public virtual int GetResult()
		{
			return (int)gm.lastSpinBet * actMultiplier * actCoefficient;
		}
		
		public virtual string GetWinText(int res)
		{
			int resultOfMultiplication = res == 0 ? GetResult() : res;
			return string.Format("{0} x {1} x {2} = {3}", Utils.GetNumber(actMultiplier), Utils.GetNumberWithSign((int)gm.lastSpinBet), Utils.GetNumber(actCoefficient), Utils.GetNumberWithSign(resultOfMultiplication));
		}
		
		/// <summary>
		/// Builds a pool of count values: numZeros zeros, the coefficient, its half and its tenth
		/// (at least 2), random fill, then a Fisher–Yates shuffle. With coefficient 50, count 6 and
		/// one zero this gives 0, 50, 25, 5 and two values from 5 to 24, in random order.
		/// </summary>
		protected List<int> GetMultipleList(BonusGameInfo bgi, int count, int numZeros)
		{
			int coeff = (int)bgi.betCoefficient;
			int maxCoeffN = coeff / 2;
			int minCoeffN = Mathf.Clamp(coeff / 10, 2, coeff);
			
			List<int> list = new List<int>();
			
			for (int i = 0; i < numZeros; i++)
			{
				list.Add(0);
			}
			
			list.Add(coeff);
			list.Add(maxCoeffN);
			list.Add(minCoeffN);
			
			int l = count - list.Count;
			for (int i = 0; i < l; i++)
			{
				list.Add(Random.Range(minCoeffN, maxCoeffN));
			}

			for (int i = 0; i < list.Count; i++)
			{
				int j = Random.Range(i, list.Count);
				int temp = list[i];
				list[i] = list[j];
				list[j] = temp;
			}
			
			return list;
		}
		
		/// <summary>
		/// With a bet of 10 and gameWin 10, AddCoeffient(3) makes the coefficient 3 and the result
		/// 30, and passes on a change of 20.
		/// </summary>
		public void AddCoeffient(int coeff)
		{
			actCoefficient *= coeff;
			
			int newWin = GetResult();
			
			AddWinAmount(newWin - (int)gameWin);
		}
		
		public void AddMultiplier(int amt)
		{
			// The first addition replaces the default 1 instead of adding to it: from 1, amounts 3
			// then 2 give 3 and then 5.
			if (actMultiplier == 1)
			{
				actMultiplier = 0;
			}
			
			actMultiplier += amt;
			
			int newWin = GetResult();
			
			AddWinAmount(newWin - (int)gameWin);
		}
		
		private void AddWinAmount(int amount)
		{
			gameWin = (int)gameWin + amount;
			
			// Only a rise animates the text, tweening from the displayed actWin to the new gameWin
			// over one second; any other change leaves the text as it is.
			if (amount > 0)
			{
				LeanTween.cancel(winTextMesh.gameObject);
				LeanTween.value(winTextMesh.gameObject, SetWinText, (float)actWin, (int)gameWin, 1f).setEase(LeanTweenType.easeInOutQuad);
			}
		}
		
		public virtual void GetRandomItemValue(out int win, out bool coeffMode)
		{
			if (winMult.Count == 0)
			{
				coeffMode = true;
				win = GetRandomWinCoeff();
				return;
			}
			if (winCoeffs.Count == 0)
			{
				coeffMode = false;
				win = GetRandomWinMult();
				return;
			}
			
			// With 3 multipliers and 1 coefficient left the ratio is 0.75, which gm.ActionWanted
			// turns into the choice; true draws a multiplier.
			float ratio = (float)winMult.Count / (winMult.Count + winCoeffs.Count);
			
			if (gm.ActionWanted(ratio))
			{
				coeffMode = false;
				win = GetRandomWinMult();
			}
			else
			{
				coeffMode = true;
				win = GetRandomWinCoeff();
			}
		}
		
		public int GetRandomWinMult()
		{
			int res = 0;
			
			int randomIndex = winMult.RandomIndex();
			
			if (revealingOthers == false)
			{
				randomIndex = CheckIndexInWinMult(randomIndex);
			}

			res = winMult[randomIndex];
			
			winMult.RemoveAt(randomIndex);
			
			return res;
		}
		
		public int GetRandomWinCoeff()
		{
			int res = 0;
			
			int randomIndex = winCoeffs.RandomIndex();
			
			if (revealingOthers == false)
			{
				randomIndex = CheckIndexInWinCoeff(randomIndex);
			}
			
			res = winCoeffs[randomIndex];
			
			winCoeffs.RemoveAt(randomIndex);
			
			return res;
		}
		
		/// <summary>
		/// When gm does not want a bonus-game win, the index walks down past entries equal to the
		/// drawn value, stopping at the first different one or at 0. In 5, 8, 8 a draw at 2 returns
		/// 0; in 8, 5, 8 it returns 1.
		/// </summary>
		private int CheckIndexInWinMult(int rind)
		{
			int k = rind;
			
			if (gm.WinActionWanted(WinAction.bonusGame) == false)
			{
				for (int oldWin = winMult[k]; (k > 0) && winMult[k] == oldWin; k--) { }
				
				if (k < 0)
				{
					k = 0;
				}
			}
			
			return k;
		}
		
		/// <summary>
		/// Same downward walk as CheckIndexInWinMult, over the coefficient pool.
		/// </summary>
		private int CheckIndexInWinCoeff(int rind)
		{
			int k = rind;
			
			if (gm.WinActionWanted(WinAction.bonusGame) == false)
			{
				for (int oldWin = winCoeffs[k]; (k > 0) && winCoeffs[k] == oldWin; k--) { }
				
				if (k < 0)
				{
					k = 0;
				}
			}
			
			return k;
		}

        public virtual void RefreshInfoText()
        {

        }

		public virtual void OnRevealOthers()
		{
		}
		
		public void RevealOthers()
		{
			foreach(BonusGameSelectItem item in chooseItems)
			{
				item.Enable(false);
			}
			
			LeanTween.delayedCall(gameObject, 2f, o => OnRevealed());
		}
		
		public void EnableChooseItems(bool en)
		{
			foreach (BonusGameSelectItem item in chooseItems)
			{
				item.Enable(en);
			}
		}
		
		public void SetChooseItemsAlpha(float a)
		{
			foreach (BonusGameSelectItem item in chooseItems)
			{
				item.SetAlpha(a);
			}
		}
		
		private void SetWinText(float w)
		{
			actWin = (int)w;
			winTextMesh.text = GetWinText(actWin);
		}
		
		private void OnRevealed()
		{
			transform.GetComponent<AudioSource>().loop = false;
			transform.GetComponent<AudioSource>().PlayWithVolumeCheck("bonusSelectRevealAll");
			
			OnRevealOthers();
			
			// This is set before the items are forced open, so every later draw keeps the raw
			// random index and skips the CheckIndex walk.
			revealingOthers = true;
			
			foreach(BonusGameSelectItem item in chooseItems)
			{
				item.forceReveal = true;
				item.Reveal();
			}
		}
		
		public override void OnDestroy()
		{
			base.OnDestroy();
			
			for (int i = 0; i < chooseItems.Count; i++)
			{
				chooseItems[i] = null;
			}
			
			chooseItems.Clear();
			chooseItems = null;
		}
		
		public override void OnShowDone()
		{
			base.OnShowDone();
		}

	}
}
