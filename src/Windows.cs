/*
 * Shows at most one modal window at a time and queues the rest. ShowWindow either builds a window
 * through CreateWindow and opens it, or stores the request. The slot, held in windowType and
 * WindowObject, is freed only by OnWindowHidden. Freeing it, or the end of the WaitForSomething
 * coroutine, calls CheckQueue, which after 0.3 s dequeues one request and sends it back through
 * ShowWindow. While a window is shown, the cameras in disableCameras take no input. The server
 * welcome message can open the new-version window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolvoTix;
using CodeStage.AntiCheat.ObscuredTypes;
using Libs;
using tk2d;
using UnityEngine;

namespace TELRELOR
{
    public class Windows : MonoBehaviourGM
    {
        /// <summary>
        /// Raised in ShowWindow just before the show animation starts, with the type being shown.
        /// </summary>
        public event System.Action<WindowType> OnStartWindowShowEvent;
        /// <summary>
        /// Raised by OnWindowHidden after the slot is freed and the cameras are restored, before
        /// the queue is checked.
        /// </summary>
        public event System.Action<WindowType> OnWindowHiddenEvent;

        [Space(10)] public tk2dUICamera uiCamera;
        public tk2dSprite shade;

        [Header("Level select")] public Window loginWindow;
        public Window newLevel;
        public Window rateUs;
        public Window suitcaseOpening;
        public Window resetInfoDialog;

        [Header("Game")] public Window winTable;
        public Window megaWin;
        public Window donePlaying;
        public Window tournamentDone;
        public Window backToTournament;

        [Space(10)] public Window dialog;
        public Window cardInfo;
        public Window shopInfo;

        public WindowType WindowType
        {
            get { return windowType; }
        }

        public Window WindowObject { get; private set; }

        /// <summary>
        /// These cameras take no input while a window is shown; their masks are saved in Awake in
        /// the same order.
        /// </summary>
        [Space(10)] public List<tk2dUICamera> disableCameras = new List<tk2dUICamera>();

        /// <summary>
        /// none means the slot is free; any other value makes ShowWindow queue new requests.
        /// </summary>
        private WindowType windowType = WindowType.none;
        
        [Header("Preload windows from resources")]
        public string[] preloadWindows = null;
        /// <summary>
        /// Filled once in Awake from preloadWindows and reused by GetFromResources. The paths must
        /// be distinct, since Dictionary.Add throws on a repeated key, and paths that load nothing
        /// are skipped.
        /// </summary>
        private Dictionary<string, GameObject> resourceObjects = new Dictionary<string, GameObject>();

        /// <summary>
        /// The callbacks of a queued request, kept until ShowEnqueued passes them back to
        /// ShowWindow.
        /// </summary>
        private struct WindowActions
        {
            public System.Action OnAction;
            public System.Action OnWindowEnd;
            public System.Action OnInit;
        }

        /// <summary>
        /// Requests leave in arrival order, except that one queued again by ShowWindow goes to the
        /// back.
        /// </summary>
        private Queue<KeyValuePair<WindowType, WindowActions>> waitingQueue =
            new Queue<KeyValuePair<WindowType, WindowActions>>();

        /// <summary>
        /// Matched to disableCameras by position, so that list must keep the same cameras after
        /// Awake.
        /// </summary>
        private List<int> disableCamerasLayerMasks = new List<int>();


        /// <summary>
        /// When set and returning true, ShowWindow holds new requests, and WaitForSomething polls
        /// it until it returns false.
        /// </summary>
        private System.Func<bool> CheckForWaitFunction;
        /// <summary>
        /// Set only inside WaitForSomething, for the span of its polling loops.
        /// </summary>
        private bool waitingForSomething = false;

        private TCPConnection tcp;

        void Awake()
        {
            Assert.IsAssigned(uiCamera);
            Assert.IsAssigned(shade);

            // Each scene mode checks only the windows it uses; other modes check none.
            switch (GameManagerStatics.sceneMode)
            {
                case SceneMode.levelSelect:
                    Assert.IsAssigned(loginWindow);
                    Assert.IsAssigned(newLevel);
                    Assert.IsAssigned(rateUs);
                    Assert.IsAssigned(cardInfo);
                    Assert.IsAssigned(shopInfo);
                    Assert.IsAssigned(dialog);
                    Assert.IsAssigned(suitcaseOpening);
                    Assert.IsAssigned(resetInfoDialog);
                    break;

                case SceneMode.game:
                    Assert.IsAssigned(winTable);
                    Assert.IsAssigned(megaWin);
                    Assert.IsAssigned(donePlaying);
                    Assert.IsAssigned(tournamentDone);
                    Assert.IsAssigned(backToTournament);
                    break;
            }
            

            foreach (tk2dUICamera t in disableCameras)
            {
                disableCamerasLayerMasks.Add((int)t.FilteredMask);
            }
            
            
            
            if(preloadWindows != null)
            {
                foreach(string path in preloadWindows)
                {
                    GameObject obj = Resources.Load(path) as GameObject;
                
                    if(obj != null)
                    {
                        resourceObjects.Add(path, obj);
                        obj = null;
                    }
                }
            }

            // Fetched here because OnEnable, which Unity runs after Awake, subscribes to it at
            // once.
            tcp = CSingleton<TCPConnection>.Instance;
        }

        void OnEnable()
        {
            tcp.OnWelcome += OnGetXMLWelcome;
        }

        void OnDisable()
        {
            tcp.OnWelcome -= OnGetXMLWelcome;
        }

        /// <summary>
        /// Uses the preloaded prefab when there is one and otherwise loads it now. Either way a new
        /// instance is made on every call, so these windows are not reused like the scene ones.
        /// </summary>
        private Window GetFromResources(string windowName)
        {
            GameObject resources = null;
            if (resourceObjects.ContainsKey(windowName))
            {
                resources = resourceObjects[windowName];
            }
            else
            {
                resources = Resources.Load(windowName) as GameObject;
            }

            GameObject instance = Instantiate(resources);
            Window w = instance.GetComponent<Window>();
            resources = null;
            instance = null;

            return w;
        }

        /// <summary>
        /// Most types return the same scene object every time. newVersion, buyBricks and
        /// crossSellPromo are new instances from Resources, and bonusGame is a new copy of
        /// gm.BonusGamePrefab. A type with no case returns null.
        /// </summary>
        public Window CreateWindow(WindowType winType)
        {
            Window w = null;
            GameObject obj;
            switch (winType)
            {
                case WindowType.winTable:
                    w = winTable;
                    break;

                case WindowType.megaWin:
                    w = megaWin;
                    break;

                case WindowType.donePlaying:
                    w = donePlaying;
                    break;

                case WindowType.tournamentDone:
                    w = tournamentDone;
                    break;

                case WindowType.backToTournament:
                    w = backToTournament;
                    break;

                case WindowType.newLevel:
                    w = newLevel;
                    break;

                case WindowType.rateUs:
                    w = rateUs;
                    break;

                case WindowType.loginWindow:
                    w = loginWindow;
                    break;

                case WindowType.newVersion:
                    w = GetFromResources("newVersionWindow");
                    break;

                case WindowType.buyBricks:
                    w = GetFromResources("buyBricksWindow");
                    break;

                case WindowType.dialog:
                    w = dialog;
                    break;

                case WindowType.cardInfo:
                    w = cardInfo;
                    break;

                case WindowType.shopInfo:
                    w = shopInfo;
                    break;

                case WindowType.bonusGame:
                    // This SP means the numer of time we show the bonus game
                    gm.globalStats.IncStat(GlobalStatsConstants.BONUS_GAME_SHOWN);

                    // The last-spin stat is copied from SPINS only when a boost did not start the
                    // bonus game; the flag is then cleared, so the next creation counts as a
                    // normal one.
                    if (gm.BunusGameCalledByBoost == false)
                    {
                        // Last Spin number when we have been through
                        gm.globalStats.SetStatFromAnother(GlobalStatsConstants.BONUS_GAME_LAST_SPIN,
                            GlobalStatsConstants.SPINS);
                    }

                    gm.BunusGameCalledByBoost = false;

                    obj = Instantiate(gm.BonusGamePrefab);
                    w = obj.GetComponent<Window>();
                    obj = null;
                    break;

                case WindowType.suitcaseOpening:
                    w = suitcaseOpening;
                    break;

                case WindowType.resetInfoDialog:
                    w = resetInfoDialog;
                    break;
                case WindowType.crossSellPromo:
                    w = GetFromResources("crossSellPromo");
                    break;
            }

            return w;
        }

        /// <summary>
        /// VersionOK is cleared first and set again only when no newer version is reported; a newer
        /// one opens the new-version window unless that is already the current window.
        /// </summary>
        private void OnGetXMLWelcome(XMLResultWelcome wlc)
        {
            if (wlc == null) return;

            gm.VersionOK = false;


            if (CScriptableSingleton<VersionAssetMy>.Instance.IsThereANewVersion(wlc.Version))
            {
                if (!WindowOpened(WindowType.newVersion))
                {
                    ShowWindow(WindowType.newVersion, null);
                }
            }
            else
                gm.VersionOK = true;
        }

        /// <summary>
        /// Opens outside the slot and the queue: windowType and WindowObject stay as they are, the
        /// cameras keep their masks and no analytics event is sent. So WindowOpened does not report
        /// this window, and WindowBuyBricksOpened falls back to a tag search.
        /// </summary>
        public Window ShowBuyBrickWindow(System.Action OnWindowEnd)
        {
            Window window = CreateWindow(WindowType.buyBricks);
            window.gameObject.SetActive(true);
            window.transform.parent = transform;
            window.OnWindowEnd = OnWindowEnd;
            window.WinType = WindowType.buyBricks;
            window.SetCameraLayer();
            window.BeforeShow();
            window.ShowWindow(true, window.OnShowDone);

            return window;
        }

        /// <summary>
        /// false sets each raycast mask to 0 so the cameras take no clicks; true restores the saved
        /// mask with the same index.
        /// </summary>
        public void EnableDisabledCameras(bool en)
        {
            int i = 0;
            foreach (tk2dUICamera t in disableCameras)
            {
                if (en)
                {
                    t.AssignRaycastLayerMask(disableCamerasLayerMasks[i]);
                }
                else
                {
                    t.AssignRaycastLayerMask(0);
                }

                i++;
            }
        }

        /// <summary>
        /// The content goes with the request and is set when the dialog is shown, so a queued
        /// dialog shows its own title, message and buttons.
        /// </summary>
        public void ShowDialog(string title, string message, DialogVindow.DialogVindowMode showMode = DialogVindow.DialogVindowMode.ok,
            System.Action onOKAction = null, System.Action onCancelAction = null, bool hideOnOKButton = true)
        {
            // All dialogs share the one scene dialog object, which InitDialog overwrites just
            // before each one is shown.
            Window window = GetWindowReferenceObject(WindowType.dialog);
            DialogVindow vindow = window.GetComponent<DialogVindow>();
            ShowWindow(WindowType.dialog, null, null, () => vindow.InitDialog(title, message, showMode, onOKAction, onCancelAction, hideOnOKButton));
            window = null;
        }

        public void ShowCardInfo(BoostType boostType)
        {
            // Unlike in ShowDialog, the content is set at call time on the one shared object, even
            // when ShowWindow only queues the request.
            Window window = GetWindowReferenceObject(WindowType.cardInfo);
            MyCardInfoWindow info = window.GetComponent<MyCardInfoWindow>();
            info.InitCardInfo(boostType);
            ShowWindow(WindowType.cardInfo, null);
            info = null;
            window = null;
        }

        public void ShowPopUpShopInfo(MyCasino.CasinoItem item, Suitcase.Type type = Suitcase.Type.none)
        {
            // Content is set at call time on the shared shop-info object, as in ShowCardInfo.
            Window window = GetWindowReferenceObject(WindowType.shopInfo);
            ShopInfoWindow info = window.GetComponent<ShopInfoWindow>();
            info.InitShopInfoWindow(item, type);
            ShowWindow(WindowType.shopInfo, null);
            info = null;
            window = null;
        }

        private void AddToQueue(WindowType winType, System.Action OnActionEnd, System.Action OnWindowEnd,
            bool startWaitingCoroutine, System.Action OnInit)
        {
            WindowActions action = new WindowActions();
            action.OnAction = OnActionEnd;
            action.OnWindowEnd = OnWindowEnd;
            action.OnInit = OnInit;

            waitingQueue.Enqueue(new KeyValuePair<WindowType, WindowActions>(winType, action));

            // Only callers that wait on an outside condition start the coroutine; a busy slot is
            // drained by OnWindowHidden instead.
            if (startWaitingCoroutine)
            {
                StartCoroutine(WaitForSomething());
            }
        }

        /// <summary>
        /// Returns null when the request is queued. A request made while WaitForSomething runs
        /// joins the queue without starting another waiting coroutine. OnInit sets the window's
        /// content just before it is shown.
        /// </summary>
        public Window ShowWindow(WindowType winType, System.Action OnActionEnd = null, System.Action OnWindowEnd = null, System.Action OnInit = null)
        {
            if (waitingForSomething)
            {
                AddToQueue(winType, OnActionEnd, OnWindowEnd, false, OnInit);
                return null;
            }

            // The wait function and then the lost-connection dialog are checked; either one queues
            // the request and starts the coroutine that waits for it to clear.
            if (CheckForWaitFunction != null)
            {
                if (CheckForWaitFunction())
                {
                    AddToQueue(winType, OnActionEnd, OnWindowEnd, true, OnInit);
                    return null;
                }
            }

            if (LostConnectionDialog.isVisible)
            {
                AddToQueue(winType, OnActionEnd, OnWindowEnd, true, OnInit);
                return null;
            }


            // A window already in the slot queues the request without a coroutine, since hiding
            // that window calls CheckQueue.
            if (windowType != WindowType.none)
            {
                AddToQueue(winType, OnActionEnd, OnWindowEnd, false, OnInit);
                return null;
            }

            // The slot is taken before the window is built, so any ShowWindow call made from
            // CreateWindow or OnInit is queued.
            windowType = winType;

            WindowObject = null;

            WindowObject = CreateWindow(winType);

            Assert.IsAssigned(WindowObject);
            // OnInit runs before the window is activated and parented, so its content is in place
            // before BeforeShow.
            if (OnInit != null)
            {
                OnInit();
            }

            WindowObject.gameObject.SetActive(true);
            WindowObject.transform.parent = transform;
            WindowObject.OnWindowEnd = OnWindowEnd;

            WindowObject.WinType = winType;
            WindowObject.SetCameraLayer();
            WindowObject.BeforeShow();

            SendDNAINfo(winType);
            
            
            // Input to the other cameras is cut before the animation; when it ends, the window
            // gets OnShowDone and then the caller's OnActionEnd runs.
            EnableDisabledCameras(false);
            if(OnStartWindowShowEvent != null) OnStartWindowShowEvent(winType);
            WindowObject.ShowWindow(true, () =>
            {
                WindowObject.OnShowDone();
                if (OnActionEnd != null)
                    OnActionEnd();
            });
           
            return WindowObject;
        }
        
        /// <summary>
        /// Sends a uiInteraction analytics event naming the window type and the current scene mode,
        /// with the action show.
        /// </summary>
        private void SendDNAINfo(WindowType tp)
        {
            string scene = GetSceneMode();
            
            gm.GameAnalyticsDNA("uiInteraction",
                "UIName", tp.ToString(),
                "UILocation", scene,
                "UIAction", "show",
                "UIType", "window");
        }

        /// <summary>
        /// Only starts the hide animation; the slot stays taken until OnWindowHidden is called with
        /// this window's type.
        /// </summary>
        public void CloseWindow(System.Action OnActionEnd)
        {
            if (!WindowObject) return;


            WindowObject.ShowWindow(false, OnActionEnd);
        }

        public void DisappearWindowImmediately()
        {
            if (WindowObject)
            {
                // OnWindowHidden also calls CheckQueue; ShowEnqueued rechecks the count and the
                // slot, so a second delayed call shows nothing more.
                WindowObject.DisappearImmediately(() => CheckQueue());
                // Runs right after DisappearImmediately is started, so the slot is freed in this
                // frame; WinType is read before OnWindowHidden clears WindowObject.
                OnWindowHidden(WindowObject.WinType);
            }
        }

        /// <summary>
        /// Polls once per fixed update, first until the wait function is false and then until the
        /// lost-connection dialog is gone. The second loop does not poll the wait function again.
        /// ShowWindow reruns every check on the dequeued request and queues it again if one still
        /// holds.
        /// </summary>
        IEnumerator WaitForSomething()
        {
            waitingForSomething = true;

            if (CheckForWaitFunction != null)
            {
                while (CheckForWaitFunction())
                {
                    yield return new WaitForFixedUpdate();
                }
            }

            while (LostConnectionDialog.isVisible)
            {
                yield return new WaitForFixedUpdate();
            }

            waitingForSomething = false;
            CheckQueue();
        }

        public virtual void OnWindowHidden(WindowType tp)
        {
               
            // A hide reported for a type other than the current one is ignored, so it cannot free
            // a newer window's slot.
            if (windowType != tp) return;

                
            // -1 gives the UI camera a mask with every layer set.
            uiCamera.AssignRaycastLayerMask(-1);


            windowType = WindowType.none;
            WindowObject = null;

            EnableDisabledCameras(true);
            if(OnWindowHiddenEvent != null) OnWindowHiddenEvent(tp);
            
                
            CheckQueue();
                
                
            // Assets are unloaded after the queue check, which only schedules the next window for
            // 0.3 s later.
            gm.UnloadAssets();
        }

        private void CheckQueue()
        {
            if (waitingQueue.Count == 0) return;

            // The 0.3 s pause separates one window's hiding from the next window's showing.
            LeanTween.delayedCall(0.3f, ShowEnqueued);
        }

        private void ShowEnqueued()
        {
            // A window shown meanwhile keeps the queue as it is; its hiding checks the queue again.
            if (waitingQueue.Count == 0 || windowType != WindowType.none) return;

            KeyValuePair<WindowType, WindowActions> w = waitingQueue.Dequeue();

            ShowWindow(w.Key, w.Value.OnAction, w.Value.OnWindowEnd, w.Value.OnInit);
        }


        /// <summary>
        /// True when either the type or the object is set, so it is already true once ShowWindow
        /// takes the slot.
        /// </summary>
        public bool WindowOpened()
        {
            return !((windowType == WindowType.none) && (WindowObject == null));
        }

        public bool WindowOpenedAndActive()
        {
            if (!WindowOpened()) return false;
            return WindowObject.IsActive();
        }

        public bool WindowOpenedAndActive(WindowType winType)
        {
            if (!WindowOpened()) return false;
            if (windowType != winType) return false;
            return WindowObject.IsActive();
        }

        /// <summary>
        /// Instantiated windows carry Unity's "(Clone)" suffix, which is removed so their names
        /// read like the scene windows.
        /// </summary>
        public string OpenedWindowName()
        {
            if (windowType == WindowType.none || WindowObject == null) return null;

            return WindowObject.name.Replace("(Clone)", string.Empty);
        }

        public bool WindowOpenedExcept(WindowType winType)
        {
            return (WindowOpened()) && (windowType != winType);
        }

        /// <summary>
        /// Needs both the type and the object, unlike the parameterless WindowOpened.
        /// </summary>
        public bool WindowOpened(WindowType winType)
        {
            return (windowType == winType) && (WindowObject != null);
        }

        public bool WindowBuyBricksOpened()
        {
            if (windowType == WindowType.buyBricks && WindowObject != null) return true;

            GameObject gObj = GameObject.FindGameObjectWithTag("buyBricksWindow");

            if (gObj != null)
            {
                gObj = null;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces any earlier function, and null turns the check off; it is read only when a
        /// window is requested and while WaitForSomething runs.
        /// </summary>
        public void SetCheckFunction(System.Func<bool> CustomCheckForWaitFuntion)
        {
            CheckForWaitFunction = CustomCheckForWaitFuntion;
        }

        /// <summary>
        /// Gives the scene object for dialog, cardInfo and shopInfo only, and null for any other
        /// type.
        /// </summary>
        public Window GetWindowReferenceObject(WindowType winType)
        {
            Window w = null;
            switch (winType)
            {
                case WindowType.dialog:
                    w = dialog;
                    break;

                case WindowType.cardInfo:
                    w = cardInfo;
                    break;

                case WindowType.shopInfo:
                    w = shopInfo;
                    break;
            }

            return w;
        }

        public T GetWindowComponent<T>() where T : Window
        {
            if (WindowObject == null) return null;

            return WindowObject.GetComponent<T>();
        }

        

        /// <summary>
        /// resourceObjects is null afterwards, so GetFromResources cannot be used on this component
        /// again.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

			tcp = null;
            CheckForWaitFunction = null;

            dialog = null;
            megaWin = null;
            donePlaying = null;
            tournamentDone = null;
            backToTournament = null;

            WindowObject = null;

            waitingQueue.Clear();
            
            
            OnStartWindowShowEvent = null;
            OnWindowHiddenEvent = null;
        
            
            foreach (string key in resourceObjects.Keys.ToList())
            {
                resourceObjects[key] = null;             
            }
            resourceObjects.Clear();
            resourceObjects = null;
        }

        public string GetSceneMode()
        {
            return GameManagerStatics.sceneMode.ToString();
        }

        /// <summary>
        /// Fades the shade in to 0.8 alpha, or out and then deactivates it.
        /// </summary>
        public void ShowShade(bool show, float time)
        {
            // Starting from the current alpha when the shade is already active lets a fade reverse
            // midway: fading out at 0.4 and then showing runs from 0.4 to 0.8.
            float from = shade.gameObject.activeSelf ? shade.color.a : 0f;
            LeanTween.cancel(shade.gameObject);
            shade.gameObject.SetActive(true);
            shade.AnimateAlpha(from, show ? 0.8f : 0f, time, () => shade.gameObject.SetActive(show));
        }
    }
}
