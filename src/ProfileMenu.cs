/*
 * Profile panel showing medal counts, the rank with its change against a daily baseline, and the
 * next level's rewards. OnEnable fills the medals from local data, shows a wait text and requests
 * rankInfo; OnRankInfo then overwrites the medals and draws the rank. The baseline, the last
 * position and the baseline date persist in Storage across sessions. Taps are ignored until the
 * AlphaHelper show finishes, and a tap then fades the panel out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SolvoTix;
using tk2d;

namespace TELRELOR
{
    public class ProfileMenu : MonoBehaviourGM
    {
        [Space(10)]
        public tk2dTextMesh goldText;
        public tk2dTextMesh silverText;
        public tk2dTextMesh bronzeText;
        public tk2dTextMesh rankText;

        [Space(10)]
        public tk2dSprite rankArrow;

        [Space(10)]
        public List<ProfileMenuNewItem> items = new List<ProfileMenuNewItem>();

        [Space(10)]
        public GameObject longerInfoPanel;

        //--- privates ---
        private AlphaHelper alphaHelper;
        private tk2dUIItem uiItem;

        /// <summary>
        /// Holds the wait text key while the rank is pending so RefreshLanguages can translate it
        /// again; cleared once a rank is drawn.
        /// </summary>
        private string rankPanel = string.Empty;

        /// <summary>
        /// Translation keys of the two bonus rows, kept so they can be translated again; an empty
        /// key means the row has nothing to translate.
        /// </summary>
        private string nextLvlBonus1 = string.Empty;
        private string nextLvlBonus2 = string.Empty;

        private TCPConnection tcp;

        private int LastBaseRank
        {
            get { return Storage.GetInt("lastBaseRank", 0); }
            set { Storage.SetInt("lastBaseRank", value); }
        }

        private int LastRankPosition
        {
            get { return Storage.GetInt("lastRankPosition", 0); }
            set { Storage.SetInt("lastRankPosition", value); }
        }

        private DateTime LastBaseRankDate
        {
            get
            {
                return Utils.GetDateTimePref("lastBaseRankDate");
            }
            set { Utils.SetDateTimePref("lastBaseRankDate", value); }
        }

        private void Awake()
        {
            Libs.Assert.IsAssigned(goldText);
            Libs.Assert.IsAssigned(silverText);
            Libs.Assert.IsAssigned(bronzeText);
            Libs.Assert.IsAssigned(rankText);
            Libs.Assert.IsAssigned(rankArrow);
            Libs.Assert.IsAssigned(longerInfoPanel);

            uiItem = GetComponent<tk2dUIItem>();
            // Stays off until OnShowDoneEvent, so the panel cannot be dismissed during its show.
            uiItem.enabled = false;
            alphaHelper = GetComponent<AlphaHelper>();

            tcp = CSingleton<TCPConnection>.Instance;
        }

        private void OnEnable()
        {
            uiItem.OnClick += WannaHide;
            alphaHelper.OnShowDoneEvent += OnShowDoneEvent;

            goldText.text = Utils.GetNumber(gm.GoldMedails) + "x";
            silverText.text = Utils.GetNumber(gm.SilverMedails) + "x";
            bronzeText.text = Utils.GetNumber(gm.BronzeMedails) + "x";
            rankText.text = CSingleton<CTranslation>.Instance.GetText("Base.Wait");
            rankPanel = "Base.Wait";
            rankArrow.Deactivate();

            tcp.OnRankInfo += OnRankInfo;
            tcp.Hit("rankInfo", false, "uid", gm.UserId);

            SetLevelInfo();
        }

        private void OnDisable()
        {
            uiItem.OnClick -= WannaHide;
            alphaHelper.OnShowDoneEvent -= OnShowDoneEvent;
            tcp.OnRankInfo -= OnRankInfo;
        }

        private void OnRankInfo(XMLResultRankInfo ri)
        {
            goldText.text = Utils.GetNumber(ri.GoldMedails) + "x";
            silverText.text = Utils.GetNumber(ri.SilverMedails) + "x";
            bronzeText.text = Utils.GetNumber(ri.BronzeMedails) + "x";

            // The first reply ever sets the baseline to the current position, dated today. On a
            // later calendar day by the unbiased clock, the baseline becomes the last position
            // seen before now. Example: the last reply yesterday gave 120 and today gives 100, so
            // the baseline is 120 and diff is 20.
            if (LastBaseRank == 0)
            {
                LastBaseRank = ri.Position;
                LastBaseRankDate = UnbiasedTime.Instance.Now().Date;
            }
            else
            {
                DateTime date = UnbiasedTime.Instance.Now();
                if (date.Date > LastBaseRankDate.Date)
                {
                    LastBaseRank = LastRankPosition;
                    LastBaseRankDate = UnbiasedTime.Instance.Now().Date;
                }
            }

            // Stored after the baseline step so that step still sees the previous position.
            LastRankPosition = ri.Position;

            int diff = LastBaseRank - ri.Position;
            RefreshRankInfo(ri.Position, diff);
        }

        /// <summary>
        /// diff is baseline minus position, so moving up (a smaller position number) gives a
        /// positive diff. Zero hides the arrow and shows only the number. A positive diff uses the
        /// first arrow sprite and "+diff"; a negative one uses the second sprite and diff's own
        /// minus sign. The text is then fitted to width 180, with scale capped at 0.8.
        /// </summary>
        private void RefreshRankInfo(int pos, int diff)
        {
            bool arrowEnabled = !(diff == 0);
            rankArrow.SetActive(arrowEnabled);
            if (arrowEnabled)
            {
                if (diff > 0)
                {
                    rankArrow.SetSprite("SipkaZelena");
                    rankText.text = string.Format("{0} ^c0f0f(+{1})", Utils.GetNumber(pos), Utils.GetNumberOrBig(diff, 1000));
                }
                else
                {
                    rankArrow.SetSprite("SipkaCervena");
                    rankText.text = string.Format("{0} ^cf00f({1})", Utils.GetNumber(pos), Utils.GetNumberOrBig(diff, 1000));
                }
            }
            else
            {
                rankText.text = Utils.GetNumber(pos);
            }

            rankText.ScaleToSize(180, 0.8f);
            rankPanel = string.Empty;
        }

        /// <summary>
        /// Also shrinks the caption to fit width 260, with scale capped at 0.5.
        /// </summary>
        private void SetBonusInfo(int idx, string spriteName, string infoText, bool showNew, float iconScale = 1.0f)
        {
            items[idx].SetInfo(spriteName, infoText, showNew, iconScale);
            items[idx].CheckInfoTextSize(260, 0.5f);
        }

        /// <summary>
        /// Same reward rule as the level-up window, applied to ActualLevel + 1: an optional casino
        /// row, then a suitcase row chosen by largeSuitcaseEveryXLevels, using mini sprites at 0.9
        /// scale. With one row the longer info panel is hidden, and rows from indOfItem up to the
        /// second are deactivated.
        /// </summary>
        private void SetLevelInfo()
        {
            int nextLevel = gm.ActualLevel + 1;
            int indOfItem = 0;

            int casino = gm.casinos.GetCasinoByLevel(nextLevel);
            if (casino != -1)
            {
                SetBonusInfo(indOfItem, "casino" + casino + "_mini", CSingleton<CTranslation>.Instance.GetText("LevelSelect.NewCasino"), true, 0.9f);
                if (indOfItem == 0) { nextLvlBonus1 = "LevelSelect.NewCasino"; }
                else if (indOfItem == 1) { nextLvlBonus2 = "LevelSelect.NewCasino"; }
                indOfItem++;
            }

            longerInfoPanel.SetActive(true);

            if (indOfItem >= 2)
            {
                return;
            }

            if (nextLevel % ConfigGame.largeSuitcaseEveryXLevels == 0)
            {
                SetBonusInfo(indOfItem, "KufrS03", CSingleton<CTranslation>.Instance.GetText("LevelSelect.SuitcaseLarge"), false, 0.9f);
                if (indOfItem == 0) { nextLvlBonus1 = "LevelSelect.SuitcaseLarge"; }
                else if (indOfItem == 1) { nextLvlBonus2 = "LevelSelect.SuitcaseLarge"; }
                indOfItem++;
            }
            else
            {
                SetBonusInfo(indOfItem, "KufrS02", CSingleton<CTranslation>.Instance.GetText("LevelSelect.SuitcaseWooden"), false, 0.9f);
                if (indOfItem == 0) { nextLvlBonus1 = "LevelSelect.SuitcaseWooden"; }
                else if (indOfItem == 1) { nextLvlBonus2 = "LevelSelect.SuitcaseWooden"; }
                indOfItem++;
            }

            if (indOfItem == 1)
            {
                longerInfoPanel.SetActive(false);
            }

            for (int i = indOfItem; i < 2; i++)
            {
                items[i].gameObject.Deactivate();
            }
        }

        /// <summary>
        /// Resets texts that hold translation keys: the wait text while the rank is pending, and
        /// the bonus rows, but those only when exactly two rows exist.
        /// </summary>
        public void RefreshLanguages()
        {
            if (rankPanel.Equals("Base.Wait"))
            {
                rankText.text = CSingleton<CTranslation>.Instance.GetText("Base.Wait");
            }

            if (items.Count == 2)
            {
                if (!nextLvlBonus1.Equals(string.Empty))
                {
                    items[0].infoText.text = CSingleton<CTranslation>.Instance.GetText(nextLvlBonus1);
                }

                if (!nextLvlBonus2.Equals(string.Empty))
                {
                    items[1].infoText.text = CSingleton<CTranslation>.Instance.GetText(nextLvlBonus2);
                }
            }
        }

        /// <summary>
        /// Disables taps before fading so a second tap during the 0.6-second fade does nothing.
        /// </summary>
        private void WannaHide()
        {
            uiItem.enabled = false;
            alphaHelper.Hide(0.6f);
        }

        private void OnShowDoneEvent()
        {
            uiItem.enabled = true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            alphaHelper = null;
            uiItem = null;
            items.ClearItems();
            items = null;
            tcp = null;
        }
    }
}
