/*
 * Holds the achievement records, builds the fixed catalogue of ten levels with three achievements
 * each, and tracks progress on the player's data. Gameplay calls processAchievement with a value
 * and a type; each matching, unachieved record of the current level adds the value, is reset first
 * when it counts per run and a new run began, and is marked achieved on reaching its goal. When
 * three records of the current level are achieved, the level rises and unlocks the next three.
 * claimAchievement marks a record claimed and credits its reward. The static i points to the
 * instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsController : MonoBehaviour
{
    [System.Serializable]
    public class Achievement
    {
        public int level;
        public int reward;
        /// <summary>
        /// A value of -1 means no time limit; otherwise progress only counts when reported at no
        /// more than this many time units after the start.
        /// </summary>
        public int maxTimeFromStart;
        public int goal;
        /// <summary>
        /// When true, progress must be reached within one run and is reset whenever a new run ID is
        /// seen.
        /// </summary>
        public bool singleRun;
        public AchievementType type;
        public bool claimed;
        public bool achieved;
        public int value;
        /// <summary>
        /// The run in which this record last gained progress, compared with the current run to
        /// decide single-run resets.
        /// </summary>
        public int lastRunID;
        public Achievement(int level, int reward, AchievementType type, int goal, bool singleRun, int timeFromStart = -1)
        {
            this.level = level;
            this.reward = reward;
            this.maxTimeFromStart = timeFromStart;
            this.goal = goal;
            this.singleRun = singleRun;
            this.type = type;
        }
    }

    public static AchievementsController i;


    public enum AchievementType
    {
        DISTANCE,
        COINS,
        CONTINUE,
        TRIP,
        LIVES,
        KILL,
        UPGRADE_DOUBLE_COINS,
        UPGRADE_IMMORTALITY,
        FALL,
        JUMP,
        LOSE_LIVES,
        USE_BONUS,
        DOUBLE_JUMP,
        SPEND_COINS,
        SLIDE,
        UPGRADE_LIVES,
        RUN_WITHOUT_BONUS,
        UPGRADE_ALL
    }

    void Awake()
    {
        i = this;
    }

    /// <summary>
    /// The list position is the achievement ID used by the entries and the text keys, so entries
    /// must stay in this order, three per level, 30 in total.
    /// </summary>
    public static List<Achievement> createAchievementList()
    {
        var list = new List<Achievement>();

        //lvl 1
        list.Add(new Achievement(1, 50, AchievementType.DISTANCE, 100, false));
        list.Add(new Achievement(1, 50, AchievementType.COINS, 50, true));
        list.Add(new Achievement(1, 50, AchievementType.CONTINUE, 1, true));
        //lvl 2
        list.Add(new Achievement(2, 100, AchievementType.TRIP, 5, false));
        list.Add(new Achievement(2, 100, AchievementType.LIVES, 3, true));
        list.Add(new Achievement(2, 100, AchievementType.KILL, 7, true));
        //lvl 3
        list.Add(new Achievement(3, 150, AchievementType.UPGRADE_DOUBLE_COINS, 1, false));
        list.Add(new Achievement(3, 150, AchievementType.UPGRADE_IMMORTALITY, 1, false));
        list.Add(new Achievement(3, 150, AchievementType.FALL, 2, true));
        //lvl 4
        list.Add(new Achievement(4, 200, AchievementType.TRIP, 1, true, 10));
        list.Add(new Achievement(4, 200, AchievementType.JUMP, 40, false));
        list.Add(new Achievement(4, 200, AchievementType.KILL, 12, true));
        //lvl 5
        list.Add(new Achievement(5, 200, AchievementType.JUMP, 100, false));
        list.Add(new Achievement(5, 200, AchievementType.COINS, 3500, false));
        list.Add(new Achievement(5, 200, AchievementType.LOSE_LIVES, 5, true));
        //lvl 6
        list.Add(new Achievement(6, 250, AchievementType.COINS, 200, true));
        list.Add(new Achievement(6, 250, AchievementType.USE_BONUS, 40, false));
        list.Add(new Achievement(6, 250, AchievementType.DOUBLE_JUMP, 100, false));
        //lvl 7
        list.Add(new Achievement(7, 250, AchievementType.SPEND_COINS, 5000, false));
        list.Add(new Achievement(7, 250, AchievementType.SLIDE, 20, true));
        list.Add(new Achievement(7, 250, AchievementType.UPGRADE_LIVES, 1, false));
        //lvl 8
        list.Add(new Achievement(8, 300, AchievementType.SLIDE, 100, false));
        list.Add(new Achievement(8, 300, AchievementType.RUN_WITHOUT_BONUS, 1000, true));
        list.Add(new Achievement(8, 300, AchievementType.CONTINUE, 7, false));
        //lvl 9
        list.Add(new Achievement(9, 300, AchievementType.UPGRADE_ALL, 1, false));
        list.Add(new Achievement(9, 300, AchievementType.DISTANCE, 1000, true));
        list.Add(new Achievement(9, 300, AchievementType.LIVES, 50, false));
        //lvl 10
        list.Add(new Achievement(10, 400, AchievementType.DISTANCE, 2000, false));
        list.Add(new Achievement(10, 400, AchievementType.JUMP, 200, true));
        list.Add(new Achievement(10, 400, AchievementType.CONTINUE, 10, false));

        return list;

    }

    /// <summary>
    /// Adds the same value to each listed type in turn, with no time, so time limits never exclude
    /// these calls.
    /// </summary>
    public void processAchievement(int value, params AchievementType[] type)
    {
        for (int i = 0; i < type.Length; i++)
        {
            processAchievement(value, type[i]);
        }
    }
    /// <summary>
    /// With the default timeFromStart of -1, the limit check skips no record whose limit is 0 or
    /// more.
    /// </summary>
    public void processAchievement(int value, AchievementType type, float timeFromStart = -1)
    {
        int achievedAchievementInLevel = 0;
        var currentAchievements = PlayerController.PlayerInstance.getAchievements();
        for (int i = 0; i < currentAchievements.Count; i++)
        {
            var item = currentAchievements[i];
            // Only records of the current level move; achieved ones are left unchanged.
            if (item.type == type && item.level == PlayerController.Data.achievementsLevel && !item.achieved)
            {
                // For example, a record limited to 10 skips an event reported at 12.
                if (item.maxTimeFromStart != -1 && item.maxTimeFromStart < timeFromStart)
                    continue;


                // For example, the single-run COINS goal of 50: coins from an earlier run are
                // dropped when the first event of a new run arrives.
                if (item.lastRunID != PlayerController.Data.runID && item.singleRun)
                {
                    item.value = 0;
                }
                // Records that are not single-run keep adding across runs, for example DISTANCE
                // toward 100.
                item.value += value;
                item.lastRunID = PlayerController.Data.runID;

                if (item.value >= item.goal)
                {
                    item.achieved = true;
                }
                Debug.Log("Achievement " + type + " New/Delta value: " + value + " state: " + item.achieved + " Total value: " + item.value + " Goal: " + item.goal);
            }
            // Counts every achieved record of the current level, including those achieved on
            // earlier calls.
            if (item.achieved && item.level == PlayerController.Data.achievementsLevel)
            {
                achievedAchievementInLevel++;
            }
        }
        // The level rises only once, at exactly three; the new level's records start moving on the
        // next call.
        if (achievedAchievementInLevel == 3)
        {
            PlayerController.Data.achievementsLevel++;
            Debug.Log("Next level achievements unlocked. LVL: " + PlayerController.Data.achievementsLevel);
        }
    }

    public void claimAchievement(int achievementID)
    {
        PlayerController.Data.achievements[achievementID].claimed = true;
        // The reward is added as stored; whether the achievement was achieved is not checked here
        // but by the button's interactable state.
        PlayerController.Data.coins += PlayerController.Data.achievements[achievementID].reward;
        Debug.Log("Claiiiiiiiiiiiim: " + achievementID);
    }
}
