using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using SolvoTix;
using tk2d;

namespace TELRELOR
{
    /// <summary>
    /// The tournament's boost buttons, one for each id of GameManagerStatics.tournamentBoosts
    /// ("1,2,3,11,12,"; 0 is an empty place). A boost can be used when its card is activated, its
    /// refresh time has passed, it is not on already (an attack is never on for the sender: the same
    /// attack received stays on the player), the player is not frozen and the game is not over; an
    /// attack also needs another player. The first refresh of a new game is shortened by
    /// ConfigGame. An attack goes to the player just above (the first player attacks the second),
    /// to the server with the points ("attack", "target", "value"); refresh takes its seconds off
    /// the other refresh times; any other boost is applied to the player, and one of the time mode
    /// ends after its seconds.
    /// Attacks on the player come with the standing, as notAppliedBoosts: "id,fromUid,value,guid"
    /// entries joined by ';', each applied once.
    /// </summary>
    public class BoostMenu : MonoBehaviourGM
    {
        public TournamentGame tournamentGame;

        [Space(10)]
        public List<tk2dUIItem> buttons = new List<tk2dUIItem>();
        public List<tk2dSprite> icons = new List<tk2dSprite>();
        public List<tk2dTextMesh> timeTexts = new List<tk2dTextMesh>();

        private List<BoostType> boostTypes = new List<BoostType>();
        private List<float> readyTimes = new List<float>();
        private List<string[]> receivedBoosts = new List<string[]>();
        private HashSet<string> receivedGuids = new HashSet<string>();
        private float nextCheck;

        private TCPConnection tcp;

        void Awake()
        {
            Libs.Assert.IsAssigned(tournamentGame);
            tcp = CSingleton<TCPConnection>.Instance;

            string ids = GameManagerStatics.tournamentBoosts;
            foreach (string id in (ids ?? string.Empty).Split(','))
            {
                int value;
                if (int.TryParse(id, out value))
                {
                    boostTypes.Add(BoostsCombination.GetBoostServerIdValue(value));
                }
            }

            for (int i = 0; i < buttons.Count; i++)
            {
                BoostType bt = GetBoostType(i);
                float cooldown = 0f;
                if (bt != BoostType.none)
                {
                    Boost boost = gm.boosts[bt];
                    icons[i].SetSprite("L_" + boost.Sprite);
                    if (ConfigGame.newGameWithCooldown)
                    {
                        cooldown = (int)boost.RefreshTime / (float)ConfigGame.divideStartCooldownBy;
                        if (ConfigGame.boostCooldownDeviation)
                        {
                            cooldown *= Random.Range(0.8f, 1.2f);
                        }
                    }
                }
                buttons[i].gameObject.SetActive(bt != BoostType.none);
                readyTimes.Add(Time.time + cooldown);
            }
        }

        void OnEnable()
        {
            foreach (tk2dUIItem button in buttons)
            {
                button.OnClickUIItem += OnBoostClick;
            }
            tcp.OnGetPosition += OnGetPosition;
        }

        void OnDisable()
        {
            foreach (tk2dUIItem button in buttons)
            {
                button.OnClickUIItem -= OnBoostClick;
            }
            tcp.OnGetPosition -= OnGetPosition;
        }

        void Update()
        {
            // Attacks wait for the player's own row, which the standing fills.
            if (receivedBoosts.Count > 0 && tournamentGame.mePlayer != null)
            {
                List<string[]> boosts = new List<string[]>(receivedBoosts);
                receivedBoosts.Clear();
                foreach (string[] v in boosts)
                {
                    int id;
                    float value;
                    int.TryParse(v[0], out id);
                    float.TryParse(v[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                    tournamentGame.ApplyBoostItem(BoostsCombination.GetBoostServerIdValue(id), v[1], value, v[3]);
                }
            }

            if (Time.time >= nextCheck)
            {
                nextCheck = Time.time + 0.5f;
                CheckBoosts();
            }
        }

        public void CheckBoosts()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                bool canUse = CanUse(i);
                buttons[i].enabled = canUse;
                icons[i].SetAlpha(canUse ? 1f : 0.4f);

                int seconds = Mathf.CeilToInt(readyTimes[i] - Time.time);
                timeTexts[i].gameObject.SetActive(seconds > 0 && GetBoostType(i) != BoostType.none);
                timeTexts[i].text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
            }
        }

        private BoostType GetBoostType(int i)
        {
            return i < boostTypes.Count ? boostTypes[i] : BoostType.none;
        }

        private bool CanUse(int i)
        {
            BoostType bt = GetBoostType(i);
            if (bt == BoostType.none || !gm.boosts.items.ContainsKey(bt))
            {
                return false;
            }

            Boost boost = gm.boosts[bt];
            return boost.ActivatedCard && Time.time >= readyTimes[i] && tournamentGame.mePlayer != null
                && !tournamentGame.TournamentDone && (boost.Attack || !tournamentGame.BoostActive(bt)) && !tournamentGame.BoostActive(BoostType.freeze)
                && (!boost.Attack || GameManagerStatics.tutorialGame || (int)tournamentGame.UsersCount > 1);
        }

        private void OnBoostClick(tk2dUIItem button)
        {
            int i = buttons.IndexOf(button);
            if (!CanUse(i))
            {
                return;
            }

            BoostType bt = GetBoostType(i);
            Boost boost = gm.boosts[bt];
            float value = boost.FloatValue;

            if (boost.Attack)
            {
                TournamentPlayer target = GetTarget();
                if (target == null)
                {
                    return;
                }

                if (bt == BoostType.freeze)
                {
                    tournamentGame.ShowFreezeFxFromMe(target.UserId);
                }
                else if (bt == BoostType.sucker)
                {
                    tournamentGame.ShowSucker(target.UserId);
                }

                if (!GameManagerStatics.tutorialGame)
                {
                    tournamentGame.UpdatePointsInTournament(false, false, "attack", ((int)bt).ToString(), "target", target.UserId, "value", value.ToString(CultureInfo.InvariantCulture));
                }
                Utils.GoogleAnalyticsEvent("UseBoost", bt.ToString(), gm.actualPosition.ToString());
            }
            else if (bt == BoostType.refresh)
            {
                for (int j = 0; j < readyTimes.Count; j++)
                {
                    readyTimes[j] -= value;
                }
                Utils.GoogleAnalyticsEvent("UseBoost", bt.ToString(), gm.actualPosition.ToString());
            }
            else
            {
                tournamentGame.ApplyBoostItem(bt, null, value, null);
                if (boost.Mode == Boost.BoostItemMode.time)
                {
                    StartCoroutine(StopBoostLater(bt, value));
                }
            }

            readyTimes[i] = Time.time + (int)boost.RefreshTime;
            CheckBoosts();
        }

        /// <summary>
        /// The player just above in the leaderboard, or the second one for the first player.
        /// </summary>
        private TournamentPlayer GetTarget()
        {
            List<TournamentPlayer> players = tournamentGame.players;
            int me = players.IndexOf(tournamentGame.mePlayer);
            int i = me > 0 ? me - 1 : me + 1;
            if (me < 0 || i >= players.Count || string.IsNullOrEmpty(players[i].UserId))
            {
                return null;
            }
            return players[i];
        }

        private IEnumerator StopBoostLater(BoostType bt, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (tournamentGame.BoostActive(bt))
            {
                tournamentGame.StopBoost(bt);
            }
        }

        private void OnGetPosition(XMLResultTournamentUserPosition posInfo)
        {
            if (posInfo == null || string.IsNullOrEmpty(posInfo.NotAppliedBoosts))
            {
                return;
            }
            if (posInfo.TournamentId != GameManagerStatics.tournamentId)
            {
                return;
            }

            foreach (string item in posInfo.NotAppliedBoosts.Split(';'))
            {
                string[] v = item.Split(',');
                if (v.Length < 4 || receivedGuids.Contains(v[3]))
                {
                    continue;
                }
                receivedGuids.Add(v[3]);
                receivedBoosts.Add(v);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            tcp = null;
        }
    }
}
