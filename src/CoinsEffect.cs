/*
 * Flies a pool of coin sprites from a start point to an end point over a given time and then
 * reports the amount. Each coin goes up to a point 100 units above the midpoint and then down to
 * the end, and is hidden when it lands. Show also writes the signed amount into an optional text
 * and plays an optional sound. After the full time it calls back with the amount and, when asked,
 * destroys its own GameObject. The six-argument Show stores the endpoint objects and the destroy
 * flag, then hands off to the three-argument Show. Awake must run first, because it adds the
 * AudioSource and picks the coin sprites.
 */
using UnityEngine;
using SWS;
using System.Collections.Generic;
using Libs;

namespace TELRELOR {
    public partial class CoinsEffect : MonoBehaviour {
        /// <summary>
        /// When this is non-empty, Awake makes sure an AudioSource exists and Show plays this name
        /// on it; when empty, no audio is touched.
        /// </summary>
        public string soundName;

        /// <summary>
        /// Picks whether Show reads the endpoints from the transforms of startObject and endObject
        /// or from the startPosition and endPosition vectors.
        /// </summary>
        public enum EffectMode
        {
            objects,
            positions
        }

        [Space(10)]
        public EffectMode effectMode = EffectMode.objects;
        public bool setSpriteToMode = true;
        public GameObject startObject;
        public GameObject endObject;
        public Vector3 startPosition = Vector3.zero;
        public Vector3 endPosition = Vector3.zero;
        /// <summary>
        /// A negative value flies every coin in the list; otherwise it is capped at the list size.
        /// For example, 3 with five coins flies three and hides two.
        /// </summary>
        public int numCoins = -1;
        /// <summary>
        /// Replaces the z of both endpoints, so the coins fly in a single depth plane.
        /// </summary>
        public float wantedZ;

        public List<tk2d.tk2dSprite> coins = new List<tk2d.tk2dSprite>();
        public tk2d.tk2dTextMesh coinsText;

        /// <summary>
        /// Only the six-argument Show sets this, and the delayed end call reads it, so a call to
        /// the shorter Show keeps whatever value was set last.
        /// </summary>
        private bool wannaDestroyOnEnd;

        #region Unity
        /// <summary>
        /// The AudioSource is set up once here, not looping and not playing on awake, so it sounds
        /// only when Show plays the name.
        /// </summary>
        void Awake() {
            if (!string.IsNullOrEmpty(soundName)) {
                if (GetComponent<AudioSource>() == null) {
                    gameObject.AddComponent<AudioSource>();
                }

                GetComponent<AudioSource>().loop = false;
                GetComponent<AudioSource>().playOnAwake = false;
            }


            // When the dailyBonusLoadBonusGame flag is set, every coin gets one sprite name;
            // otherwise every coin gets the other.
            if (setSpriteToMode) {
                foreach (var item in coins) {
                    if (GameManagerStatics.dailyBonusLoadBonusGame) {
                        item.SetSprite("Dolar_Icon_03");
                    } else {
                        item.SetSprite("smallCoin");
                    }
                }
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Midpoint of the two points plus the offsets. For example, st (0,0) and end (200,0) with
        /// addY 100 give (100,100).
        /// </summary>
        private Vector3 GetMiddlePoint(Vector3 st, Vector3 end, float addX, float addY) {
            Vector3 v = (st + end) * 0.5f;
            v.x += addX;
            v.y += addY;
            return v;
        }
        #endregion

        #region Public
        /// <summary>
        /// Passes each coin, with the name and scale, to Utils.SetSpriteIfExists.
        /// </summary>
        public void SetCoinsSprite(string sprName, float scale) {
            foreach (var item in coins) {
                Utils.SetSpriteIfExists(item, sprName, scale);
            }
        }

        /// <summary>
        /// Stores the objects and the destroy flag before delegating, so this overload uses the
        /// object endpoints only when effectMode is objects.
        /// </summary>
        public void Show(int howMany, GameObject startObject, GameObject endObject, System.Action<int> OnEnd, float time, bool destroyOnEnd = false) {
            this.startObject = startObject;
            this.endObject = endObject;
            this.wannaDestroyOnEnd = destroyOnEnd;
            Show(howMany, OnEnd, time);
        }
        /// <summary>
        /// The coins fly from the start to the end over time by a point raised above the middle,
        /// the text shows the amount, and OnEnd gets it when they land.
        /// </summary>
        public void Show(int howMany, System.Action<int> OnEnd, float time) {
            // In objects mode both startObject and endObject must be assigned before this is
            // called.
            Vector3 st = effectMode == EffectMode.objects ? startObject.transform.position : startPosition;
            Vector3 end = effectMode == EffectMode.objects ? endObject.transform.position : endPosition;
            st.z = wantedZ;
            end.z = wantedZ;
            Vector3 middle = GetMiddlePoint(st, end, 0f, 100f);
            int count = numCoins < 0 ? coins.Count : Mathf.Min(numCoins, coins.Count);

            for (int i = 0; i < coins.Count; i++) {
                GameObject coin = coins[i].gameObject;
                // Any tween still running on a coin is cancelled, so a second Show restarts every
                // coin from the start point.
                LeanTween.cancel(coin);
                coin.SetActive(i < count);
                if (i >= count) {
                    continue;
                }
                coin.transform.position = st;
                // Each half takes time*0.5: the rise eases out and the fall eases in, so the full
                // flight takes exactly time.
                LeanTween.move(coin, middle, time * 0.5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {
                    LeanTween.move(coin, end, time * 0.5f).setEase(LeanTweenType.easeInQuad).setOnComplete(() => coin.SetActive(false));
                });
            }

            // The text is optional and shows the amount with its sign.
            if (coinsText) {
                coinsText.text = Utils.GetNumberWithSign(howMany);
            }
            if (!string.IsNullOrEmpty(soundName)) {
                GetComponent<AudioSource>().PlayWithVolumeCheck(soundName);
            }

            // The end call is a separate timer set to the full flight time, so it still fires when
            // no coin flies, for example when numCoins is 0.
            LeanTween.delayedCall(time, () => {
                if (OnEnd != null) {
                    OnEnd(howMany);
                }
                if (wannaDestroyOnEnd) {
                    Destroy(gameObject);
                }
            });
        }
        #endregion


        /// <summary>
        /// Drops the references this component holds; the coin list is emptied and then set to
        /// null.
        /// </summary>
        void OnDestroy() {
            startObject = null;
            endObject = null;
            coins.ClearItems();
            coins = null;
            coinsText = null;
        }
    }
}
