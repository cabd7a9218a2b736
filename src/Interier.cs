/*
 * Shows the tournaments of one casino as a horizontally scrolling row of machines created from a
 * template. Enabling the object selects the background for CasinoID, reskins the existing machines
 * from that background's sprite collection and may request the tournaments list. Each reply
 * resizes the row, hiding extra machines or instantiating new ones, and resets the scroll bounds.
 * A request left unanswered is resent every four seconds through the timer in Update. Dragging
 * runs in a touch or mouse coroutine that moves machinesHolder by the pointer delta, followed in
 * LateUpdate by an inertia tween that eases the recorded speed to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using P31RestKit;

using Libs;
using SolvoTix;

namespace TELRELOR {
    public class Interier : MonoBehaviourGM
	{
	    public GameObject spider;

        public AlphaHelper loadingTextAlpha;

        [Space(10)]
		public LevelSelectMachine machine;
		public GameObject machinesHolder;

        [Space(10)]
		public Windows windows;
        public WindowBookmarks bookmarks;

        [Space(10)]
        public List<GameObject> backgrounds = new List<GameObject>();

        /// <summary>
        /// Public, and shared by both input routines; it is reset on each new press and on release.
        /// </summary>
        public bool dragStarted = false;

		TCPConnection tcp;

		/// <summary>
		/// True while a tournaments request is outstanding, so HitForTournaments sends no second
		/// one; it is cleared by a reply or when the retry timer fires.
		/// </summary>
		bool hitting = false;

		/// <summary>
		/// While startTimer is set, Update accumulates timerValue and calls RecoveryHit every 4
		/// seconds.
		/// </summary>
		bool startTimer = false;
		float timerValue = 0;

        private List<LevelSelectMachine> machines = new List<LevelSelectMachine>();
        private List<int> mouseIndex = new List<int> ();
        private float minDragDistance = 15f;

        /// <summary>
        /// Spacing in world units between neighbouring machines. New machines are placed at
        /// multiples of it, and hidden machines are subtracted from the right scroll bound using
        /// it.
        /// </summary>
        private float distanceBetweenTwoMachines = 520f;
        private float machinesPosX;
        private bool slidingMachines = false;
        private bool wannaSliding = false;
		private bool inSlide = false;
        private float slideSpeed;

        /// <summary>
        /// How many machines the last reply hid; MoveMachines uses it so the row stops at the last
        /// visible machine.
        /// </summary>
        private int numberOfDeactivatedMachines = 0;

        /// <summary>
        /// Set after each tournaments reply; until then MoveMachines does nothing.
        /// </summary>
        private LevelSelectMachine firstMachine;
        private LevelSelectMachine lastMachine;

        private void Awake()
		{
            Assert.IsAssigned(loadingTextAlpha);

            Assert.IsAssigned(spider);

            Assert.IsAssigned(machine);
            Assert.IsAssigned(machinesHolder);

			Assert.IsAssigned(windows);
            Assert.IsAssigned(bookmarks);

			tcp = CSingleton<TCPConnection>.Instance;
		}
		
		void Update()
        {
			// The retry timer runs before the tutorial check, so retries continue during a
			// tutorial even though input is ignored.
			if (startTimer)
			{
				timerValue += Time.deltaTime;

				if (timerValue >= 4)
				{
					RecoveryHit();

					timerValue = 0;
				}
			}

			if (GameManagerStatics.tutorialActive)
				return;

            DeviceInput();
		}

        private void DeviceInput()
        {
            // Touch takes priority over the mouse, and only one MouseRoutine for button 0 runs at
            // a time.
            if (Input.touchCount > 0)
            {
                if (Input.touches[0].phase == TouchPhase.Began){
                    StartCoroutine(TouchRoutine());
                }
                else if (Input.touches[0].phase == TouchPhase.Ended)
                {
                    OnEndSliding();
                    dragStarted = false;
                }
            }
            else if (Input.touchCount == 0)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    if (!mouseIndex.Contains(0))
                        StartCoroutine(MouseRoutine(0));
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    OnEndSliding();
                    if (mouseIndex.Contains(0))
                    {
                        mouseIndex.Remove(0);
                        dragStarted = false;
                    }
                }
            }
        }

        private void LateUpdate()
		{
            // While the inertia tween runs, each frame moves the row by the eased speed times
            // frame time. Once the pointer is released with speed left over, the tween eases
            // slideSpeed to 0 over one second and its completion clears the slide flags. Setting
            // inSlide first keeps the tween from being created twice.
            if (inSlide && !Mathf.Approximately(slideSpeed, 0f))
			{
                MoveMachines(slideSpeed * Time.deltaTime);
            }
			else if (!wannaSliding && !inSlide && !Mathf.Approximately(slideSpeed, 0f))
			{	
				inSlide = true;

                LeanTween.value(machinesHolder, (float x) => { slideSpeed = x; }, slideSpeed, 0f, 1f).setEase(LeanTweenType.easeOutCubic).setOnComplete(()=>
                    {
                        inSlide = false;
                        slideSpeed = 0f;
                        slidingMachines = false;
                    });
			}
		}

        private IEnumerator TouchRoutine()
        {
            dragStarted = false;

			Vector2 startPos = GetPosition(Input.touches[0].position);
			Vector2 lastPos = startPos;

            // Whether a slide can start is decided once, from the press position's world y.
            wannaSliding = CheckYAxisBounds(startPos);

            // The loop ends when the finger lifts, or when a window, an open bookmark or the lost
            // connection dialog appears; leaving it neither resets dragStarted nor calls
            // OnEndSliding.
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
                    MoveMachines(delta.x);

                    // Speed in world units per second; a 26-unit step over a 0.02 s frame gives
                    // 1300, which becomes the inertia speed after release.
                    slideSpeed = delta.x / Time.deltaTime;
				}

				lastPos = curPos;

				yield return null;
			}
		}

		IEnumerator MouseRoutine(int index)
        {
            // Registering the index first lets DeviceInput see this routine as running and end it
            // by removing the index on release.
            mouseIndex.Add (index);
            dragStarted = false;

			Vector2 startPos = GetPosition(Input.mousePosition);
			Vector2 lastPos = startPos;

            wannaSliding = CheckYAxisBounds(startPos);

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
                    MoveMachines(delta.x);
                    
                    slideSpeed = delta.x / Time.deltaTime;
				}

				lastPos = curPos;

				yield return null;
			}
		}

		void OnStartSliding()
        {
            slidingMachines = true;
            inSlide = false;
            // Cancelling tweens on machinesHolder and zeroing the speed stops leftover inertia,
            // and it also cancels a pull-back moveLocalX tween started after a reply.
            LeanTween.cancel(machinesHolder);
			slideSpeed = 0;
        }

		void OnEndSliding()
		{
            if (!slidingMachines)
                return;
            
			// While inertia runs, slidingMachines stays true until the tween completes.
			if (!inSlide)
                slidingMachines = false;
			    
            wannaSliding = false;
		}

		void MoveMachines(float x)
		{
			if (windows.WindowOpened()) //iba vtedy ked je okno otvorene tento return sa dostane na rad
				return;
			if (GameManagerStatics.tutorialActive)
				return;

			// Does nothing until a tournaments reply has filled the machine list and set its ends.
			if (machines.Count > 0 && firstMachine != null && lastMachine != null)
			{
                // Past the left bound only leftward steps (x < 0) are applied, and past the right
                // bound only rightward ones, so the row can be dragged back into range but not
                // further out. The right bound skips hidden machines: with 5 machines of which 2
                // are hidden, the last machine's x is reduced by 2 × 520 = 1040, which makes the
                // third machine the end of the row.
                if (firstMachine.transform.position.x + x >= machinesPosX)
                {
                    if (x < 0f)
                        machinesHolder.transform.Translate(x, 0, 0);
                    return;
                }
                if (lastMachine.transform.position.x - numberOfDeactivatedMachines * distanceBetweenTwoMachines + x <= machinesPosX)
                {
                    if (x > 0f)
                        machinesHolder.transform.Translate(x, 0, 0);
                    return;
                }
				machinesHolder.transform.Translate(x, 0, 0);
			}
		}

		Vector3 GetPosition(Vector3 pos)
		{
			// Projects the screen point at this object's depth in front of the main camera, giving
			// world coordinates in the same units as machine positions.
			return Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, transform.position.z - Camera.main.transform.position.z));
		}

        private bool CheckYAxisBounds(Vector3 pos)
        {
            // A press may start a slide only if its world y lies in this band, which includes both
            // ends.
            return (pos.y >= -280f && pos.y <= 330);
        }

        private void InstantiateMachine(int index, Vector3 localPosition)
        {
            // Copies the template under machinesHolder at the given local position, names it with
            // its index and appends it, so list order follows creation order and x position.
            LevelSelectMachine inst = Instantiate(machine);

            inst.name = "machine "+index;
            inst.transform.parent = machinesHolder.transform;
            inst.transform.localPosition = localPosition;
            
            // SetAnchorOffsetX receives the same local x the machine is placed at.
            inst.SetAnchorOffsetX(localPosition.x);

            machines.Add(inst);
        }

        /// <summary>
        /// Indexes backgrounds and is sent with the tournaments request; OnEnable reads it, so it
        /// must be a valid backgrounds index before the object is enabled.
        /// </summary>
        public int CasinoID
        {
            get;
            set;
        }

		private void OnEnable()
        {
            tcp.OnTournamentsList += OnGetTournamentsList;
            tcp.OnReconnected += OnReconnected;

            // Each time the screen is enabled, the row starts again at local x 0, and only the
            // background of the current casino stays active.
            machinesHolder.SetLocalPositionX(0);

            foreach (GameObject item in backgrounds)
            {
                item.Deactivate();
            }

            backgrounds[CasinoID].Activate();

            // Existing machines are given the sprite named "stroj" from the active background's
            // collection; if no collection is found, they keep their current sprite.
            tk2d.tk2dSpriteCollectionData collectionData = GetSpriteCollectionData(backgrounds[CasinoID]);
            
            if(collectionData != null)    
            {
                foreach (LevelSelectMachine machine in machines)
                {
                    machine.Get2DSprite().SetSprite(collectionData, "stroj");
                }

            	collectionData = null;
            }

            // Tournaments are requested on enable only when gm.LastOpenedCasinoId is -1.
            if (gm.LastOpenedCasinoId == -1)
            {
				HitForTournaments(true);
            }
            // Heartbeats stay on only while this screen is enabled; OnDisable turns them off.
            tcp.SetSendHeartbeats(true);

            spider.SetActive(CasinoID == 0);

            Utils.LogGAScreen("casino_" + CasinoID);
		}

		private void OnDisable()
		{
			tcp.OnTournamentsList -= OnGetTournamentsList;
            tcp.OnReconnected -= OnReconnected;

            tcp.SetSendHeartbeats(false);
        }

        public tk2d.tk2dSpriteCollectionData GetSpriteCollectionData(GameObject go)
        {
            // Checks for a tk2dSprite on the object itself first, then on its direct children in
            // order, and returns the first non-null Collection. Deeper descendants are not
            // searched, and null comes back when none has a collection.
            tk2d.tk2dSprite tk2dSprite = go.GetComponent<tk2d.tk2dSprite>();

            if (tk2dSprite) {
                if (tk2dSprite.Collection != null) {
                    tk2d.tk2dSpriteCollectionData collection = tk2dSprite.Collection;
                    tk2dSprite = null;
                    return collection;
                } else {
                    tk2dSprite = null;
                }
            }
            tk2d.tk2dSpriteCollectionData result = null;

            for (int i = 0; i < go.transform.childCount; i++)
            {
                tk2d.tk2dSprite _tk2dSprite = go.transform.GetChild(i).gameObject.GetComponent<tk2d.tk2dSprite>();

                if (_tk2dSprite) {
                    if (_tk2dSprite.Collection != null) {
                        result = _tk2dSprite.Collection;
                        _tk2dSprite = null;
                        break;
                    } else {
                        _tk2dSprite = null;
                    }
                }
            }
            return result;
        }

		public void HitForTournaments(bool showLoading)
        {
            // The loading text and PrepareToHit run on every call with showLoading, even when a
            // request is already in flight and no new one is sent.
            if (showLoading) {
                loadingTextAlpha.Show();

                if (machines.Count != 0) {
                    foreach (LevelSelectMachine item in machines)
                    {
                        item.PrepareToHit();
                    }
                }
            }
			if (hitting)
				return;

			hitting = true;

            // The user id is URL-escaped and the casino id is sent as text. Restarting the timer
            // from zero means a retry follows 4 seconds after this send unless a reply stops it.
            CSingleton<TCPConnection>.Instance.Hit("tournamentsList", false, "uid", WWW.EscapeURL(gm.UserId), "casinoId", CasinoID.ToString());

			startTimer = true;
			timerValue = 0;
        }

        private void RecoveryHit()
        {
            hitting = false;

            HitForTournaments(true);
        }

        private void OnGetTournamentsList(XMLResultTournamentsList tournamentsList)
        {
			// A null reply counts as a failure and triggers an immediate resend with the loading
			// text shown.
			if (tournamentsList == null)
            {
                hitting = false;

                HitForTournaments(true);
				return;
            }

            loadingTextAlpha.Hide();

            // Counts the entries by walking the collection once.
            int numberOfTournaments = 0;

            foreach (XMLResultTournamentInfo item in tournamentsList.tournaments)
            {
                numberOfTournaments++;
            }

            numberOfDeactivatedMachines = 0;

            // Machines beyond the tournament count are hidden and counted; 6 machines and 4
            // tournaments hide machines 4 and 5 and set numberOfDeactivatedMachines to 2.
            for (int i = 0; i < machines.Count; i++)
            {  
                if (i >= numberOfTournaments)
                {
                    machines[i].HideAndDeactivate();
                    numberOfDeactivatedMachines++;
                }
            }

            bool moreTournamentsThanMachines = machines.Count < numberOfTournaments;

            int j = 0;

            foreach (XMLResultTournamentInfo tournamentInfo in tournamentsList.tournaments)
            {
                // New machines are created at the moment the index runs past the list, so
                // machines[j] always exists when used. With 3 machines and 5 tournaments, j = 3
                // and j = 4 create "machine 3" at x 1560 and "machine 4" at x 2080, both at y
                // -385.
                if (moreTournamentsThanMachines && j >= machines.Count)
                {
                    InstantiateMachine(j, new Vector3(distanceBetweenTwoMachines * j, -385, 0f));
                }

                machines[j].gameObject.Activate();
                machines[j].Set(tournamentInfo);
                machines[j].Show();

                j++;
            }

            // The row is pulled back if it is scrolled past the last filled machine. With 4
            // tournaments pos is -(3 × 520) = -1560, so a holder at -2000 is tweened to -1560 over
            // one second. With 0 or 1 tournaments no correction is made.
            if (j > 1)
            {
                float pos = -((j-1) * distanceBetweenTwoMachines);

                if (machinesHolder.GetLocalPositionX() < pos)
                    LeanTween.moveLocalX(machinesHolder, pos, 1f);
            }

            // Both ends come from the whole list, hidden machines included;
            // numberOfDeactivatedMachines is what keeps the right bound at the last visible
            // machine.
            firstMachine = machines.FirstItem();
            lastMachine = machines.LastItem();

			// A reply clears the pending flag and stops the retry timer.
			hitting = false;
			startTimer = false;
			timerValue = 0;
        }

        public void FadeOutSound(float time)
        {
            // Needs an AudioSource on this object; the fade itself is performed by FadeOut.
            GetComponent<AudioSource>().FadeOut(time);
        }

        private void OnReconnected()
        {
            // After reconnection the list is requested again with the loading text shown; no
            // request is sent while hitting is still set.
            HitForTournaments(true);
        }

        public void OnSceneVisible()
        {
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            tcp = null;
        }

	}
}
