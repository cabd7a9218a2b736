/*
 * Lets the player drag a horizontal row of casino buildings left and right, with inertia after
 * release, and keeps their lock state in step with server data. Update starts a touch or mouse
 * coroutine on press; the coroutine moves casinosGroup by the pointer's x delta and records a
 * speed. Once the press ends, LateUpdate keeps moving the row by that speed while a LeanTween
 * eases it to zero. The flags wannaSliding, inSlide and slidingCasinos together say which of these
 * phases is running. Server replies arrive through TCPConnection events: user info triggers a
 * delayed casinos-list request, and the list refreshes locks and player bubbles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Libs;
using SolvoTix;

namespace TELRELOR {
    public class Exterier : MonoBehaviourGM
    {
        [Space(10)]
	    public Windows windows;

        [Header("Casinos")]
	    public GameObject casinosGroup;

	    public tk2d.tk2dUICamera	uiCamera;

        [Space(10)]
		public GameObject ufo;

        [Space(10)]
        public List<CasinoHouse> casinos = new List<CasinoHouse>();

        /// <summary>
        /// Set true when a drag begins and cleared only once both the drag and its inertia tween
        /// have finished; being static, it is one value shared by every instance.
        /// </summary>
        public static bool slidingCasinos = false;

        /// <summary>
        /// Holds the mouse button indices whose drag coroutine is running; MouseRoutine loops while
        /// its index is present, so removing the index on button release is what stops it.
        /// </summary>
        private List<int> mouseIndex = new List<int> ();
        /// <summary>
        /// World-space distance the pointer must travel from its press point before a press counts
        /// as a slide; shorter movements leave the casino items enabled.
        /// </summary>
        private float minDragDistance = 15f;

        /// <summary>
        /// True from a press inside the CheckSliding band until OnEndSliding; while it is true,
        /// LateUpdate does not start the inertia tween.
        /// </summary>
        private bool wannaSliding = false;
        private bool inSlide = false;
        /// <summary>
        /// Horizontal speed in world units per second, measured during a drag and then eased to
        /// zero by the inertia tween.
        /// </summary>
        private float slideSpeed;
        /// <summary>
        /// Both scroll limits in MoveCasinos are measured against this x position.
        /// </summary>
        private float casinosPosX;
        private CasinoHouse firstCasino;
        private CasinoHouse lastCasino;

        private TCPConnection tcp;

        [Space(10)]
        public WindowBookmarks bookmarks;

        private void Awake()
        {
			Assert.IsAssigned(windows);
			Assert.IsAssigned(casinosGroup);
            Assert.IsAssigned(uiCamera);

            // casinos must hold at least one entry, since element 0 is read directly; the first
            // and last entries bound the scroll range.
            firstCasino = casinos[0];
            lastCasino = casinos.LastItem();
            Assert.IsAssigned(firstCasino);
            Assert.IsAssigned(lastCasino);
            Assert.IsAssigned(ufo);

            // zalezi na tom kde je umiestnena vesmirna lod za obrazovkou, terajsie rozmery zalezia od rozmerov 2 casino
            // budov spravali za sebou
            ufo.SetLocalPositionX(-2880);

            // Taken here because OnEnable subscribes to it, and Unity runs Awake before OnEnable
            // on the same object.
            tcp = CSingleton<TCPConnection>.Instance;

            Assert.IsAssigned(bookmarks);
        }

        private void Start()
        {
			float y = firstCasino.transform.position.y;
            // Lock levels indexed by casinoId, so every casinoId must lie between 0 and 5. Before
            // the second casino tutorial is passed, casinoId 2 gets RefreshLock(1, 15), while
            // casinoId 0 with level 0 gets no lock call at all.
            int[] levels = new int[6] { 0, 5, 15, 35, 50, 80 };

            bool tutorialPassed = gm.SecondTutorialCasinoPass;

            foreach (CasinoHouse item in casinos)
            {
				// Every casino gets the same lock y, taken from the first casino.
				item.SetLockPos(y);

                if (!tutorialPassed)
                {
                    int lockLevel = levels[item.casinoId];
                    if (lockLevel != 0)
                    {
                        item.RefreshLock(1, lockLevel);
                    }
                }
            }
		}

        private void OnEnable()
		{
			tcp.OnUserInfo += OnGetUserInfo;
			tcp.OnCasinosList += OnGetCasinosList;
		}

        private void OnDisable()
		{
			tcp.OnUserInfo -= OnGetUserInfo;
			tcp.OnCasinosList -= OnGetCasinosList;

			LeanTween.cancel(ufo);
		}

        public void OnSceneVisible()
        {
        }

		void OnGetCasinosList(XMLResultCasinosList casinosInfo)
		{
			// An empty list is ignored, leaving the previously loaded data and locks in place.
			if (casinosInfo.casinos.Count == 0)
				return;

            if (casinos == null)
                return;

			// Data is loaded into gm.casinos before locks are refreshed against the player's
			// current level; bubbles are then shown only for casinos whose id appears in the
			// reply.
			gm.casinos.Load(casinosInfo);

			foreach (CasinoHouse item in casinos)
			{
				item.RefreshLock((int)gm.ActualLevel);
			}

			foreach (CasinoHouse item in casinos)
			{
				if(casinosInfo.casinos.ContainsKey(item.casinoId))
				    item.ShowPlayersBubble(casinosInfo.casinos[item.casinoId]);
			}
		}

		void OnGetUserInfo(XMLResultUserInfo ui)
		{
			if (ui == null)
				return;

			// The casinos list is requested 0.2 s after user info arrives; when the delay fires,
			// HitForCasinos checks that this object is still active.
			LeanTween.delayedCall(0.2f, HitForCasinos);
		}

		public void InvalidateLocks()
		{
			foreach (CasinoHouse item in casinos)
			{
				item.InvalidateLock();
			}
		}

		public void HitForCasinos()
		{
			if (!gameObject.activeSelf)
				return;

			tcp.Hit("casinosList", false, "uid", gm.UserId);
		}
		
		void Update ()
		{
			// No drag handling at all while a tutorial or the pre-tutorial slide is active.
			if (GameManagerStatics.tutorialActive)
				return;
			if (GameManagerStatics.beforeTutorialSlideActive)
				return;

			// Touch takes priority: the mouse is read only on frames with no touches, so one
			// device never drives both routines.
			if (Input.touchCount > 0)
			{
				if (Input.touches[0].phase == TouchPhase.Began)
					StartCoroutine(TouchRoutine());

				else if (Input.touches[0].phase == TouchPhase.Ended)
					OnEndSliding();
			}
			else if (Input.touchCount == 0)
			{
				if (Input.GetMouseButtonDown(0))
				{
					// Keeps a second MouseRoutine for button 0 from starting while one is already
					// looping.
					if (!mouseIndex.Contains(0)) 
                    	StartCoroutine(MouseRoutine(0));
				}
				else if (Input.GetMouseButtonUp(0))
				{
					OnEndSliding();
					if (mouseIndex.Contains(0))
					    mouseIndex.Remove(0);
				}
			}
		}

		void LateUpdate()
        {
            // During inertia each frame moves by the current eased speed; for example, 600 units/s
            // over a 0.02 s frame moves 12 units.
            if (inSlide && !Mathf.Approximately(slideSpeed, 0f))
			{
                MoveCasinos(slideSpeed * Time.deltaTime);
            }
			else if (!wannaSliding && !inSlide && !Mathf.Approximately(slideSpeed, 0f))
			{	
                // Starts inertia once the pointer is released with speed left over. Setting
                // inSlide first hands the following frames to the branch above, so the tween is
                // created only once per release. The tween eases slideSpeed to 0 over one second,
                // and its completion clears all slide state.
                inSlide = true;

                LeanTween.value(casinosGroup, (float x) => { slideSpeed = x; }, slideSpeed, 0f, 1f).setEase(LeanTweenType.easeOutCubic).setOnComplete(()=>
                    {
                        inSlide = false;
                        slideSpeed = 0f;
                        slidingCasinos = false;
                    });
			}
		}

        private void EnableCasinoItems(bool en)
        {
			foreach (CasinoHouse item in casinos)
			{
				item.EnableUiItem(en);
            }
		}

        private void OnStartSliding()
        {
	        // For the whole drag, casino items are disabled and the UI camera's raycast mask is
	        // narrowed to this object's layer; OnEndSliding undoes both. Cancelling tweens on
	        // casinosGroup and zeroing slideSpeed stops any inertia left from a previous slide.
	        EnableCasinoItems(false);
            slidingCasinos = true;
            inSlide = false;
            LeanTween.cancel(casinosGroup);
			slideSpeed = 0;
			uiCamera.AssignRaycastLayerMask(1 << gameObject.layer);
        }

        private void OnEndSliding()
		{
            // Nothing to undo when no slide started, such as after a tap or a press outside the
            // slide band.
            if(!slidingCasinos)
                return;

			uiCamera.AssignRaycastLayerMask(-1);

			// If inertia is already running, slidingCasinos stays true until the tween's
			// completion callback clears it.
			if (!inSlide)
                slidingCasinos = false;
		    
            wannaSliding = false;

            // Items are re-enabled 0.1 s later rather than at once, so they stay inactive through
            // the frame in which the drag ends.
            LeanTween.delayedCall(0.1f, ()=>{
	            EnableCasinoItems(true);
	        }	);
        }

		void MoveCasinos(float x)
		{
            // Movement is refused while a window is open or a tutorial is active, and this applies
            // to inertia steps too.
            if (windows.WindowOpened()) {
                return;
            }
			if (GameManagerStatics.tutorialActive)
				return;

            if (firstCasino)
            {
                 // A step is refused whole if it would put the first casino at or right of
                 // casinosPosX, or the last casino at or left of it. With casinosPosX at 0 and the
                 // first casino at -10, a step of +15 gives 5, so the step is refused.
                 if(firstCasino.transform.position.x + x >= casinosPosX)
                    return;
            }

            if (lastCasino)
            {
                if(lastCasino.transform.position.x + x <= casinosPosX)
                    return;
            }

            casinosGroup.transform.Translate(x, 0, 0);

            // The new group x is stored in GameManagerStatics.homeCasinosPosition after every
            // accepted step.
            GameManagerStatics.homeCasinosPosition = casinosGroup.transform.position.x;
		}

        private IEnumerator TouchRoutine()
        {
			bool dragStarted = false;

			// Press position in world space; wannaSliding is decided once, from where the press
			// began.
			Vector2 startPos = GetPosition(Input.touches[0].position);
			Vector2 lastPos = startPos;

            wannaSliding = CheckSliding(startPos);

            // The loop ends when all fingers lift, or when a window, an open bookmark or the lost
            // connection dialog appears; leaving the loop does not itself call OnEndSliding.
            while (Input.touchCount > 0 && !windows.WindowOpened() && bookmarks.ClosedBookmarks() && !LostConnectionDialog.isVisible)
			{
				Vector2 curPos = GetPosition(Input.touches[0].position);

				if (!dragStarted && wannaSliding &&
					Vector3.Distance(curPos, startPos) > minDragDistance)
				{
					OnStartSliding();
					dragStarted = true;
				}

                var delta = curPos - lastPos;

                if (dragStarted)
                {
                    MoveCasinos(delta.x);

                    // Speed is the last frame's x delta divided by frame time; 12 units in 0.02 s
                    // gives 600 units per second, which LateUpdate later uses as inertia.
                    slideSpeed = delta.x / Time.deltaTime;
				}

				lastPos = curPos;

				yield return null;
			}
		}

		/// <summary>
		/// Same drag logic as TouchRoutine, driven by the mouse, and running until this button's
		/// index is removed from mouseIndex on release.
		/// </summary>
		IEnumerator MouseRoutine(int index)
        {
            mouseIndex.Add (index);
            bool dragStarted = false;

			Vector2 startPos = GetPosition(Input.mousePosition);
			Vector2 lastPos = startPos;
            
            wannaSliding = CheckSliding(startPos);

            while (mouseIndex.Contains(index) && !windows.WindowOpened() && bookmarks.ClosedBookmarks() && !LostConnectionDialog.isVisible)
			{
				Vector2 curPos = GetPosition(Input.mousePosition);

				if (!dragStarted && wannaSliding &&
					Vector3.Distance(curPos, startPos) > minDragDistance)
				{
					OnStartSliding();
					dragStarted = true;
				}

                var delta = curPos - lastPos;

                if (dragStarted)
                {
                    MoveCasinos(delta.x);
                    
                    slideSpeed = delta.x / Time.deltaTime;
				}

				lastPos = curPos;

				yield return null;
			}
		}

		Vector3 GetPosition(Vector3 pos)
		{
			// Projects the screen point at this object's depth in front of the main camera, so
			// positions and deltas are in the same world units as the casinos' x positions.
			return Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, transform.position.z - Camera.main.transform.position.z));
	    }

        private bool CheckSliding(Vector3 pos)
        {
            // Only presses whose world y lies between -280 and 330 inclusive can start a slide.
            return (pos.y >= -280f && pos.y <= 330);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            firstCasino = null;
            lastCasino = null;
            tcp = null;
        }
	}
}
