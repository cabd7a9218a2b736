/*
 * One suitcase tile in the shop. SuitcasePage gives it an index, which picks its casino item from
 * gm.myCasino.suitcaseItems and sets up its shine. Clicking the info button opens the info popup
 * for that item and the serialized suitcase type. Only index 0 animates the reflect material, and
 * only index 0 stops it.
 */
using UnityEngine;

namespace TELRELOR
{
    public class SuitcaseShopItem : MonoBehaviourGM
    {
        #region References
        [SerializeField, Tooltip("Reference to info button"), Space(10)]
        tk2d.tk2dUIItem infoButton;
        [SerializeField, Tooltip("Chose type of suitcase for this item")]
        Suitcase.Type suitcaseType;
        [SerializeField, Tooltip("Reference to suitcases shop page")]
        SuitcasePage suitcaseShopPage;

        MyCasino.CasinoItem casinoItem;
        /// <summary>
        /// Based on XML Index determine what strings and functionality will call...
        /// </summary>
        [SerializeField]
        int xmlIndex;

        [Header("Materials + MeshRenderers"), SerializeField, Tooltip("Material original")]
        Material originalMaterial;
        [Tooltip("Reference to reflect material - (ShinyReflectSuitcases)"), SerializeField]
        Material reflectMaterial;
        [Tooltip("Suitcase icon renderer on which we will change material"), SerializeField]
        MeshRenderer suitcaseSpriteRenderer;
        #endregion

        void Awake()
        {
            Libs.Assert.IsAssigned(suitcaseShopPage);
            Libs.Assert.IsAssigned(infoButton);

            Libs.Assert.IsAssigned(originalMaterial);
            Libs.Assert.IsAssigned(reflectMaterial);
            Libs.Assert.IsAssigned(suitcaseSpriteRenderer);
        }

        void OnEnable()
        {
            // The click handler exists only while the tile is enabled.
            infoButton.OnClick += ShowSuitcaseInfo;
        }

        void OnDisable()
        {
            infoButton.OnClick -= ShowSuitcaseInfo;
            DisableReflectTween();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            DisableReflectTween();
            casinoItem = null;
        }

        public void SetItemIndexAndInit(int value)
        {
            // The index must lie within the suitcaseItems list that SetItemValues reads.
            xmlIndex = value;
            SetItemValues(xmlIndex);

            // Every tile gets the reflect material, but only index 0 animates it.
            suitcaseSpriteRenderer.material = reflectMaterial;
            if (xmlIndex == 0)//Only for gold boost
            {
                // Cancelling first keeps repeated calls from stacking tweens. The value ping-pongs
                // from 0 to 1 over 4 seconds with sine easing.
                LeanTween.cancel(suitcaseSpriteRenderer.gameObject);
                LeanTween.value(suitcaseSpriteRenderer.gameObject, SetReflectMaterialValue, 0, 1, 4.0f)
                    .setEase(LeanTweenType.easeInOutSine)
                    .setLoopPingPong();
            }
        }

        void DisableReflectTween()
        {
            if (xmlIndex == 0)
            {
                // Stops the tween and resets _Distortion to 0, only for the tile that started it.
                LeanTween.cancel(suitcaseSpriteRenderer.gameObject);
                SetReflectMaterialValue(0);
            }
        }

        /// <summary>
        /// Value is normalized here - <0,1> - distorion scale - works like a f*** when you start high above 0.1!
        /// </summary>
        /// <param name="value"></param>
        void SetReflectMaterialValue(float value)
        {
            reflectMaterial.SetFloat("_Distortion", value);
        }

        void SetItemValues(int index)
        {
            casinoItem = gm.myCasino.suitcaseItems[index];
        }

        void ShowSuitcaseInfo()
        {
            // casinoItem stays null until SetItemIndexAndInit has run.
            suitcaseShopPage.GetWindows().ShowPopUpShopInfo(casinoItem, suitcaseType);
        }
    }
}
