using System.Collections;
using UnityEngine;

namespace TELRELOR
{
    /// <summary>
    /// The ice over the frozen player's machine. While it lasts the freeze is on in TournamentGame, so
    /// the spin (WannaDisableSpinButton), the boosts and the bonus game wait; then it ends the freeze.
    /// </summary>
    public class BoostFreezeEffect : MonoBehaviour
    {
        public TournamentGame tournamentGame;
        public AlphaHelper ice;

        private float remaining;
        private bool running;

        void Awake()
        {
            Libs.Assert.IsAssigned(tournamentGame);
            Libs.Assert.IsAssigned(ice);
        }

        /// <summary>
        /// A freeze that comes while one lasts makes it last the longer of the two.
        /// </summary>
        public void Apply(float seconds)
        {
            remaining = Mathf.Max(remaining, seconds);
            if (running)
            {
                return;
            }
            running = true;
            ice.Show(null, 0.3f);
            StartCoroutine(Freeze());
        }

        private IEnumerator Freeze()
        {
            while (remaining > 0f)
            {
                yield return null;
                remaining -= Time.deltaTime;
            }
            remaining = 0f;
            running = false;
            ice.Hide(0.3f);
            tournamentGame.StopBoost(BoostType.freeze);
        }
    }
}
