using UnityEngine;

namespace TELRELOR
{
    /// <summary>
    /// The snowball that flies from the freezing player's row to the frozen one's; TournamentGame
    /// moves it.
    /// </summary>
    public class BoostFreezeBall : MonoBehaviour
    {
        void Awake()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Faces right when toRight, else left.
        /// </summary>
        public void Show(bool toRight)
        {
            Vector3 scale = transform.localScale;
            scale.x = toRight ? Mathf.Abs(scale.x) : -Mathf.Abs(scale.x);
            transform.localScale = scale;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
