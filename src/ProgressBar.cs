/*
 * Fills a bar by clipping a sprite's width to a fraction, starts it empty on Awake, and shows or
 * hides the whole object on request.
 */
using Libs;
using tk2d;
using UnityEngine;

namespace TELRELOR
{
    public class ProgressBar : MonoBehaviour
    {
        [Space(10)] public tk2dClippedSprite progress;

        void Awake()
        {
            Assert.IsAssigned(progress);
            SetProgress(0);
        }

        public void SetProgress(float pr)
        {
            // pr is the visible width fraction, so 0.5 shows the left half.
            progress.ClipRect = new Rect(0, 0, pr, 1);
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
