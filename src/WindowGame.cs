/*
 * Base window for bonus games played on top of a slot machine. Awake reads per-machine texture
 * offsets to set where the machine's top, bottom, slots and clutches move, caches scene objects,
 * and limits the game's hearts to at most 3. Subclasses call ShowMachine, ShowSlots and
 * ShowCloseButton to move the machine parts off screen and back, KillMe to lose hearts, and
 * CheckAddCredits or WannaGoHome to pay the win. A freeze boost from TournamentGame puts the
 * window on the disabledBonusGame layer, and Update reapplies that layer every 10 frames. When the
 * window is hidden, the machine is told the bonus game has ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolvoTix;
using CodeStage.AntiCheat.ObscuredTypes;

namespace TELRELOR
{
public class WindowGame : Window
{
	[Space(10)]
	public string gameName;

	private int heartsLeft;
	/// <summary>
	/// Resting X offset of the boost items; ShowMachine moves them to the negative of this value.
	/// InitMachineObject reads it from the anchor unless the daily bonus is loading.
	/// </summary>
	private float boostItemsAnchorX = 52f;

	protected float animationTime = 0.6f;
	protected float clsButtonSizeY = 82;
	protected bool gamePlayed;
	protected GameObject machineSlots;
	protected GameObject machineClutches;
	protected GameObject machineUp;
	protected GameObject machineDown;
	/// <summary>
	/// The top rests at 405 and leaves to 525 plus its texture offset. The bottom rests at -405 and
	/// leaves to -405 plus an offset (default -72, giving -477), or to -595 when full is set.
	/// </summary>
	private float machineUpPos = 405f;
	private float machineUpWantedPosFull = 525f;
	private float machineDownWantedPos = -477f;
	private float machineDownWantedPosFull = -595f;
	private float machineDownPos = -405f;
	protected GameObject toolbar;
	protected InfoPanel infoPanel;
	protected tk2d.tk2dCameraAnchor boostItems;
	private int machineClutchDirection = 1;
	protected tk2d.tk2dUIItem clsButton;
	protected tk2d.tk2dUIItem okButton;
	/// <summary>
	/// An anti-cheat obscured int holds the win; GetGameWin casts it back to a plain int.
	/// </summary>
	protected ObscuredInt gameWin = 0;
	protected WinBonusEffect winBonusEffect;

	private bool machineInited;
	private float slotsY;
	protected CC_FastVignette vignette;
	protected float slotsOffset;
	private float specialGameItemsY;
	private float specialGameItemsWantedPosY = -100f;

	/// <summary>
	/// Heart i is shown while i+1 &lt;= heartsLeft.
	/// </summary>
	public List<tk2d.tk2dSprite> hearts = new List<tk2d.tk2dSprite>();

	protected BonusGameInfo bgi;
	protected float WinBonusTime
	{
		get
		{
			return 1.5f;
		}
	}

	/// <summary>
	/// If a freeze boost is already running when the window starts, the game is marked disabled,
	/// and Update then applies the disabled layer.
	/// </summary>
	public virtual void Start()
	{
		if(tntGame.BoostActive(BoostType.freeze))
		{
			gameDisabled = true;
		}
	}

	public override void Awake()
	{
		base.Awake();
		disabledLayer = LayerMask.NameToLayer("disabledBonusGame");
		GameObject mCam = GameObject.Find("machineCamera");
		if (mCam != null)
		{
			vignette = mCam.GetComponent<CC_FastVignette>();
			mCam = null;
		}
		Libs.Assert.IsAssigned(vignette);
		
		tntGame = Utils.GetComponentByObjectTag<TournamentGame>("tournamentGame");
		Libs.Assert.IsAssigned(tntGame);
		
		this.continueAutoSpin = true;
		this.dontHideOnEscape = true;

		// The machineUp offset is added to 525, so an offset of 20 gives 545.
		if(gm.machine.Textures.ContainsKey("machineUp"))
		{
			TextureInfo ti = gm.machine.Textures["machineUp"];
			if(ti.bonusGameTextureOffsetY!=null)
			{
				machineUpWantedPosFull += ti.bonusGameTextureOffsetY.Value;
			}
			ti = null;
		}

		// Unlike the top, the bottom's texture offset replaces the default -72 instead of adding
		// to it; -100 gives -505.
		float offset = -72f;
		if(gm.machine.Textures.ContainsKey("machineDown"))
		{
			TextureInfo ti = gm.machine.Textures["machineDown"];
			if(ti.bonusGameTextureOffsetY!=null)
			{
				offset = ti.bonusGameTextureOffsetY.Value;
			}
			ti = null;
		}
		machineDownWantedPos = -405f + offset;

		// The clutch direction multiplies the clutch Y in MoveSlots, and its offset becomes
		// slotsOffset, which ShowSlots uses for startY.
		if(gm.machine.Textures.ContainsKey("clutch"))
		{
			TextureInfo ti = gm.machine.Textures["clutch"];
			machineClutchDirection = ti.bonusGameClutchDirection;
			if(ti.bonusGameTextureOffsetY!=null)
			{
				slotsOffset = ti.bonusGameTextureOffsetY.Value;
			}
			ti = null;
		}

		if(string.IsNullOrEmpty(gameName))
		{
			Debug.LogError("WindowGameSelect error - bad gameName!");
		}

		GameObject weObj;
		weObj = GameObject.FindGameObjectWithTag("winBonusEffect");
		if (weObj != null)
		{
			winBonusEffect = weObj.GetComponent<WinBonusEffect>();
			weObj = null;
		}
		Libs.Assert.IsAssigned(winBonusEffect);

		// gameName must be a key of bonusGames. Example: 5 hearts are capped to 3; 2 hearts show
		// hearts[0] and hearts[1] and hide hearts[2].
		bgi = gm.bonusGames[gameName];
		this.heartsLeft = (int)bgi.hearts;
		if(this.heartsLeft > 3)
		{
			this.heartsLeft = 3;
		}

		for(int i = 0; i < this.hearts.Count; i++)
		{
			hearts[i].gameObject.SetActive(i+1 <= this.heartsLeft);
		}
		
		gameObject.ActionOnChilds(FindOKBUtton);
		clsButton = Utils.GetComponentByObjectTag<tk2d.tk2dUIItem>("closeButton");
	}
	
	/// <summary>
	/// Walks the children depth-first and stops at the first object tagged okButton.
	/// </summary>
	void FindOKBUtton(GameObject go)
	{
		if(okButton != null)
		{
			return;
		}
		if(go.tag == "okButton")
		{
			okButton = go.GetComponent<tk2d.tk2dUIItem>();
		}
		else if(!okButton)
		{
			go.ActionOnChilds(FindOKBUtton);
		}
	}

	public override void Update()
	{
		base.Update();
		// Every 10th frame, an active disabled window that is not hiding is put on the disabled
		// layer again, which catches objects activated after the freeze began.
		if(Time.frameCount % 10 == 0)
		{
			if(gameDisabled && !gameHiding && IsActive())
			{
				SetLayerToDisabled(gameObject);
			}
		}
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		tntGame.OnStartBoostEvent += OnStartBoostEvent;
		tntGame.OnEndBoostEvent += OnEndBoostEvent;
		if(clsButton)
		{
			// The close and OK buttons both hide the window; these handlers are removed in
			// OnDisable.
			clsButton.OnClick += HideWindow;
		}
		if(okButton)
		{
			okButton.OnClick += HideWindow;
		}
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		tntGame.OnStartBoostEvent -= OnStartBoostEvent;
		tntGame.OnEndBoostEvent -= OnEndBoostEvent;
		if(clsButton)
		{
			clsButton.OnClick -= HideWindow;
		}
		if(okButton)
		{
			okButton.OnClick -= HideWindow;
		}
	}

	protected virtual void InitWinValues()
	{
	}

	public virtual int GetGameWin()
	{
		return(int)this.gameWin;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		winBonusEffect = null;
		machineSlots = null;
		machineClutches = null;
		machineUp = null;
		machineDown = null;
		toolbar = null;
		infoPanel = null;
		clsButton = null;
		okButton = null;
		bgi = null;
		hearts.Clear();
		vignette = null;
		tntGame = null;
	}

	/// <summary>
	/// Example: with 3 hearts the count drops to 2, hearts 0 and 1 keep the "heart" sprite, and
	/// heart 2 becomes "heart01" with its Highlight stopped. It returns true when the count reaches
	/// 0.
	/// </summary>
	public virtual bool KillMe()
	{
		this.heartsLeft--;
		for(int i = 0; i < this.hearts.Count; i++)
		{
			SetHeart(i, i+1 <= this.heartsLeft);

		}
		return this.heartsLeft == 0;
	}

	public virtual bool Killed()
	{
		return this.heartsLeft == 0;
	}

	private void SetHeart(int i, bool en)
	{
		this.hearts[i].SetSprite( (!en) ? "heart01" : "heart");
		if(!en)
		{
			Highlight hl = this.hearts[i].gameObject.GetComponent<Highlight>();
			if(hl)
			{
				hl.StopEffect();
				hl = null;
			}
		}
	}

	private bool gameDisabled;
	private bool gameHiding;

	private void OnStartBoostEvent(BoostType bt)
	{
		switch(bt)
		{
		case BoostType.freeze:
			gameDisabled = true;
			// Only an active window is put on the disabled layer at once; otherwise Update applies
			// it later.
			if(IsActive())
			{
				SetLayerToDisabled(gameObject);
			}
			break;
		}
	}
	
	private void OnEndBoostEvent(BoostType bt)
	{
		switch(bt)
		{
		case BoostType.freeze:
			if(gameDisabled)
			{
				gameDisabled = false;
				// A window that is already hiding keeps the disabled layer even after the freeze
				// ends.
				if(!gameHiding)
				{
					SetLayerToNormal(gameObject);
				}
			}
			break;
		}
	}

	private TournamentGame tntGame;
	/// <summary>
	/// When showing, the window is anchored to the main camera's center, gamePlayed is reset, the
	/// vignette darkness tweens from 40 to 25 over 0.6 s, and player bubbles and menus are hidden.
	/// When hiding, only gameHiding is set, which stops Update and the freeze-end handler from
	/// changing the layer.
	/// </summary>
	public override void ShowWindow(bool show, Action OnActionEnd)
	{
		base.ShowWindow(show, OnActionEnd);
		if (show)
		{
			tk2d.tk2dCameraAnchor ca = this.gameObject.SetAnchorCamera(Camera.main);
			ca.AnchorPoint = tk2d.tk2dBaseSprite.Anchor.MiddleCenter;
			ca.AnchorOffsetPixels = new Vector2(0, 0);
			ca = null;
			gamePlayed = false;
			LeanTween.value( vignette.gameObject, (float x)=> {vignette.darkness = x;}, 40f, 25f, 0.6f).setEase(LeanTweenType.easeInOutQuad);
			
			foreach (TournamentPlayer tp in tntGame.players)
			{
				tp.HideBubble();
			}
			
			machine.infoPanel.smileysMenu.WannaHide();
			machine.infoPanel.spinButton.autoSpinMenu.WannaHide();
		}
		else
		{
			gameHiding = true;
		}
	}

	public virtual void IncGamePlayed()
	{
		if(this.gamePlayed)
		{
			return;
		}
		this.gamePlayed = true;
	}

	/// <summary>
	/// Runs its body once; later calls return at once. It finds the tagged scene objects and
	/// records the current bottom and special-game Y values as the show targets. During a daily
	/// bonus it deactivates the boost items instead of reading their X offset, and it takes the
	/// close button's height from its "normal" child, defaulting to 82.
	/// </summary>
	protected void InitMachineObject()
	{
		if(this.machineInited)
		{
			return;
		}
		this.machineInited = true;
		this.machineSlots = GameObject.FindGameObjectWithTag("machineSlots");
		Libs.Assert.IsAssigned(machineSlots);
		this.machineClutches = GameObject.FindGameObjectWithTag("clutches");
		this.machineUp = GameObject.FindGameObjectWithTag("machineUp");
		this.machineDown = GameObject.FindGameObjectWithTag("machineDown");
		if(machineDown && machine.specialGame)
		{
			specialGameItemsY = machine.specialGame.transform.localPosition.y;
			machineDownPos = machineDown.transform.localPosition.y;
		}
		this.toolbar = GameObject.FindGameObjectWithTag("toolbar");
		Libs.Assert.IsAssigned(toolbar);
		GameObject ip = GameObject.FindGameObjectWithTag("infoPanel");
		if (ip != null)
		{
			this.infoPanel = ip.GetComponent<InfoPanel>();
			ip = null;
		}
		Libs.Assert.IsAssigned(infoPanel);
		boostItems = Utils.GetComponentByObjectTag<tk2d.tk2dCameraAnchor>("boostItems");
		Libs.Assert.IsAssigned(boostItems);
		if(GameManagerStatics.dailyBonusLoadBonusGame)
		{
			boostItems.gameObject.Deactivate ();
		}
		else
		{
			boostItemsAnchorX = boostItems.AnchorOffsetPixels.x;
		}
		if(!clsButton)
		{
			clsButton = Utils.GetComponentByObjectTag<tk2d.tk2dUIItem>("closeButton");
		}
		if(clsButton)
		{
			Transform clsN = clsButton.transform.Find("normal");
			clsButtonSizeY = 82;
			if(clsN)
			{
				clsButtonSizeY = clsN.gameObject.GetSizeY();
				clsN = null;
			}
		}
	}
	
	private float startY;
	private void MoveSlots(float y)
	{
		// The tween value y runs between 0 and startY. With slotsOffset 0, startY is -860, so with
		// slotsY 0, y=0 puts the slots at 860 and y=-860 puts them at 0. Clutches get the same Y
		// times the direction, so -1 mirrors it.
		float toY = y - this.startY + this.slotsY;
		this.machineSlots.SetLocalPositionY(toY);
		if (this.machineClutches)
		{
			this.machineClutches.SetLocalPositionY(toY * machineClutchDirection);
		}
	}

	/// <summary>
	/// Hiding records slotsY and tweens y from startY to 0, lifting the slots by -startY. Showing
	/// tweens from 0 to startY, bringing them back down to the slotsY from the last hide (0 before
	/// any hide).
	/// </summary>
	protected void ShowSlots(bool show, System.Action OnEnd)
	{
		this.InitMachineObject();
		this.startY = -810f + this.slotsOffset - 50f;
		if(show)
		{
			LeanTween.value( base.gameObject, MoveSlots, 0f, this.startY, this.animationTime).setEase(LeanTweenType.easeInOutQuad).setOnCompleteParam(OnEnd).setOnComplete(OnSlotsShown);
		}
		else
		{
			this.slotsY = this.machineSlots.transform.localPosition.y;
			LeanTween.value( base.gameObject, MoveSlots, this.startY, 0f, this.animationTime).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnEnd);
		}
	}

	/// <summary>
	/// OnEnd runs first, then the slots and clutches snap exactly to slotsY.
	/// </summary>
	private void OnSlotsShown(object OnEnd)
	{
		if(OnEnd != null)
		{
			System.Action en = OnEnd as System.Action;
			en();
		}
		this.machineSlots.SetLocalPositionY(this.slotsY);
		if (this.machineClutches)
		{
			this.machineClutches.SetLocalPositionY(this.slotsY * machineClutchDirection);
		}
	}

	/// <summary>
	/// Does nothing without a close button. Otherwise the button slides from just above 405 (offset
	/// by its height) down to 355 when shown, and back up when hidden.
	/// </summary>
	protected void ShowCloseButton(bool show, System.Action OnEnd = null)
	{
		this.InitMachineObject();
		if(!clsButton)
		{
			return;
		}
		if(show)
		{
			this.clsButton.gameObject.SetLocalPositionY(405f + this.clsButtonSizeY);
			this.clsButton.gameObject.AnimateLocalPositionY(405f + this.clsButtonSizeY, 355f, this.animationTime, OnEnd);
		}
		else
		{
			this.clsButton.gameObject.AnimateLocalPositionY(355f, 405f + this.clsButtonSizeY, this.animationTime, OnEnd);
		}
	}

	protected void ShowMachine(bool show)
	{
		ShowMachine(show, true, true, null);
	}

	/// <summary>
	/// Moves the machine's top and bottom (and the special game items with the bottom) off the
	/// screen or back to their places. full takes the bottom all the way out; withBoostItems moves
	/// the boost items aside too. OnEnd runs when the move ends.
	/// </summary>
	protected void ShowMachine(bool show, bool full, bool withBoostItems, System.Action OnEnd)
	{
		this.InitMachineObject();
		if(this.machineUp)
		{
			// Each part tweens from its current Y, so a call made mid-move starts where the part
			// is.
			this.machineUp.AnimateLocalPositionY(this.machineUp.transform.localPosition.y, show ? machineUpPos : machineUpWantedPosFull, this.animationTime, null);
		}
		if(this.machineDown)
		{
			this.machineDown.AnimateLocalPositionY(this.machineDown.transform.localPosition.y, show ? machineDownPos : (full ? machineDownWantedPosFull : machineDownWantedPos), this.animationTime, null);
			if(machine.specialGame)
			{
				GameObject sg = machine.specialGame.transform.gameObject;
				sg.AnimateLocalPositionY(sg.transform.localPosition.y, show ? specialGameItemsY : specialGameItemsWantedPosY, this.animationTime, null);
			}
		}
		if(withBoostItems && !GameManagerStatics.dailyBonusLoadBonusGame)
		{
			// Skipped during a daily bonus because InitMachineObject deactivated the boost items.
			LeanTween.value(boostItems.gameObject, boostItems.SetOffsetX, boostItems.AnchorOffsetPixels.x, show ? boostItemsAnchorX : -boostItemsAnchorX, this.animationTime);
		}
		// OnEnd runs on a delayed call after animationTime, not on any tween's completion.
		LeanTween.delayedCall(this.animationTime, () => { Utils.CallAction(OnEnd); });
	}

	/// <summary>
	/// Takes the window's input away and fades it out while the machine comes back; the game's
	/// own end removes it.
	/// </summary>
	protected void DoHideWindow()
	{
		SetLayerToDisabled(gameObject);
		AlphaHelper ah = GetComponent<AlphaHelper>();
		if(ah)
		{
			LeanTween.value(gameObject, ah.SetAlpha, 1f, 0f, this.animationTime);
		}
	}

	/// <summary>
	/// The actual-win text is only set for a positive value when the bonus game does not go to the
	/// risk game.
	/// </summary>
	protected void CheckShowActualWin(int val)
	{
		if(val > 0 && !gm.machine.BonusGameGoesToRisk)
		{
			machine.SetActualWinText(val);
		}
	}

	/// <summary>
	/// Returns false outside the daily bonus; otherwise it pays the win, goes home, and returns
	/// true so the caller can stop its own flow.
	/// </summary>
	protected bool WannaGoHome(int awin)
	{
		if (!GameManagerStatics.dailyBonusLoadBonusGame) 
			return false;
		
		CheckAddCredits (awin);
		DailyBonusGoHome ();
		return true;
	}

	/// <summary>
	/// A positive win goes one of three ways: during a daily bonus a getBonus request with the user
	/// id and dollars; when the bonus goes to risk, the risk game; otherwise credits are added and
	/// lastSpinWin is set. The analytics event is sent in every case, including a win of 0.
	/// </summary>
	protected void CheckAddCredits(int val)
	{
		if(val > 0)
		{
			if(GameManagerStatics.dailyBonusLoadBonusGame)
			{
				TCPConnection.Instance.Hit("getBonus", false, new string[]
				{
					"uid", (string)gm.UserId,
					"dollars", val.ToString()
				});
				
				if (ConfigDebug.Instance.debugMode)
				{
					Debug.Log(String.Format("#### DAILY BONUS CheckAddCredits, value: {0}, lastBet: {1}, assetNum: {2}", val, gm.lastSpinBet, gm.machineInfo.assetNum));
				}
			}
			else if(gm.machine.BonusGameGoesToRisk)
			{
				machine.StartRiskGame(val);
			}
			else
			{
				machine.AddCredits(val, true);
				gm.lastSpinWin = val;
			}
		}
		
		int spins = (int)gm.globalStats.GetStat (GlobalStatsConstants.SPINS);
		int bet = (int)gm.lastSpinBet;
		gm.GameAnalyticsDNA("bonusGame", new object[]
		{
			"userBet", bet,
			"wonVirtualCurency", val,
			"machineName", gm.machineInfo.assetNum,
			"spinNumber", spins
		});
	}

	public override void OnWindowHidden()
	{
		// The machine's OnBonusGameEnd runs after the base hide handling finishes.
		base.OnWindowHidden();
		machine.OnBonusGameEnd();
	}

	public override void OnStartWindowHide()
	{
		base.OnStartWindowHide();
	}
	
	protected void DailyBonusGoHome()
	{
		if(GameManagerStatics.dailyBonusLoadBonusGame)
		{
			// Restores the bet saved before the daily bonus, flags dollars to be shown, and sends
			// the GameController home if one is found.
			gm.SetActualBet((int)gm.lastBetBeforeDailyBonus);
			GameManagerStatics.dailyBonusShowDollars = true;
			GameController gc = Utils.GetComponentFromObject<GameController>("gameController");
			if(gc)
			{
				gc.GoHome();
				gc = null;
			}
		}
	}
}
}
