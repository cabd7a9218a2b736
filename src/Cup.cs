using UnityEngine;
using Libs;
using TELRELOR;
using SolvoTix;
using tk2d;

namespace TELRELOR
{
    public partial class Cup : MonoBehaviourGM
    {
        /// <summary>
        /// Must be set in the prefab. Awake asserts it, and Click reads its state and tries.
        /// </summary>
        public BonusGameCleopatra bgc;
        public AudioSource CupMove
        {
            get { return cupMove; }
        }

        public itemType Type
        {
            get { return type; }
        }

        /// <summary>
        /// The cups sprite with effect.
        /// </summary>
        public GameObject CFX_EffectPrefab;
        /// <summary>
        /// The coins behind the cups.
        /// </summary>
        public tk2dSprite item;
        /// <summary>
        /// Cup sprite.
        /// </summary>
        public tk2dSprite cup;
        /// <summary>
        /// Platform sprite.
        /// </summary>
        public tk2dSprite reflection;
        /// <summary>
        /// Item coins sprite below the cup.
        /// </summary>
        public tk2dSprite item_reflection;
        /// <summary>
        /// Item coins sprite above the cup.
        /// </summary>
        public tk2dSprite shine;

        public string winSprite = "icon_win";
        public string loseSprite = "icon_lose";

        private tk2dUIItem uiItem;
        private bool revealed;
        private AudioSource cupMove;
        private itemType type;

        void Awake()
        {
            Assert.IsAssigned(item);
            Assert.IsAssigned(bgc);
            Assert.IsAssigned(CFX_EffectPrefab);
            Assert.IsAssigned(cup);

            Assert.IsAssigned(reflection);
            // The click target lives on the cup sprite's object, not on this one.
            uiItem = cup.gameObject.GetComponent<tk2dUIItem>();
            Assert.IsAssigned(uiItem);
            // Every cup starts as a win until RandomizeCups or SetItems change it.
            SetType(itemType.win);


            Assert.IsAssigned(item_reflection);
            Assert.IsAssigned(shine);
            cupMove = gameObject.GetComponent<AudioSource>();
            Assert.IsAssigned(cupMove);
        }

        void Start()
        {
            Enable();
            item_reflection.gameObject.Deactivate();
        }

        /// <summary>
        /// Keep Enable and Disable paired. A second Enable adds Click again, and one tap would then
        /// run it twice.
        /// </summary>
        void Enable()
        {
            uiItem.enabled = true;
            uiItem.OnClick += Click;
        }

        void Disable()
        {
            uiItem.enabled = false;
            uiItem.OnClick -= Click;
        }

        public void Click()
        {
            // Ignored unless tries remain and Shake has finished, since only Shake sets choosing.
            if (bgc.tryController.HasTries && bgc.GameState == gameState.choosing)
            {
                Reveal();
            }

        }

        /// <summary>
        /// Shows effect of the winning cup.
        /// </summary>
        void ShowCoinEffect()
        {
            // The shine hides on any reveal. The effect spawns only for a win cup while choosing
            // or waiting, so reveals during shuffles or ending show none.
            shine.gameObject.Deactivate();
            if (type == itemType.win)
            {
                if (bgc.GameState == gameState.choosing || bgc.GameState == gameState.waiting)
                {
                    // The copy is parented to the coin sprite at z -3 and turned 180 degrees about
                    // Y.
                    GameObject effect = Instantiate(CFX_EffectPrefab);
                    effect.transform.parent = item.gameObject.transform;
                    effect.transform.localPosition = new Vector3(0, 0, -3);
                    effect.transform.rotation = Quaternion.identity;
                    effect.transform.Rotate(0, 180, 0);
                    effect = null;
                }
            }
        }

        /// <summary>
        /// Lifts the cup off its item. A pick while choosing uses a try and settles the win;
        /// any other reveal only shows the item for a moment.
        /// </summary>
        public void Reveal()
        {
            revealed = true;
            item.SetAlpha(1);
            item.gameObject.transform.localScale = Vector3.one;
            cup.AnimateAlpha(1, 0, 0.3f, null);
            ShowCoinEffect();
            if (bgc.GameState == gameState.choosing)
            {
                bgc.PlayTapSound();
                bgc.tryController.UseTry();
                StartCoroutine(Pick());
            }
            else
            {
                LeanTween.delayedCall(0.6f, Hide);
            }
        }

        /// <summary>
        /// After the win is settled the cups shuffle again, or the game ends when no tries are
        /// left.
        /// </summary>
        System.Collections.IEnumerator Pick()
        {
            yield return StartCoroutine(bgc.GetWin(this));
            Hide();
            if (bgc.GameState == gameState.ending || !bgc.tryController.HasTries)
            {
                bgc.End();
            }
            else
            {
                bgc.StartCoroutine(bgc.Shake(0.2f));
            }
        }

        public void Hide()
        {
            if (!revealed)
            {
                return;
            }
            revealed = false;
            cup.AnimateAlpha(0, 1, 0.3f, null);
        }

        public void SetType(itemType t)
        {
            type = t;
            item.SetSprite(type == itemType.win ? winSprite : loseSprite);
        }

        public void SetSprite(string spriteName)
        {
            item.SetSprite(spriteName);
        }

        public void SetAlpha(float a)
        {
            cup.SetAlpha(a);
            item.SetAlpha(a);
            reflection.SetAlpha(a);
        }
    }
}
