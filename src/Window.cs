/*
 * Base behaviour for popup windows: it shows and hides them by sliding, fading or appearing at
 * once, optionally with a shade. While a window animates its whole tree sits on the "disabled"
 * layer, and on Android Escape starts a hide. Init runs once and looks up the Windows manager, the
 * info panel and, with facebookIntegration, the FCB component by tag. Most entry points call Init
 * first. A hide ends through OnWindowHideEnd, then OnWindowHidden, then the caller's callback,
 * then OnHideWindowEnd's deactivate or destroy. The Facebook login UI handlers are subscribed in
 * OnEnable and removed in OnDisable in matching pairs.
 */
using UnityEngine;
using SolvoTix;
using tk2d;
using Prime31;

namespace TELRELOR
{
    public partial class Window : MonoBehaviourGM, IWindow
    {
        /// <summary>
        /// When set, the Windows shade fades with the window, and DisappearImmediately hides it
        /// with zero time.
        /// </summary>
        [SpaceAttribute(10)]
        public bool showShade;
        public bool offsetShade;
        public float offsetShadeValue;

        /// <summary>
        /// Slides the window vertically instead of fading it; offset is the hidden local Y
        /// distance, and moveBaseFromUp picks its sign.
        /// </summary>
        [SpaceAttribute(10)]
        public bool useBaseMovement;
        public float offset;
        public bool moveBaseFromUp;

        /// <summary>
        /// Both are applied only after a hide animation finishes; with both set the object is
        /// deactivated and then destroyed.
        /// </summary>
        [SpaceAttribute(10)]
        public bool wannaDeactivate;
        public bool wannaDestroy;

        [SpaceAttribute(10)]
        public bool setCameraAnchor;

        /// <summary>
        /// When set, the machine is told when showing starts and when hiding ends.
        /// </summary>
        [SpaceAttribute(10)]
        public bool continueAutoSpin;

        public bool dontHideOnEscape;

        /// <summary>
        /// Enables the FCB lookup in Init, which asserts it was found, plus the button, name and
        /// picture handling.
        /// </summary>
        [SpaceAttribute(10)]
        public bool facebookIntegration;
        public tk2dUIItem fcbLoginButton;
        public tk2dUIItem fcbLogoutButton;
        public tk2dTextMesh fcbPlayerName;
        public GameObject fcbGuestPicture;
        public tk2dSpriteFromTexture fcbPicture;

        /// <summary>
        /// Backing delegates, so only this class raises the events; OnDestroy nulls them, dropping
        /// every subscriber.
        /// </summary>
        private System.Action _OnStartWindowShowEvent;
        private System.Action _OnStartWindowHideEvent;

        public event System.Action OnStartWindowShowEvent
        {
            add
            {
                _OnStartWindowShowEvent += value;
            }
            remove
            {
                _OnStartWindowShowEvent -= value;
            }
        }

        public event System.Action OnStartWindowHideEvent
        {
            add
            {
                _OnStartWindowHideEvent += value;
            }
            remove
            {
                _OnStartWindowHideEvent -= value;
            }
        }

        /// <summary>
        /// Both are one-shot: each is invoked once and then cleared, so callers must set them again
        /// for each show or hide.
        /// </summary>
        public System.Action OnShowEnd;
        public System.Action OnWindowEnd;

        #region IWINDOW
        public WindowType WinType { get; set; }
        #endregion

        protected Machine machine;
        protected Windows windows;
        private bool inited;
        private InfoPanel ifp;
        /// <summary>
        /// Stops repeated hides while Escape is held; it is reset only in OnEnable.
        /// </summary>
        private bool escaped;

        /// <summary>
        /// The layer is set on the whole tree during animation, and windowLayer is the object's
        /// layer at Awake, which SetLayerToNormal restores.
        /// </summary>
        protected int disabledLayer;
        private int windowLayer;

        protected FCB fcb;

        /// <summary>
        /// The layers are read here, before any show could switch the object to the disabled layer;
        /// machine stays null when no object is tagged "machine".
        /// </summary>
        public virtual void Awake()
        {
            disabledLayer = LayerMask.NameToLayer("disabled");
            windowLayer = gameObject.layer;

            GameObject machineGo = GameObject.FindGameObjectWithTag("machine");
            if (machineGo)
            {
                machine = machineGo.GetComponent<Machine>();
            }
        }

        public virtual void Init()
        {
            if (inited)
            {
                return;
            }
            inited = true;

            windows = Utils.GetComponentByObjectTag<Windows>("windows");

            GameObject go = GameObject.FindGameObjectWithTag("infoPanel");
            if (go)
            {
                ifp = go.GetComponent<InfoPanel>();
            }

            if (facebookIntegration)
            {
                GameObject fcbGO = GameObject.FindGameObjectWithTag("FCB");
                if (fcbGO)
                {
                    fcb = fcbGO.GetComponent<FCB>();
                }
                Libs.Assert.IsAssigned(fcb);
            }
        }

        /// <summary>
        /// Init is called here because OnEnable can run before anything else has done so; each
        /// subscription must be matched in OnDisable, or handlers would be added twice on
        /// re-enable.
        /// </summary>
        public virtual void OnEnable()
        {
            escaped = false;

            if (facebookIntegration)
            {
                Init();

                if (fcbLoginButton)
                {
                    fcbLoginButton.OnClick += FCBLogin;
                }

                if (fcbLogoutButton)
                {
                    fcbLogoutButton.OnClick += FCBLogout;
                }

                if (fcbPlayerName)
                {
                    fcb.RegisterOnGetMe(FCBOnGetMe);
                }

                if (fcbPicture)
                {
                    fcb.RegisterOnGetPicture(SetFCBPicture);
                }

                FacebookManager.sessionOpenedEvent += FCBOnSessionOpenedEvent;
                FacebookManager.loginFailedEvent += FCBOnLoginFailedEvent;
            }
        }

        public virtual void Update()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // GetKey is true on every frame the key is held, so escaped makes the hide start
                // once; a window still on the disabled layer ignores the key.
                if (Input.GetKey(KeyCode.Escape))
                {
                    if (dontHideOnEscape)
                    {
                        return;
                    }

                    if (gameObject.layer == disabledLayer)
                        return;

                    HideWindow();
                }
            }
        }

        /// <summary>
        /// False only while the tree is on the disabled layer, that is from a hide's start or
        /// BeforeShow until OnWindowHidden or OnShowDone.
        /// </summary>
        public bool IsActive()
        {
            return gameObject.layer != disabledLayer;
        }

        public virtual void OnDisable()
        {
            if (facebookIntegration)
            {
                Init();

                if (fcbLoginButton)
                {
                    fcbLoginButton.OnClick -= FCBLogin;
                }

                if (fcbLogoutButton)
                {
                    fcbLogoutButton.OnClick -= FCBLogout;
                }

                if (fcbPlayerName)
                {
                    fcb.UnRegisterOnGetMe(FCBOnGetMe);
                }

                if (fcbPicture)
                {
                    fcb.UnRegisterOnGetPicture(SetFCBPicture);
                }

                FacebookManager.sessionOpenedEvent -= FCBOnSessionOpenedEvent;
                FacebookManager.loginFailedEvent -= FCBOnLoginFailedEvent;
            }
        }

        public virtual void OnBecameVisible()
        {
            if (facebookIntegration)
            {
                Init();

                // Buttons stay disabled until FCBLoginCheck, passed to IsLoggedIn as its callback,
                // re-enables them through FCBSetToLogin or FCBSetToLogout.
                FCBEnableButtons(false);
                fcb.IsLoggedIn(FCBLoginCheck);
            }
        }

        public virtual void FCBLogin()
        {
            Init();

            // Buttons stay disabled until the session-opened or login-failed event resets the UI.
            FCBEnableButtons(false);
            fcb.Login();
        }

        public virtual void FCBLogout()
        {
            Init();

            fcb.Logout();
            // The UI switches to the logged-out state right away, without waiting for any result.
            FCBSetToLogin();
        }

        public virtual void FCBLoginCheck(bool isLoggedIn)
        {
            Init();

            if (isLoggedIn)
            {
                FCBSetToLogout();
            }
            else
            {
                FCBSetToLogin();
            }

            FCBOnGetMe();
            // Passing null makes SetFCBPicture fall back to the FCB's stored profile picture.
            SetFCBPicture(null);
        }

        public virtual void FCBOnGetMe()
        {
            if (fcbPlayerName)
            {
                fcbPlayerName.text = gm.PlayerName;
            }
        }

        public virtual void SetFCBPicture(Texture2D texture)
        {
            if (fcbPicture)
            {
                // A null or destroyed texture falls back to fcb.ProfilePicture; if that is null
                // too, the guest picture is shown.
                Texture2D picture = !texture ? fcb.ProfilePicture : texture;

                if (picture == null)
                {
                    if (fcbGuestPicture)
                    {
                        fcbGuestPicture.Activate();
                    }

                    fcbPicture.gameObject.SetActive(false);
                }
                else
                {
                    fcbPicture.texture = picture;

                    if (fcbGuestPicture)
                    {
                        fcbGuestPicture.Deactivate();
                    }

                    fcbPicture.gameObject.SetActive(true);
                }
            }
            else if (fcbGuestPicture)
            {
                fcbGuestPicture.Activate();
            }
        }

        public virtual void FCBOnSessionOpenedEvent()
        {
            Init();

            FCBSetToLogout();
        }

        /// <summary>
        /// This overload matches the library event's signature; the error is ignored.
        /// </summary>
        public virtual void FCBOnLoginFailedEvent(P31Error error)
        {
            FCBOnLoginFailedEvent();
        }

        public virtual void FCBOnLoginFailedEvent()
        {
            Init();

            FCBSetToLogin();
        }

        public virtual void FCBSetToLogin()
        {
            Init();

            if (fcbLoginButton)
            {
                fcbLoginButton.gameObject.SetActive(true);
            }

            if (fcbLogoutButton)
            {
                fcbLogoutButton.gameObject.SetActive(false);
            }

            // Logging out also swaps the profile picture back to the guest picture; FCBSetToLogout
            // leaves pictures to SetFCBPicture.
            if (fcbPicture)
            {
                if (fcbGuestPicture)
                {
                    fcbGuestPicture.Activate();
                }
                fcbPicture.gameObject.SetActive(false);
            }

            FCBEnableButtons(true);
        }

        public virtual void FCBSetToLogout()
        {
            Init();

            if (fcbLoginButton)
            {
                fcbLoginButton.gameObject.SetActive(false);
            }

            if (fcbLogoutButton)
            {
                fcbLogoutButton.gameObject.SetActive(true);
            }

            FCBEnableButtons(true);
        }

        public virtual void FCBEnableButtons(bool en)
        {
            if (fcbLoginButton)
            {
                fcbLoginButton.enabled = en;
            }

            if (fcbLogoutButton)
            {
                fcbLogoutButton.enabled = en;
            }
        }

        public virtual void SetCameraLayer()
        {
            Init();

            tk2dUICamera uicam = Camera.main.GetComponent<tk2dUICamera>();

            // Restricts tk2d UI raycasts to this window's layer: layer 9 gives mask 1 << 9 = 512,
            // so only items on layer 9 get touches. It needs Camera.main to carry a tk2dUICamera.
            uicam.AssignRaycastLayerMask(1 << gameObject.layer);
        }

        /// <summary>
        /// At this level it does nothing beyond Init.
        /// </summary>
        public virtual void SetCameraLayerForOthers()
        {
            Init();
        }

        public virtual void BeforeShow()
        {
            SetLayerToDisabled(gameObject);
        }

        protected void SetLayerToDisabled(GameObject go)
        {
            go.layer = disabledLayer;
            // The recursion covers the whole hierarchy; SetLayerToNormal later puts every child on
            // the root's Awake layer, even children that began on another layer.
            go.ActionOnChilds(SetLayerToDisabled);
        }

        protected void SetLayerToNormal(GameObject go)
        {
            go.layer = windowLayer;
            go.ActionOnChilds(SetLayerToNormal);
        }

        public virtual void OnShowDone()
        {
            SetLayerToNormal(gameObject);
        }

        public virtual void OnShowWindowStart()
        {
            if (continueAutoSpin && machine)
            {
                machine.OnShowWindowStart();
            }
        }

        public virtual void OnShowWindowEnd()
        {
            if (OnShowEnd != null)
            {
                OnShowEnd();
                OnShowEnd = null;
            }
        }

        public virtual void OnStartWindowHide()
        {
        }

        public virtual void OnHideWindowEnd()
        {
            if (wannaDeactivate)
            {
                gameObject.Deactivate();
            }

            if (wannaDestroy)
            {
                GameObject.Destroy(gameObject);
            }
        }

        /// <summary>
        /// Adds a new AlphaHelper on each call and hands OnEnd straight to it, so OnWindowHidden
        /// and the deactivate or destroy flags do not run on this path. Any later AnimateWindow
        /// will find a helper and fade.
        /// </summary>
        public void DisappearImmediately(System.Action OnEnd)
        {
            AlphaHelper ah = gameObject.AddComponent<AlphaHelper>();
            if (ah)
            {
                SetLayerToDisabled(gameObject);
                ah.Hide(OnEnd, 0.1f, 0.0f, 0.1f);
            }

            if (showShade)
            {
                windows.ShowShade(false, 0.0f);
            }
        }

        /// <summary>
        /// Order matters: layer, manager and one-shot callback are handled first, then the caller's
        /// action, and deactivate or destroy last, so callbacks run while the object is still
        /// active.
        /// </summary>
        void OnWindowHideEnd(System.Object act)
        {
            OnWindowHidden();

            Utils.CallAction(act);

            OnHideWindowEnd();
        }

        public virtual void HideWindow()
        {
            if (escaped)
                return;

            // Set before ShowWindow, so a hide requested again before OnEnable resets the flag is
            // ignored.
            escaped = true;
            ShowWindow(false, null);
        }

        public virtual void OnWindowHidden()
        {
            Init();

            if (continueAutoSpin && machine)
            {
                machine.OnHideWindowEnd();
            }

            SetLayerToNormal(gameObject);

            // Reports the hide to the Windows manager by WinType when one was found.
            if(windows)
                windows.OnWindowHidden(WinType);

            if (OnWindowEnd != null)
            {
                OnWindowEnd();
                OnWindowEnd = null;
            }

            // Re-enables the info panel's spin and machine buttons once any window hides.
            if (ifp)
            {
                ifp.spinButton.EnableButton(true, false);
                ifp.EnableMachineButtons(true);
            }
        }

        public bool ActiveSelf()
        {
            return gameObject.activeSelf;
        }

        public void LeanTweenCancelAll(GameObject go)
        {
            LeanTween.cancel(go);
            // Cancels tweens on the object and, recursively, on every child.
            go.ActionOnChilds(LeanTweenCancelAll);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            OnShowEnd = null;
            OnWindowEnd = null;
            _OnStartWindowShowEvent = null;
            _OnStartWindowHideEvent = null;

            machine = null;
            windows = null;
            ifp = null;
            fcb = null;
        }
    }

}

namespace TELRELOR
{
    public partial class Window
    {
        /// <summary>
        /// Used for both the shade and the animation; HideWindow(delay, time) overwrites it, so
        /// later shows keep that duration.
        /// </summary>
        private float animationTime = 0.3f;

        public virtual void ShowWindow(bool show, System.Action OnActionEnd)
        {
            AnimateWindow(show, OnActionEnd);
        }

        /// <summary>
        /// Not virtual: overrides of the two-argument form call it as their base.
        /// </summary>
        public void ShowWindow(bool show)
        {
            AnimateWindow(show, null);
        }

        /// <summary>
        /// Hides after delay seconds, the animation taking time seconds.
        /// </summary>
        public void HideWindow(float delay, float time)
        {
            animationTime = time;
            // The parameterless HideWindow runs after the delay, so the escaped guard still
            // applies.
            LeanTween.delayedCall(delay, HideWindow);
        }

        public virtual void OnStartWindowShow()
        {
            if (_OnStartWindowShowEvent != null)
            {
                _OnStartWindowShowEvent();
            }
        }

        /// <summary>
        /// Showing: OnShowWindowStart and the start-show event, then the window moves in from offset
        /// (useBaseMovement), fades in (an AlphaHelper on it) or just appears, and the shade fades in;
        /// OnShowWindowEnd and the callback follow. Hiding puts the window on the disabled layer and
        /// runs the same backwards, ending in OnWindowHideEnd.
        /// </summary>
        private void AnimateWindow(bool show, System.Action OnActionEnd)
        {
            Init();

            System.Action OnEnd;
            if (show)
            {
                // Activated before the start callbacks so they act on an enabled object; show does
                // not set the disabled layer, which is left to BeforeShow and OnShowDone.
                gameObject.SetActive(true);
                OnShowWindowStart();
                OnStartWindowShow();
                OnEnd = () =>
                {
                    OnShowWindowEnd();
                    Utils.CallAction(OnActionEnd);
                };
            }
            else
            {
                // The disabled layer makes IsActive false and Escape ignored during the hide;
                // OnWindowHidden restores it.
                SetLayerToDisabled(gameObject);
                OnStartWindowHide();
                if (_OnStartWindowHideEvent != null)
                {
                    _OnStartWindowHideEvent();
                }
                OnEnd = () => OnWindowHideEnd(OnActionEnd);
            }

            if (showShade)
            {
                windows.ShowShade(show, animationTime);
            }

            AlphaHelper ah = GetComponent<AlphaHelper>();
            if (useBaseMovement)
            {
                // offset 800 with moveBaseFromUp gives hiddenY 800, otherwise -800; showing starts
                // at hiddenY and tweens to 0, while hiding tweens from the current Y to hiddenY.
                float hiddenY = moveBaseFromUp ? offset : -offset;
                if (show)
                {
                    gameObject.SetLocalPositionY(hiddenY);
                }
                LeanTween.moveLocalY(gameObject, show ? 0f : hiddenY, animationTime).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnEnd);
            }
            else if (ah && show)
            {
                ah.Show(OnEnd, animationTime);
            }
            else if (ah)
            {
                ah.Hide(OnEnd, 1f, 0f, animationTime);
            }
            else
            {
                // With no movement or AlphaHelper, OnEnd runs at once, before AnimateWindow
                // returns.
                OnEnd();
            }
        }
    }
}
