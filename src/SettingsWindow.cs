/*
 * Drives a settings window with a pageable group of items, a row of language flag buttons and link
 * buttons. Awake sets up the pager for numberOfPages pages, hides the pager when there are fewer
 * than two, and builds one clickable flag per supported language. The left and right buttons, and
 * swipes detected in Update when there are several pages, slide itemsGroup out with a tween,
 * switch the pager page, then slide the group back to x = 0. Alpha fades with distance from 0
 * while the group moves. tweenSlideInProgress blocks overlapping slides and keeps the pager
 * deactivated while one runs.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using tk2d;

namespace TELRELOR
{
    public class SettingsWindow : Window
    {

        [Space(10)]
        public BookmarkPager bookmarkPager;
        public WindowBookmarks windowBookmarks;

        [Space(10)]
        public tk2dUIItem settingsLeftButton;
        public tk2dUIItem settingsRightButton;

        [Space(10)]
        public tk2dUIItem helpButton;
        public tk2dUIItem bravilinLogoButton;
        public tk2dUIItem privacyPolicyButton;
        public tk2dUIItem rateUsButton;

        [Space(10)]
        public GameObject languages;
        /// <summary>
        /// One highlight per flag, in language order; a flag click hides all of them and shows its
        /// own.
        /// </summary>
        List<GameObject> languageHighlights = new List<GameObject>();
        /// <summary>
        /// MouseRoutine keeps looping only while its index stays in this list.
        /// </summary>
        List<int> mouseIndex = new List<int>();

        [Space(10)]
        public tk2dSpriteCollectionData levelSelectBookmarksCollectionData;

        /// <summary>
        /// Compared against distances between world points from GetPosition, so the threshold is in
        /// world units.
        /// </summary>
        float minDistanceToSlide = 25;
        int numberOfPages = 1;
        bool wannaSliding;
        /// <summary>
        /// True from the start of a slide's leave tween until its arrive tween completes.
        /// </summary>
        bool tweenSlideInProgress = false;

        [Header("Settings")]
        public GameObject itemsGroup;
        public AlphaHelper itemsGroupAlpha;

        [Space(10)]
        [Header("Ui Elements to disable during drag")]
        public tk2dUIItem[] buttonsGroup;
        /// <summary>
        /// Flag buttons built in SetLanguages; their colliders are switched with buttonsGroup
        /// during a swipe.
        /// </summary>
        List<tk2dUIItem> onRuntimeButtonsGroup;

        /// <summary>
        /// Tween durations for leaving and arriving, copied from ConfigGame in Awake;
        /// disappearSpeed scales how fast alpha drops in SettingsAlpha.
        /// </summary>
        float leaveSpeed;
        float arriveSpeed;
        float disappearSpeed;

        [Space(10)]
        [Header("Manage Dynamic translation")]
        public ProfileMenu playerProfile; //we need to refresh LEVEL translation		

        public override void Awake()
        {
            base.Awake();
            Libs.Assert.IsAssigned(settingsLeftButton);
            Libs.Assert.IsAssigned(settingsRightButton);
            Libs.Assert.IsAssigned(privacyPolicyButton);
            Libs.Assert.IsAssigned(windowBookmarks);
            Libs.Assert.IsAssigned(itemsGroup);
            Libs.Assert.IsAssigned(itemsGroupAlpha);
            Libs.Assert.IsAssigned(helpButton);
            Libs.Assert.IsAssigned(bravilinLogoButton);
            Libs.Assert.IsAssigned(rateUsButton);
            Libs.Assert.IsAssigned(languages);
            Libs.Assert.IsAssigned(bookmarkPager);
            Libs.Assert.IsAssigned(playerProfile);

            bookmarkPager.InitPager(numberOfPages, 1, null);
            bookmarkPager.EnableInternalGoTo(false);

            // With a single page there is nothing to page through, so the pager is hidden.
            if (numberOfPages < 2)
            {
                bookmarkPager.gameObject.SetActive(false);
            }

            // The list must exist before SetLanguages, which adds every flag button to it.
            onRuntimeButtonsGroup = new List<tk2dUIItem>();

            SetLanguages();

            leaveSpeed = ConfigGame.pageSlideLeaveSpeed;
            arriveSpeed = ConfigGame.pageSlideNextArriveSpeed;
            disappearSpeed = ConfigGame.pageSlideDisappearSpeed;
        }

        void EnableButtonsGroups(bool value)
        {
            for (int i = 0; i < buttonsGroup.Length; i++)
            {
                // Each button needs a BoxCollider, or GetComponent returns null and this line
                // throws.
                buttonsGroup[i].gameObject.GetComponent<BoxCollider>().enabled = value;
            }

            if (onRuntimeButtonsGroup != null)
            {
                foreach (tk2dUIItem button in onRuntimeButtonsGroup)
                {
                    button.gameObject.GetComponent<BoxCollider>().enabled = value;
                }
            }
        }

        /// <summary>
        /// Each subscription here is removed in OnDisable, so re-enabling the window does not add
        /// duplicate handlers.
        /// </summary>
        public override void OnEnable()
        {
            settingsLeftButton.OnClick += SettingsLeftClick;
            settingsRightButton.OnClick += SettingsRightClick;

            helpButton.OnClick += OpenHelpUrl;
            bravilinLogoButton.OnClick += OpenStoneHangeUrl;
            privacyPolicyButton.OnClick += OpenPrivacyPolicyUrl;
            rateUsButton.OnClick += OpenRateUsUrl;
        }

        public override void OnDisable()
        {
            settingsLeftButton.OnClick -= SettingsLeftClick;
            settingsRightButton.OnClick -= SettingsRightClick;

            helpButton.OnClick -= OpenHelpUrl;
            bravilinLogoButton.OnClick -= OpenStoneHangeUrl;
            privacyPolicyButton.OnClick -= OpenPrivacyPolicyUrl;
            rateUsButton.OnClick -= OpenRateUsUrl;
        }

        void SetLanguages()
        {
            // Centres the flags on x = 0 at 120 apart; for example 4 languages start at -180 and
            // give -180, -60, 60, 180, while 3 languages start at -120 and give -120, 0, 120.
            int length = SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetSuppotedLanguages().Count;

            int flagX = 0;
            if (length % 2 == 0) { flagX = -length * 60 + 60; }
            else { flagX = -(length - 1) * 60; }
            int rowStartX = flagX;

            bool goBottomRow = false;

            foreach (string lang in SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetSuppotedLanguages())
            {
                //init object to parent
                GameObject go = new GameObject(lang);
                go.transform.parent = languages.transform;
                go.transform.localPosition = Vector3.forward * -0.5f;

                go.transform.localPosition += Vector3.right * flagX;

                if (goBottomRow)
                {
                    go.transform.localPosition += Vector3.down * 80;
                }

                flagX += 120;

                if (!goBottomRow && flagX >= rowStartX + length * 120)
                {
                    flagX = rowStartX;
                    goBottomRow = true;
                }

                //SHort Highlight gameobject - z = 0.1f - thats all
                GameObject highlight = new GameObject("highlight");
                highlight.transform.parent = go.transform;
                highlight.transform.localPosition = Vector3.forward * 0.1f + Vector3.up * 2;
                highlight.transform.localScale = new Vector3(2.3f, 1.7f, 1);
                tk2dSprite highlightSprite = highlight.AddComponent<tk2dSprite>();
                highlightSprite.SetSprite(levelSelectBookmarksCollectionData, "YouAreHere_light");
                highlightSprite.scale = new Vector3(0.5f, 0.7f, 1);
                // Only the flag of the current language starts with its highlight visible.
                if (SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.CurrentLanguage != lang) { highlight.SetActive(false); }
                languageHighlights.Add(highlight);

                //Flag Sprite
                tk2dSprite sprite = go.AddComponent<tk2dSprite>();
                sprite.SetSprite(levelSelectBookmarksCollectionData, lang);

                //Button Components
                go.AddComponent<BoxCollider>();
                tk2dUIItem item = go.AddComponent<tk2dUIItem>();
                // The click lambda captures this copy and this iteration's highlight, so each flag
                // changes to its own language.
                string languageToChange = lang;
                item.OnClick += () =>
                {
                    SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.ChangeLanguage(languageToChange);
                    // The choice is stored under the "Language" key as well as applied.
                    Storage.SetString("Language", languageToChange);

                    foreach (GameObject g in languageHighlights)
                    {
                        g.SetActive(false);
                    }
                    highlight.SetActive(true);

                    // The profile menu's texts are refreshed so they follow the new language.
                    playerProfile.RefreshLanguages();
                };

                onRuntimeButtonsGroup.Add(item);
            }
        }

        public override void Update()
        {
            if (numberOfPages > 1)
            {
                if (Input.touchCount > 0)
                {
                    // A new touch starts a swipe check unless a slide is already running; lifting
                    // the finger re-enables the colliders that a swipe disabled.
                    if (Input.touches[0].phase == TouchPhase.Began && !tweenSlideInProgress)
                    {
                        StartCoroutine(TouchRoutine());
                    }
                    else if (Input.touches[0].phase == TouchPhase.Ended)
                    {
                        EnableButtonsGroups(true);
                    }
                }
            }
        }

        IEnumerator TouchRoutine()
        {
            Vector2 startPos = GetPosition(Input.touches[0].position);
            Vector2 lastPos = startPos;

            // A swipe counts only if it starts inside the world-space band y -280 to 330.
            wannaSliding = CheckSliding(startPos);

            // The loop stops when the finger lifts, when the bookmarks are tweening, or while the
            // lost connection dialog is visible.
            while (Input.touchCount > 0 && !windowBookmarks.TweeningMoveInProgress() && !LostConnectionDialog.isVisible)
            {
                Vector2 curPos = GetPosition(Input.touches[0].position);
                Vector2 delta = curPos - lastPos;

                // Distance is measured from the start point, but direction comes from the last
                // frame's motion: moving right (delta.x > 0) goes to the previous page. The break
                // limits a swipe to a single page change.
                if (Vector3.Distance(curPos, startPos) > minDistanceToSlide && wannaSliding)
                {
                    EnableButtonsGroups(false);

                    if (delta.x > 0)
                    {
                        SettingsLeftClick();
                    }
                    else
                    {
                        SettingsRightClick();
                    }
                    break;
                }
                lastPos = curPos;
                yield return null;
            }
        }

        /// <summary>
        /// Same swipe check as TouchRoutine, except the loop lasts while its index remains in
        /// mouseIndex.
        /// </summary>
        IEnumerator MouseRoutine(int index)
        {
            mouseIndex.Add(index);

            Vector2 startPos = GetPosition(Input.mousePosition);
            Vector2 lastPos = startPos;

            wannaSliding = CheckSliding(startPos);

            while (mouseIndex.Contains(index) && !windowBookmarks.TweeningMoveInProgress() && !LostConnectionDialog.isVisible)
            {
                Vector2 curPos = GetPosition(Input.mousePosition);
                Vector2 delta = curPos - lastPos;

                if (Vector3.Distance(curPos, startPos) > minDistanceToSlide && wannaSliding)
                {
                    EnableButtonsGroups(false);

                    if (delta.x > 0)
                    {
                        SettingsLeftClick();
                    }
                    else
                    {
                        SettingsRightClick();
                    }
                    break;
                }
                lastPos = curPos;
                yield return null;
            }
        }

        void SettingsAlpha()
        {
            // Alpha falls linearly with distance from x = 0; for example x = 185 with
            // disappearSpeed 1 gives 1 - 185 / 370 = 0.5, and it is then clamped to 0..1.
            float a = 1f - (Mathf.Abs(itemsGroup.transform.localPosition.x) / 370f / disappearSpeed);

            if (a < 0f) { a = 0f; }
            else if (a > 1f) { a = 1f; }

            itemsGroupAlpha.SetAlpha(a);
        }

        void MoveSettingsTween(GameObject fromO, float from, float to, float time, System.Action OnMoveEnd, bool wantFrom)
        {
            // With wantFrom set, the object first snaps to the start value so the tween does not
            // jump.
            if (wantFrom)
                fromO.SetLocalPositionX(from);

            // The tween is attached to fromO, but each step moves itemsGroup and updates its alpha
            // through SetAlphaAndMove.
            LeanTween.value(fromO, SetAlphaAndMove, from, to, time).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnMoveEnd);
        }

        void SetAlphaAndMove(float value)
        {
            itemsGroup.SetLocalPositionX(value);
            SettingsAlpha();
        }

        Vector3 GetPosition(Vector3 pos)
        {
            // The depth is the z distance from the main camera to this window, so the converted
            // point lies on the window's plane.
            return Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, transform.position.z - Camera.main.transform.position.z));
        }

        bool CheckSliding(Vector3 pos)
        {
            return (pos.y >= -280 && pos.y <= 330);
        }

        /// <summary>
        /// The pager is deactivated while a slide runs and reactivated when it ends.
        /// </summary>
        void TweenSlideEnabled(bool value)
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
        /// Slides the group out to pageSlideLeftClickMoveTo, jumps it to
        /// pageSlideLeftClickMoveFrom, moves the pager to the previous page, then slides back to 0
        /// and releases the lock; further calls are ignored while this runs.
        /// </summary>
        void SettingsLeftClick()
        {
            if (!tweenSlideInProgress)
            {
                TweenSlideEnabled(true);

                MoveSettingsTween(itemsGroup, itemsGroup.transform.localPosition.x, ConfigGame.pageSlideLeftClickMoveTo, leaveSpeed, () =>
                {
                    itemsGroup.SetLocalPositionX(ConfigGame.pageSlideLeftClickMoveFrom);

                    LeftClick();

                    MoveSettingsTween(itemsGroup, itemsGroup.transform.localPosition.x, 0, arriveSpeed, () =>
                    {
                        TweenSlideEnabled(false);
                    }, true);
                }, true);
            }
        }

        void LeftClick()
        {
            bookmarkPager.GoToPrevious();
        }

        /// <summary>
        /// Mirror of SettingsLeftClick using the right-click positions and the next page.
        /// </summary>
        void SettingsRightClick()
        {
            if (!tweenSlideInProgress)
            {
                TweenSlideEnabled(true);

                MoveSettingsTween(itemsGroup, itemsGroup.transform.localPosition.x, ConfigGame.pageSlideRightClickMoveTo, leaveSpeed, () =>
                {
                    itemsGroup.SetLocalPositionX(ConfigGame.pageSlideRightClickMoveFrom);

                    RightClick();

                    MoveSettingsTween(itemsGroup, itemsGroup.transform.localPosition.x, 0, arriveSpeed, () =>
                    {
                        TweenSlideEnabled(false);
                    }, true);
                }, true);
            }
        }

        void RightClick()
        {
            bookmarkPager.GoToNext();
        }

        /// <summary>
        /// The link is looked up by key through gm.urls.
        /// </summary>
        void OpenStoneHangeUrl()
        {
            gm.urls.OpenUrl("bravilin_TELRELOR");
        }

        void OpenHelpUrl()
        {
            gm.urls.OpenUrl("help_TELRELOR");
        }

        void OpenPrivacyPolicyUrl()
        {
            gm.urls.OpenUrl("privacyPolicy_TELRELOR");
        }

        void OpenRateUsUrl()
        {
            gm.OpenRateUs();
        }

    }
}
