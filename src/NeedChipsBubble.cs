using UnityEngine;

namespace TELRELOR
{
    /// <summary>
    /// The bubble saying the chips do not cover the bet. It fades in and out with its
    /// AlphaHelper and is inactive while hidden.
    /// </summary>
    [RequireComponent(typeof(AlphaHelper))]
    public class NeedChipsBubble : MonoBehaviour
    {
        private AlphaHelper alphaHelper;

        void Awake()
        {
            alphaHelper = GetComponent<AlphaHelper>();
        }

        void Start()
        {
            if (!alphaHelper.Visible())
            {
                gameObject.SetActive(false);
            }
        }

        public void WannaShow()
        {
            alphaHelper.Show();
        }

        public void WannaHide()
        {
            if (gameObject.activeSelf)
            {
                alphaHelper.Hide();
            }
        }

        public void Hide(float time)
        {
            if (gameObject.activeSelf)
            {
                alphaHelper.Hide(time);
            }
        }

        void OnDestroy()
        {
            alphaHelper = null;
        }
    }
}
