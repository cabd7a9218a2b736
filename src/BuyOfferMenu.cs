using UnityEngine;
using tk2d;

namespace TELRELOR
{
    /// <summary>
    /// The lobby's offer to buy bricks. It is shown by its alpha: at 0 it is hidden, and its
    /// button opens the buy bricks window.
    /// </summary>
    [RequireComponent(typeof(AlphaHelper))]
    public class BuyOfferMenu : MonoBehaviourGM
    {
        [Space(10)]
        public Windows windows;
        public tk2dUIItem buyButton;

        void Awake()
        {
            Libs.Assert.IsAssigned(windows);
            Libs.Assert.IsAssigned(buyButton);
        }

        void OnEnable()
        {
            buyButton.OnClick += Buy;
        }

        void OnDisable()
        {
            buyButton.OnClick -= Buy;
        }

        public void SetAlpha(float alpha)
        {
            GetComponent<AlphaHelper>().SetAlpha(alpha);
            buyButton.enabled = alpha > 0f;
        }

        private void Buy()
        {
            windows.ShowBuyBrickWindow(null);
        }
    }
}
