/*
 * Drags an object vertically through a Slider. While the pointer is held, its movement is turned
 * into a fraction of the draggable height and handed to slider.WannaMove; the slider reports back
 * through OnSlideMove, and UpdatePosition turns that fraction into a local Y and forwards it to
 * OnUpdatePosition. After release the last drag speed keeps the object sliding, and a one-second
 * LeanTween brings that speed down to zero. InitDrag has to run first, because sizeY, which
 * converts movement into fractions, is only set there.
 */
using System;

using UnityEngine;

namespace TELRELOR
{
    [RequireComponent (typeof(BoxCollider))]
    [RequireComponent (typeof(tk2dUIItem))]
    public class DragObject : MonoBehaviour
    {
        public Slider slider;

        /// <summary>
        /// Called with the same fraction after every position update; cleared on destroy.
        /// </summary>
        public Action<float> OnUpdatePosition;

        /// <summary>
        /// startY is the local Y taken by InitDrag; the object is placed at startY + fraction *
        /// sizeY + yOffset.
        /// </summary>
        private float startY;
        private float yCorrection;
        private float yOffset;
        private float sizeY;

        private tk2dUIItem uiItem;

        private bool dragging;
        private bool inSlide;
        /// <summary>
        /// World units per second from the last dragged frame; the sign follows the drag direction.
        /// </summary>
        private float slideSpeed;
        
        private Vector3 lastDragPos;

        private void Awake()
        {
            Libs.Assert.IsAssigned(slider);
            
            uiItem = gameObject.GetComponent<tk2dUIItem>();
            Libs.Assert.IsAssigned(uiItem);
        }

        private void Update()
        {
            if (dragging)
            {
                Vector3 pos = GetCurrentCursorPosition();

                Vector2 delta = pos - lastDragPos;
                // With sizeY 400, a pointer move of 20 units upward gives dy 0.05 for the slider.
                float dy = delta.y / sizeY;

                slider.WannaMove(dy);

                // Only the last frame's speed is kept, so the slide after release reflects the
                // final movement of the drag.
                slideSpeed = delta.y / Time.deltaTime;

                lastDragPos = pos;
            }
        }

        private void LateUpdate()
        {
            if (dragging)
            {
                return;
            }

            // After release there are two phases: the first frame with a non-zero speed starts a
            // tween from that speed to 0 over 1 s without moving anything; the frames after it
            // move by slideSpeed * deltaTime / sizeY until the tween completes.
            if (inSlide && !Mathf.Approximately(slideSpeed, 0))
            {
                float dy = slideSpeed * Time.deltaTime / sizeY;
                slider.WannaMove(dy);
            }
            else if (!inSlide && !Mathf.Approximately(slideSpeed, 0))
            {
                inSlide = true;
    
                LeanTween.value(gameObject, x =>
                        {
                            slideSpeed = x;
                        }, slideSpeed, 0f, 1f).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
                            {
                                inSlide = false;
                                slideSpeed = 0;
                            });
            }
        }

        private void OnEnable()
        {
            slider.OnSlideMove += UpdatePosition;

            uiItem.OnDown += DragStart;
            uiItem.OnRelease += DragEnd;
        }

        private void OnDisable()
        {
            slider.OnSlideMove -= UpdatePosition;

            uiItem.OnDown -= DragStart;
            uiItem.OnRelease -= DragEnd;
        }

        private void DragStart()
        {
            dragging = true;

            lastDragPos = GetCurrentCursorPosition();

            inSlide = false;
            slideSpeed = 0;

            // Grabbing cancels every tween on this object, so a running slide stops at once.
            LeanTween.cancel(gameObject);
        }

        private void DragEnd()
        {
            dragging = false;
        }

        private Vector3 GetCurrentCursorPosition()
        {
            if (!dragging)
            {
                return Vector3.zero;
            }
            
            // Only the first touch is followed; with no touch, the mouse.
            return GetPosition(Input.touchCount > 0 ? (Vector3)Input.touches[0].position : Input.mousePosition);
        }

        private Vector3 GetPosition(Vector3 pos)
        {
            // The z passed is the distance from the camera to the object along z, so the point
            // lands in the object's plane.
            return Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, transform.position.z - Camera.main.transform.position.z));
        }

        private void UpdatePosition(float fraction)
        {
            // With startY -100, fraction 0.5, sizeY 400 and yOffset 0, the local Y becomes 100.
            float posY = startY + fraction * sizeY + yOffset;

            gameObject.SetLocalPositionY(posY);

            if (OnUpdatePosition != null)
            {
                OnUpdatePosition(fraction);
            }
        }

        public void SetSliderToPosition(float fraction)
        {
            slider.InitToPosition(fraction);
        }

        public float InitDrag(float correction, float yOff)
        {
            startY = transform.localPosition.y;
            yCorrection = correction;
            yOffset = yOff;

            // Returns the new sizeY, or 0 when there is no BoxCollider, in which case sizeY keeps
            // its old value.
            return InitDragCollider();
        }

        public void InitPositionToMax()
        {
            slider.InitPositionToMax();
        }

        private float InitDragCollider()
        {
            BoxCollider bc = gameObject.GetComponent<BoxCollider>();
            if (!bc)
            {
                return 0;
            }

            // The bounds start as a zero-size box at the object's position, so the object's own
            // origin always lies inside the fitted collider.
            Bounds b = new Bounds(transform.position, Vector3.zero);

            Renderer[] list = GetComponentsInChildren<Renderer>();
            foreach (Renderer r in list)
            {
                b.Encapsulate(r.bounds);
            }

            bc.size = new Vector3(b.size.x, b.size.y, bc.size.z);
            bc.center = new Vector3(b.center.x - transform.position.x, b.center.y - transform.position.y, bc.center.z);
        
            // A collider 600 high with a correction of 200 gives a sizeY of 400.
            sizeY = bc.size.y - yCorrection;
            
            return sizeY;
        }

        private void OnDestroy()
        {
            slider = null;

            OnUpdatePosition = null;
        }
    }
}
