using System;
using System.Collections;
using UnityEngine;
using SolvoTix;
using tk2d;

namespace TELRELOR
{
    /// <summary>
    /// One row of the tournament's leaderboard: rank, name and points of a player, the ice when the
    /// player is frozen, the sucker, and for a few seconds a bubble with the player's smiley or with
    /// the boost the player sent.
    /// </summary>
    public class TournamentPlayer : MonoBehaviourGM
    {
        [Space(10)]
        public tk2dSprite background;
        public tk2dTextMesh positionText;
        public tk2dTextMesh nameText;
        public tk2dTextMesh scoreText;
        public GameObject frozen;

        [Space(10)]
        public AlphaHelper smileBubble;
        public tk2dSprite smileSprite;
        public AlphaHelper boostBubble;
        public tk2dSprite boostSprite;

        [Space(10)]
        public Sucker sucker;
        public CoinsEffect chipsEffectWin;
        public CoinsEffect chipsEffectLose;

        private const float bubbleSeconds = 3f;

        private BoostsCombination appliedBoosts = new BoostsCombination();
        private BoostsCombination boostsShown = new BoostsCombination();
        private int points;
        private int position;
        private bool active = true;

        public string UserId { get; private set; }

        /// <summary>
        /// The smiley in the bubble as its id + 1; 0 when no smiley shows.
        /// </summary>
        public int SmileysShown { get; private set; }

        /// <summary>
        /// The boosts in the bubble; nothing on when no boost shows.
        /// </summary>
        public BoostsCombination BoostsShown
        {
            get { return boostsShown; }
        }

        void Awake()
        {
            Libs.Assert.IsAssigned(background);
            Libs.Assert.IsAssigned(positionText);
            Libs.Assert.IsAssigned(nameText);
            Libs.Assert.IsAssigned(scoreText);
            Libs.Assert.IsAssigned(frozen);
            Libs.Assert.IsAssigned(smileBubble);
            Libs.Assert.IsAssigned(smileSprite);
            Libs.Assert.IsAssigned(boostBubble);
            Libs.Assert.IsAssigned(boostSprite);
            Libs.Assert.IsAssigned(sucker);
            Libs.Assert.IsAssigned(chipsEffectWin);
            Libs.Assert.IsAssigned(chipsEffectLose);

            frozen.SetActive(false);
            smileBubble.gameObject.SetActive(false);
            boostBubble.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the player at the rank; a smiley (id + 1) or boosts that another row showed for
        /// this player go on showing here.
        /// </summary>
        public void Refresh(XMLResultTournamentUserInfo info, int pos, int smileyShown, BoostsCombination boostsShown, bool suckerVisible = false)
        {
            UserId = info.UserId;
            points = info.Points;
            position = pos;
            active = info.Active;

            positionText.text = pos.ToString();
            nameText.text = string.IsNullOrEmpty(info.Name) ? CSingleton<CTranslation>.Instance.GetText("Base.Me") : (string)info.Name;
            scoreText.text = Utils.GetNumber(points);
            sucker.Visible = suckerVisible;
            SetAppliedBoost(info.AppliedBoosts);

            if (smileyShown > 0)
            {
                ShowSmile(smileyShown - 1);
            }
            if (boostsShown != null)
            {
                RefreshBoostBubble(boostsShown);
            }
        }

        public void SetAppliedBoost(BoostsCombination boosts)
        {
            appliedBoosts = new BoostsCombination();
            appliedBoosts.Set(boosts);
            frozen.SetActive(appliedBoosts.IsBoostOn(BoostType.freeze));
            RefreshBGSprite();
        }

        public void RefreshBGSprite()
        {
            if (appliedBoosts.IsBoostOn(BoostType.freeze))
            {
                background.SetSprite("Tournament_Player_Frozen");
            }
            else if (UserId == gm.UserId)
            {
                background.SetSprite("Tournament_Player_Me");
            }
            else
            {
                background.SetSprite(active ? "Tournament_Player" : "Tournament_Player_Inactive");
            }
        }

        public void ShowSmile(int smileyId)
        {
            SmileysShown = smileyId + 1;
            smileSprite.SetSprite("Smiley_" + smileyId);
            smileBubble.Show(null, 0.2f);
            StopCoroutine("HideSmileLater");
            StartCoroutine("HideSmileLater");
        }

        /// <summary>
        /// Shows the first boost that is on; null or nothing on hides the bubble.
        /// </summary>
        public void RefreshBoostBubble(BoostsCombination boosts)
        {
            StopCoroutine("HideBoostLater");
            boostsShown = new BoostsCombination();
            if (boosts == null || !boosts.AnythingOn())
            {
                boostBubble.gameObject.SetActive(false);
                return;
            }

            boostsShown.Set(boosts);
            foreach (BoostType bt in Enum.GetValues(typeof(BoostType)))
            {
                if (boosts.IsBoostOn(bt))
                {
                    boostSprite.SetSprite("L_" + gm.boosts[bt].Sprite);
                    break;
                }
            }
            boostBubble.Show(null, 0.2f);
            StartCoroutine("HideBoostLater");
        }

        /// <summary>
        /// Hides both bubbles at once. BoostsShown gets a new, empty combination, so one that another
        /// row took over keeps its boosts.
        /// </summary>
        public void HideBubble()
        {
            StopCoroutine("HideSmileLater");
            StopCoroutine("HideBoostLater");
            SmileysShown = 0;
            boostsShown = new BoostsCombination();
            smileBubble.gameObject.SetActive(false);
            boostBubble.gameObject.SetActive(false);
        }

        private IEnumerator HideSmileLater()
        {
            yield return new WaitForSeconds(bubbleSeconds);
            SmileysShown = 0;
            smileBubble.Hide();
        }

        private IEnumerator HideBoostLater()
        {
            yield return new WaitForSeconds(bubbleSeconds);
            boostsShown = new BoostsCombination();
            boostBubble.Hide();
        }

        public int GetScoreOfPlayer()
        {
            return points;
        }

        /// <summary>
        /// The tutorial's rows are in the order of the standing, so the rank is the row's place + 1.
        /// </summary>
        public int GetTutorialPlayerPositionInMatch()
        {
            return position;
        }

        public Vector2 GetTutorialPlayerItemPosition()
        {
            return transform.position;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            appliedBoosts = null;
            boostsShown = null;
        }
    }
}
