using System;
using System.Collections;
using UnityEngine;
using tk2d;

namespace TELRELOR
{
    /// <summary>
    /// The hour bonus: a free suitcase that comes back every LevelSelectBonusTimeNext minutes.
    /// The button counts down to the next one and opens it once it is ready.
    /// </summary>
    public class TimeBonus : MonoBehaviourGM
    {
        [Space(10)]
        public SuitcaseOpening suitcaseOpening;

        [Space(10)]
        public tk2dUIItem button;
        public tk2dTextMesh timeText;
        public GameObject readyObject;

        private const string nextBonusKey = "hourBonusNext";

        void Awake()
        {
            Libs.Assert.IsAssigned(suitcaseOpening);
            Libs.Assert.IsAssigned(button);
            Libs.Assert.IsAssigned(timeText);
            Libs.Assert.IsAssigned(readyObject);
        }

        void OnEnable()
        {
            button.OnClick += OnClick;
            StartCoroutine(RefreshTime());
        }

        void OnDisable()
        {
            button.OnClick -= OnClick;
            StopAllCoroutines();
        }

        private bool Ready()
        {
            return Utils.Now() >= Utils.GetDateTimePref(nextBonusKey);
        }

        private IEnumerator RefreshTime()
        {
            while (true)
            {
                bool ready = Ready();
                readyObject.SetActive(ready);

                if (!ready)
                {
                    TimeSpan ts = Utils.GetDateTimePref(nextBonusKey).Subtract(Utils.Now());
                    timeText.text = string.Format("{0,2:00}:{1,2:00}:{2,2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
                }
                else
                {
                    timeText.text = string.Empty;
                }

                yield return new WaitForSeconds(1f);
            }
        }

        private void OnClick()
        {
            if (Ready())
            {
                Show();
            }
        }

        /// <summary>
        /// Opens the bonus suitcase (the tutorial one until the tutorial casinos are passed) and
        /// starts the wait for the next one.
        /// </summary>
        public void Show()
        {
            Utils.SetDateTimePref(nextBonusKey, Utils.Now().AddMinutes(gm.LevelSelectBonusTimeNext));
            readyObject.Deactivate();

            suitcaseOpening.OpenSuitcase(gm.SecondTutorialCasinoPass ? Suitcase.Type.tattered : Suitcase.Type.tutorial);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            suitcaseOpening = null;
        }
    }
}
