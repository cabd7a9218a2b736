/*
 * Plays the reward animation for suitcases queued through OpenSuitcase. Each suitcase is revealed
 * one at a time, and inside it each item pops out one at a time. The chain runs ShowNextSuitcase,
 * then ShowSuitcase, then ShowItem, which waits for a click. The click leads to TakeItem, then
 * ShowNextItem, then either another ShowItem or HideSuitcase, which loops back to
 * ShowNextSuitcase. The itemReady and itemBonusTaken flags gate clicks and server requests between
 * these coroutines. Once the queue is empty, the window hides and the bonus callback is
 * unsubscribed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace TELRELOR
{
	public partial class SuitcaseOpening : Window
	{
		/// <summary>
		/// Queue entry holding only the suitcase type; the Suitcase itself is built when the entry
		/// is dequeued.
		/// </summary>
		class Item
		{
			public Suitcase.Type type;

			public Item(Suitcase.Type type)
			{
				this.type = type;
			}
		}

		[Header("Suitcase Opening")]
		public LevelSelectController levelSelectController;

		[Header("Shade")]
		public AlphaHelper shade;
		public tk2dUIItem button;

		[Header("Suitcase")]
		public tk2dSprite suitcase;
		public tk2dSprite cover;
		public tk2dSprite suitcaseTag;
		public tk2dTextMesh suitcaseTagNumber;
		public tk2dSprite[] blinkStars;
		public tk2dSprite[] openStars;
		public tk2dSprite shine;

		[Header("Item")]
		public GameObject item;
		public tk2dSprite moneyIcon;
		public tk2dSprite boostsIcon;
		tk2dSprite icon;
		public tk2dSprite info;
		public tk2dTextMesh title;
		public tk2dSlicedSprite number;
		public tk2dTextMesh numberText;

		[Space(10)]
		public Transform dollarsDestination;
		public Transform bricksDestination;
		public Transform boostsDestination;

		[Space(10)]
		public AudioSource audioSource;

		/// <summary>
		/// Shared connection, used both to build each Suitcase and to send and receive bonus
		/// requests.
		/// </summary>
		TCPConnection tcp;

		Vector3 destination = Vector3.zero;

		Vector3 suitcasePosition = Vector3.zero;
		Vector3 iconPosition = Vector3.zero;

		/// <summary>
		/// Keeps OnGetBonus subscribed at most once until the queue runs empty.
		/// </summary>
		bool tcpCallbackActive;
		/// <summary>
		/// Set by the first OpenSuitcase call and cleared when the queue empties, so suitcases
		/// added meanwhile only join the queue.
		/// </summary>
		bool ShowWindowCalled;

		public Action OnShowWindow;
		public Action OnHideWindow;

		Queue<Item> suitcases = new Queue<Item>();
		Suitcase.Item currentSuitcaseItem;
		Item currentItem;
		Suitcase currentSuitcase;
		/// <summary>
		/// True only while an item is fully shown and waiting for a click; OnClick clears it at
		/// once, so repeated clicks start a single TakeItem.
		/// </summary>
		bool itemReady;
		bool itemBonusTaken;

		/// <summary>
		/// References to the running coroutines are kept so HideSuitcase can stop them.
		/// </summary>
		IEnumerator showSuitcaseCoroutine;
		IEnumerator showItemCoroutine;
		IEnumerator takeItemCoroutine;

		public override void Awake()
		{
			base.Awake();
			Libs.Assert.IsAssigned(levelSelectController);
			Libs.Assert.IsAssigned(shade);
			Libs.Assert.IsAssigned(button);
			Libs.Assert.IsAssigned(suitcase);
			Libs.Assert.IsAssigned(cover);
			Libs.Assert.IsAssigned(suitcaseTag);
			Libs.Assert.IsAssigned(suitcaseTagNumber);
			Libs.Assert.IsAssigned(shine);
			Libs.Assert.IsAssigned(item);
			Libs.Assert.IsAssigned(moneyIcon);
			Libs.Assert.IsAssigned(boostsIcon);
			Libs.Assert.IsAssigned(info);
			Libs.Assert.IsAssigned(title);
			Libs.Assert.IsAssigned(number);
			Libs.Assert.IsAssigned(numberText);
			Libs.Assert.IsAssigned(dollarsDestination);
			Libs.Assert.IsAssigned(bricksDestination);
			Libs.Assert.IsAssigned(boostsDestination);
			Libs.Assert.IsAssigned(audioSource);
			tcp = TCPConnection.Instance;
			// Scene positions are recorded once: the suitcase always tweens back to this point,
			// and both icons fly to the money icon's position.
			suitcasePosition = suitcase.transform.position;
			iconPosition = moneyIcon.transform.position;
		}

		void Start()
		{
			Init();
			shade.gameObject.SetActive(false);
			suitcase.gameObject.SetActive(false);
			cover.gameObject.SetActive(false);
			item.gameObject.SetActive(false);
		}

		public void OpenSuitcase(Suitcase.Type type)
		{
			if (type != Suitcase.Type.none)
			{
				// Type none is ignored, so it neither queues anything nor opens the window.
				suitcases.Enqueue(new Item(type));
				if (!ShowWindowCalled)
				{
					windows.ShowWindow(WindowType.suitcaseOpening);
					ShowWindowCalled = true;
				}
			}
		}

		public override void ShowWindow(bool show, Action OnActionEnd)
		{
			base.ShowWindow(show, OnActionEnd);
			if (show)
			{
				if (OnShowWindow != null)
				{
					OnShowWindow();
				}
				// Starts the chain at the first queued suitcase before the base class is told the
				// show is done.
				ShowNextSuitcase();
				base.OnShowDone();
			}
		}

		IEnumerator ShowSuitcase()
		{
			// The handler is removed again in HideSuitcase, so each suitcase adds exactly one.
			button.OnClick += OnClick;
			base.OnStartWindowShow();
			suitcase.gameObject.SetActive(true);
			cover.gameObject.SetActive(true);
			suitcaseTag.gameObject.SetActive(true);
			suitcase.SetSprite(currentSuitcase.info.SpriteName(Suitcase.SpriteSize.small));
			// Shifts the suitcase by its type's offset from wherever it currently is. The tween
			// below still ends at the position recorded in Awake, and HideSuitcase subtracts the
			// same offset.
			suitcase.transform.localPosition += currentSuitcase.info.OpenSuitcaseOffset();
			yield return new WaitForSeconds(0.1f);
			for (int i = 0; i < blinkStars.Length; i++)
			{
				blinkStars[i].gameObject.SetActive(true);
				// Star i first fires after i × 0.08 s (star 2 after 0.16 s) and then repeats
				// without end. Each completion moves the star to a random point within 90 units,
				// with y made non-negative.
				LeanTween.delayedCall(blinkStars[i].gameObject, i * 0.08f, new Action<object>((x) =>
				{
					Vector2 position = UnityEngine.Random.insideUnitCircle * 90f;
					position.y = Mathf.Abs(position.y);
					// The star index comes through setOnCompleteParam, not the loop variable.
					blinkStars[(int)x].transform.localPosition = position;
				})).setOnCompleteParam(i).setLoopCount(-1);
			}
			yield return new WaitForSeconds(0.1f);
			LeanTween.move(suitcase.gameObject, suitcasePosition, 0.5f).setEase(LeanTweenType.easeOutCubic);
			LeanTween.value(shade.gameObject, shade.SetAlpha, 0f, 0.8f, 0.3f);
			yield return new WaitForSeconds(0.5f);
			showItemCoroutine = ShowItem();
			StartCoroutine(showItemCoroutine);
		}

		IEnumerator ShowItem()
		{
			itemReady = false;
			itemBonusTaken = false;
			
			// Tweens from the previous item are cancelled before the icons are reset and reused.
			LeanTween.cancel(suitcase.gameObject);
			LeanTween.cancel(moneyIcon.gameObject);
			LeanTween.cancel(boostsIcon.gameObject);
			LeanTween.cancel(info.gameObject);

			moneyIcon.gameObject.SetActive(false);
			boostsIcon.gameObject.SetActive(false);
			info.gameObject.SetActive(false);

			numberText.text = Utils.GetNumber(0);
			suitcaseTag.SetAlpha(1f);
			suitcaseTagNumber.SetAlpha(1f);
			// The tag count is written here and again after GetNextItem, so it shows any change
			// that call makes to ItemsCount.
			suitcaseTagNumber.text = currentSuitcase.ItemsCount.ToString();

			// When no item is returned, only itemReady is set, with no animation.
			if (currentSuitcase.GetNextItem(out currentSuitcaseItem))
			{
				switch (currentSuitcaseItem.type)
				{
					case Suitcase.Item.Type.dollars:
						icon = moneyIcon;
						icon.SetSprite("DolarIconBig");
						title.text = SolvoTix.CTranslation.Instance.GetText("Base.Dollars");
						destination = dollarsDestination.position;
						break;
					case Suitcase.Item.Type.bricks:
						icon = moneyIcon;
						icon.SetSprite("GoldIconBig");
						title.text = SolvoTix.CTranslation.Instance.GetText("Base.Bricks");
						destination = bricksDestination.position;
						break;
					case Suitcase.Item.Type.boost:
						icon = boostsIcon;
						// Boost sprite and name are looked up in gm.boosts by the item's
						// boostType.
						icon.SetSprite(gm.boosts.items[currentSuitcaseItem.boostType].Sprite);
						title.text = SolvoTix.CTranslation.Instance.GetText("Boosts." + Utils.UppercaseFirst(gm.boosts.items[currentSuitcaseItem.boostType].Name)).ToUpper();
						destination = boostsDestination.position;
						break;
				}
				title.ScaleToSize(200f, 1f);
				HopShineStars();

				suitcaseTagNumber.text = currentSuitcase.ItemsCount.ToString();

				item.gameObject.SetActive(true);
				icon.gameObject.SetActive(true);
				// Only x and y come from the suitcase; the icon keeps its own depth. It starts at
				// scale 0.2 and grows to 1 while flying to the recorded icon position.
				icon.transform.position = new Vector3(suitcase.transform.position.x, suitcase.transform.position.y, icon.transform.position.z);
				icon.transform.localScale = Vector3.one * 0.2f;
				LeanTween.move(icon.gameObject, iconPosition, 0.4f).setEase(LeanTweenType.easeInOutQuad);
				LeanTween.scale(icon.gameObject, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutCubic);
				audioSource.PlayWithVolumeCheck(currentSuitcaseItem.type != Suitcase.Item.Type.boost ? "suitcaseItem" : "suitcaseItemBoost");
				yield return new WaitForSeconds(0.4f);

				info.gameObject.SetActive(true);
				info.transform.localScale = Vector3.zero;
				title.gameObject.SetActive(false);
				number.gameObject.SetActive(false);
				LeanTween.scale(info.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeInOutQuad);
				yield return new WaitForSeconds(0.3f);

				title.gameObject.SetActive(true);
				number.gameObject.SetActive(true);
				// Counts the shown number from 1 up to the item's count over 0.4 s; for a count of
				// 500 it climbs to "500", with "x" added for boosts.
				LeanTween.value(numberText.gameObject, (float value) => numberText.text = Utils.GetNumber((int)value) + (currentSuitcaseItem.type != Suitcase.Item.Type.boost ? string.Empty : "x"), 1f, currentSuitcaseItem.count, 0.4f).setEase(LeanTweenType.easeOutCubic);
				yield return new WaitForSeconds(0.4f);
			}
			itemReady = true;
		}

		/// <summary>
		/// Hides the info panel, then flies the icon at 0.4 scale to the destination chosen in
		/// ShowItem. Only after it lands is the bonus requested and the next item started.
		/// </summary>
		IEnumerator TakeItem()
		{
			title.gameObject.SetActive(false);
			number.gameObject.SetActive(false);
			LeanTween.scale(info.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds(0.3f);

			info.gameObject.SetActive(false);
			LeanTween.scale(icon.gameObject, new Vector3(0.4f, 0.4f, 1f), 0.4f).setEase(LeanTweenType.easeInOutQuad);
			LeanTween.move(icon.gameObject, new Vector3(destination.x, destination.y, icon.transform.position.z), 0.4f).setEase(LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds(0.4f);

			icon.gameObject.SetActive(false);
			TakeBonus();
			ShowNextItem();
		}

		IEnumerator HideSuitcase()
		{
			base.OnStartWindowHide();
			button.OnClick -= OnClick;
			// All three coroutines are stopped first so none of them restarts an animation during
			// the hide.
			if (showSuitcaseCoroutine != null)
			{
				StopCoroutine(showSuitcaseCoroutine);
			}
			if (showItemCoroutine != null)
			{
				StopCoroutine(showItemCoroutine);
			}
			if (takeItemCoroutine != null)
			{
				StopCoroutine(takeItemCoroutine);
			}
			LeanTween.cancel(suitcase.gameObject);
			LeanTween.cancel(icon.gameObject);
			foreach (tk2dSprite star in blinkStars)
			{
				LeanTween.cancel(star.gameObject);
				star.gameObject.SetActive(false);
			}
			// Switches to the large, closed-looking sprite variant and undoes the offset added in
			// ShowSuitcase before sliding the suitcase 1000 units left.
			suitcase.SetSprite(currentSuitcase.info.SpriteName(Suitcase.SpriteSize.large, false, false));
			cover.gameObject.SetActive(false);
			suitcaseTag.gameObject.SetActive(false);
			suitcase.transform.localPosition -= currentSuitcase.info.OpenSuitcaseOffset();
			yield return new WaitForSeconds(0.3f);
			LeanTween.move(suitcase.gameObject, suitcase.transform.position + 1000 * Vector3.left, 0.1f).setEase(LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds(0.1f);
			LeanTween.value(shade.gameObject, shade.SetAlpha, 0.8f, 0f, 0.3f);
			yield return new WaitForSeconds(0.3f);
			shade.gameObject.SetActive(false);
			suitcase.gameObject.SetActive(false);
			item.gameObject.SetActive(false);
			// Continues with the next queued suitcase, or closes the window if none remain.
			ShowNextSuitcase();
		}

		void ShowNextItem()
		{
			if (!currentSuitcase.Empty)
			{
				showItemCoroutine = ShowItem();
				StartCoroutine(showItemCoroutine);
			}
			else
			{
				StartCoroutine(HideSuitcase());
			}
		}

		void ShowNextSuitcase()
		{
			if (suitcases.Count > 0)
			{
				itemReady = false;
				itemBonusTaken = false;
				currentItem = suitcases.Dequeue();
				// Each dequeued type gets a fresh Suitcase built with the shared connection.
				currentSuitcase = new Suitcase(currentItem.type, tcp);
				showSuitcaseCoroutine = ShowSuitcase();
				StartCoroutine(showSuitcaseCoroutine);
			}
			else
			{
				// Queue exhausted: the bonus callback and the window flag are reset, so the next
				// OpenSuitcase starts the whole cycle again.
				tcp.OnGetBonus -= OnGetBonus;
				tcpCallbackActive = false;
				ShowWindowCalled = false;
				if (OnHideWindow != null)
				{
					OnHideWindow();
				}
				base.OnWindowHidden();
				base.OnHideWindowEnd();
				levelSelectController.CheckTutorial(false);
			}
		}

		void OnClick()
		{
			if (itemReady)
			{
				itemReady = false;
				takeItemCoroutine = TakeItem();
				StartCoroutine(takeItemCoroutine);
			}
		}

		void TakeBonus()
		{
			// Guarded by itemBonusTaken, which ShowItem resets, so each item sends at most one
			// request. Only dollars and bricks send a getBonus hit here; boosts send none.
			if (!itemBonusTaken)
			{
				switch (currentSuitcaseItem.type)
				{
					case Suitcase.Item.Type.dollars:
						tcp.Hit("getBonus", false, "uid", gm.UserId.ToString(), "dollars", currentSuitcaseItem.count.ToString());
						break;
					case Suitcase.Item.Type.bricks:
						tcp.Hit("getBonus", false, "uid", gm.UserId.ToString(), "bricks", currentSuitcaseItem.count.ToString());
						break;
				}
				if (!tcpCallbackActive)
				{
					tcp.OnGetBonus += OnGetBonus;
					tcpCallbackActive = true;
				}
				itemBonusTaken = true;
			}
		}

		void OnGetBonus(XMLResultGetBonus gb)
		{
			if (gb == null)
			{
				return;
			}
			// The reply's totals replace the stored amounts rather than being added to them; a
			// null reply changes nothing.
			gm.ActualDollars = gb.Dollars;
			gm.ActualBricks = gb.Bricks;
			levelSelectController.RefreshValues();
		}

		void HideShine()
		{
			shine.gameObject.SetActive(false);
		}

		void HopShineStars()
		{
			// The stars jump out of the suitcase and fade while the shine flashes behind the item.
			shine.gameObject.SetActive(true);
			shine.SetAlpha(1f);
			// Cancelling first lets a new item restart the flash from full alpha, and HideShine
			// switches the sprite off once it fades out.
			LeanTween.cancel(shine.gameObject);
			LeanTween.value(shine.gameObject, shine.SetAlpha, 1f, 0f, 0.6f).setOnComplete(HideShine);

			foreach (tk2dSprite star in openStars)
			{
				LeanTween.cancel(star.gameObject);
				star.gameObject.SetActive(true);
				star.SetAlpha(1f);
				// Every star restarts from the suitcase's x and y with a random angle and a
				// distance of 120–200 units. The completion callback receives the star itself and
				// disables it after its 0.5 s fade.
				star.transform.position = new Vector3(suitcase.transform.position.x, suitcase.transform.position.y, star.transform.position.z);
				float angle = UnityEngine.Random.Range(0f, 180f);
				float distance = UnityEngine.Random.Range(120f, 200f);
				LeanTween.move(star.gameObject, star.transform.position + new Vector3(Utils.Cos(angle) * distance, Utils.Sin(angle) * distance, 0f), 0.5f).setEase(LeanTweenType.easeOutCubic);
				LeanTween.value(star.gameObject, star.SetAlpha, 1f, 0f, 0.5f).setOnComplete(new Action<object>((x) => ((tk2dSprite)x).gameObject.SetActive(false)), star);
			}
		}
	}
}
