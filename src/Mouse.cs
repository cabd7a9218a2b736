/*
 * Walks the object back and forth along local X between two fixed positions using LeanTween.
 * Enabling puts it at the left position and schedules the first leg after a random 3–5 second
 * delay. When a move finishes, it calls the other handler, which flips the horizontal scale to
 * face the new direction and starts the next move after another random delay. Disabling or
 * destroying cancels all tweens on the object.
 */
using Libs;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TELRELOR
{
    public class Mouse : MonoBehaviour
    {

        /// <summary>
        /// Set in OnDestroy so that any callback arriving later returns at once.
        /// </summary>
        private bool destoryed = false;
        private float positionXLeft = -745;
        private float positionXRight = 425;
        private Vector3 leftToRightScale = new Vector3(1, 1, 1);
        private Vector3 rightToLeftScale = new Vector3(-1, 1, 1);

        private float delayMin = 3;
        private float delayMax = 5;
        private float durationMin = 1;
        private float durationMax = 2;

        void OnEnable()
        {
            gameObject.SetLocalPositionX(positionXLeft);
            LeanTween.delayedCall(gameObject, UnityEngine.Random.Range(delayMin, delayMax), o => OnLeftPosition());
        }

        void OnDisable()
        {
            LeanTween.cancel(gameObject);
        }

        private void OnLeftPosition()
        {
            if (destoryed || !gameObject.activeSelf)
                return;

            transform.localScale = leftToRightScale;
            // Each leg pauses 3–5 seconds, moves for 1–2 seconds, then hands over to
            // OnRightPosition, which keeps the loop going.
            LeanTween.moveLocalX(gameObject, positionXRight, UnityEngine.Random.Range(durationMin, durationMax)).setDelay(UnityEngine.Random.Range(delayMin, delayMax)).setOnComplete(OnRightPosition);
        }

        private void OnRightPosition()
        {
            if (destoryed || !gameObject.activeSelf)
                return;

            transform.localScale = rightToLeftScale;
            LeanTween.moveLocalX(gameObject, positionXLeft, UnityEngine.Random.Range(durationMin, durationMax)).setDelay(UnityEngine.Random.Range(delayMin, delayMax)).setOnComplete(OnLeftPosition);
        }

        void OnDestroy()
        {
            destoryed = true;
            LeanTween.cancel(gameObject);
        }
    }
}
