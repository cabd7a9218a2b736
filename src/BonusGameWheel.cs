/*
 * Runs a three-spin prize wheel bonus round. On wake it builds twelve prize slots from the last
 * bet and preselects the slot each spin will land on, with the game manager biasing the pick
 * toward higher or lower prizes. Each start-button click tweens the wheel until the chosen slot
 * reaches a fixed orientation: the tween writes a target angle and FixedUpdate applies it. When a
 * spin settles, its prize is counted into actualWin. After the third spin the base window's panels
 * are shown, winnings are credited, and a delayed hide sequence closes and destroys the window.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using Libs;
using UnityEngine;
using tk2d;

namespace TELRELOR
{
	public class BonusGameWheel : WindowGame 
	{
		public AudioAction wheelAudioAction;
		public GameObject arrow;
		public GameObject wheel;
		public GameObject buttonBG;
		[Space(10)]
		public tk2dSprite coverBonusGame;
		public tk2dUIItem startButton;
		public GameObject lightObj;
		public WheelItem wheelItemPrefab;
		public tk2dTextMesh actualWinText;
		public tk2dTextMesh spinsLeftText;
		string spinsWordText;
		float wheelPos = -100;
		float arrowPos = 405;
		float animTime = 0.6f;
		float lightTime = 0.2f;
		WheelItem wannaFindObject;
		ObscuredInt actualWin = 0;
		List<WheelItem> wantedItemsCoins = new List<WheelItem>();
		bool panelsShown = false;
		private float rotateAngle;
		float coinsAvg = 0;
		Action OnShowActionEnd;
		int spinsLeft;
		/// <summary>
		/// Target wheel angle, written by the tween callback and copied to the wheel each physics
		/// step. It is seeded in Start so the first FixedUpdate keeps the wheel's current angle
		/// instead of snapping it to zero.
		/// </summary>
		Vector3 vectorHolderForFixedUpdate;
		/// <summary>
		/// Most recent angle accepted from the tween; later values are taken only when they are
		/// smaller, so the wheel keeps turning one way.
		/// </summary>
		private float lastRotationValue;
		
		public override void Start()
		{
			base.Start();
			Libs.Assert.IsAssigned(wheelAudioAction);
			Libs.Assert.IsAssigned(arrow);
			Libs.Assert.IsAssigned(wheel);
			Libs.Assert.IsAssigned(buttonBG);
			Libs.Assert.IsAssigned(lightObj);
			Libs.Assert.IsAssigned(wheelItemPrefab);
			Libs.Assert.IsAssigned(startButton);
			vectorHolderForFixedUpdate = wheel.transform.eulerAngles;
			
			Libs.Assert.IsAssigned(coverBonusGame);
			if(GameManagerStatics.dailyBonusLoadBonusGame)
				coverBonusGame.SetSprite("Dolar_Icon_Big");
			else
				coverBonusGame.SetSprite("Coin_Icon_Big");
		}


		public override void Awake()
		{
			base.Awake();
			startButton.OnClick += StartRotate;
			spinsLeft = 3;
			actualWin = 0;
			actualWinText.text = Utils.GetNumber(actualWin).ToString();
			spinsLeftText.text = SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("BonusGame.Wheel.Spins", new object[] { spinsLeft });

			InitWinValues();

			// InitWinValues must have picked the first target slot by now, because StartRotate
			// reads it on the first click.
			Libs.Assert.IsAssigned(wannaFindObject);
		}

		protected override void InitWinValues()
		{
			if (bgi == null)
				bgi = gm.bonusGames[gameName];

			int itemCount = 12;
			// With lastSpinBet 20 and betCoefficient 100, maxWin is 2000 and the step is 50, so
			// second and third come from 666 and 500 rounded by Utils.RoundToNumber with a step of
			// 50.
			int maxWin = (int)gm.lastSpinBet * (int)bgi.betCoefficient;
			int winningStep = (maxWin > 1000) ? 50 : 10;
			int second = Utils.RoundToNumber(maxWin / 3, winningStep);
			int third = Utils.RoundToNumber(maxWin / 4, winningStep);
			List<int> arr = new List<int>();
			// first item is always max win in bonus game
			arr.Add(maxWin);
			// second and third are dependent of gm.lastSpinBet
			arr.Add(Utils.RoundToNumber(second, winningStep));
			arr.Add(third);

			// emptySpace is only one
			arr.Add(0);
			// The four fixed values leave eight slots, each filled with a random amount between
			// MinimalBet and third, so the wheel holds twelve values with a single zero.
			int leftCoinsPositions = itemCount - arr.Count;
			for (int i = 0; i < leftCoinsPositions; i++)
			{
				// rest items are equal gm.MinimalBet or evenly winning step 
				arr.Add(Utils.RoundToNumber(UnityEngine.Random.Range(gm.MinimalBet, third), winningStep));
			}

			// calculate average of not zero items
			int sum = 0;
			foreach (int n in arr)
				sum += n;
			
			// Divides by 11 rather than 12 because the single zero slot is excluded from the
			// average.
			coinsAvg = (float)sum / (arr.Count - 1);

			// Integer division gives 30 degrees per slot.
			float angle = 360 / itemCount;
			List<int> maxSlots = new List<int>();
			maxSlots.Add(0);
			maxSlots.Add(6);
			wantedItemsCoins.Clear();

			// set max rewards always oposite
			for(int j=0; j<maxSlots.Count; j++) {
				// The first pass places maxWin at slot 0. The second pass takes the new list head,
				// which is second, and places it at slot 6 across from it; both are marked as max.
				SetWheelItem(maxSlots[j], angle, arr[0], true);
				arr.RemoveAt(0);
			}

			// set rest winning items
			for (int j = 0; j < itemCount; j++)
			{
				// skip special positions
				if (maxSlots.Contains(j)) continue;

				// set random winning item position
				int x = UnityEngine.Random.Range(0, arr.Count);
				SetWheelItem(j, angle, arr[x], false);
				arr.RemoveAt(x);
			}

			maxSlots.Clear();
			maxSlots = null;

			// first sort items in list by winning amount
			wantedItemsCoins.Sort((WheelItem f, WheelItem n) => n.winAmount.CompareTo(f.winAmount));

			// find wanted winning item position
			int pivot = wantedItemsCoins.Count / 2;
			int pivotPos = gm.WinActionWanted(WinAction.bonusGame, 0.5f) ?
				UnityEngine.Random.Range(0, pivot + 1) : // higher wins
				UnityEngine.Random.Range(pivot + 1, wantedItemsCoins.Count);	// lower wins

			wannaFindObject = wantedItemsCoins[pivotPos];
		}

		void SetWheelItem(int ind, float angle, int amount, bool isMax)
		{
			float r = 250;
			// Places the item on a circle of radius 250 around the wheel centre, one angle step
			// per slot index.
			float x = r*Utils.Sin(ind*angle), y = r*Utils.Cos(ind*angle);

			WheelItem w = GameObject.Instantiate(wheelItemPrefab);
			w.name = "wheelItem_" + ind;
			w.transform.parent = wheel.transform;
			w.transform.localPosition = new Vector3(x,y,-0.2f);
			// StartRotate relies on this 90-minus-slot-angle offset when it turns the chosen item
			// to the landing orientation.
			w.transform.Rotate(0,0,90-ind*angle);
			// Only non-zero prizes can become spin targets, so the empty slot is never chosen.
			if (amount != 0)
				wantedItemsCoins.Add(w);
			w.SetItem(amount, isMax);
		}

		void WannaShowSlots()
		{
			ShowSlots(true, OnHidden);
		}

		void OnHidden()
		{
			// Runs the one-shot completion callback at most once, clearing it before the window is
			// reported hidden and destroyed.
			if (OnShowActionEnd != null)
			{
				this.OnShowActionEnd();
				OnShowActionEnd = null;
			}

			OnWindowHidden();
			Destroy(gameObject);
		}

		IEnumerator Hide()
		{
			// A zero final prize skips most of the first light delay.
			float tm = wannaFindObject.winAmount <= 0 ? 0.02f :lightTime;
			yield return new WaitForSeconds(tm);
			lightObj.SetActive(false);
			yield return new WaitForSeconds(lightTime);
			if (gamePlayed && wannaFindObject.winAmount > 0 && !wannaFindObject.isDiamond)
			{
				bool wait = true;
				winBonusEffect.ShowYouWin(WinBonusTime, Utils.GetNumberWithSign(wannaFindObject.winAmount), delegate() {
					wait = false;
				});
				// Polls once per frame until the win effect's callback fires, then closes the
				// window.
				while(wait) {
					yield return new WaitForEndOfFrame();
				}
			}
			ShowWindow(false, null);
			
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			machine = null;
			wannaFindObject = null;
			OnShowActionEnd = null;
			wheelItemPrefab = null;
			wannaFindObject = null;
			wantedItemsCoins.ClearItems<WheelItem>();
		}

		void HideGame()
		{
			// If WannaGoHome handles the exit, the normal hide sequence is skipped.
			if(WannaGoHome(actualWin))
				return;
			
			// Unity's overloaded equality makes this false once the object is destroyed, which
			// matters because HideGame arrives through a delayed call.
			if (this != null)
			{
				startButton.enabled = false;
				clsButton.enabled = false;		
				StartCoroutine(Hide());
			}
		}

		void StartRotate()
		{
			// Shows the count before this spin is consumed; WannaShowPanels decrements it when the
			// wheel stops.
			if (spinsLeft == 1)
				spinsLeftText.text = SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("BonusGame.Wheel.Spin", new object[] { spinsLeft });
			else
				spinsLeftText.text = SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("BonusGame.Wheel.Spins", new object[] { spinsLeft });

			startButton.enabled = false;
			var normalImage = startButton.transform.Find("normal");
			if (normalImage)
				normalImage.gameObject.SetSprite("btnStart02");
			clsButton.enabled = false;

			int addRound = 1; 
			// The chosen item's world angle is the wheel angle plus 90 minus 30 times its slot.
			// Adding one turn here and 90 in RotateWheel leaves every chosen item at 270 degrees,
			// whatever its slot, when the wheel's parent is unrotated.
			float startAngle = wannaFindObject.transform.rotation.eulerAngles.z;
			rotateAngle = startAngle + (addRound)*360;

			RotateWheel(rotateAngle);
			PlayEndLoop();
		}


		void RotateWheel(float degree)
		{
			var baseAngle = wheel.transform.eulerAngles.z;

			lastRotationValue = baseAngle;

			// Tweens downward over 3.2 seconds with ease-out, then calls WannaShowPanels. Values
			// go only to RotateWheelOutsideTween, never straight to the transform.
			LeanTween.value(wheel, RotateWheelOutsideTween, baseAngle, baseAngle - (degree + 90), 3.2f).setEase(LeanTweenType.easeOutQuad).setOnComplete(WannaShowPanels);


		}

		private void RotateWheelOutsideTween (float newRotationValue)
		{
			// Ignores any value not below the last one, so the wheel never steps backward.
			if(newRotationValue < lastRotationValue)
			{
			
				vectorHolderForFixedUpdate = new Vector3(0, 0, newRotationValue);
				lastRotationValue = newRotationValue;
			}

		}

		public void FixedUpdate()
		{

			wheel.transform.localEulerAngles = vectorHolderForFixedUpdate;

		}

		void PlayEndLoop()
		{
			wheelAudioAction.Stop();
			wheelAudioAction.GetComponent<AudioSource>().loop = false;
			wheelAudioAction.PlayClip("bonusWheelEnd", null);
		}

		private void WannaShowPanels() 
		{
			// Consumes the spin; both branches below count the landed prize into the running total
			// over 0.6 seconds through SetWinValue.
			spinsLeft--;
			wheelAudioAction.Stop();
			wannaFindObject.ShowWinEffect(null);

			// With spins left, the buttons are re-enabled and the next target is drawn with the
			// same pivot rule as InitWinValues. On the last spin the count-up ends in
			// CallShowPanels instead.
			if (spinsLeft > 0)
			{
				if (spinsLeft == 1)
					spinsWordText = SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("BonusGame.Wheel.Spin", new object[] { spinsLeft });
				else
					spinsWordText = SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("BonusGame.Wheel.Spins", new object[] { spinsLeft });

				spinsLeftText.text = spinsWordText;
				LeanTween.value(gameObject, SetWinValue, (int)actualWin, (int)actualWin + wannaFindObject.winAmount, 0.6f);
				startButton.enabled = true;
				var normalImage = startButton.transform.Find("normal");
				if (normalImage)
					normalImage.gameObject.SetSprite("btnStart");
				clsButton.enabled = true;

				int pivot = wantedItemsCoins.Count / 2;
				int pivotPos = gm.WinActionWanted(WinAction.bonusGame, 0.5f) ?
					UnityEngine.Random.Range(0, pivot + 1) : // higher wins
					UnityEngine.Random.Range(pivot + 1, wantedItemsCoins.Count);	// lower wins
				
				wannaFindObject = wantedItemsCoins[pivotPos];
			}
			else
			{
				spinsLeftText.text = SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("BonusGame.Wheel.Spins", new object[] { spinsLeft });
				LeanTween.value(gameObject, SetWinValue, (int)actualWin, (int)actualWin + wannaFindObject.winAmount, 0.6f).setOnComplete(CallShowPanels);
			}
		}

		void CallShowPanels()
		{
			ShowPanels(ShowWinAndEnd);
		}

		void SetWinValue(float winValue)
		{
			// Floors the tweened float so the shown total moves in whole units.
			actualWin = (ObscuredInt)System.Math.Floor(winValue);
			actualWinText.text = Utils.GetNumber(actualWin).ToString();
		}

		void ShowPanels(Action OnEnd)
		{
			// Ensures panels, crediting and the win effect run only once.
			if(panelsShown)
				return;
			panelsShown = true;
			
			if (OnEnd == null && !GameManagerStatics.dailyBonusLoadBonusGame)
				ShowCloseButton(false, null);
			
			// In daily-bonus mode no machine is shown, so OnEnd runs immediately.
			if(!GameManagerStatics.dailyBonusLoadBonusGame)
				ShowMachine(true, false, false, OnEnd);
			else if (OnEnd != null)
				OnEnd();
			
			ShowWinOnEnd();
		}

		void HideGameDelayed()
		{
			LeanTween.delayedCall(2, HideGame);
		}

		void AddDiamondsAndEnd(int amount)
		{
			HideGameDelayed();
		}

		void ShowWinOnEnd()
		{
			if (actualWin > 0)
			{
				// In daily-bonus mode 0 is credited, though the win effect still shows the full
				// total.
				if (!GameManagerStatics.dailyBonusLoadBonusGame)
					CheckAddCredits(actualWin);
				else
					CheckAddCredits(0);
				
				// Starts the two-second timer to HideGame, which then runs the Hide coroutine.
				HideGameDelayed();			
				winBonusEffect.ShowYouWin(WinBonusTime, Utils.GetNumberWithSign(actualWin), null);
			}
		}

		void ShowWinAndEnd()
		{
			CheckShowActualWin(actualWin);
		}

		public override void OnShowDone()
		{
			base.OnShowDone();
		}
	}
}
