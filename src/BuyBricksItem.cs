using SolvoTix;
using MyCasino;
using UnityEngine;
using tk2d;

namespace TELRELOR
{
    /// <summary>
    /// Shop tile for one brick pack. Its amount and price are read from the store once, in Awake,
    /// using itemID.
    /// </summary>
    public class BuyBricksItem : MonoBehaviourGM
    {
        /// <summary>
        /// Reference to the store holding the item
        /// with the id from the itemID serialized field.
        /// </summary> 
        Store store;

        /// <summary>
        /// Reference to tk2d ui element,
        /// representing actual store item.
        /// </summary>
        tk2dUIItem uiItem;

        /// <summary>
        /// ID of item we want that shop item to be.
        /// </summary>
        [SerializeField, Tooltip("Id of item we want that shop item to be")]
        [Space(10)]
        string itemID;

        /// <summary>
        /// Reference to icon representing curent Brick package.
        /// </summary>
        [Space(10), SerializeField, Tooltip("Reference to icon representing curent Brick package")]
        tk2dSprite icon;

        /// <summary>
        /// Text - number of bricks -EXAMPLE: 1000 bricks.
        /// </summary>
        [SerializeField, Tooltip("Text - number of bricks -EXAMPLE: 1000 bricks")]
        tk2dTextMesh valueText;

        /// <summary>
        /// Text on button -EXAMPLE: 20$.
        /// </summary>
        [SerializeField, Tooltip("Text on button -EXAMPLE: 20$")]
        tk2dTextMesh buttonText;

        /// <summary>
        /// Shadow for text on button -EXAMPLE: 20$.
        /// </summary>
        [SerializeField, Tooltip("Shadow for text on button -EXAMPLE: 20$")]
        tk2dTextMesh buttonTextShadow;


        [Header("Materials + MeshRenderers")]
        /// <summary>
        /// Material - original.
        /// </summary>
        [SerializeField, Tooltip("Material - original")]
        Material originalMaterial;

        /// <summary>
        /// Material - reflect - (ShinyReflectBricks)
        /// </summary>
        [SerializeField, Tooltip("Material - reflect - (ShinyReflectBricks)")]
        Material reflectMaterial;

        /// <summary>
        /// Renderer on which we wil change material to reflect one
        /// </summary>
        [SerializeField, Tooltip("Renderer on which we wil change material to reflect one")]
        MeshRenderer bricksIconRenderer;

        /// <summary>
        /// Reflect need to tween only from one item... cause it is shared material
        /// - it will tween on item with index = 0
        /// </summary>
        [SerializeField, Tooltip("Reflect need to tween only from one item... cause it is shared material - it will tween on item with index = 0")]
        int localIndex;


        /// <summary>
        /// Use this for initialization.
        /// </summary>
        public void Awake()
        {
            this.store = CSingleton<Store>.Instance;

            Libs.Assert.IsAssigned(this.icon);
            Libs.Assert.IsAssigned(this.valueText);
            Libs.Assert.IsAssigned(this.buttonText);
            Libs.Assert.IsAssigned(this.buttonTextShadow);

            Libs.Assert.IsAssigned(originalMaterial);
            Libs.Assert.IsAssigned(reflectMaterial);
            Libs.Assert.IsAssigned(bricksIconRenderer);

            // The tk2dUIItem must sit on this same GameObject, because OnEnable subscribes to it.
            this.uiItem = gameObject.GetComponent<tk2dUIItem>();

            // itemID must name an item the store holds; the returned item is used without a null
            // check.
            this.FillItem();

        }

        /// <summary>
        /// Subscribe actions to the ui item.
        /// </summary>
        public void OnEnable()
        {
            this.uiItem.OnClick += BuyItem;

            // Every tile shows the shared reflect material, but only the tile with localIndex 0
            // animates it.
            bricksIconRenderer.material = reflectMaterial;

            if (localIndex == 0)
            {
                // Cancel first so re-enabling does not stack a second loop on the same object.
                LeanTween.cancel(bricksIconRenderer.gameObject);
                // Distortion ping-pongs between 0 and 1, four seconds each way.
                LeanTween.value(bricksIconRenderer.gameObject, SetReflectMaterialValue, 0f, 1f, 4f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
            }
        }

        /// <summary>
        /// Unsubscribe actions from the ui item.
        /// </summary>
        public void OnDisable()
        {
            this.uiItem.OnClick -= BuyItem;
            DisableReflectTween();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            this.uiItem = null;
            this.store = null;
        }

        void DisableReflectTween()
        {
            if (localIndex == 0)
            {
                LeanTween.cancel(bricksIconRenderer.gameObject);
                // Resets the shared material so other tiles are not left mid-shine.
                SetReflectMaterialValue(0);
            }
        }

        void SetReflectMaterialValue(float value)
        {
            reflectMaterial.SetFloat("_Distortion", value);
        }

        void FillItem()
        {
            StoreItemInfo item = this.store.GetItemByID(this.itemID);

            int value = item.Total(1f);
            this.valueText.text = Utils.GetNumber(value);

            this.buttonText.text = item.priceText;
            // The price and its shadow get the same text and sizing so they stay aligned.
            this.buttonText.ScaleToSize(270f, 1f);

            this.buttonTextShadow.text = item.priceText;
            this.buttonTextShadow.ScaleToSize(270f, 1f);

            item = null;
        }

        void BuyItem()
        {
            if (CScriptableSingleton<ConfigDebug>.Instance.debugMode)
            {
                Debug.Log("#### StoreItem wanna buy: " + this.itemID);
            }

            CSingleton<ShopEvents>.Instance.BuyItem(this.itemID);
        }
    }
}
