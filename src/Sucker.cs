using System.Collections;
using UnityEngine;

namespace TELRELOR
{
    /// <summary>
    /// The sucker over a leaderboard row (or over the chips): Visible shows it; Run makes it suck for
    /// the second the chips fly, then hides it.
    /// </summary>
    public class Sucker : MonoBehaviour
    {
        public GameObject icon;

        private bool running;

        public bool Visible
        {
            get { return icon.activeSelf; }
            set { icon.SetActive(value); }
        }

        public bool Running
        {
            get { return running; }
        }

        void Awake()
        {
            Libs.Assert.IsAssigned(icon);
        }

        public void Run()
        {
            Visible = true;
            running = true;
            StopCoroutine("Sucking");
            StartCoroutine("Sucking");
        }

        private IEnumerator Sucking()
        {
            LeanTween.cancel(icon);
            icon.transform.localScale = Vector3.one;
            LeanTween.scale(icon, Vector3.one * 1.2f, 0.25f).setLoopPingPong();
            yield return new WaitForSeconds(1f);
            LeanTween.cancel(icon);
            icon.transform.localScale = Vector3.one;
            running = false;
            Visible = false;
        }
    }
}
