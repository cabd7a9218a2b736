/*
 * Shows a countdown of gm.MegaWinTime seconds that slides in from above, runs, then slides out and
 * calls a one-shot callback. Start(OnEnd) stores the callback and slides the watch in; the count
 * itself begins in DoStart when that slide completes. Update refreshes the text every 0.1 seconds;
 * while windows reports an open window it stops refreshing and holds the end off, and once the
 * window closes the count resumes from the whole seconds shown at the last refresh. Stop ends a
 * running count on the next frame and still calls the callback.
 */
using System;
using UnityEngine;
using Lean;
using Libs;
using P31RestKit;

namespace TELRELOR
{
    public partial class StopWatch : MonoBehaviourGM
    {
        [Space(10f)]
        public Windows windows;

        [Space(10f)]
        public tk2d.tk2dTextMesh timeText;
        /// <summary>
        /// Seconds the current run counts down from: the full time in DoStart, the remaining
        /// seconds after a window has closed.
        /// </summary>
        private float wantedTime;
        private System.Action actionOnEnd;
        private bool timeIsRunning = false;
        private float startTime;
        private float endTime;
        /// <summary>
        /// Time gathered since the last 0.1 second tick.
        /// </summary>
        private float timeDif;
        private bool wannaEnd;
        /// <summary>
        /// Whole seconds left at the last refresh; the cast truncates, so a pause resumes from that
        /// shown count.
        /// </summary>
        private int timeLeft;
        bool windowDetected = false;
        float hideY = 35f;  //此处是本地座标
        float showY = -106f;  //此处是本地座标

        void Start()
        {
            Assert.IsAssigned(windows);
            Assert.IsAssigned(timeText);
            wantedTime = gm.MegaWinTime;
        }
        void Update()
        {
            if (timeIsRunning)
            {
                timeDif += Time.deltaTime;

                if (timeDif >= 0.1f)
                {
                    timeDif = 0;
                    if (!windows.WindowOpened())
                    {
                        if (windowDetected)
                        {
                            windowDetected = false;
                            //此处根据设计还原goldenwin的时间，用goldenwin弹出之前所得到的timeLeft重新算结束时间
                            startTime = Time.time;
                            // Example: if 7 was showing when a window opened, closing it sets the
                            // end to now + 7 and the text counts on from 7.
                            endTime = startTime + timeLeft;
                            wantedTime = timeLeft;
                        }
                        RefreshTime();
                    }
                    else
                    {
                        if (!windowDetected)
                            windowDetected = true;
                    }

                }
                // Checked every frame; the time runs out only while no window holds the count.
                if (wannaEnd || (!windowDetected && Time.time >= endTime))
                {
                    wannaEnd = false;
                    timeIsRunning = false;
                    Show(false);
                    if (actionOnEnd != null)
                    {
                        actionOnEnd();
                        actionOnEnd = null;
                    }
                }
            }
        }
        private void RefreshTime()
        {
            // Example: wantedTime 30 and 12.6 seconds since start give (int)17.4 = 17, shown as
            // 00:17; single digits are padded, so 5 shows as 00:05.
            timeLeft = (int)(wantedTime - (Time.time - startTime));
            timeText.text = string.Format("00:{0,2:00}", timeLeft);
        }

        /// <summary>
        /// Called with the end callback; the text shows gm.MegaWinTime without padding until the
        /// first refresh, and the count starts only when the slide-in finishes.
        /// </summary>
        public void Start(System.Action OnEnd)
        {
            timeText.text = "00:" + gm.MegaWinTime;
            actionOnEnd = OnEnd;
            Show(true);
        }

        public void Stop()
        {
            // Only sets a flag; Update acts on it while the count runs, hiding the watch and
            // calling the callback.
            wannaEnd = true;
        }

        private void DoStart()
        {
            wannaEnd = false;
            wantedTime = gm.MegaWinTime;
            startTime = Time.time;
            endTime = startTime + gm.MegaWinTime;

            timeDif = 0;
            timeLeft = 0;
            windowDetected = false;
            RefreshTime();
            timeIsRunning = true;
        }
        /// <summary>
        /// Slides the watch down into view, and the countdown starts once it is there; hiding
        /// slides it back up and deactivates it.
        /// </summary>
        public void Show(bool show)
        {
            // Cancelling first stops a half-finished slide, so its completion (DoStart or
            // deactivation) does not run after the new slide.
            LeanTween.cancel(gameObject);
            if (show)
            {
                gameObject.SetActive(true);
                gameObject.AnimateLocalPositionY(hideY, showY, 0.5f, DoStart);
            }
            else
            {
                gameObject.AnimateLocalPositionY(gameObject.transform.localPosition.y, hideY, 0.5f, () => gameObject.SetActive(false));
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            windows = null;
            actionOnEnd = null;
        }
    }
}
