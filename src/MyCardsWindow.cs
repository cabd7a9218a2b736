/*
 * Shows the player's boost cards six to a page and lets them change page with the arrow buttons or
 * a horizontal swipe. Awake snapshots the boost keys and hands their count to the bookmark pager,
 * with OnBookmarkPage as its page callback. RefreshPage reorders the keys so activated cards come
 * first and redraws the current page. A page change is a two-stage LeanTween slide: the items
 * group slides out, the page is switched while the group sits at the far position, then it slides
 * back to x 0, and its alpha follows its distance from centre. tweenSlideInProgress blocks new
 * swipes and clicks until the second tween finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using tk2d;

namespace TELRELOR
{
    public class MyCardsWindow : Window
    {
        //--- my cards page ---------------------------------------
        [Space(10)]
        public WindowBookmarks windowBookmarks;

        public BookmarkPager bookmarkPager;
        /// <summary>
        /// One slot per visible card; OnBookmarkPage indexes slots 0 to itemsInPage-1, so this
        /// needs at least itemsInPage entries.
        /// </summary>
        public BoostInfo[] boostItems;

        /// <summary>
        /// Boost keys in display order, activated cards first; RefreshBoostsOrderInArray rewrites
        /// it in place.
        /// </summary>
        private BoostType[] boostsArray;
        /// <summary>
        /// Page drawn last, which RefreshPage reuses so that a refresh redraws the same page.
        /// </summary>
        private int actualIndex;

        [Header("MyCards")]
        public GameObject itemsGroup;
        public AlphaHelper itemsGroupAlpha;

        [Space(10)]
        public tk2dUIItem myCardsLeftButton;
        public tk2dUIItem myCardsRightButton;

        [Space(10)]
        public MyCardInfoWindow myCardInfoWindow;
        private GameObject myCardInfoObject;
        /// <summary>
        /// Set by each drag routine from where the drag began; a drag can only change page when it
        /// began inside the band CheckSliding accepts.
        /// </summary>
        private bool wannaSliding = false;
        private bool tweenSlideInProgress = false;

        [Header("Ui Elements to disable during drag")]
        [Space(10)]
        public tk2dUIItem[] buttonsGroup;

        /// <summary>
        /// Tween durations read from ConfigGame in Awake: leave for the outgoing slide, arrive for
        /// the incoming one; disappearSpeed scales how fast alpha falls with distance.
        /// </summary>
        private float leaveSpeed;
        private float arriveSpeed;
        private float disappearSpeed;

        private int itemsInPage = 6;
        private List<int> mouseIndex = new List<int>();

        [Space(10)]
        public RibbonArrows ribbonArrows;
        /// <summary>
        /// Distance in world units, as GetPosition returns them, that a drag must cover from its
        /// start before it counts as a swipe.
        /// </summary>
        private float minDistanceToSlide = 25.0f;

        public MyCardsWindow() { }

        public override void Awake()
        {
            base.Awake();

            Libs.Assert.IsAssigned(bookmarkPager);
            Libs.Assert.IsAssigned(itemsGroup);
            Libs.Assert.IsAssigned(itemsGroupAlpha);
            Libs.Assert.IsAssigned(windowBookmarks);
            Libs.Assert.IsAssigned(myCardInfoWindow);
            Libs.Assert.IsAssigned(myCardsLeftButton);
            Libs.Assert.IsAssigned(myCardsRightButton);
            Libs.Assert.IsAssigned(ribbonArrows);

            myCardInfoObject = myCardInfoWindow.gameObject;

            // Key order here is whatever the dictionary yields; RefreshBoostsOrderInArray regroups
            // it right after.
            boostsArray = gm.boosts.items.Keys.ToArray();

            RefreshBoostsOrderInArray();

            bookmarkPager.InitPager(gm.boosts.items.Count, itemsInPage, OnBookmarkPage);
            bookmarkPager.EnableInternalGoTo(false);

            leaveSpeed = ConfigGame.pageSlideLeaveSpeed;
            arriveSpeed = ConfigGame.pageSlideNextArriveSpeed;
            disappearSpeed = ConfigGame.pageSlideDisappearSpeed;
        }

        /// <summary>
        /// Stable partition in two passes: the first collects activated cards, the second the rest,
        /// each keeping its existing relative order, and the result is copied back over
        /// boostsArray. Example: keys A, B, C, D with only C activated become C, A, B, D. The same
        /// keys are written back, so the length never changes.
        /// </summary>
        private void RefreshBoostsOrderInArray()
        {
            List<BoostType> list = new List<BoostType>();

            for (int i = 0; i < boostsArray.Length; i++)
            {
                Boost boost = gm.boosts.items[boostsArray[i]];
                if (boost.ActivatedCard)
                {
                    list.Add(boostsArray[i]);
                }

                boost = null;
            }

            for (int i = 0; i < boostsArray.Length; i++)
            {
                Boost boost = gm.boosts.items[boostsArray[i]];
                if (!boost.ActivatedCard)
                {
                    list.Add(boostsArray[i]);
                }

                boost = null;
            }

            for (int i = 0; i < list.Count; i++)
            {
                boostsArray[i] = list[i];
            }

            list = null;
        }

        /// <summary>
        /// Switches the BoxCollider of every listed button. A swipe turns them off, and Update
        /// turns them back on when the touch ends. Each entry must carry a BoxCollider, or
        /// GetComponent returns null and the assignment throws.
        /// </summary>
        private void EnableButtonsGroups(bool value)
        {
            for (int i = 0; i < buttonsGroup.Length; i++)
            {
                buttonsGroup[i].gameObject.GetComponent<BoxCollider>().enabled = value;
            }
        }

        public override void Update()
        {
            // While the card detail window is open, touches are ignored, so swipes cannot change
            // the page behind it.
            if (myCardInfoObject.activeSelf)
            {
                return; // tk touch nechci
            }

            if (Input.touchCount > 0)
            {
                // A drag routine starts only on the first finger's Began phase, and only when no
                // slide is running and no tutorial is active.
                if (Input.touches[0].phase == TouchPhase.Began && tweenSlideInProgress == false && GameManagerStatics.tutorialActive == false)
                {
                    StartCoroutine(TouchRoutine());
                }
                else if (Input.touches[0].phase == TouchPhase.Ended) // fix .. allow during drag
                {
                    EnableButtonsGroups(true);
                }
            }
        }

        /// <summary>
        /// Follows the first touch each frame until it lifts, a bookmark tween starts or the
        /// lost-connection dialog shows. Once the finger is more than minDistanceToSlide from its
        /// start, and the drag began in the sliding band, the sign of the last frame's movement
        /// picks the direction: positive x goes to the previous page, anything else to the next.
        /// Example: starting at x 0 with frames at 10, 20 and 30, at 30 the distance exceeds 25 and
        /// delta is +10, so the previous page opens. The break means one drag changes at most one
        /// page.
        /// </summary>
        private IEnumerator TouchRoutine()
        {
            Vector2 startPos = GetPosition(Input.touches[0].position);
            Vector2 lastPos = startPos;
            wannaSliding = CheckSliding(startPos);

            while (Input.touchCount > 0 && windowBookmarks.TweeningMoveInProgress() == false && LostConnectionDialog.isVisible == false)
            {
                Vector2 curPos = GetPosition(Input.touches[0].position);
                Vector2 delta = curPos - lastPos;

                if (Vector3.Distance(curPos, startPos) > minDistanceToSlide && wannaSliding == true)
                {
                    EnableButtonsGroups(false);

                    if (delta.x > 0)
                    {
                        MyCardsLeftClick();
                    }
                    else
                    {
                        MyCardsRightClick();
                    }

                    break;
                }

                lastPos = curPos;
                yield return null;
            }
        }

        /// <summary>
        /// Mouse counterpart of TouchRoutine. It registers its index in mouseIndex and keeps
        /// polling only while that index stays in the list, so removing the index ends the drag.
        /// </summary>
        private IEnumerator MouseRoutine(int index)
        {
            mouseIndex.Add(index);

            Vector2 startPos = GetPosition(Input.mousePosition);
            Vector2 lastPos = startPos;
            wannaSliding = CheckSliding(startPos);

            while (mouseIndex.Contains(index) && windowBookmarks.TweeningMoveInProgress() == false && LostConnectionDialog.isVisible == false)
            {
                Vector2 curPos = GetPosition(Input.mousePosition);
                Vector2 delta = curPos - lastPos;

                if (Vector3.Distance(curPos, startPos) > minDistanceToSlide && wannaSliding == true)
                {
                    EnableButtonsGroups(false);

                    if (delta.x > 0)
                    {
                        MyCardsLeftClick();
                    }
                    else
                    {
                        MyCardsRightClick();
                    }

                    break;
                }

                lastPos = curPos;
                yield return null;
            }
        }

        /// <summary>
        /// Fades the card group and ribbon arrows by horizontal offset: alpha = 1 - (|x| / 370) /
        /// disappearSpeed, clamped to 0..1. Example with disappearSpeed 1: x 0 gives 1, x 185 gives
        /// 0.5, and x 370 or beyond gives 0.
        /// </summary>
        private void MyCardsAlpha()
        {
            float alpha = 1 - (Mathf.Abs(itemsGroup.transform.localPosition.x) / 370) / disappearSpeed;
            if (alpha < 0f)
            {
                alpha = 0f;
            }
            else if (alpha > 1f)
            {
                alpha = 1f;
            }
            itemsGroupAlpha.SetAlpha(alpha);
            ribbonArrows.SetAlpha(alpha);
        }

        /// <summary>
        /// When wantFrom is set, fromO is first snapped to from. The tween uses fromO only as its
        /// owner, and each step calls SetAlphaAndMove, which always moves itemsGroup, so callers
        /// pass itemsGroup here. OnMoveEnd runs when the tween completes.
        /// </summary>
        private void MoveMyCardsTween(GameObject fromO, float from, float to, float time, System.Action OnMoveEnd, bool wantFrom)
        {
            if (wantFrom)
            {
                fromO.SetLocalPositionX(from);
            }

            LeanTween.value(fromO, SetAlphaAndMove, from, to, time).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnMoveEnd);
        }

        private void SetAlphaAndMove(float value)
        {
            itemsGroup.SetLocalPositionX(value);
            MyCardsAlpha();
        }

        /// <summary>
        /// Converts a screen point to world space on a plane at this window's depth, with z the
        /// distance from camera to window; every threshold in this class uses these world units.
        /// </summary>
        private Vector3 GetPosition(Vector3 pos)
        {
            return Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, transform.position.z - Camera.main.transform.position.z));
        }

        /// <summary>
        /// Only drags that start between world y -280 and 330, inclusive, may change the page.
        /// </summary>
        private bool CheckSliding(Vector2 pos)
        {
            return pos.y >= -280 && pos.y <= 330;
        }

        /// <summary>
        /// Keeps the pager deactivated for the whole slide and reactivates it when the slide ends.
        /// </summary>
        private void TweenSlideEnabled(bool value)
        {
            tweenSlideInProgress = value;

            if (value)
            {
                bookmarkPager.WannaDeactivate();
            }
            else
            {
                bookmarkPager.WannaActivate();
            }
        }

        /// <summary>
        /// Slides out to the left-click target, jumps to the left-click start position, moves the
        /// pager back one page, then slides in to x 0. The guard drops clicks and swipes that
        /// arrive during a slide; the inner callback's TweenSlideEnabled(false) is what releases
        /// it.
        /// </summary>
        private void MyCardsLeftClick()
        {
            if (tweenSlideInProgress == false)
            {
				TweenSlideEnabled (true);

                MoveMyCardsTween(itemsGroup, itemsGroup.transform.localPosition.x, ConfigGame.pageSlideLeftClickMoveTo, leaveSpeed, () =>
                {
                    itemsGroup.SetLocalPositionX(ConfigGame.pageSlideLeftClickMoveFrom);
                    LeftClick();

                    MoveMyCardsTween(itemsGroup, itemsGroup.transform.localPosition.x, 0, arriveSpeed, () =>
                    {
                        TweenSlideEnabled(false);
                    }, true);
                }, true);
            }
        }

        private void LeftClick()
        {
            bookmarkPager.GoToPrevious();
        }

        /// <summary>
        /// Mirror of MyCardsLeftClick, using the right-click positions and moving to the next page.
        /// </summary>
        private void MyCardsRightClick()
        {
            if (tweenSlideInProgress == false)
            {
				TweenSlideEnabled (true);

                MoveMyCardsTween(itemsGroup, itemsGroup.transform.localPosition.x, ConfigGame.pageSlideRightClickMoveTo, leaveSpeed, () =>
                {
                    itemsGroup.SetLocalPositionX(ConfigGame.pageSlideRightClickMoveFrom);
                    RightClick();

                    MoveMyCardsTween(itemsGroup, itemsGroup.transform.localPosition.x, 0f, arriveSpeed, () =>
                    {
                        TweenSlideEnabled(false);
                    }, true);
                }, true);
            }
        }

        private void RightClick()
        {
            bookmarkPager.GoToNext();
        }

        public override void OnEnable()
        {
            base.OnEnable();

            myCardsLeftButton.OnClick += MyCardsLeftClick;
            myCardsRightButton.OnClick += MyCardsRightClick;

            // A language change redraws the page so that the card texts are set again.
            SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.OnLanguageChanged += OnLanguageChanged;

            RefreshPage();
        }

        public override void OnDisable()
        {
            base.OnDisable();

            myCardsLeftButton.OnClick -= MyCardsLeftClick;
            myCardsRightButton.OnClick -= MyCardsRightClick;

            // Unsubscribes only while the translation singleton still exists.
            if (!SolvoTix.CSingleton<SolvoTix.CTranslation>.IsNull)
            {
                SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.OnLanguageChanged -= OnLanguageChanged;
            }
        }

        private void OnLanguageChanged(SolvoTix.CTranslation translation)
        {
            RefreshPage();
        }

        /// <summary>
        /// Slots take boostsArray entries starting at index * itemsInPage. On page totalCount /
        /// itemsInPage, only the remainder is filled and the other slots are hidden. Example: with
        /// 14 boosts, page 2 starts at 12 and leftCount is 14 % 6 = 2, so slots 0 and 1 show boosts
        /// 12 and 13 and slots 2 to 5 are hidden. Earlier pages fill all six slots.
        /// </summary>
        private void OnBookmarkPage(int index)
        {
            int totalCount = gm.boosts.items.Count;
            int start = index * itemsInPage;
            int maxInd = totalCount / itemsInPage;

            int leftCount = itemsInPage;
            if (index == maxInd)
            {
                leftCount = totalCount % itemsInPage;
            }

            for (int i = 0; i < itemsInPage; i++)
            {
                if (i > leftCount - 1)
                {
                    boostItems[i].gameObject.SetActive(false);
                }
                else
                {
                    boostItems[i].SetBoost(boostsArray[start + i], i);
                    boostItems[i].gameObject.SetActive(true);
                }
            }

            actualIndex = index;
        }

        /// <summary>
        /// Called on enable, on language change and at show start, so activation changes appear on
        /// the page that was open.
        /// </summary>
        public void RefreshPage()
        {
            RefreshBoostsOrderInArray();
            OnBookmarkPage(actualIndex);
        }

        public override void OnShowWindowStart()
        {
            base.OnShowWindowStart();

            RefreshPage();
        }
    }
}
