/*
 * Shows a have/need count as text and as a clipped bar, optionally animated from the previous
 * count, with a pulsing highlight once the goal is met. Setvalues toggles the highlight, updates
 * the text and works out a fill fraction. It passes that fraction to SetProgress, which picks the
 * full or partial sprite and then either sets the clip rectangle directly or tweens it through
 * SetClipRect.
 */
using System;
using Libs;
using tk2d;
using UnityEngine;

namespace TELRELOR
{
    public class ProgressBarCards : MonoBehaviour
    {
        [Space(10)] public tk2dClippedSprite progress;

        [Space(10)] public tk2dTextMesh progressText;

        public tk2dClippedSprite progressBarHighlight;

		public AlphaHelper progressBarHighlightAlpha;

        /// <summary>
        /// lastHave is the count from the previous call and the starting value for the next
        /// animated text.
        /// </summary>
        private int lastHave, lastNeed;

        void Awake()
        {
            Assert.IsAssigned(progress);
            Assert.IsAssigned(progressText);
            Assert.IsAssigned(progressBarHighlight);
            Assert.IsAssigned(progressBarHighlightAlpha);
        }

        public void EnableHighlight(bool value)
        {
			if (value) {
				progressBarHighlight.gameObject.SetActive (true);
				progressBarHighlightAlpha.SetAlpha (0f);
				// Cancels any running pulse first so that repeated calls don't stack tweens on the
				// same object.
				LeanTween.cancel (progressBarHighlight.gameObject);
				// Pulses highlight alpha between 0 and 0.6 over 1.5 seconds, looping until the
				// next EnableHighlight call cancels tweens on that object.
				LeanTween.value (progressBarHighlight.gameObject, progressBarHighlightAlpha.SetAlpha, 0f, .6f, 1.5f)
					.setLoopPingPong ();
			} else {
				progressBarHighlight.gameObject.SetActive (false);
				LeanTween.cancel (progressBarHighlight.gameObject);
				progressBarHighlightAlpha.SetAlpha (0f);
			}
        }

		private void SetProgress(float pr, bool wantColoring, bool animate = false)
		{
			// Only an exact 1 picks the full-bar sprite, and any smaller fraction uses the partial
			// one.
			if (pr.Equals (1f)) {
				if (wantColoring) {
					progressText.color = Color.white;
				}
				progress.SetSprite ("ProgressBar03");
			} else {
				if (wantColoring) {
					progressText.color = Color.white;
				}

				progress.SetSprite ("ProgressBar02");
			}

			if (animate) {
				// The tween always starts from an empty bar, not from the current fill.
				LeanTween.value (
					gameObject,
					SetClipRect,
					0f,
					pr,
					1f
				);
			} else {
				progress.ClipRect = new Rect (0, 0, pr, 1);
			}
		}

		private void SetClipRect(float value)
		{
			progress.ClipRect = new Rect (0, 0, value, 1);
		}

        public void Setvalues(int have, int need, bool wantColoring = false, bool showHighlight = false, bool animate = false)
        {
            if(showHighlight)
            {
                // The highlight shows only when the goal is met, for example 5/5 or 6/5, and not
                // for 4/5.
                EnableHighlight(have >= need);
            }
            else
            {
                EnableHighlight(false);
            }

			if (animate) {
				Exts.AnimateTextMesh (progressText, 1f, lastHave, have, null, " / " + need);
			} else {
				progressText.text = have + " / " + need;
			}

            if (have == 0)
            {
				SetProgress (0f, wantColoring);
			}
            else
            {
                if (have >= need)
				{
					SetProgress(1f, wantColoring, animate);
				}
                else
                {
                    if(need == 0)
                    {
                        Debug.LogErrorFormat("ProgressBarCards, - SetValues - second parameter need is 0 - DIVIDE BY ZERO");
                        return;
                    }
                    // For example, have 3 and need 4 gives 0.75, so the partial sprite is clipped
                    // to three quarters.
                    float x = (float)have / need;
                    if (x >= 1f)
					{
						SetProgress(1f, wantColoring);
					}
                    else
					{
						SetProgress(x, wantColoring, animate);
					}
                }
            }

            // Stored even when animation is off, so a later animated call counts up from the last
            // value shown.
            lastHave = have;
            lastNeed = need;
        }

        public void Activate()
        {
            gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            progress = null;
        }
    }
}
