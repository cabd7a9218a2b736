/*
 * Runs a bottom tab bar whose five panels (shop, cards, casinos, messages, settings) slide in and
 * out, with casinos as the base view. Each toggle's OnDown handler calls ButtonToggle, which shows
 * the chosen panel with ShowBookmark, sets the toggles so only that one is on, and sends every
 * other open panel up with HideBookmark. Each slide runs through MoveBookmark and bumps a shared
 * counter, and OnBookmarkMoveEnd removes the toolbar cover once the counter is back to zero.
 * Showing a tab also edits the main tk2d UI camera's raycast mask through the "casino" and
 * "bookmark" layers, shows or hides the IBookmarkHide objects, and sends an analytics event.
 */
using UnityEngine;
using System;
using Libs;


namespace TELRELOR
{
public class WindowBookmarks : MonoBehaviourGM
{
	/// <summary>
	/// Every entry must implement IBookmarkHide: Start only logs entries that don't, and
	/// EnableHideObjects casts each one with no null check.
	/// </summary>
	[Header("Disabled objects if any Bookmark On")][Space(10)]
	public MonoBehaviour[] hideObjects; 
	[Header("Bookmark")][Space(10)]
	public Windows windows;
	public LevelSelectController levelSelectController;
	public GameObject toolbarDownCover;
	/// <summary>
	/// Both arrays are indexed by casting a Bookmarks value to int, so their element order must
	/// match the enum order.
	/// </summary>
	[Header("Index of Casinos bookmark in arrays must be element 2")][Space(10)]
	public tk2d.tk2dUIToggleButton[] buttonsToggle;
	[Space(10)]
	public Window[] bookmarks;
	[Space(10)]
	public ShopWindow shopWindow;

	/// <summary>
	/// This counts the tab tweens still running. MoveBookmark adds one, and each completion
	/// callback calls OnBookmarkMoveEnd to take one off. The cover only goes away when the count is
	/// back to zero.
	/// </summary>
	private int movingBookmarks;
	/// <summary>
	/// Panels enter from downY to midY and leave from midY to upY; midY is never assigned, so the
	/// resting local Y stays 0.
	/// </summary>
	private float upY = 730;
	private float downY = -730;
	private float timeShow = 0.7f;
	private float midY;
	/// <summary>
	/// OnEnable and OnDisable only wire or unwire the toggle handlers when bookmarks has exactly
	/// this many entries.
	/// </summary>
	private int expectedNumberOfBookmarks = 5;
	/// <summary>
	/// Casinos is the starting tab, and Awake publishes it to GameManagerStatics.actualBookmark.
	/// </summary>
	private Bookmarks bookmarkType = Bookmarks.casinos;
	private GameObject bookmarkHolder;

	public void Awake()
	{
		Assert.IsAssigned(this.windows);
		Assert.IsAssigned(this.levelSelectController);
		Assert.IsAssigned(this.toolbarDownCover);
		Assert.IsAssigned(this.buttonsToggle);
		Assert.IsAssigned(this.bookmarks);
		Assert.IsAssigned(this.shopWindow);
		for(int i = 0; i < this.buttonsToggle.Length; i++)
		{
			if(this.buttonsToggle[i] == null)
			{
				Debug.LogError("missing reference for toggle button - this.buttonsToggle[i] at index "+ i + " == null");
			}
		}
		for(int i = 0; i < this.bookmarks.Length; i++)
		{
			if(this.bookmarks[i] == null)
			{
				Debug.LogError("missing reference for bookmark - this.bookmarks[i] at index "+ i + " == null");
			}
		}
		this.movingBookmarks = 0;
		GameManagerStatics.actualBookmark = this.bookmarkType;
	}

	private void OnEnable()
	{
		// Each subscription here is removed in OnDisable, so the handlers are not added twice
		// across enable cycles.
		if(this.bookmarks.Length == this.expectedNumberOfBookmarks)
		{
			this.buttonsToggle[(int)Bookmarks.shop].uiItem.OnDown += ShopToggle;
			this.buttonsToggle[(int)Bookmarks.myCards].uiItem.OnDown += CardsToggle;
			this.buttonsToggle[(int)Bookmarks.casinos].uiItem.OnDown += CasinosToggle;
			this.buttonsToggle[(int)Bookmarks.messages].uiItem.OnDown += MessagesToggle;
			this.buttonsToggle[(int)Bookmarks.settings].uiItem.OnDown += SettingsToggle;
		}
		else
		{
			Debug.LogError("expected size of bookmarks is: - "+this.expectedNumberOfBookmarks);
		}
	}

	private void OnDisable()
	{
		if(this.bookmarks.Length == this.expectedNumberOfBookmarks)
		{
			this.buttonsToggle[(int)Bookmarks.shop].uiItem.OnDown -= ShopToggle;
			this.buttonsToggle[(int)Bookmarks.myCards].uiItem.OnDown -= CardsToggle;
			this.buttonsToggle[(int)Bookmarks.casinos].uiItem.OnDown -= CasinosToggle;
			this.buttonsToggle[(int)Bookmarks.messages].uiItem.OnDown -= MessagesToggle;
			this.buttonsToggle[(int)Bookmarks.settings].uiItem.OnDown -= SettingsToggle;
		}
		else
		{
			Debug.LogError("expected size of bookmarks is: - "+this.expectedNumberOfBookmarks);
		}
	}

	private void Start()
	{
		// Start only validates; the objects are actually hidden or shown by EnableHideObjects.
		if(this.hideObjects != null && this.hideObjects.Length > 0)
		{
			for(int i = 0; i < this.hideObjects.Length; i++)
			{
				if( this.hideObjects[i] == null || (this.hideObjects[i] as IBookmarkHide) == null)
				{
					Debug.LogError(((this.hideObjects[i] != null)? this.hideObjects[i].gameObject.ToString():"null") + " does not implement IBookmarkHide interface");
				}
			}
		}
	}

	/// <summary>
	/// True when the casinos toggle is on and no slide is running, that is, no other panel is shown
	/// or moving.
	/// </summary>
	public bool ClosedBookmarks()
	{
		return(this.buttonsToggle[(int)Bookmarks.casinos].IsOn && !this.toolbarDownCover.activeSelf);
	}

	/// <summary>
	/// The cover's active state is the only in-progress flag. ShowBookmark sets it only for
	/// non-casino tabs and HideBookmark only for non-casino panels, so a lone casinos slide leaves
	/// this false.
	/// </summary>
	public bool TweeningMoveInProgress()
	{
		return this.toolbarDownCover.activeSelf;
	}

	/// <summary>
	/// Ignored while a slide runs. If the shop panel is inactive it is opened through ButtonToggle
	/// first; either way the shop is then started on the dollars page.
	/// </summary>
	public void TryOpenShopDollars()
	{
		if(!TweeningMoveInProgress())
		{
			if(!this.bookmarks[(int)Bookmarks.shop].gameObject.activeSelf)
			{
				ButtonToggle(Bookmarks.shop);
				this.shopWindow.StartOnDollars();
			}
			else
			{
				this.shopWindow.StartOnDollars();
			}
		}
	}

	public void TryOpenShopBricks()
	{
		if(!TweeningMoveInProgress())
		{
			if(!this.bookmarks[(int)Bookmarks.shop].gameObject.activeSelf)
			{
				ButtonToggle(Bookmarks.shop);
				this.shopWindow.StartOnBricks();
			}
			else
			{
				this.shopWindow.StartOnBricks();
			}
		}
	}

	/// <summary>
	/// Stores the panel for ShowBookmark's non-casino path, which then slides and activates
	/// bookmarkHolder.
	/// </summary>
	private void AddBookmark(Bookmarks type)
	{
		this.bookmarkHolder =  this.bookmarks[(int)type].gameObject;
		if (type == Bookmarks.casinos)
		{
			this.bookmarkHolder = this.bookmarks[(int)Bookmarks.casinos].gameObject;
		}
		Assert.IsAssigned(this.bookmarkHolder);
	}

	public Bookmarks GetBookmarkType()
	{
		return this.bookmarkType;
	}

	public void ShowBookmark(Bookmarks type)
	{
		if(type == Bookmarks.casinos)
		{
			// Back to the casinos view: the back button is re-enabled, the casino layer becomes
			// raycastable, the bookmark layer is removed until the slides end, and
			// EnableHideObjects(false) calls Show on each hide object.
			EnableBackButton(true);
			this.bookmarkType = type;
			GameManagerStatics.actualBookmark = this.bookmarkType;
			SendDNAINfo(type);
			AddCameraLayer("casino");
			RemoveCameraLayer("bookmark");
			this.windows.EnableDisabledCameras(true);
			MoveBookmark(this.bookmarks[(int)Bookmarks.casinos].gameObject, this.downY, this.midY, this.timeShow, OnBookmarkMoveEnd, true);
			EnableHideObjects(false);

			if (GameManagerStatics.tutorialActive && type == Bookmarks.casinos)
			{
				if (string.Equals(GameManagerStatics.tutorialActiveId, "tut_GoCasinos"))
				{
					LeanTween.dispatchEvent((int)TutorialEvent.casinosTabClick);
				}
			}
            SolvoTix.CSingleton<TCPConnection>.Instance.UserInfoHit();
        }
		else
		{
            // In the tut_MyBoosts tutorial step, AddWild runs before the panel is shown, and the
            // wildCardsBookmarkClick event is dispatched after it.
            if (GameManagerStatics.tutorialActive && type == Bookmarks.myCards)
            {
                if (string.Equals(GameManagerStatics.tutorialActiveId, "tut_MyBoosts"))
                {
                    gm.tutorialGameValues.AddWild();
                }
            }
         
			EnableBackButton(false);
			this.bookmarkType = type;
			GameManagerStatics.actualBookmark = this.bookmarkType;
			AddBookmark(type);
			SendDNAINfo(type);
			// The cover goes on before the slide starts and stays until OnBookmarkMoveEnd brings
			// the counter back to zero.
			this.toolbarDownCover.SetActive(true);
			RemoveCameraLayer("bookmark");
			this.windows.EnableDisabledCameras(false);
			MoveBookmark(this.bookmarkHolder, downY, midY, timeShow, ()=>{OnBookmarkMoveEnd();}, true);
			// MoveBookmark has already placed the panel at downY, so activating it here makes it
			// appear below the screen and slide up.
			this.bookmarkHolder.gameObject.SetActive(true);
			RemoveCameraLayer("casino");
			EnableHideObjects(true);

			if (GameManagerStatics.tutorialActive && type == Bookmarks.myCards)
			{
				if (string.Equals(GameManagerStatics.tutorialActiveId, "tut_MyBoosts"))
				{
					LeanTween.dispatchEvent((int)TutorialEvent.wildCardsBookmarkClick);
				}
			}
		}
	}
	
	/// <summary>
	/// The casino panel is only moved up and stays active; any other panel is deactivated in its
	/// completion callback before the counter is decremented.
	/// </summary>
	public void HideBookmark(Bookmarks type)
	{
		if(type == Bookmarks.casinos)
		{
			MoveBookmark(this.bookmarks[(int)Bookmarks.casinos].gameObject, this.midY, this.upY, timeShow, ()=>{OnBookmarkMoveEnd();}, true);
		}
		else
		{
			this.toolbarDownCover.SetActive(true);
			MoveBookmark(this.bookmarks[(int)type].gameObject, this.midY, this.upY, timeShow, ()=>{this.bookmarks[(int)type].gameObject.SetActive(false); OnBookmarkMoveEnd();}, true);
		}
	}
	
	/// <summary>
	/// When the last slide ends, the cover is removed. The bookmark layer is added back to the
	/// raycast mask only when no tutorial is active; during a tutorial it stays off.
	/// </summary>
	private void OnBookmarkMoveEnd()
	{
		movingBookmarks--;
		if(movingBookmarks == 0)
		{
			this.toolbarDownCover.SetActive(false);
			if(GameManagerStatics.tutorialActive)
			{
				return;
			}
			AddCameraLayer("bookmark");
		}
	}

	public void ShopToggle()
	{
		ButtonToggle(Bookmarks.shop);
	}

	public void CardsToggle()
	{
		ButtonToggle(Bookmarks.myCards);
	}

	public void CasinosToggle()
	{
		ButtonToggle(Bookmarks.casinos);
	}

	public void MessagesToggle()
	{
		ButtonToggle(Bookmarks.messages);
	}

	public void SettingsToggle()
	{
		ButtonToggle(Bookmarks.settings);
	}

	/// <summary>
	/// Example: choosing shop while messages is open calls ShowBookmark(shop) (counter 1), then
	/// HideBookmark(messages) (2), and, if the casino panel is active, HideBookmark(casinos) (3).
	/// The cover goes off when all three slides end.
	/// </summary>
	public void ButtonToggle(Bookmarks bookmark)
	{
		this.ShowBookmark(bookmark);
		EnableAllBookmars(bookmark);

		for(int i = 0; i < this.bookmarks.Length; i++)
		{
			// The chosen panel and casinos are skipped here; casinos is handled below so it is
			// only sent up when another tab is chosen.
			if(i != (int)bookmark && i != (int)Bookmarks.casinos)
			{
				if(this.bookmarks[i].gameObject.activeSelf)
				{
					this.HideBookmark((Bookmarks)i);
				}
			}
		}
		if(bookmark != Bookmarks.casinos)
		{
			if(this.bookmarks[(int)Bookmarks.casinos].gameObject.activeSelf)
			{
				this.HideBookmark(Bookmarks.casinos);
			}
		}
	}

	/// <summary>
	/// Every caller's OnMoveEnd must call OnBookmarkMoveEnd, or movingBookmarks never returns to zero
	/// and the cover stays on.
	/// </summary>
	public void MoveBookmark(GameObject fromO, float from, float to, float time, System.Action OnMoveEnd, bool wantFrom)
	{
		// The counter is raised before the tween starts, and the caller's OnMoveEnd must lower it.
		this.movingBookmarks++;
		if (wantFrom)
		{
			// With wantFrom the object first snaps to from; otherwise the tween starts from its
			// current Y.
			fromO.SetLocalPositionY(from);
		}
		LeanTween.moveLocalY(fromO, to, time).setEase(LeanTweenType.easeInOutQuad).setOnComplete( OnMoveEnd );
	}

	/// <summary>
	/// Switches off and re-enables each toggle that is on, then turns on the chosen toggle and
	/// disables its uiItem, so the active tab can't be pressed again.
	/// </summary>
	private void EnableAllBookmars(Bookmarks exceptBookmark)
	{
		for(int i = 0; i < this.buttonsToggle.Length; i++)
		{
			if(this.buttonsToggle[i].IsOn)
			{
				this.buttonsToggle[i].uiItem.enabled = true;
				this.buttonsToggle[i].IsOn = false;
			}
		}

		this.buttonsToggle[(int)exceptBookmark].IsOn = true;
		this.buttonsToggle[(int)exceptBookmark].uiItem.enabled = false;
	}

	/// <summary>
	/// True calls Hide and false calls Show on every entry; non-casino tabs pass true.
	/// </summary>
	public void EnableHideObjects(bool enable)
	{
		for(int i = 0; i < hideObjects.Length; i++)
		{
			if(enable)
			{
				(hideObjects[i] as IBookmarkHide).Hide();
			}
			else
			{
				(hideObjects[i] as IBookmarkHide).Show();
			}
		}
	}

	private void EnableBackButton(bool value)
	{
		// The welcome button is only changed while the exterier object is inactive.
		if(!this.levelSelectController.exterier.gameObject.activeSelf)
		{
			this.levelSelectController.goWelcomeButton.EnableButton(value);
		}
	}

	/// <summary>
	/// Reports the tab name, the current scene mode and the fixed values "show" and "window" as a
	/// uiInteraction analytics event.
	/// </summary>
	private void SendDNAINfo(Bookmarks tp)
	{
		string locationStatus = this.GetSceneMode();
		gm.GameAnalyticsDNA("uiInteraction", new object[]
		{
			"UIName", tp.ToString(),
			"UILocation", locationStatus,
			"UIAction", "show",
			"UIType", "window"
		});
	}

	public string GetSceneMode()
	{
		return GameManagerStatics.sceneMode.ToString ();
	}

	public void RemoveCameraLayer(string name)
	{
		tk2d.tk2dUICamera uiCamera = Camera.main.GetComponent<tk2d.tk2dUICamera>();
		LayerMask mask = uiCamera.FilteredMask;   // Assuming the UICamera is applied to the Camera instance
		// Clears only the named layer's bit, leaving the other layers in the mask as they were.
		mask &= ~(1 << LayerMask.NameToLayer( name ));	// Remove the named layer from the mask
		uiCamera.AssignRaycastLayerMask( mask );	// Assign the new mask to the uiCamera instance
		uiCamera = null;
	}
	
	public void AddCameraLayer(string name)
	{
		tk2d.tk2dUICamera uiCamera = Camera.main.GetComponent<tk2d.tk2dUICamera>();
		LayerMask mask = uiCamera.FilteredMask;   // Assuming the UICamera is applied to the Camera instance
		mask |= (1 << LayerMask.NameToLayer( name ));	// Add the named layer to the mask
		uiCamera.AssignRaycastLayerMask( mask );	// Assign the new mask to the uiCamera instance
		uiCamera = null;
	}
	
	public void ResetLayers()
	{
		tk2d.tk2dUICamera uiCamera = Camera.main.GetComponent<tk2d.tk2dUICamera>();
		// ~0 sets every bit, so all layers are raycast again.
		uiCamera.AssignRaycastLayerMask(~0);
		uiCamera = null;
	}
}
}
