/*
 * Gives derived behaviours a gm property that fetches the GameManager singleton on first use and
 * keeps it.
 */
using UnityEngine;
using SolvoTix;

namespace TELRELOR
{
    /// <summary>
    /// MonoBehaviour with the game manager at hand as gm.
    /// </summary>
    public class MonoBehaviourGM : MonoBehaviour
    {
        private GameManager gameManager;

        protected GameManager gm
        {
            get
            {
                if (gameManager == null)
                {
                    gameManager = CSingleton<GameManager>.Instance;
                }
                return gameManager;
            }
        }

        public virtual void OnDestroy()
        {
            // After this, a later gm read fetches the singleton again.
            gameManager = null;
        }
    }
}
