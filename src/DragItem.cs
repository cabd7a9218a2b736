/*
 * Shows one entry of a scrolling list only while its position, measured in the list container's
 * local space, lies between checkDownPos and checkUpPos, and fades it within checkAlphaBorder of
 * either limit through AlphaHelper. CheckActivation is called by whatever moves the list, each
 * time it moves.
 */
using UnityEngine;
using SolvoTix;

namespace TELRELOR
{
    public class DragItem : MonoBehaviourGM, IDragItem
    {
        [Space(10f)]
        public Transform itemsObject;

        [Space(10f)]
        public float checkUpPos;
        public float checkDownPos;

        public float checkAlphaBorder = 10f;

        private bool lastActivated;
        private AlphaHelper alphaHelper;

        protected virtual void Awake()
        {
            Libs.Assert.IsAssigned(itemsObject);

            alphaHelper = GetComponent<AlphaHelper>();
            Libs.Assert.IsAssigned(alphaHelper);
        }

        public virtual void CheckActivation(bool forceSetActive)
        {
            if (itemsObject == null)
            {
                return;
            }

            // Measuring in itemsObject's local space makes the band stay fixed while the container
            // itself is moved.
            Vector3 pos = itemsObject.InverseTransformPoint(transform.position);

            float y = pos.y;

            bool activated = (y <= checkUpPos) && (y >= checkDownPos);

            // SetActive is called only when the state changes, unless forced; lastActivated starts
            // false, so an item that is inside the band on the first check is switched on.
            if (forceSetActive || activated != lastActivated)
            {
                gameObject.SetActive(activated);

                lastActivated = activated;
            }

            if (activated)
            {
                float alpha = 1f;

                // Checks the top edge first, then the bottom: with checkUpPos 100 and a border of
                // 10, y 95 gives delta 5 and alpha 0.5; y 50 with checkDownPos 0 is far from both
                // edges and keeps alpha 1.
                float delta = (checkUpPos - y);

                if (delta <= checkAlphaBorder)
                {
                    alpha = (delta / checkAlphaBorder);
                }
                else
                {
                    delta = (y - checkDownPos);
                    if (delta <= checkAlphaBorder)
                    {
                        alpha = (delta / checkAlphaBorder);
                    }
                }

                alphaHelper.SetAlpha(alpha);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            alphaHelper = null;
        }
    }
}
