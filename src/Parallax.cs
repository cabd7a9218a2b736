/*
 * Moves every child of this object along with the followed transform, scaled by speedCoefficient,
 * and wraps a row of three tiles so the strip never runs out. LateUpdate measures the change in
 * the target's x, shifts the children, then sends an end tile that has left the ±720 band past the
 * opposite end and rotates the transforms list to match.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TELRELOR
{
    public class Parallax : MonoBehaviour
    {
        [Space(10)]
        public Transform followTransform;

        [Space(10)]
        public List<Transform> transforms = new List<Transform>();
        public float speedCoefficient = 0.5f;

        [Space(10)]
        public float transformRendererOffset = 50;

        [Space(10)]
        public float wantedSpriteSize;

        //--- privates ---
        private float followLastX;
        private float spriteSize;

        private Renderer firsRenderer;
        private Renderer lastRenderer;

        private void Awake()
        {
            Libs.Assert.IsAssigned(followTransform);
        }

        private void Start()
        {
            followLastX = followTransform.position.x;

            RefreshRenderers();

            // Tile width used when wrapping: wantedSpriteSize when it is positive, otherwise the
            // first renderer's width.
            spriteSize = wantedSpriteSize > 0 ? wantedSpriteSize : firsRenderer.bounds.size.x;
        }

        private void LateUpdate()
        {
            float speed = 0.0f;
            if (Time.deltaTime > 0)
            {
                // Velocity times deltaTime, so translate equals (lastX - currentX) *
                // speedCoefficient. Example: the target moves +10 with coefficient 0.5, giving -5,
                // and Translate(left * -5) shifts each child 5 to the right along its own axis.
                // With zero deltaTime nothing moves and lastX is kept.
                speed = ((followLastX - followTransform.position.x) / Time.deltaTime) * speedCoefficient;
                followLastX = followTransform.position.x;
            }

            float translate = speed * Time.deltaTime;

            foreach (Transform tr in transform)
            {
                tr.Translate(Vector3.left * (translate));
            }

            // A leftmost tile lying wholly beyond -720 minus the offset is placed spriteSize right
            // of the rightmost, and the list keeps left-to-right order. This needs at least three
            // entries.
            if (firsRenderer.bounds.max.x < -720f - transformRendererOffset)
            {
                Transform move = transforms[0];
                Vector3 pos = move.position;
                pos.x = transforms[2].position.x + spriteSize;
                move.position = pos;

                transforms[0] = transforms[1];
                transforms[1] = transforms[2];
                transforms[2] = move;

                RefreshRenderers();
            }

            if (lastRenderer.bounds.min.x > 720f + transformRendererOffset)
            {
                Transform move = transforms[2];
                Vector3 pos = move.position;
                pos.x = transforms[0].position.x - spriteSize;
                move.position = pos;

                transforms[2] = transforms[1];
                transforms[1] = transforms[0];
                transforms[0] = move;

                RefreshRenderers();
            }
        }

        private void RefreshRenderers()
        {
            firsRenderer = transforms[0].GetComponent<Renderer>();
            lastRenderer = transforms[2].GetComponent<Renderer>();
        }

        private void OnDestroy()
        {
            firsRenderer = null;
            lastRenderer = null;
        }
    }
}
