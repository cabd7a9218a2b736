using UnityEngine;
using SolvoTix;
using tk2d;

namespace TELRELOR
{
    /// <summary>
    /// One card on the my cards page: the boost's picture, name and level, and its progress toward
    /// the next level. A click opens the card's details.
    /// </summary>
    public class BoostInfo : MonoBehaviourGM
    {
        [Space(10)]
        public tk2dUIItem infoButton;
        public tk2dSprite boostSprite;
        public tk2dTextMesh boostName;
        public tk2dTextMesh levelText;
        public ProgressBarCards progressBar;
        [Tooltip("Shown over a card the player does not have yet")]
        public GameObject notActivated;

        private BoostType boostType;

        void Awake()
        {
            Libs.Assert.IsAssigned(infoButton);
            Libs.Assert.IsAssigned(boostSprite);
            Libs.Assert.IsAssigned(boostName);
            Libs.Assert.IsAssigned(levelText);
            Libs.Assert.IsAssigned(progressBar);
            Libs.Assert.IsAssigned(notActivated);
        }

        void OnEnable()
        {
            infoButton.OnClick += ShowCardInfo;
        }

        void OnDisable()
        {
            infoButton.OnClick -= ShowCardInfo;
        }

        /// <summary>
        /// index is the card's place on its page, 0 to 5; the card looks the same at every place.
        /// </summary>
        public void SetBoost(BoostType bt, int index)
        {
            boostType = bt;
            Boost boost = gm.boosts[bt];

            boostSprite.SetSprite("L_" + boost.Sprite);
            boostName.text = CSingleton<CTranslation>.Instance.GetText("Boosts." + Utils.UppercaseFirst(boost.Name)).ToUpper();
            levelText.text = CSingleton<CTranslation>.Instance.GetText("Base.Level", boost.ActivatedCard ? (int)boost.ActualLevel : 0);
            notActivated.SetActive(!boost.ActivatedCard);

            // Not activated: 0 of 2 cards, as in the shop; at the top level the bar is hidden.
            if (!boost.ActivatedCard)
            {
                progressBar.gameObject.SetActive(true);
                progressBar.Setvalues(0, 2);
            }
            else if (boost.ActualLevel < boost.MaxUpgradeLevel)
            {
                progressBar.gameObject.SetActive(true);
                progressBar.Setvalues(boost.ActualLevelProgress, boost.GetBoostInfo(boost.ActualLevel + 1).levelSize, false, true);
            }
            else
            {
                progressBar.gameObject.SetActive(false);
            }
        }

        private void ShowCardInfo()
        {
            Utils.GetComponentByObjectTag<Windows>("windows").ShowCardInfo(boostType);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            infoButton = null;
        }
    }
}
