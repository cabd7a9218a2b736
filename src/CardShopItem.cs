/*
 * Shows one daily boost card in the shop. SetBoostTypeAndInit stores the boost type, an index into
 * gm.myCasino.dailyBoostItems and a price, then InitDailyBoostItem copies keys, price, sprite and
 * boost type into that casino item, fills the card's sprite and name texts, sets up the progress
 * bar and activates the object. While the card is enabled, the info button hands the same casino
 * item to the shop info popup. Only the card with index 0 runs and stops the ping-pong tween on
 * the reflect material's _Distortion value.
 */
using UnityEngine;
using tk2d;

namespace TELRELOR
{
    public class CardShopItem : MonoBehaviourGM
    {
        /// <summary>
        /// Reference to info button 
        /// </summary>
        [Tooltip("Reference to info button"), SerializeField]
        [Space(10)]
        tk2dUIItem infoButton;

        /// <summary>
        /// Reference to card shop page.
        /// </summary>
        [Tooltip("Reference to card shop page"), SerializeField]
        CardsPage cardsShopPage;

        /// <summary>
        /// Reference to card progress bar.
        /// </summary>
        [Tooltip("Reference to card progress bar"), SerializeField]
        ProgressBarCards prrogressBar;

        /// <summary>
        /// Reference to boost sprite on card.
        /// </summary>
        [SerializeField, Tooltip("Reference to boost sprite on card")]
        tk2dSprite boostSprite;

        /// <summary>
        /// Reference to card/boost name.
        /// </summary>
        [SerializeField, Tooltip("Reference to card/boost name")]
        tk2dTextMesh boostName;

        /// <summary>
        /// Reference to card/boost shadow.
        /// </summary>
        [SerializeField, Tooltip("Reference to card/boost shadow")]
        tk2dTextMesh boostNameShadow;


        [SerializeField, Tooltip("Material originalnly"), Header("Materials + MeshRenderers")]
        Material originalMaterial;

        [SerializeField, Tooltip("Reference to reflect material - (ShinyReflect)")]
        Material reflectMaterial;

        [SerializeField, Tooltip("Boost icon renderer on which we will change material")]
        MeshRenderer boostSpriteRenderer;


        /// <summary>
        /// The daily boost entry at xmlIndex, filled by InitDailyBoostItem and passed to the info
        /// popup; it is null until SetBoostTypeAndInit runs and again after OnDestroy.
        /// </summary>
        MyCasino.CasinoItem casinoItem;

        BoostType boostTypeOfCard;

        /// <summary>
        /// Index into gm.myCasino.dailyBoostItems; it also picks the card that owns the reflect
        /// tween, and it stays 0 until SetBoostTypeAndInit sets it.
        /// </summary>
        int xmlIndex;

        /// <summary>
        /// Price handed to the casino item in InitDailyBoostItem, kept in the same ObscuredInt type
        /// it arrives in.
        /// </summary>
        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt actualPrice = 0;



        // Use this for initialization
        void Awake()
        {
            Libs.Assert.IsAssigned(cardsShopPage);

            Libs.Assert.IsAssigned(this.infoButton);
            Libs.Assert.IsAssigned(this.prrogressBar);
            Libs.Assert.IsAssigned(this.boostSprite);
            Libs.Assert.IsAssigned(this.boostName);
            Libs.Assert.IsAssigned(this.boostNameShadow);
            Libs.Assert.IsAssigned(originalMaterial);
            Libs.Assert.IsAssigned(reflectMaterial);

            Libs.Assert.IsAssigned(boostSpriteRenderer);
        }

        void OnEnable()
        {
            this.infoButton.OnClick += ShowCardInfo;
        }

        void OnDisable()
        {
            this.infoButton.OnClick -= ShowCardInfo;

            DisableReflectTween();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            DisableReflectTween();
            casinoItem = null;
        }

        /// <summary>
        /// The three fields must be set before InitDailyBoostItem, which reads all of them.
        /// </summary>
        public void SetBoostTypeAndInit(BoostType value, int itemIndex, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt price)
        {
            boostTypeOfCard = value;
            xmlIndex = itemIndex;
            actualPrice = price;
            InitDailyBoostItem();
        }

        void DisableReflectTween()
        {
            // Only the index-0 card cancels the tween and resets _Distortion to 0; disabling any
            // other card leaves the tween running.
            if (xmlIndex == 0)
            {
                LeanTween.cancel(boostSpriteRenderer.gameObject);
                SetReflectMaterialValue(0);
            }
        }

        void InitDailyBoostItem()
        {
            Boost boost = gm.boosts.items[boostTypeOfCard];
            casinoItem = gm.myCasino.dailyBoostItems[xmlIndex];
            // The cast throws InvalidCastException if the entry at xmlIndex is not a
            // CasinoDailyBoostItem.
            MyCasino.CasinoDailyBoostItem it = (MyCasino.CasinoDailyBoostItem)casinoItem;
            // Both keys get the same "Boosts." prefixed value built from the boost's name; the
            // name texts below are translated from Key.
            it.SetKey("Boosts." + Utils.UppercaseFirst(boost.Name));
            it.SetKey2("Boosts." + Utils.UppercaseFirst(boost.Name));
            it.SetPrice(actualPrice);
            it.SetSprite(boost.Sprite);
            it.SetBoostType((int)boostTypeOfCard);

            // The card art uses the boost's sprite name with an "L_" prefix, while the casino item
            // keeps the name without it.
            boostSprite.SetSprite("L_" + boost.Sprite);

            boostName.text = SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText(it.Key).ToUpper();
            boostName.ScaleToSize(270, 0.65f);

            boostNameShadow.text = SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText(it.Key).ToUpper();
            boostNameShadow.ScaleToSize(270, 0.65f);


            InitProgressShopBlock();

            // If the object was inactive, this triggers OnEnable, which subscribes the info
            // button.
            gameObject.SetActive(true);

            boostSpriteRenderer.material = reflectMaterial;
            // The existing tween is cancelled first, so calling SetBoostTypeAndInit again does not
            // stack a second 0 to 1 ping-pong (3 seconds each way) on the same object.
            if (xmlIndex == 0)
            {
                LeanTween.cancel(boostSpriteRenderer.gameObject);
                LeanTween.value(boostSpriteRenderer.gameObject, SetReflectMaterialValue, 0f, 1f, 3f).setLoopPingPong();
            }

            boost = null;

            it = null;
        }

        void SetReflectMaterialValue(float value)
        {
            reflectMaterial.SetFloat("_Distortion", value);
        }

        /// <summary>
        /// Picks one of three progress bar states: activated and below max level shows
        /// ActualLevelProgress against the next level's levelSize; activated at max hides the bar
        /// with a size of 0; not activated shows 0 of 2. An activated boost whose ActualLevel is
        /// above MaxUpgradeLevel matches neither branch and leaves the bar unchanged.
        /// </summary>
        void InitProgressShopBlock()
        {
            Boost boost = gm.boosts.items[boostTypeOfCard];

            //card is activated
            if (boost.ActivatedCard == true)
            {
                //boost is not max level
                if (boost.ActualLevel < boost.MaxUpgradeLevel)
                {
                    prrogressBar.gameObject.SetActive(true);
                    prrogressBar.Setvalues(
                        boost.ActualLevelProgress,
                        boost.GetBoostInfo(boost.ActualLevel + 1).levelSize,
                        false,
                        false,
                        false
                    );
                }
                else if (boost.ActualLevel == boost.MaxUpgradeLevel)
                {
                    //boost is MAXED OUT -> hide progress bar
                    prrogressBar.gameObject.SetActive(false);

                    prrogressBar.Setvalues(
                        boost.ActualLevelProgress,
                        0,
                        false,
                        false,
                        false
                    );
                }
            }
            else
            {
                //card is not activated
                prrogressBar.gameObject.SetActive(true);
                prrogressBar.Setvalues(
                    0,
                    2,
                    false,
                    false,
                    false
                );
            }

            boost = null;
        }

        private void ShowCardInfo()
        {
            // The popup gets the current casinoItem, which is null if the button is clicked before
            // SetBoostTypeAndInit.
            cardsShopPage.GetWindows().ShowPopUpShopInfo(casinoItem, Suitcase.Type.none);
        }
    }
}
