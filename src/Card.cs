/*
 * Shows one playing card and holds the static helpers that pick random ranks and suits. SetSprite
 * stores a suit and a rank from 2 to 14, then sets the suit border and the red or black tint,
 * writes the rank text and picks the centre sprite. Ranks above 10 get a face sprite in place of
 * the suit symbol. GetValue packs suit and rank into one int as suit*1000+rank, and GetFromValue
 * splits it again. Disappear fades the card out and then destroys it; Awake must run first to
 * cache the sprite that the fade changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TELRELOR
{
    public class Card : MonoBehaviour
    {
        public tk2dSprite cardSprite;

        [SerializeField]
        private tk2dTextMesh topCardValue;
        [SerializeField]
        private tk2dTextMesh bottomCardValue;

        [SerializeField]
        private tk2dSprite border;

        private tk2dSprite sprite;

        /// <summary>
        /// Index is rank minus 2, so rank 2 maps to "2" and 14 maps to "A".
        /// </summary>
        private string[] cardIndexes = new string[] { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };

        public CardSign sign { get; private set; }
        /// <summary>
        /// Rank from 2 to 14, where 11 to 14 are the jack, queen, king and ace.
        /// </summary>
        public int value { get; private set; }
        public CardColor color { get; private set; }

        /// <summary>
        /// Suit and rank packed by GetValue; for example, suit index 2 with rank 12 gives 2012.
        /// </summary>
        public int CardValue
        {
            get
            {
                return GetValue(sign, value);
            }
        }

        #region Public
        /// <summary>
        /// 14 is the ace, the highest rank that GetRandomVal can return.
        /// </summary>
        public bool HasMaxValue()
        {
            return value == 14;
        }

        public bool HasMinValue()
        {
            return value == 2;
        }
        #endregion

        #region Unity
        /// <summary>
        /// Start only checks that the serialized references are set; Awake has already cached the
        /// sprite.
        /// </summary>
        private void Start()
        {
            Libs.Assert.IsAssigned(cardSprite);
            Libs.Assert.IsAssigned(topCardValue);
            Libs.Assert.IsAssigned(bottomCardValue);
            Libs.Assert.IsAssigned(border);
        }

        /// <summary>
        /// Caches the tk2dSprite on this object; SetAlpha fades it together with cardSprite.
        /// </summary>
        private void Awake()
        {
            sprite = gameObject.GetComponent<tk2dSprite>();

            Libs.Assert.IsAssigned(sprite);
        }
        #endregion

        /// <summary>
        /// Sets the suit first so that the border and tint are right before the text and symbol
        /// change. val must be 2 to 14; any other value indexes outside cardIndexes and throws.
        /// </summary>
        public void SetSprite(CardSign cs, int val)
        {
            sign = cs;
            value = val;

            color = GetColor(sign);

            string sprText = string.Empty;

            switch (sign)
            {
                case CardSign.spades:
                    sprText = "spadesSymbol";
                    border.SetSprite("spadesBorder");
                    ChangeCardColor(false);
                    break;
                case CardSign.clubs:
                    sprText = "clubsSymbol";
                    border.SetSprite("clubsBorder");
                    ChangeCardColor(false);
                    break;
                case CardSign.hearts:
                    sprText = "heartsSymbol";
                    border.SetSprite("heartsBorder");
                    ChangeCardColor(true);
                    break;
                case CardSign.diamonds:
                    sprText = "diamondsSymbol";
                    border.SetSprite("diamondsBorder");
                    ChangeCardColor(true);
                    break;
                default:
                    break;
            }

            topCardValue.text = cardIndexes[val - 2];
            bottomCardValue.text = cardIndexes[val - 2];

            // Face cards use their own sprite in place of the suit symbol, so 12 draws "queen"
            // while the corner text still reads "Q".
            if (val > 10)
            {
                switch (val)
                {
                    case 11:
                        sprText = "jack";
                        break;
                    case 12:
                        sprText = "queen";
                        break;
                    case 13:
                        sprText = "king";
                        break;
                    case 14:
                        sprText = "ace";
                        break;
                    default:
                        sprText = "diamondsSymbol";
                        break;
                }
            }

            cardSprite.SetSprite(sprText);
        }

        /// <summary>
        /// Clubs and spades are black, and hearts and diamonds are red; any other value falls back
        /// to black.
        /// </summary>
        public static CardColor GetColor(CardSign sgn)
        {
            var crClr = CardColor.black;
            switch (sgn)
            {
                case CardSign.clubs:
                case CardSign.spades:
                    crClr = CardColor.black;
                    break;
                case CardSign.hearts:
                case CardSign.diamonds:
                    crClr = CardColor.red;
                    break;
                default:
                    break;
            }

            return crClr;
        }

        #region static methods

        #region Random values

        /// <summary>
        /// Random.Range with int arguments excludes the maximum, so this returns 2 to 14.
        /// </summary>
        public static int GetRandomVal()
        {
            return UnityEngine.Random.Range(2, 15);
        }

        /// <summary>
        /// Returns a rank strictly above bottom, clamped at the ace: bottom 9 gives 10 to 14, and
        /// bottom 13 or 14 gives 14.
        /// </summary>
        public static int GetHigherRandomVal(int bottom)
        {
            bottom++;
            int start = bottom < 14 ? bottom : 14;

            return UnityEngine.Random.Range(start, 15);
        }

        /// <summary>
        /// Returns a rank strictly below top, because the upper bound is exclusive: top 9 gives 2
        /// to 8. For top at or below 2 the range is (2, 2), and Unity then returns 2.
        /// </summary>
        public static int GetLowerRandomVal(int top)
        {
            int end = top > 2 ? top : 2;

            return UnityEngine.Random.Range(2, end);
        }
        #endregion

        #region Random signs
        /// <summary>
        /// Casts an index from 0 to 3 straight to CardSign.
        /// </summary>
        public static CardSign GetRandomSign()
        {
            return (CardSign)UnityEngine.Random.Range(0, 4);
        }

        /// <summary>
        /// Builds the three suit indexes other than notWanted and picks one of them with
        /// RandomItem.
        /// </summary>
        public static CardSign GetRandomSign(CardSign notWanted)
        {
            List<int> vls = new List<int>();

            for (int i = 0; i < 4; i++)
            {
                if (i != (int)notWanted)
                {
                    vls.Add(i);
                }
            }

            return (CardSign)(vls.RandomItem());
        }

        /// <summary>
        /// Equal chance for either suit of the given colour; a colour outside the two cases returns
        /// clubs.
        /// </summary>
        public static CardSign GetRandomSign(CardColor color)
        {
            var crSg = CardSign.clubs;

            switch (color)
            {
                case CardColor.red:
                    crSg = UnityEngine.Random.value > 0.5f ? CardSign.hearts : CardSign.diamonds;
                    break;
                case CardColor.black:
                    crSg = UnityEngine.Random.value > 0.5f ? CardSign.spades : CardSign.clubs;
                    break;
                default:
                    break;
            }

            return crSg;
        }
        #endregion

        #region Common

        /// <summary>
        /// A random rank packed with a random suit of the given colour, in the same encoding as
        /// CardValue.
        /// </summary>
        public static int GetRandomCardValue(CardColor color)
        {
            int val = GetRandomVal();
            var sign = GetRandomSign(color);

            return GetValue(sign, val);
        }

        public static int GetValue(CardSign sgn, int vl)
        {
            return (int)sgn * 1000 + vl;
        }

        /// <summary>
        /// Reverses GetValue: 2012 gives a suit index of 2012/1000 = 2 and a rank of 2012%1000 =
        /// 12.
        /// </summary>
        public static void GetFromValue(int cardValue, out CardSign sgn, out int val)
        {
            sgn = (CardSign)(cardValue / 1000);
            val = cardValue % 1000;
        }

        #endregion

        #endregion

        /// <summary>
        /// Tweens alpha from 1 to 0 over 0.6 s and calls SetAlpha on each update. OnEnd travels as
        /// the completion parameter to OnDisappearEnd, which calls it before destroying the card.
        /// </summary>
        public void Disappear(Action OnEnd)
        {
            LeanTween
                .value(gameObject, SetAlpha, 1f, 0f, 0.6f)
                .setEase(LeanTweenType.easeInOutQuad)
                .setOnCompleteParam(OnEnd)
                .setOnComplete(OnDisappearEnd);
        }

        /// <summary>
        /// Only the card body and the centre symbol fade; the border and the rank texts keep their
        /// alpha.
        /// </summary>
        private void SetAlpha(float a)
        {
            sprite.SetAlpha(a);
            cardSprite.SetAlpha(a);
        }

        /// <summary>
        /// Runs the caller's callback first, while the card still exists, then destroys the
        /// GameObject.
        /// </summary>
        private void OnDisappearEnd(object OnEnd)
        {
            if (OnEnd != null)
            {
                Action act = OnEnd as Action;
                act.Invoke();
            }

            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            cardSprite = null;
            sprite = null;
        }

        /// <summary>
        /// Tints both rank texts, the centre symbol and the border the same colour.
        /// </summary>
        private void ChangeCardColor(bool red)
        {
            if (red)
            {
                topCardValue.SetColor(Color.red);
                bottomCardValue.SetColor(Color.red);
                cardSprite.color = Color.red;
                border.color = Color.red;
            }
            else
            {
                topCardValue.SetColor(Color.black);
                bottomCardValue.SetColor(Color.black);
                cardSprite.color = Color.black;
                border.color = Color.black;
            }
        }
    }
}
