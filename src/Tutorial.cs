/*
 * Runs a step-by-step on-screen tutorial whose steps come from XML and are filtered to the current
 * scene mode. TutorialsByScene keeps the current mode's section. Tutorial.Awake picks that section
 * by the mode's name, and Start gathers the target objects. CheckShowTutorial asks
 * WannaShowTutorial for a due TutInfo, then ShowTutorial places the arrow, queen bubble, shade,
 * spotlight and finger, and TutorialShown limits UI raycasts to the tutorial layer. HideTutorial
 * runs on a click, a touch or a LeanTween event. It stores the step as done, then either chains
 * the next due step of the same group or hides everything. GameManagerStatics.tutorialActive and
 * tutorialActiveId publish the running step to other code.
 */
namespace TELRELOR
{
    using SolvoTix;
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using tk2d;
    using UnityEngine;

    public partial class Tutorial : MonoBehaviourGM
    {
        [Space(10f)]
        public AlphaHelper arrow;
        /// <summary>
        /// Layer the target had before ShowTutorial; HideTutorial puts it back when the step used
        /// SetLayer.
        /// </summary>
        private int objLayer = -1;
        /// <summary>
        /// Index of the "tutorial" layer, resolved in Awake. While a step is shown, raycasts are
        /// limited to this layer, and SetLayer targets are moved into it.
        /// </summary>
        private int tutLayer = -1;
        /// <summary>
        /// Group of the last shown step; -1 until the first step, and HideTutorial does not reset
        /// it.
        /// </summary>
        private int actualGroup = -1;
        public AlphaHelper queen;
        /// <summary>
        /// Target alpha of the shade; it is used only when a step is shown without chaining.
        /// </summary>
        private float shadeAlpha = 0.7f;
        public AlphaHelper shade;
        public tk2dTextMesh tutText;
        public tk2dSlicedSprite bubbleSprite;
        /// <summary>
        /// After a hide with a window open, raycasts are limited to this layer.
        /// </summary>
        private int windowLayer = -1;
        public GameObject spotlight;

        [Space(10f)]
        public tk2dUIItem clickZone;
        /// <summary>
        /// Set at the end of ShowTutorial and cleared in HideTutorial; while true,
        /// WannaShowTutorial with checkActive returns null.
        /// </summary>
        private bool tutorialActive;
        private string activeID;
        /// <summary>
        /// Id of the step hidden last. OnTutorialHidden reads it once after "tut_casino01" and then
        /// clears it.
        /// </summary>
        private string previousActiveID;
        /// <summary>
        /// LeanTween event id being listened for, 0 when none. The listener is removed either when
        /// the event fires or in HideTutorial, whichever comes first.
        /// </summary>
        private int waitForEvent;
        private TutInfo activeTutInfo;
        /// <summary>
        /// Set once the queen and text are mirrored and never cleared here, so the mirroring
        /// happens at most once per instance.
        /// </summary>
        private bool reversed;
        public GameObject finger;
        private GameObject tutObject;
        /// <summary>
        /// When true, Update ends the step on any touch.
        /// </summary>
        private bool clickEnd;
        private tk2dUICamera uiCamera;
        private Windows windows;
        private LevelSelectController levelSelectController;
        private Highlight arrowHighlight;
        [HeaderAttribute("Items")]
        public List<GameObject> tutorialItems = new List<GameObject>();
        private TutorialInfo tutorialInfo;
        /// <summary>
        /// Local x/y of the finger at its last placement; restored when a later step hides the
        /// finger.
        /// </summary>
        private float lastFingerPositionX;
        private float lastFingerPositionY;
        /// <summary>
        /// Side of the generated spotlight polygon; each step sizes it through
        /// SpotlightWidth/Height as a scale.
        /// </summary>
        private float spotLightSize = 300f;
        /// <summary>
        /// Moves none → showing (ShowTutorial) → shown (TutorialShown) → none. HideTutorial acts
        /// only in shown, so input during a chained step's tweens is ignored.
        /// </summary>
        private Tutorial.State tutorialState;

        /// <summary>
        /// Raised with the step id before any visual changes.
        /// </summary>
        public event Action<string> OnTutorialStartShowEvent;

        /// <summary>
        /// Raised at the end of TutorialShown, once input is limited to the target.
        /// </summary>
        public event Action<string> OnTutorialShownEvent;

        /// <summary>
        /// The bool is true when hiding chains into the next step of the same group, with the id of
        /// the step just hidden. It is false on a full hide, with
        /// GameManagerStatics.tutorialActiveId read before it is cleared.
        /// </summary>
        public event Action<string, bool> OnTutorialHiddenEvent;

        public bool IsActive
        {
            get
            {
                return this.tutorialActive;
            }
        }

        public int ActualGroup
        {
            get
            {
                return this.actualGroup;
            }
        }

        /// <summary>
        /// Copied from GameManagerStatics.sceneMode in Awake; its ToString is the key into the
        /// tutorials dictionary and the XML element name.
        /// </summary>
        public SceneMode Mode { get; private set; }

        /// <summary>
        /// Checks the inspector references and resolves scene objects. The finger and click zone
        /// start inactive, so nothing reacts before a step is shown.
        /// </summary>
        private void Awake()
        {
            Libs.Assert.IsAssigned(this.arrow);
            Libs.Assert.IsAssigned(this.shade);
            Libs.Assert.IsAssigned(this.bubbleSprite);
            Libs.Assert.IsAssigned(this.spotlight);
            Libs.Assert.IsAssigned(this.finger);
            this.finger.Deactivate();
            Libs.Assert.IsAssigned(this.clickZone);
            this.clickZone.Deactivate();
            // The Windows component is found by the "windows" tag; the assert fails if it is
            // missing.
            GameObject go = GameObject.FindGameObjectWithTag("windows");
            if (go)
            {
                this.windows = go.GetComponent<Windows>();
                go = null;
            }
            Libs.Assert.IsAssigned(this.windows);
            // levelSelectController is required only in levelSelect mode, the only mode in which
            // LayerDisableExterier reads it.
            if (GameManagerStatics.sceneMode == SceneMode.levelSelect)
            {
                GameObject go2 = GameObject.FindGameObjectWithTag("sceneController");
                if (go2)
                {
                    this.levelSelectController = go2.GetComponent<LevelSelectController>();
                    go2 = null;
                }
                Libs.Assert.IsAssigned(this.levelSelectController);
            }
            this.tutLayer = LayerMask.NameToLayer("tutorial");
            // The spotlight mesh must exist before any step can activate and scale it.
            this.CreateSpotlight();
            // The raycast mask of this camera is what limits input during a step.
            this.uiCamera = Camera.main.GetComponent<tk2dUICamera>();
            this.windowLayer = LayerMask.NameToLayer("window");
            this.Mode = GameManagerStatics.sceneMode;
            // With no entry for this mode, tutorialInfo stays null, WannaShowTutorial always
            // returns null and Start collects nothing.
            if (this.gm.tutorials.tutorials.ContainsKey(this.Mode.ToString()))
            {
                this.tutorialInfo = this.gm.tutorials.tutorials[this.Mode.ToString()];
            }
        }

        /// <summary>
        /// Runs after Awake has set tutorialInfo. FindGameObjects reports objects through
        /// OnGetGameObject, which fills tutorialItems for GetTutorialObject.
        /// </summary>
        private void Start()
        {
            if (this.tutorialInfo != null)
            {
                this.tutorialInfo.FindGameObjects(this.Mode, new Action<GameObject>(this.OnGetGameObject));
            }
        }

        /// <summary>
        /// A click on the click zone ends the step. The removal in OnDisable matches because
        /// delegates with the same method and target compare equal.
        /// </summary>
        private void OnEnable()
        {
            this.clickZone.OnClick += new Action(this.HideTutorial);
        }

        private void OnDisable()
        {
            this.clickZone.OnClick -= new Action(this.HideTutorial);
        }

        /// <summary>
        /// Builds a centred 200-vertex polygon, spotLightSize on each side in the Z plane, into the
        /// spotlight object; steps resize it only by scaling.
        /// </summary>
        private void CreateSpotlight()
        {
            PlaneDescription planeParams = new PlaneDescription
            {
                NormalAxis = PlaneDescription.AxisEnum.Z,
                PolygonVertices = 200,
                Center = true,
                Size = new Vector2(this.spotLightSize, this.spotLightSize)
            };
            PlaneUtil.Generate(planeParams, this.spotlight);
        }

        /// <summary>
        /// Keeps found objects only while a tutorial section exists for this mode.
        /// </summary>
        private void OnGetGameObject(GameObject go)
        {
            if (this.tutorialInfo != null)
            {
                this.tutorialItems.Add(go);
            }
        }

        /// <summary>
        /// For ClickEnd steps any touch ends the step. HideTutorial itself returns early unless the
        /// state is shown, so repeated touches are harmless.
        /// </summary>
        private void Update()
        {
            if (this.tutorialActive)
            {
                if ((this.clickEnd && (Input.touchCount > 0)))
                {
                    this.HideTutorial();
                }
            }
        }

        /// <summary>
        /// Listener for a step's WaitForEvent. It removes itself and zeroes the id first, so
        /// HideTutorial's own removal branch is skipped.
        /// </summary>
        private void WaitForEvent(LTEvent ev)
        {
            LeanTween.removeListener(base.gameObject, this.waitForEvent, new Action<LTEvent>(this.WaitForEvent));
            this.waitForEvent = 0;
            this.HideTutorial();
        }

        /// <summary>
        /// Subscribed to the click zone's OnDown for finger steps. The cancel stops the endless
        /// finger loop before the object is deactivated.
        /// </summary>
        private void HideFinger()
        {
            LeanTween.cancel(this.finger);
            this.finger.Deactivate();
        }

        /// <summary>
        /// firstPass must be a member name of FirstPass.Events; any other text makes Enum.Parse
        /// throw. Empty or absent sends nothing.
        /// </summary>
        private void GoogleAnalyticsFirstPassEvent()
        {
            if (!string.IsNullOrEmpty(this.activeTutInfo.firstPass))
            {
                FirstPass.SendEvent((FirstPass.Events)Enum.Parse(typeof(FirstPass.Events), this.activeTutInfo.firstPass));
            }
        }

        /// <summary>
        /// Restores input after a full hide. With no window open, every layer is hit again (mask
        /// -1) and the exterier cameras are re-enabled. With a window open, only the window layer
        /// is hit. Right after "tut_casino01" with no window, the mask is left as it is and
        /// previousActiveID is cleared, so this skip happens once.
        /// </summary>
        private void OnTutorialHidden()
        {
            if (!this.windows.WindowOpened())
            {
                if (string.Equals(this.previousActiveID, "tut_casino01"))
                {
                    this.previousActiveID = null;
                }
                else
                {
                    this.uiCamera.AssignRaycastLayerMask(-1);
                    this.LayerDisableExterier(true);
                }
            }
            else
            {
                this.uiCamera.AssignRaycastLayerMask(1 << this.windowLayer);
                this.LayerDisableExterier(true);
            }
            if (this.OnTutorialHiddenEvent != null)
            {
                // The id is read here, before the next lines clear it.
                this.OnTutorialHiddenEvent(GameManagerStatics.tutorialActiveId, false);
            }
            GameManagerStatics.tutorialActive = false;
            GameManagerStatics.tutorialActiveId = null;
            this.tutorialState = Tutorial.State.none;
        }

        /// <summary>
        /// Reports whether a step is due now, without showing it.
        /// </summary>
        public bool WannaShowTutorial()
        {
            return (this.WannaShowTutorial(this.Mode, true) != null);
        }

        /// <summary>
        /// Checks in order: the casino animation shown, no active step (if checkActive), a section
        /// exists, then CheckShowTutorial's pick. ShowTutorialOverWindow skips the window rules. A
        /// step with Window "shop" is returned only while "shop" is open and active. With another
        /// window open it falls through and gets null at the last check. A step with no Window is
        /// returned only when no window is open.
        /// </summary>
        private TutInfo WannaShowTutorial(SceneMode mode, bool checkActive = true)
        {
            if (!this.gm.FirstCasinosAnimationShown)
            {
                return null;
            }
            if (checkActive && this.tutorialActive)
            {
                return null;
            }
            if (this.tutorialInfo == null)
            {
                return null;
            }
            TutInfo info = this.tutorialInfo.CheckShowTutorial(mode, this.windows);
            if (info == null)
            {
                return null;
            }
            if (info.ShowTutorialOverWindow)
            {
                return info;
            }
            if (!string.IsNullOrEmpty(info.Window))
            {
                if (!this.windows.WindowOpened())
                {
                    return null;
                }
                if ((this.windows.OpenedWindowName() == info.Window) && this.windows.WindowOpenedAndActive())
                {
                    return info;
                }
            }
            if (this.windows.WindowOpened())
            {
                return null;
            }
            return info;
        }

        /// <summary>
        /// Shows the due step, if any. Returns false when none is due or its target object is not
        /// found.
        /// </summary>
        public bool CheckShowTutorial()
        {
            return this.CheckShowTutorial(this.Mode);
        }

        private bool CheckShowTutorial(SceneMode mode)
        {
            TutInfo ti = this.WannaShowTutorial(mode, true);
            return ((ti != null) && this.ShowTutorial(ti, false));
        }

        /// <summary>
        /// Finds the target by a tag equal to the step id, first in tutorialItems and then
        /// scene-wide. Returns null when neither finds it.
        /// </summary>
        private GameObject GetTutorialObject(TutInfo ti)
        {
            GameObject tgo = null;
            using (List<GameObject>.Enumerator enumerator = this.tutorialItems.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    GameObject go = enumerator.Current;
                    if (go.tag == ti.Id)
                    {
                        tgo = go;
                        break;
                    }
                }
            }
            if (tgo == null)
            {
                tgo = GameObject.FindWithTag(ti.Id);
            }
            return tgo;
        }

        /// <summary>
        /// Arrow is reused between steps, so every call resets it. Dir 1 flips it vertically (y
        /// scale -1), dir -2 rotates it -90° about Z, and any other value gives identity rotation
        /// and unit scale.
        /// </summary>
        private void InitArrow(int dir)
        {
            Vector3 scale = Vector3.one;
            Quaternion rot = Quaternion.identity;
            switch (dir)
            {
                case 1:
                {
                    scale = new Vector3(1f, -1f, 1f);
                    break;
                }
                case -2:
                {
                    rot = Quaternion.Euler(0f, 0f, -90f);
                    break;
                }
            }
            this.arrow.transform.rotation = rot;
            this.arrow.transform.localScale = scale;
        }

        /// <summary>
        /// Two paths. With nextMode false (first step) everything appears in place and
        /// TutorialShown runs at once. With nextMode true (chained from HideTutorial) visible parts
        /// tween over 0.6 s from the previous step, and TutorialShown waits on a delayed call.
        /// Returns false only when the target is missing, before any state changes.
        /// </summary>
        private bool ShowTutorial(TutInfo ti, bool nextMode)
        {
            // Reset before the lookup, so a missing target leaves clickEnd false.
            this.clickEnd = false;
            GameObject tgo = this.GetTutorialObject(ti);
            if (tgo == null)
            {
                return false;
            }
            // Runs the step's own side effect (see TutInfo.WannaDo) before the visuals.
            ti.WannaDo();
            GameManagerStatics.tutorialActive = true;
            this.tutObject = null;
            this.clickEnd = ti.ClickEnd;
            // Saved before TutorialShown may move the target into the tutorial layer.
            this.objLayer = tgo.layer;
            this.actualGroup = ti.Group;
            this.tutObject = tgo;
            this.activeID = ti.Id;
            this.activeTutInfo = ti;
            if (this.OnTutorialStartShowEvent != null)
            {
                this.OnTutorialStartShowEvent(this.activeID);
            }
            // Queen x scale becomes -1 and the text's x scale is negated. A later step without
            // QReverse does not undo this, since reversed stays true.
            if (ti.QReverse && !this.reversed)
            {
                Vector3 queenScale = this.queen.transform.localScale;
                queenScale.x = -1f;
                this.queen.transform.localScale = queenScale;
                Vector3 textScale = this.tutText.transform.localScale;
                textScale.x *= -1f;
                this.tutText.transform.localScale = textScale;
                this.reversed = true;
            }
            // arrowPos is the arrow position, offset by xDiff/yDiff with z fixed at -6. targetPos keeps
            // the target's own position for the finger and spotlight.
            Vector3 arrowPos = tgo.transform.position;
            Vector3 targetPos = arrowPos;
            arrowPos.x += ti.XDiff;
            arrowPos.y += ti.YDiff;
            arrowPos.z = -6f;
            this.tutorialState = Tutorial.State.showing;
            // Shade x is set on both paths; only the first-step path fades the shade in.
            if (ti.ShowShade)
            {
                this.shade.gameObject.SetLocalPositionX(ti.ShadeX);
            }
            // The old Highlight is removed so StartArrowHighlight never stacks a second one on the
            // arrow.
            if (this.arrowHighlight)
            {
                UnityEngine.Object.Destroy(this.arrowHighlight);
                this.arrowHighlight = null;
            }
            const float speed = 0.6f;
            if (nextMode)
            {
                if (ti.Arrow)
                {
                    this.arrow.showOnAwake = true;
                    // Arrow slides from the previous step's spot; its direction and highlight are
                    // applied only after it arrives.
                    LeanTween.move(this.arrow.gameObject, arrowPos, speed).setEase(LeanTweenType.easeInOutQuad).setOnComplete(delegate {
                        this.InitArrow(ti.Dir);
                        this.arrow.gameObject.Activate();
                        this.arrow.Show(null, 0.5f);
                        this.StartArrowHighlight();
                    });
                }
                else
                {
                    this.arrow.gameObject.Deactivate();
                }
                if (!string.IsNullOrEmpty(ti.Text))
                {
                    this.tutText.text = CSingleton<CTranslation>.Instance.GetText(ti.Text);
                    this.RefreshBubble();
                }
                // A visible queen moves by QMoveX/QMoveY from where it stands, so offsets add up
                // across chained steps. For example, a first step with qxDiff 100 and qMoveX 20
                // leaves x at 120; a next step with qMoveX -50 moves it to 70.
                if (this.queen.gameObject.activeSelf)
                {
                    Vector3 p = this.queen.transform.localPosition;
                    p.x += ti.QMoveX;
                    p.y += ti.QMoveY;
                    LeanTween.moveLocal(this.queen.gameObject, p, speed).setEase(LeanTweenType.easeInOutQuad);
                }
                else
                {
                    this.queen.gameObject.SetLocalPosition(ti.QxDiff, ti.QyDiff);
                    this.queen.Show(null, 0.6f);
                }
                // Finger starts on the raw target, before the spotlight offsets are added below.
                if (ti.ShowFinger)
                {
                    this.finger.transform.position = targetPos;
                    this.finger.SetLocalPositionZ(0f);
                    this.finger.Activate();
                    this.lastFingerPositionX = this.finger.transform.localPosition.x;
                    this.lastFingerPositionY = this.finger.transform.localPosition.y;
                    // tut_Freeze loops between the target and GameManager's
                    // targetForFreezePosition instead of a fixed offset.
                    if (ti.Id.Equals("tut_Freeze"))
                    {
                        this.FingerDynamicPositionLoop(CSingleton<GameManager>.Instance.targetForFreezePosition, targetPos, Tutorial.FingerPositionType.freeze);
                    }
                    else
                    {
                        // Endless 2 s loop toward target + FingerMove; only LeanTween.cancel on
                        // the finger stops it. For example, a target at (200, 100) with fingerMove
                        // (0, -40) loops toward (200, 60).
                        LeanTween.move(this.finger, new Vector2(targetPos.x + ti.FingerMoveX, targetPos.y + ti.FingerMoveY), 2f).setEase(LeanTweenType.easeInOutQuad).setLoopClamp(-1).setRepeat(-1);
                    }
                }
                else
                {
                    // Steps without a finger stop its tweens and put it back at the last
                    // remembered local position before hiding it.
                    LeanTween.cancel(this.finger);
                    this.finger.SetLocalPositionX(this.lastFingerPositionX);
                    this.finger.SetLocalPositionY(this.lastFingerPositionY);
                    this.finger.Deactivate();
                }
                // Spotlight keeps its current z and tweens to target + offset and to the step's
                // scale over the same 0.6 s.
                if (this.spotlight && ti.ShowSpotlight)
                {
                    targetPos.x += ti.SpotlightOffsetX;
                    targetPos.y += ti.SpotlightOffsetY;
                    Vector3 p = this.spotlight.transform.position;
                    targetPos.z = p.z;
                    this.spotlight.Activate();
                    LeanTween.move(this.spotlight, targetPos, speed).setEase(LeanTweenType.easeInOutQuad);
                    LeanTween.scale(this.spotlight, new Vector3(ti.SpotlightWidth, ti.SpotlightHeight, 1f), speed).setEase(LeanTweenType.easeInOutQuad);
                }
                else
                {
                    this.spotlight.Deactivate();
                }
                // State stays showing until the tweens end, so clicks in that window are ignored.
                LeanTween.delayedCall(speed, delegate {
                    this.TutorialShown(ti, tgo);
                });
            }
            else
            {
                if (ti.ShowShade)
                {
                    this.shade.Show(this.shadeAlpha, null, 0.6f);
                }
                // Spotlight is activated at the raw target here; the ShowSpotlight branch below
                // then offsets and scales it or deactivates it.
                if (ti.Arrow)
                {
                    this.InitArrow(ti.Dir);
                    this.arrow.transform.position = arrowPos;
                    this.arrow.Show(new Action(this.StartArrowHighlight), 0.6f);
                    if (this.spotlight)
                    {
                        this.spotlight.transform.position = targetPos;
                        this.spotlight.SetLocalPositionZ(0f);
                        this.spotlight.Activate();
                    }
                }
                if (ti.ShowSpotlight)
                {
                    targetPos.x += ti.SpotlightOffsetX;
                    targetPos.y += ti.SpotlightOffsetY;
                    this.spotlight.transform.position = targetPos;
                    this.spotlight.transform.localScale = new Vector3(ti.SpotlightWidth, ti.SpotlightHeight, 1f);
                    this.spotlight.SetLocalPositionZ(0f);
                    this.spotlight.Activate();
                }
                else
                {
                    this.spotlight.Deactivate();
                }
                // Here targetPos already includes the spotlight offset when ShowSpotlight is set,
                // unlike the chained path, which places the finger first.
                if (ti.ShowFinger)
                {
                    this.finger.transform.position = targetPos;
                    this.finger.SetLocalPositionZ(0f);
                    this.finger.Activate();
                    this.lastFingerPositionX = this.finger.transform.localPosition.x;
                    this.lastFingerPositionY = this.finger.transform.localPosition.y;
                    if (ti.Id.Equals("tut_Freeze"))
                    {
                        this.FingerDynamicPositionLoop(CSingleton<GameManager>.Instance.targetForFreezePosition, targetPos, Tutorial.FingerPositionType.freeze);
                    }
                    else
                    {
                        LeanTween.move(this.finger, new Vector2(targetPos.x + ti.FingerMoveX, targetPos.y + ti.FingerMoveY), 2f).setEase(LeanTweenType.easeInOutQuad).setLoopClamp(-1).setRepeat(-1);
                    }
                }
                else
                {
                    LeanTween.cancel(this.finger);
                    this.finger.SetLocalPositionX(this.lastFingerPositionX);
                    this.finger.SetLocalPositionY(this.lastFingerPositionY);
                    this.finger.Deactivate();
                }
                // Queen is placed at its base plus move offset in one go, and shown only when the
                // step has text.
                this.queen.gameObject.SetLocalPosition(ti.QxDiff + ti.QMoveX, ti.QyDiff + ti.QMoveY);
                if (!string.IsNullOrEmpty(ti.Text))
                {
                    this.tutText.text = CSingleton<CTranslation>.Instance.GetText(ti.Text);
                    this.RefreshBubble();
                    this.queen.Show(null, 0.6f);
                }
                this.TutorialShown(ti, tgo);
            }
            // Set on both paths, even while a chained step's TutorialShown is still pending.
            this.tutorialActive = true;
            return true;
        }

        /// <summary>
        /// Puts the finger back at originalPosition and tweens it to position over 1.7 s. On
        /// completion it calls itself with newPosition, re-reading GameManager's freeze target each
        /// round, until the finger's tweens are cancelled.
        /// </summary>
        private void FingerDynamicPositionLoop(Vector2 position, Vector2 originalPosition, FingerPositionType fingerPositionType)
        {
            this.finger.transform.position = originalPosition;
            this.finger.SetLocalPositionZ(0f);
            Vector2 newPosition = Vector2.zero;

            switch (fingerPositionType)
            {
                case FingerPositionType.freeze:
                    newPosition = CSingleton<GameManager>.Instance.targetForFreezePosition;
                    break;
            }

            LeanTween.move(this.finger, position, 1.7f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(delegate {
                this.FingerDynamicPositionLoop(newPosition, originalPosition, fingerPositionType);
            });
        }

        /// <summary>
        /// Input setup once visuals are in place. For steps ended neither by touch nor by a layer
        /// change, the click zone is put over the target. It takes the target's BoxCollider size
        /// and center when the target has a tk2dUIItem, so a click there ends the step.
        /// </summary>
        private void TutorialShown(TutInfo ti, GameObject tgo)
        {
            if (!ti.ClickEnd && !ti.SetLayer)
            {
                tk2dUIItem ui = tgo.GetComponent<tk2dUIItem>();
                if (ui)
                {
                    BoxCollider tgoBc = tgo.GetComponent<BoxCollider>();
                    BoxCollider cbc = this.clickZone.GetComponent<BoxCollider>();
                    cbc.size = tgoBc.size;
                    cbc.center = tgoBc.center;
                }
                this.clickZone.transform.position = tgo.transform.position;
                this.clickZone.gameObject.Activate();
            }
            if (ti.ShowFinger)
            {
                this.clickZone.OnDown += new Action(this.HideFinger);
            }
            if (ti.WaitForEvent > 0)
            {
                this.waitForEvent = ti.WaitForEvent;
                // The step then ends when the LeanTween event with this id is dispatched to this
                // object.
                LeanTween.addListener(base.gameObject, ti.WaitForEvent, new Action<LTEvent>(this.WaitForEvent));
            }
            if (ti.SetLayer)
            {
                // Puts the target in the tutorial layer so the mask below still reaches it;
                // HideTutorial restores objLayer.
                tgo.layer = this.tutLayer;
            }
            // Only the tutorial layer is hit; if it were layer 12, the mask would be 1 << 12 =
            // 4096.
            this.uiCamera.AssignRaycastLayerMask(1 << this.tutLayer);
            this.LayerDisableExterier(false);
            // Published only once the step is fully shown.
            GameManagerStatics.tutorialActiveId = this.activeID;
            if (this.OnTutorialShownEvent != null)
            {
                this.OnTutorialShownEvent(this.activeID);
            }
            this.tutorialState = Tutorial.State.shown;
        }

        /// <summary>
        /// Acts only in levelSelect mode while the exterier object is active. False during a step
        /// and true after a hide are passed on to EnableDisabledCameras.
        /// </summary>
        private void LayerDisableExterier(bool value)
        {
            if ((GameManagerStatics.sceneMode == SceneMode.levelSelect) && this.levelSelectController.exterier.gameObject.activeSelf)
            {
                this.windows.EnableDisabledCameras(value);
            }
        }

        /// <summary>
        /// Sizes the bubble around the measured text. With text of 100 × 30, the bubble is
        /// 57+100+40 = 197 wide and 40+30+40 = 110 high. When mirrored, the text x becomes
        /// 57+100-40 = 117.
        /// </summary>
        private void RefreshBubble()
        {
            Bounds textSize = this.tutText.GetEstimatedMeshBoundsForString(this.tutText.text);
            float bubbleWidth = 57f + textSize.size.x + 40f;
            float bubbleHeight = 40f + textSize.size.y + 40f;
            if (this.reversed)
            {
                this.tutText.gameObject.SetLocalPositionX((57f + textSize.size.x) - 40f);
            }
            this.bubbleSprite.dimensions = new Vector2(bubbleWidth, bubbleHeight);
        }

        public void SetAllToDone(bool value)
        {
            this.tutorialInfo.SetAllToDone(value);
        }

        /// <summary>
        /// Event subscribers are dropped so this destroyed object no longer references them.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            this.uiCamera = null;
            this.activeTutInfo = null;
            this.tutorialInfo = null;
            this.OnTutorialStartShowEvent = null;
            this.OnTutorialShownEvent = null;
            this.OnTutorialHiddenEvent = null;
        }

        /// <summary>
        /// Adds a Highlight with value 40. An arrow with Dir -2 (the rotated case in InitArrow)
        /// pulses left-right; any other Dir, or no active step, pulses up-down.
        /// </summary>
        private void StartArrowHighlight()
        {
            this.arrowHighlight = this.arrow.gameObject.AddComponent<Highlight>();
            this.arrowHighlight.value = 40f;
            if (this.activeTutInfo != null)
            {
                if (this.activeTutInfo.Dir == -2)
                {
                    this.arrowHighlight.StartEffect(HighlightMode.leftRight);
                }
                else
                {
                    this.arrowHighlight.StartEffect(HighlightMode.upDown);
                }
            }
            else
            {
                this.arrowHighlight.StartEffect(HighlightMode.upDown);
            }
        }

        /// <summary>
        /// Ends the shown step and stores it as done; the target gets its layer back. The next due
        /// step of the same group follows straight on, otherwise the tutorial hides.
        /// </summary>
        public void HideTutorial()
        {
            if (this.tutorialState != Tutorial.State.shown)
            {
                return;
            }
            TutInfo ti = this.activeTutInfo;
            // Same key that IsDone and DoneId checks read. It is saved before the lookup below, so
            // the finished step is no longer picked.
            Storage.SetBool("tut_" + ti.Id, true);
            Storage.Save();
            this.GoogleAnalyticsFirstPassEvent();
            if (ti.SetLayer && this.tutObject)
            {
                this.tutObject.layer = this.objLayer;
            }
            if (this.waitForEvent > 0)
            {
                LeanTween.removeListener(base.gameObject, this.waitForEvent, new Action<LTEvent>(this.WaitForEvent));
                this.waitForEvent = 0;
            }
            this.clickZone.OnDown -= new Action(this.HideFinger);
            this.clickZone.gameObject.Deactivate();
            this.clickEnd = false;
            this.tutObject = null;
            // OnTutorialHidden compares this id to skip one input restore.
            this.previousActiveID = this.activeID;
            this.tutorialActive = false;
            // State is cleared before the lookup so ShowTutorial can start the next step.
            this.tutorialState = Tutorial.State.none;
            TutInfo next = this.WannaShowTutorial(this.Mode, false);
            // A chain needs equal groups; two steps without a group attribute both have -1 and so
            // chain. If ShowTutorial fails, the code falls through to a full hide, so the hidden
            // event fires first with true and then with false.
            if ((next != null) && (next.Group == ti.Group))
            {
                if (this.OnTutorialHiddenEvent != null)
                {
                    this.OnTutorialHiddenEvent(this.activeID, true);
                }
                if (this.ShowTutorial(next, true))
                {
                    return;
                }
            }
            // Full hide: fade out the visuals, then restore input and clear the global flags.
            if (this.arrowHighlight)
            {
                UnityEngine.Object.Destroy(this.arrowHighlight);
                this.arrowHighlight = null;
            }
            this.arrow.Hide(0.3f);
            this.queen.Hide(0.3f);
            this.shade.Hide(0.3f);
            this.spotlight.Deactivate();
            this.HideFinger();
            this.OnTutorialHidden();
        }

        /// <summary>
        /// Lifecycle of one step; see tutorialState.
        /// </summary>
        private enum State
        {
            none,
            showing,
            shown
        }

        private enum FingerPositionType : int
        {
            freeze
        }
    }

    /// <summary>
    /// One tutorial step, filled from an XML element. Its checks (WannaShow, IsDone, ValidToShow)
    /// read stored flags, the windows and the level.
    /// </summary>
    public class TutInfo : ObjectGM, IXmlInfo
    {
        public TutInfo(XElement xel)
        {
            this.Load(xel);
        }

        public string Id { get; private set; }

        public string Text { get; private set; }

        public int MinLevel { get; private set; }

        public int MaxLevel { get; private set; }

        public int Dir { get; private set; }

        public float XDiff { get; private set; }

        public float YDiff { get; private set; }

        public bool QReverse { get; private set; }

        public float QxDiff { get; private set; }

        public float QyDiff { get; private set; }

        public float QMoveX { get; private set; }

        public float QMoveY { get; private set; }

        public bool ClickEnd { get; private set; }

        public int WaitForEvent { get; private set; }

        public int Group { get; private set; }

        public string Window { get; private set; }

        public bool Arrow { get; private set; }

        public int jb { get; private set; }

        public bool ShowShade { get; private set; }

        public float ShadeX { get; private set; }

        public bool ShowSpotlight { get; private set; }

        public float SpotlightWidth { get; private set; }

        public float SpotlightHeight { get; private set; }

        public float SpotlightOffsetX { get; private set; }

        public float SpotlightOffsetY { get; private set; }

        public bool ShowFinger { get; private set; }

        public float FingerMoveX { get; private set; }

        public float FingerMoveY { get; private set; }

        public string DoneId { get; private set; }

        public bool SetLayer { get; private set; }

        public bool ShowTutorialOverWindow { get; private set; }

        public string firstPass { get; private set; }

        /// <summary>
        /// Flags are true only when the attribute is exactly 1. Offsets like xDiff, qxDiff and
        /// qMoveX come through IntAttribute, so they are whole numbers; shadeX, spotlight and
        /// finger values use FloatAttribute.
        /// </summary>
        public void Load(XElement xel)
        {
            this.Id = xel.StringAttribute("id", null);
            this.Text = xel.StringAttribute("text", null);
            this.MinLevel = xel.IntAttribute("minLevel", 0);
            this.MaxLevel = xel.IntAttribute("maxLevel", 0);
            this.Dir = xel.IntAttribute("dir", 0);
            this.XDiff = xel.IntAttribute("xDiff", 0);
            this.YDiff = xel.IntAttribute("yDiff", 0);
            this.QReverse = xel.IntAttribute("qReverse", 0) == 1;
            this.QxDiff = xel.IntAttribute("qxDiff", 0);
            this.QyDiff = xel.IntAttribute("qyDiff", 0);
            this.QMoveX = xel.IntAttribute("qMoveX", 0);
            this.QMoveY = xel.IntAttribute("qMoveY", 0);
            this.ClickEnd = (xel.IntAttribute("clickEnd", 0) == 1);
            this.WaitForEvent = xel.IntAttribute("waitForEvent", 0);
            // A missing group gives -1, which HideTutorial still treats as a shared group.
            this.Group = xel.IntAttribute("group", -1);
            this.Window = xel.StringAttribute("window", null);
            this.Arrow = xel.IntAttribute("arrow", 0) == 1;
            this.jb = xel.IntAttribute("jb", -1);
            // Defaults to 1, so the shade shows unless the attribute is set to something else.
            this.ShowShade = xel.IntAttribute("showShade", 1) == 1;
            this.ShadeX = xel.FloatAttribute("shadeX", 0f);
            this.ShowSpotlight = xel.IntAttribute("showSpotlight", 0) == 1;
            // Defaults of 1 keep the generated polygon at its spotLightSize.
            this.SpotlightWidth = xel.FloatAttribute("spotW", 1f);
            this.SpotlightHeight = xel.FloatAttribute("spotH", 1f);
            this.SpotlightOffsetX = xel.FloatAttribute("spotOffsetX", 0f);
            this.SpotlightOffsetY = xel.FloatAttribute("spotOffsetY", 0f);
            this.ShowFinger = xel.IntAttribute("showFinger", 0) == 1;
            this.FingerMoveX = xel.FloatAttribute("fingerMoveX", 0f);
            this.FingerMoveY = xel.FloatAttribute("fingerMoveY", 0f);
            // Id of a step that must be stored as done before this one is due.
            this.DoneId = xel.StringAttribute("doneId", null);
            this.SetLayer = xel.IntAttribute("setLayer", 0) == 1;
            this.firstPass = xel.StringAttribute("firstPass", null);
            this.ShowTutorialOverWindow = xel.IntAttribute("showTutorialOverWindow", 0) == 1;
        }

        /// <summary>
        /// Stored value -1 (attribute absent) accepts any argument; otherwise the values must
        /// match.
        /// </summary>
        public bool ValidToShow(int jb)
        {
            if (this.jb == -1)
            {
                return true;
            }
            else
            {
                return this.jb == jb;
            }
        }

        /// <summary>
        /// Checks in order: not done, the per-id rule, window match (open, same name, active), then
        /// the DoneId prerequisite. For tut_FastSpins, chips must be at least 5 times the bet:
        /// 400/100 = 4 returns false, while 500/100 = 5 passes.
        /// </summary>
        public bool WannaShow(Windows windows)
        {
            if (this.IsDone())
            {
                return false;
            }
            switch (this.Id)
            {
                case "tut_FastSpins":
                    {
                        float factor = (float)gm.ActualChips / (float)gm.ActualBet;
                        if (factor < 5f)
                        {
                            return false;
                        }
                        break;
                    }
            }
            if (!string.IsNullOrEmpty(this.Window))
            {
                if (!windows.WindowOpened())
                {
                    return false;
                }
                if (windows.OpenedWindowName() != this.Window)
                {
                    return false;
                }
                if (!windows.WindowOpenedAndActive())
                {
                    return false;
                }
            }
            if (!string.IsNullOrEmpty(this.DoneId) && !Storage.GetBool("tut_" + this.DoneId, false))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only tut_Suitcase has a side effect; it finds the LevelSelectController by tag on each
        /// call.
        /// </summary>
        public void WannaDo()
        {
            switch (this.Id)
            {
                case "tut_Suitcase":
                    {
                        UnityEngine.GameObject.FindGameObjectWithTag("sceneController").GetComponent<LevelSelectController>().timeBonus.Show();
                        break;
                    }
            }
        }

        /// <summary>
        /// With a positive current level and a MaxLevel above 0, a level past MaxLevel counts as
        /// done without a stored flag. MaxLevel 5 at level 6 gives true. Otherwise the stored
        /// "tut_" + Id flag decides.
        /// </summary>
        public bool IsDone()
        {
            if (gm.ActualLevel > 0)
            {
                if (this.MaxLevel > 0)
                {
                    if (gm.ActualLevel > this.MaxLevel)
                    {
                        return true;
                    }
                }
            }
            return Storage.GetBool("tut_" + this.Id, false);
        }
    }

    /// <summary>
    /// Loads only the current scene mode's child of &lt;tutorial&gt;, keyed by the mode name that
    /// Tutorial.Awake looks up. A second Load in the same mode makes Dictionary.Add throw, since
    /// the key is already present.
    /// </summary>
    public class TutorialsByScene : IXmlInfo
    {
        public Dictionary<string, TutorialInfo> tutorials = new Dictionary<string, TutorialInfo>();

        public void Load(XElement xel)
        {
            // A missing root or <tutorial> element leaves the dictionary empty, so Tutorial finds
            // no section.
            if (xel == null)
            {
                return;
            }
            XElement xelTut = xel.Element("tutorial");
            if (xelTut == null)
            {
                return;
            }
            string sceneMode = GameManagerStatics.sceneMode.ToString();
            XElement xelScene = xelTut.Element(sceneMode);
            if (xelScene != null)
            {
                TutorialInfo ti = new TutorialInfo();
                ti.Load(xelScene, sceneMode);
                this.tutorials.Add(sceneMode, ti);
                ti = null;
                xelScene = null;
            }
            xelTut = null;
        }
    }
}
