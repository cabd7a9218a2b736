/*
 * Keeps a draggable object on a vertical track between minY and maxY with its x fixed, and reports
 * its position as a fraction through OnSlideMove. LateUpdate clamps wherever the drag moved it and
 * raises the event only when y changed or an Init call forced it. The reported value is 1 at minY
 * and 0 at maxY, multiplied by increaseSlidePower. WannaMove shifts the object by a share of the
 * track height and leaves clamping to the next LateUpdate.
 */
using UnityEngine;
using System;

/// <summary>
/// Control a slider
/// </summary>
namespace TELRELOR
{
    [RequireComponent(typeof(tk2d.tk2dUIDragItem))]
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(tk2d.tk2dUIItem))]
    public class Slider : MonoBehaviour
    {
        [Space(10f)]
        public float maxY;
        public float minY;

        /// <summary>
        /// Computed once in Awake, so later changes to minY or maxY do not change it.
        /// </summary>
        public float Height { get; private set; }

        private float posX;

        public float increaseSlidePower = 1;

        private float lastY;
        private float fraction;

        private bool forceUpdate;

        private Action<float> slideMoveHandler;
        public event Action<float> OnSlideMove
        {
            add { slideMoveHandler += value; }
            remove { slideMoveHandler -= value; }
        }

        private void Awake()
        {
            posX = transform.localPosition.x;
            Height = maxY - minY;
        }

        private void LateUpdate()
        {
            Vector3 pos = transform.localPosition;

            pos.x = posX;
            pos.y = Mathf.Clamp(pos.y, minY, maxY);

            transform.localPosition = pos;

            if (pos.y != lastY || forceUpdate)
            {
                lastY = pos.y;
                forceUpdate = false;
                // Example: minY -100, maxY 100 and y 50 give 1 - 150 / 200 = 0.25 before scaling
                // by increaseSlidePower.
                fraction = 1f - Mathf.Clamp01((pos.y - minY) / Height);
                fraction *= increaseSlidePower;
                if (slideMoveHandler != null)
                {
                    slideMoveHandler(fraction);
                }
            }
        }

        public void WannaMove(float deltaFraction)
        {
            // deltaFraction is a fraction of Height; a positive value moves down and raises the reported
            // value.
            float movement = -deltaFraction * Height;
            gameObject.transform.Translate(0f, movement, 0f);
        }

        public void InitToPosition(float fraction)
        {
            // fraction 0 puts it at minY (reports 1); fraction 1 puts it at maxY.
            gameObject.SetLocalPositionY(minY + fraction * Height);
            // Makes the next LateUpdate report the value even if y equals the last reported one.
            forceUpdate = true;
        }

        public void InitPositionToMax()
        {
            gameObject.SetLocalPositionY(maxY);
            forceUpdate = true;
        }

        private void OnDestroy()
        {
            // Drops all subscribers so the destroyed slider holds no references to them.
            slideMoveHandler = null;
        }
    }
}
