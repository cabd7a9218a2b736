/*
 * Announces a reached level, lists up to two rewards for it and opens a suitcase once the window
 * closes. On enable, SetLevelInfo takes the level as gm.NewLevelBonus + 1, fills the reward rows,
 * sizes the background and sends a getBonus request. The reply, handled by OnGetBonus, can only
 * raise gm.NewLevelBonus. Starting to hide asks the server for fresh user info, and OnWindowHidden
 * opens the suitcase type chosen by the same level rule that SetLevelInfo displays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using SolvoTix;
using tk2d;

namespace TELRELOR
{
    public class NewLevelWindow : Window
    {
        [Space(10)]
        public TextMeshSizedWithShadow ribbonText;
        public tk2dSlicedSprite backSprite;
        public GameObject downObject;

        [Space(10)]
        public List<GameObject> lights;
        public GameObject bulbLight;

        [Space(10)]
        public tk2dUIItem okButton;

        [Space(10)]
        public List<ProfileMenuNewItem> items = new List<ProfileMenuNewItem>();

        [Space(10)]
        public TimeBonus timeBonus;
        public SuitcaseOpening suitcaseOpening;

        //--- privates ---
        private ObscuredInt showLevel = 0;

        private TCPConnection tcp;

        public NewLevelWindow() { }

        public override void Awake()
        {
            base.Awake();

            Libs.Assert.IsAssigned(ribbonText);
            Libs.Assert.IsAssigned(backSprite);
            Libs.Assert.IsAssigned(downObject);
            Libs.Assert.IsAssigned(okButton);
            Libs.Assert.IsAssigned(bulbLight);
            bulbLight.Deactivate();
            Libs.Assert.IsAssigned(suitcaseOpening);

            tcp = CSingleton<TCPConnection>.Instance;
        }

        public override void OnEnable()
        {
            base.OnEnable();

            okButton.OnClick += HideWindow;
            // Subscribed before SetLevelInfo sends the getBonus request that this handler answers.
            tcp.OnGetBonus += OnGetBonus;

            StartCoroutine(AnimateLight());

            SetLevelInfo();

            // Analytics event carrying the player's current level and total spin count.
            int spinsNow = (int)gm.globalStats.GetStat(GlobalStatsConstants.SPINS);
            Utils.GoogleAnalyticsEvent("New_level", gm.ActualLevel.ToString(), spinsNow.ToString(), 1);
        }

        public override void OnDisable()
        {
            base.OnDisable();

            okButton.OnClick -= HideWindow;
            tcp.OnGetBonus -= OnGetBonus;

            StopAllCoroutines();
        }

        public override void OnWindowHidden()
        {
            base.OnWindowHidden();

            // Every largeSuitcaseEveryXLevels-th level gets the large suitcase and all others the
            // leather one; with 5, level 10 is large and level 11 leather.
            Suitcase.Type type = Suitcase.Type.leather;
            if ((int)showLevel % ConfigGame.largeSuitcaseEveryXLevels == 0)
            {
                type = Suitcase.Type.large;
            }
            suitcaseOpening.OpenSuitcase(type);
        }

        /// <summary>
        /// After the first frame ends, places the bulb 7 units above and 0.2 lower on z than each
        /// light in turn. It activates the bulb and waits until something deactivates it before
        /// moving on; i modulo the light count cycles through the lights without end. OnDisable
        /// stops it with StopAllCoroutines.
        /// </summary>
        private IEnumerator AnimateLight()
        {
            yield return new WaitForEndOfFrame();

            int i = 0;
            while(true)
            {
                Vector3 pos = lights[i % lights.Count].transform.position;
                pos.y += 7;
                pos.z -= 0.2f;
                bulbLight.transform.position = pos;
                
                bulbLight.Activate();
                i++;

                while(bulbLight.activeSelf)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        public override void OnShowWindowEnd()
        {
            base.OnShowWindowEnd();
        }

        private void SetBonusInfo(int idx, string spriteName, string infoText, bool showNew, float iconScale = 1.0f)
        {
            items[idx].SetInfo(spriteName, infoText, showNew, iconScale);
        }

        /// <summary>
        /// First comes a new-casino row when GetCasinoByLevel finds a casino for this level, then
        /// always a suitcase row, giving one or two rows. Rows below indOfItem are activated and
        /// the rest of the first two deactivated. With one row, downObject goes to -40 and the
        /// background to 880x250; with two, -200 and 880x380.
        /// </summary>
        public void SetLevelInfo()
        {
            showLevel = gm.NewLevelBonus + 1;
            int indOfItem = 0;

            CTranslation translation = CSingleton<CTranslation>.Instance;

            ribbonText.SetText(translation.GetText("LevelSelect.NewLevel", showLevel));

            int casino = gm.casinos.GetCasinoByLevel(showLevel);
            if (casino != -1)
            {
                SetBonusInfo(indOfItem, "casino" + casino, translation.GetText("LevelSelect.NewCasino"), true);
                indOfItem++;
            }

            if (indOfItem >= 2)
            {
                return;
            }

            if ((int)showLevel % ConfigGame.largeSuitcaseEveryXLevels == 0)
            {
                SetBonusInfo(indOfItem, "KufrM03", CSingleton<CTranslation>.Instance.GetText("LevelSelect.SuitcaseLarge"), false);
                indOfItem++;
            }
            else
            {
                SetBonusInfo(indOfItem, "KufrM02", CSingleton<CTranslation>.Instance.GetText("LevelSelect.SuitcaseWooden"), false);
                indOfItem++;
            }

            for (int i = 0; i < indOfItem; i++)
            {
                items[i].gameObject.Activate();
            }

            for (int i = indOfItem; i < 2; i++)
            {
                items[i].gameObject.Deactivate();
            }

            HitWithBonuses();

            downObject.SetLocalPositionY(indOfItem == 1 ? -40 : -200);
            backSprite.dimensions = new Vector2(880, indOfItem == 1 ? 250 : 380);

            translation = null;
        }

        /// <summary>
        /// Sends uid and lbonus as name-value pairs in that order; the reply comes back through
        /// OnGetBonus.
        /// </summary>
        private void HitWithBonuses()
        {
            List<string> parameters = new List<string>();
            parameters.Add("uid"); parameters.Add(gm.UserId);
            parameters.Add("lbonus"); parameters.Add(showLevel.ToString());
            tcp.Hit("getBonus", false, parameters.ToArray());
            parameters = null;
        }

        /// <summary>
        /// Ignores null or errored replies and keeps the higher of the local and server bonus
        /// level, so this handler never lowers it.
        /// </summary>
        private void OnGetBonus(XMLResultGetBonus gb)
        {
            if (gb == null)
            {
                return;
            }

            if (gb.Error > 0)
            {
                return;
            }

            if (gb.LBonus > gm.NewLevelBonus)
            {
                gm.NewLevelBonus = gb.LBonus;
            }
        }

        public override void OnStartWindowHide()
        {
            base.OnStartWindowHide();

            tcp.UserInfoHit(); // refresh user info from server
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Cancels any tweens attached to this object.
            LeanTween.cancel(gameObject);

            items.ClearItems();
            items = null;

            tcp = null;

            suitcaseOpening = null;
        }
    }
}
