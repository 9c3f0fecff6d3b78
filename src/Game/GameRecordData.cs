/*
 * The game's persisted record: version, play time and session counts, first-time and tutorial
 * flags, home gift counters and achievement lists, with the defaults a new record starts from.
 */
using System;
using System.Collections.Generic;
using TabTale;

namespace Game
{
    /// <summary>
    /// The game's saved record. The field names are the persisted keys.
    /// </summary>
    public class GameRecordData : IStateData
    {
        /// <summary>
        /// A new record starts with the text "{}" rather than an empty string.
        /// </summary>
        public string SaveStr = "{}";
        public string appVersion = string.Empty;
        public int totalTime;
        public int totalSessionNum;
        public int totalPurchaseNum;
        public string firstEnterScenes = string.Empty;
        public string finishedPhotoGestureTips = string.Empty;
        public bool firstMainEndRateUsUsed;
        /// <summary>
        /// Left unset, this is DateTime.MinValue.
        /// </summary>
        public DateTime dailyTime;
        public bool firstMsgShowed;
        public bool firstMsgTwoNextShowed;
        public int isGodOrReset;
        public int durationTime;
        public int scene_entry_count;
        public int homeGiftOpened;
        public int homeGiftUsed;
        public int homeGiftRemoved;
        /// <summary>
        /// Created here so that a new record has empty lists rather than null.
        /// </summary>
        public List<string> dressupAchievementsList = new List<string>();
        public List<string> makeupAchievementsList = new List<string>();
        public List<int> danceMovesAchievementsList = new List<int>();
        public List<string> nailAchievementsList = new List<string>();
        public List<string> leagueAchievementsList = new List<string>();
        public int permissionRequestFlag;
        public bool isIntroFinished;
        public bool isFTUEFinished;
        public bool isRegisterNotifications;
        public int gameFlowStep;
        public bool isGameShowedRateUs;

        /// <summary>
        /// The record's state name, distinct from the role state's "gameRoleState".
        /// </summary>
        public string GetStateName()
        {
            return "gameRecordState";
        }
    }
}
