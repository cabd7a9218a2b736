/*
 * Keeps a daily goal in Storage: Setup sets the goal and reloads or resets stored progress, and
 * AddExperience adds to it and marks it done, each then redrawing through Refresh. Setup must run
 * first, since goal starts at 0 and AddExperience ignores calls until it is set.
 */
using System;
using UnityEngine;
using SolvoTix;
using tk2d;

namespace TELRELOR
{
    /// <summary>
    /// The day's quest: win a part of the current level's size today. The winnings count as
    /// experience; reaching the goal gives rewardBricks through getBonus, once a day.
    /// </summary>
    public class DailyQuest : MonoBehaviourGM
    {
        [Space(10)]
        public tk2dClippedSprite progress;
        public tk2dTextMesh progressText;
        public GameObject doneObject;

        [Space(10)]
        public int levelPart = 5;
        public int rewardBricks = 5;

        private long goal;
        private long experience;
        private bool done;

        void Awake()
        {
            Libs.Assert.IsAssigned(progress);
            Libs.Assert.IsAssigned(progressText);
            Libs.Assert.IsAssigned(doneObject);
        }

        public void Setup(int level, long levelSize)
        {
            // A level size of 1000 with levelPart 5 gives a goal of 200; Max keeps very small
            // levels at a goal of 1.
            goal = Math.Max(1, levelSize / levelPart);

            // A new day starts a new quest.
            string today = Utils.Now().ToString("yyyyMMdd");
            if (Storage.GetString("dailyQuestDay") != today)
            {
                Storage.SetString("dailyQuestDay", today);
                Storage.SetString("dailyQuestXp", "0");
                Storage.SetBool("dailyQuestDone", false);
                Storage.Save();
            }

            // A missing or unreadable value leaves experience at 0, as TryParse writes 0 on
            // failure.
            long.TryParse(Storage.GetString("dailyQuestXp", "0"), out experience);
            done = Storage.GetBool("dailyQuestDone");

            Refresh();
        }

        public void AddExperience(long xp)
        {
            if (done || goal == 0)
            {
                return;
            }

            // Capped at the goal: progress 180 plus a win of 50 stores 200, not 230.
            experience = Math.Min(goal, experience + xp);
            Storage.SetString("dailyQuestXp", experience.ToString());

            if (experience >= goal)
            {
                done = true;
                Storage.SetBool("dailyQuestDone", true);
                // Sent once per day: done is set and stored first, and every later call, even
                // after Setup on a restart the same day, returns at the top.
                CSingleton<TCPConnection>.Instance.Hit("getBonus", false, "uid", gm.UserId, "bricks", rewardBricks.ToString());
            }
            Storage.Save();

            Refresh();
        }

        private void Refresh()
        {
            // The clip width is the fraction done, so 120 of 200 shows 0.6 of the bar.
            progress.ClipRect = new Rect(0f, 0f, (float)experience / goal, 1f);
            progressText.text = string.Format("{0} / {1}", Utils.GetNumber(experience), Utils.GetNumber(goal));
            doneObject.SetActive(done);
        }
    }
}
