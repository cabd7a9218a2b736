using System;
using System.Collections;
using UnityEngine;
using Libs;

namespace TELRELOR
{
    /// <summary>
    /// The "you win" burst over a bonus game (the object tagged "winBonusEffect"): the win shows
    /// for the given time, then the callback runs.
    /// </summary>
    public class WinBonusEffect : MonoBehaviour
    {
        public GameObject effect;
        public tk2dTextMesh winText;

        void Awake()
        {
            Assert.IsAssigned(effect);
            Assert.IsAssigned(winText);
            effect.SetActive(false);
        }

        public void ShowYouWin(float time, string text, Action OnEnd)
        {
            StopAllCoroutines();
            StartCoroutine(ShowDelayed(time, text, OnEnd));
        }

        IEnumerator ShowDelayed(float time, string text, Action OnEnd)
        {
            winText.text = text;
            effect.SetActive(true);
            yield return new WaitForSeconds(time);
            effect.SetActive(false);
            if (OnEnd != null)
            {
                OnEnd();
            }
        }

        void OnDestroy()
        {
            effect = null;
            winText = null;
        }
    }
}
