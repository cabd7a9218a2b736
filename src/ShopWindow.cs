/*
 * Runs a paged shop screen in which a horizontal swipe or the left and right buttons slide the
 * items group out, switch the bookmark pager to a neighbouring page, and slide the group back in.
 * Update starts TouchRoutine when a touch begins while no slide tween runs. The routine waits
 * until the finger has moved past minDistanceToSlide from its start, then calls ShopLeftClick or
 * ShopRightClick by the sign of the last frame's x movement. Each click runs two chained LeanTween
 * tweens, and tweenSlideInProgress blocks new slides until the second one completes. ChangePage
 * keeps one entry of shopPages active, the one at the pager's current index, and takes that page's
 * AlphaHelper so ShopAlpha fades the page on screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Lean;
using Libs;

/// <summary>
/// Okno sklepu
/// </summary>
namespace TELRELOR
{
    public class ShopWindow : Window
    {
        /// <summary>
        /// Ids of running mouse routines; MouseRoutine adds its own id on entry and keeps looping
        /// only while that id is still listed.
        /// </summary>
        private List<int> mouseIndex = new List<int>();
        //最小滑动距离
        private float minDistanceToSlide = 25;

        [Space(10f)]
        public BookmarkPager bookmarkPager;
        public WindowBookmarks windowBookmarks;
        /// <summary>
        /// Set once at the start of each drag by CheckSliding; a drag that starts outside the
        /// allowed vertical band never turns into a slide.
        /// </summary>
        private bool wannaSliding = false;
        /// <summary>
        /// True from the start of a click's leave tween until its arrive tween completes; while
        /// set, Update starts no touch routine and both click handlers do nothing.
        /// </summary>
        private bool tweenSlideInProgress = false;

        public ShopInfoWindow shopInfo;

        [Space(10f)]
        public tk2d.tk2dUIItem shopLeftButton;
        public tk2d.tk2dUIItem shopRightButton;

        //所有的商店页面
        [Space(10f)]
        public GameObject[] shopPages;

        [Space(10f)]
        public GameObject suitcase;

        [Header("Shop")]
        [Space(10f)]
        public GameObject itemsGroup;
        public AlphaHelper itemsGroupAlpha;

        //打开窗口的时候用这个给bookmarkPager初始化判断和打开的位置处理
        private bool startOnDollarsPage = false;
        /// <summary>
        /// A one-shot request like startOnDollarsPage, read and cleared by the next ChangePage; if
        /// both flags are set, dollars wins and this flag stays set for the following call.
        /// </summary>
        private bool startOnBricksPage = false;
        //所有的dollars页面的index，以后大改dollars页面就要用这个
        private int indexOfDollarsPage = 2;
        //所有的bricks页面的index，以后大改bricks页面就要用这个
        private int indexOfBricksPage = 3;

        [Header("Ui Elements to disable during drag")]
        [Space(10f)]
        public tk2d.tk2dUIItem[] buttonsGroup;

        /// <summary>
        /// Durations in seconds handed to LeanTween, read from ConfigGame in Awake: leaveSpeed for
        /// the outgoing slide and arriveSpeed for the incoming one; disappearSpeed scales how
        /// quickly ShopAlpha fades with distance.
        /// </summary>
        private float leaveSpeed;
        private float arriveSpeed;
        private float disappearSpeed;

        /// <summary>
        /// How many pager steps the next completed slide takes; TryOpenBricksPageWithSlideEnabled
        /// raises it, and each click handler resets it to 1 after stepping.
        /// </summary>
        private int numberOfPagesToSkip = 1;

        /// <summary>
        /// Turns the BoxCollider of each buttonsGroup item on or off so its buttons ignore input
        /// during a slide; every entry needs a BoxCollider.
        /// </summary>
        private void EnableButtonsGroups(bool value)
        {
            for (int i = 0; i < buttonsGroup.Length; i++)
            {
                buttonsGroup[i].gameObject.GetComponent<BoxCollider>().enabled = value;
            }
        }

        public override void Awake()
        {
            base.Awake();
            Assert.IsAssigned(shopInfo);
            Assert.IsAssigned(shopLeftButton);
            Assert.IsAssigned(shopRightButton);
            Assert.IsAssigned(bookmarkPager);
            Assert.IsAssigned(windowBookmarks);
            Assert.IsAssigned(itemsGroup);
            Assert.IsAssigned(itemsGroupAlpha);
            Assert.IsAssigned(suitcase);
            // The pager must be set up before ChangePage reads its current page, because that page
            // is used as an index into shopPages.
            bookmarkPager.InitPager(4, 1);
            bookmarkPager.EnableInternalGoTo(false);
            ChangePage();
            leaveSpeed = ConfigGame.pageSlideLeaveSpeed;
            arriveSpeed = ConfigGame.pageSlideNextArriveSpeed;
            disappearSpeed = ConfigGame.pageSlideDisappearSpeed;
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable means a hidden window gets no clicks and
        /// handlers are not added twice when it is enabled again.
        /// </summary>
        public override void OnEnable()
        {
            shopLeftButton.OnClick += ShopLeftClick;
            shopRightButton.OnClick += ShopRightClick;
            ShopAlpha();
        }

        public override void OnDisable()
        {
            shopLeftButton.OnClick -= ShopLeftClick;
            shopRightButton.OnClick -= ShopRightClick;
        }

        //尝试打开砖块页面（如果向右滑动的话）
        public void TryOpenBricksPageWithSlideEnabled()
        {
            // Sets the skip count to the distance to the bricks page so one slide covers several
            // pager steps; from page 0 the skip is 3 and ShopRightClick calls GoToNext three
            // times. On the bricks page itself the else branch runs with a skip of 0, so the slide
            // plays and the page stays the same.
            if (!tweenSlideInProgress)
            {
                if (ActualPageLowerThanBricks())
                {
                    numberOfPagesToSkip = Mathf.Abs(indexOfBricksPage - bookmarkPager.GetActualPage());
                    ShopRightClick();
                }
                else
                {
                    numberOfPagesToSkip = Mathf.Abs(bookmarkPager.GetActualPage() - indexOfBricksPage);
                    ShopLeftClick();
                }
            }

        }

        /// <summary>
        /// Jumps without a slide: the flag makes ChangePage set the pager straight to the dollars
        /// page.
        /// </summary>
        public void StartOnDollars()
        {
            if (!IsActualPageDollars())
            {
                startOnDollarsPage = true;
                ChangePage();
            }
            // Runs after ChangePage so the fade is applied to the AlphaHelper of the page now
            // shown; the ShopAlpha call inside ChangePage still used the previous page's helper.
            ShopAlpha();
        }

        public void StartOnBricks()
        {
            if (!IsActualPageBricks())
            {
                startOnBricksPage = true;
                ChangePage();
            }
            ShopAlpha();
        }

        //当前的页面是dollars页面或者砖块吗？
        public bool IsActualPageDollars()
        {
            return bookmarkPager.GetActualPage() == indexOfDollarsPage;
        }

        public bool IsActualPageBricks()
        {
            return bookmarkPager.GetActualPage() == indexOfBricksPage;
        }

        public bool ActualPageLowerThanDollars()
        {
            return bookmarkPager.GetActualPage() < indexOfDollarsPage;
        }
        public bool ActualPageLowerThanBricks()
        {
            return bookmarkPager.GetActualPage() < indexOfBricksPage;
        }

        //修改所有可修改页面的值
        private void ChangePage()
        {
            //改变页面的Alpha值
            ShopAlpha();
            // The flags are cleared as they are used so that later page changes through the pager
            // are not pulled back to the start page.
            if (startOnDollarsPage)
            {
                bookmarkPager.SetActualPage(indexOfDollarsPage);
                startOnDollarsPage = false;
            }
            else if (startOnBricksPage)
            {
                bookmarkPager.SetActualPage(indexOfBricksPage);
                startOnBricksPage = false;
            }
            //关闭所有商店页面并打开指名的shop页面，暂时使用index来帮助执行
            for (int i = 0; i < shopPages.Length; i++)
            {
                shopPages[i].SetActive(false);
            }
            // Indexes shopPages with the pager's page, so every page the pager can report must be
            // a valid index here; the AlphaHelper taken just below replaces whatever
            // itemsGroupAlpha held.
            shopPages[bookmarkPager.GetActualPage()].SetActive(true);

            //itemsGroupAlpha是方便这个script调用AlphaHelper的SetAlpha()
            itemsGroupAlpha = shopPages[bookmarkPager.GetActualPage()].GetComponent<AlphaHelper>();
        }

        /// <summary>
        /// Only the first touch is watched, and its release turns back on the buttons that were
        /// switched off when a drag became a slide.
        /// </summary>
        public override void Update()
        {
            //如果在手提箱中 或者 ShopInfoWindow处于打开状态 ，则不进入主要循环
            if (suitcase.activeSelf || shopInfo.gameObject.activeSelf)
            {
                return;
            }

            if (Input.touchCount > 0)
            {
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    // The routine starts only at TouchPhase.Began, so a touch that begins during a
                    // slide is ignored for its whole length.
                    if (!tweenSlideInProgress)
                    {
                        StartCoroutine(TouchRoutine());
                    }
                }
                else if (Input.touches[0].phase == TouchPhase.Ended)
                {
                    EnableButtonsGroups(true);
                }
            }
        }

        /// <summary>
        /// Follows the first touch frame by frame until it lifts, the bookmark tween runs or the
        /// lost-connection dialog shows. delta is the movement since the previous frame, not since
        /// the start, so the direction comes from the frame in which the distance threshold is
        /// crossed.
        /// </summary>
        IEnumerator TouchRoutine()
        {
            //开始点击的位置
            Vector2 startPos = GetPosition(Input.touches[0].position);
            Vector2 lastPos = startPos;
            // Decided from the start point only; later movement outside the band still counts.
            wannaSliding = CheckSliding(startPos);
            while (Input.touchCount > 0 && !windowBookmarks.TweeningMoveInProgress() && !LostConnectionDialog.isVisible)
            {
                Vector2 curPos = GetPosition(Input.touches[0].position);
                Vector2 delta = curPos - lastPos;
                //单点时的左右滑动
                //如果从开始点击的位置算距离，大于某个值时，开始滑动
                if (Vector3.Distance(curPos, startPos) > minDistanceToSlide && wannaSliding)
                {
                    //按下走这里
                    EnableButtonsGroups(false);
                    // Example: a finger moving right that is 26 units from its start gives delta.x
                    // > 0 and ShopLeftClick; a purely vertical move has delta.x 0 and goes to
                    // ShopRightClick.
                    if (delta.x > 0)
                    {
                        ShopLeftClick();
                    }
                    else
                    {
                        ShopRightClick();
                    }
                    // One slide per touch: the routine ends after firing, so a long drag cannot
                    // chain several pages.
                    break;
                }
                lastPos = curPos;
                yield return null;
            }
        }
        /// <summary>
        /// Same slide detection as TouchRoutine but reading Input.mousePosition, and it keeps
        /// running only while index stays in mouseIndex instead of while a touch is held.
        /// </summary>
        IEnumerator MouseRoutine(int index)
        {
            //激活index的int
            mouseIndex.Add(index);
            //开始点击的位置
            Vector2 startPos = GetPosition(Input.mousePosition);
            Vector2 lastPos = startPos;
            wannaSliding = CheckSliding(startPos);
            while (mouseIndex.Contains(index) && !windowBookmarks.TweeningMoveInProgress() && !LostConnectionDialog.isVisible)
            {
                Vector2 curPos = GetPosition(Input.mousePosition);
                Vector2 delta = curPos - lastPos;
                //单点时的左右滑动
                //如果从开始点击的位置算距离，大于某个值时，开始滑动
                if (Vector3.Distance(curPos, startPos) > minDistanceToSlide && wannaSliding)
                {
                    //按下走这里
                    EnableButtonsGroups(false);
                    if (delta.x > 0)
                    {
                        ShopLeftClick();
                    }
                    else
                    {
                        ShopRightClick();
                    }
                    break;
                }
                lastPos = curPos;
                yield return null;
            }
        }

        /// <summary>
        /// Fades the current page by the items group's horizontal offset: alpha = 1 - |x| / 370 /
        /// disappearSpeed, clamped to 0..1. With disappearSpeed 1, x = 0 gives 1, x = 185 gives
        /// 0.5, and x = 370 or more gives 0.
        /// </summary>
        private void ShopAlpha()
        {
            float val = 1 - Mathf.Abs(itemsGroup.transform.localPosition.x) / 370 / disappearSpeed;
            if (val < 0)
            {
                val = 0;
            }
            else if (val > 1)
            {
                val = 1;
            }
            itemsGroupAlpha.SetAlpha(val);
        }

        /// <summary>
        /// Tweens a value from from to to over time seconds with ease-in-out and hands each value
        /// to SetAlphaAndMove, which moves itemsGroup whatever fromO is; fromO owns the tween and,
        /// with wantFrom, has its x set to from first.
        /// </summary>
        public void MoveShopTween(GameObject fromO, float from, float to, float time, System.Action OnMoveEnd, bool wantFrom)
        {
            if (wantFrom)
            {
                fromO.SetLocalPositionX(from);
            }
            LeanTween.value(
                fromO,
                SetAlphaAndMove,
                from,
                to,
                time
                ).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnMoveEnd);
        }
        private void SetAlphaAndMove(float value)
        {
            itemsGroup.SetLocalPositionX(value);
            ShopAlpha();
        }

        //获得在世界座标中玩家的滑动位置
        private Vector3 GetPosition(Vector3 pos)
        {
            // Converts a screen point to world space at this window's depth from the main camera,
            // so the band in CheckSliding and minDistanceToSlide are in world units.
            return Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, transform.position.z - Camera.main.transform.position.z));
        }

        //检查现在的滑动点的Y是否在范围内，过滤掉白边和能量条页面
        private bool CheckSliding(Vector3 pos)
        {
            // Accepts world y from -280 to 330 inclusive.
            return pos.y >= -280 && pos.y <= 330;
        }

        /// <summary>
        /// The lock flag and the pager's state change together, so the pager is switched off for
        /// exactly as long as a slide runs.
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
        /// Two-stage slide: the group tweens from where it is to the left exit position; on
        /// completion it jumps to the entry position, steps the pager back numberOfPagesToSkip
        /// times, and a second tween brings it to x 0 before the lock is released.
        /// </summary>
        private void ShopLeftClick()
        {
            if (!tweenSlideInProgress)
            {
                TweenSlideEnabled(true);
                MoveShopTween(itemsGroup, itemsGroup.transform.localPosition.x, ConfigGame.pageSlideLeftClickMoveTo, leaveSpeed,
                    () =>
                    {
                        itemsGroup.SetLocalPositionX(ConfigGame.pageSlideLeftClickMoveFrom);
                        // Each step goes through ChangePage, so skipping several pages activates
                        // and deactivates each page in between as well.
                        for (int i = 0; i < numberOfPagesToSkip; ++i)
                        {
                            LeftClick();
                        }
                        // Reset so that the next plain click or swipe moves a single page.
                        numberOfPagesToSkip = 1;
                        // Sets the new page's fade for its off-centre entry position before the
                        // arrive tween starts.
                        ShopAlpha();
                        MoveShopTween(itemsGroup, itemsGroup.transform.localPosition.x, 0f, arriveSpeed,
                            () =>
                            {
                                TweenSlideEnabled(false);
                            }
                        , true);
                    }
                    , true);
            }
        }
        private void LeftClick()
        {
            bookmarkPager.GoToPrevious();
            ChangePage();
        }

        /// <summary>
        /// Mirror of ShopLeftClick that uses the right-side exit and entry positions and steps
        /// forward with GoToNext.
        /// </summary>
        private void ShopRightClick()
        {
            if (!tweenSlideInProgress)
            {
                TweenSlideEnabled(true);
                MoveShopTween(itemsGroup, itemsGroup.transform.localPosition.x, ConfigGame.pageSlideRightClickMoveTo, leaveSpeed,
                    () =>
                    {
                        itemsGroup.SetLocalPositionX(ConfigGame.pageSlideRightClickMoveFrom);
                        for (int i = 0; i < numberOfPagesToSkip; ++i)
                        {
                            RightClick();
                        }
                        numberOfPagesToSkip = 1;
                        ShopAlpha();
                        MoveShopTween(itemsGroup, itemsGroup.transform.localPosition.x, 0f, arriveSpeed,
                            () =>
                            {
                                TweenSlideEnabled(false);
                            }
                        , true);
                    }
                    , true);
            }
        }
        private void RightClick()
        {
            bookmarkPager.GoToNext();
            ChangePage();
        }


    }
}
