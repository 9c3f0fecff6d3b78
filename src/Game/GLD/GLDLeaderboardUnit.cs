/*
 * Keeps a leaderboard of the main role and configured AI roles ranked by likes, loaded from the
 * gld config and state data and saved through GLDStateModel.SaveState. InitConfig indexes role
 * configs and resolves the main role's config, and InitState loads the rank list. ValidateInit
 * then finds or appends the main role's rank entry, so it relies on both having run. The rank list
 * is kept sorted by likes, with each entry's Ranking equal to its index plus one.
 * CommitMainRoleLikes moves the main role up or down, while RefreshAILikes gives AI roles likes
 * for a new day and for offline time and moves them only upward.
 */
using System;
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;

namespace Game.GLD
{
    public class GLDLeaderboardUnit : GLDControlUnitBase
    {
        private GLDLeaderboardUnitConfigData _unitConfigData;
        /// <summary>
        /// Role configs keyed by RoleId. For duplicate ids the first entry in the list wins, and
        /// the main role is added here when the list lacks it.
        /// </summary>
        private Dictionary<string, GLDLeaderboardRoleConfigData> _roleConfigDataDic;

        /// <summary>
        /// Same object as the main role's entry in RoleRankDatas, so rank shifts made by AI moves
        /// through that list also update it.
        /// </summary>
        private GLDLeaderboardRoleRankData _mainRoleRankData;
        /// <summary>
        /// Its NickName is overwritten by the saved MainRoleNickName once ValidateInit has run.
        /// </summary>
        private GLDLeaderboardRoleConfigData _mainRoleConfigData;

        /// <summary>
        /// Set to true on each InitState. While it is true, RefreshAILikes does nothing.
        /// </summary>
        private bool _isFirstDaily;

        public GLDLeaderboardUnit(GLDControl owner) : base(owner) { }

        #region ----------- Config ------------

        protected override void InitConfig()
        {
            // Order matters: InitMainRoleConfigData reads _unitConfigData and the dictionary that
            // InitConfigData builds.
            InitConfigData();
            InitMainRoleConfigData();
        }

        private void InitConfigData()
        {
            _unitConfigData = LoadData<GLDLeaderboardUnitConfigData>("gld/gld_leaderboard_config");

            List<GLDLeaderboardRoleConfigData> configDatas = _unitConfigData.RoleConfigDatas;
            // One extra slot leaves room for the main-role entry that InitMainRoleConfigData may
            // add.
            _roleConfigDataDic = new Dictionary<string, GLDLeaderboardRoleConfigData>(configDatas.Count + 1);
            foreach (GLDLeaderboardRoleConfigData configData in configDatas)
            {
                // A duplicate RoleId keeps the first entry.
                if (_roleConfigDataDic.ContainsKey(configData.RoleId))
                    continue;

                _roleConfigDataDic.Add(configData.RoleId, configData);
            }
        }

        public GLDLeaderboardRoleConfigData GetRoleConfigData(string roleId)
        {
            return _roleConfigDataDic.GetValue(roleId);
        }

        public List<GLDLeaderboardRoleConfigData> GetRandomRoleConfigDatas(int count)
        {
            List<GLDLeaderboardRoleConfigData> srcConfigDatas = _unitConfigData.RoleConfigDatas;
            // Ids are drawn over the indexes of the full config list, which can include the main
            // role.
            TallenorRandomIdGenerator randomGenerator = new TallenorRandomIdGenerator(srcConfigDatas.Count);
            List<GLDLeaderboardRoleConfigData> dstConfigDatas = new List<GLDLeaderboardRoleConfigData>(count);
            for (int i = 0; i < count; i++)
            {
                GLDLeaderboardRoleConfigData configData = srcConfigDatas[randomGenerator.RandomId];
                // When the main role is drawn, one replacement id is drawn and used without
                // checking it again.
                if (configData.RoleId == MainRoleId)
                    configData = srcConfigDatas[randomGenerator.RandomId];   // try again

                dstConfigDatas.Add(configData);
            }

            return dstConfigDatas;
        }

        /// <summary>
        /// CommitMainRoleLikes only ORs a rank change into this flag, so it stays true until
        /// something else sets it false.
        /// </summary>
        public bool ShouldShowRanking { get; set; }

        #endregion


        #region ----------- State ------------

        protected override void InitState()
        {
            InitStateData();
        }

        protected override void ValidateInit()
        {
            base.ValidateInit();

            // This step reads _mainRoleConfigData and LeaderboardStateData, so it needs InitConfig
            // and InitState to have run first.
            InitMainRoleStateData();
        }

        private void InitStateData()
        {
            GLDStateModel.LeaderboardStateData = LoadData<GLDLeaderboardStateData>("gld/gld_leadboard_state_init");
            _isFirstDaily = true;
        }

        public int RankRoleTotalCount { get { return RoleRankDatas.Count; } }
        /// <summary>
        /// Shared list ordered from rank 1 downward. Code here assumes the entry at index i has
        /// Ranking i + 1.
        /// </summary>
        public List<GLDLeaderboardRoleRankData> RoleRankDatas { get { return GLDStateModel.LeaderboardStateData.RankDatas; } }

        /// <summary>
        /// Copies each current Ranking into LastRanking, so later moves can be compared against
        /// this snapshot, and then saves.
        /// </summary>
        public void ResetRoleLastRankings()
        {
            List<GLDLeaderboardRoleRankData> dstRankDatas = RoleRankDatas;
            foreach (GLDLeaderboardRoleRankData rankData in dstRankDatas)
            {
                rankData.LastRanking = rankData.Ranking;
            }

            GLDStateModel.SaveState();
        }

        private void AddRoleRankLikes(GLDLeaderboardRoleRankData rankData, int likes)
        {
            // Zero or negative gains are ignored, so likes never drop through this path.
            if (likes <= 0)
                return;

            rankData.Likes += likes;
        }

        /// <summary>
        /// Moves the main role to the place that matches its likes, first upward and then downward.
        /// Each role it passes shifts by one slot and gets a new Ranking, and with updateLast every
        /// moved role keeps its old Ranking in LastRanking.
        /// </summary>
        private void RefreshRoleRankings(GLDLeaderboardRoleRankData mainRoleData, bool updateLast)
        {
            List<GLDLeaderboardRoleRankData> dstRankDatas = RoleRankDatas;
            int tarLikes = mainRoleData.Likes;
            int dstIndex = mainRoleData.Ranking - 1;

            GLDLeaderboardRoleRankData rankData;

            // 探测较高排名
            for (int i = dstIndex - 1; i >= 0; i--)
            {
                rankData = dstRankDatas[i];

                // Roles with equal likes are passed, so the main role ends above ties. Example:
                // with A at 50, B at 30 and the main role at rank 3 with 40, B shifts to rank 3,
                // the loop stops at A, and the main role takes rank 2.
                if (tarLikes < rankData.Likes)
                    break;

                dstRankDatas[i + 1] = rankData;
                if (updateLast)
                    rankData.LastRanking = rankData.Ranking;

                rankData.Ranking = i + 2;

                dstIndex = i;
            }

            // 探测较低排名
            for (int i = dstIndex + 1; i < dstRankDatas.Count; i++)
            {
                // After an upward move, the next entry is the role just shifted down, which has no
                // more likes than the main role. This pass therefore moves something only when a
                // role below has more likes than the main role.
                rankData = dstRankDatas[i];

                // Stops at equal likes, so when moving downward the main role also stays above
                // ties.
                if (tarLikes >= rankData.Likes)
                    break;

                dstRankDatas[i - 1] = rankData;
                if (updateLast)
                    rankData.LastRanking = rankData.Ranking;

                rankData.Ranking = i;

                dstIndex = i;
            }

            // dstIndex is the slot freed by the last shift, or the original slot if nothing moved.
            dstRankDatas[dstIndex] = mainRoleData;

            if (updateLast)
                mainRoleData.LastRanking = mainRoleData.Ranking;
            mainRoleData.Ranking = dstIndex + 1;
        }

        #endregion


        #region ----------- MainRole ------------

        public string MainRoleId { get; set; }
        public GLDLeaderboardRoleRankData MainRoleRankData { get { return _mainRoleRankData; } }

        public bool IsMainRole(string roleId)
        {
            return roleId == MainRoleId;
        }

        private void InitMainRoleConfigData()
        {
            // The main role id comes from config. If no role config has that id, a default config
            // is created and indexed, using the id as its nickname and an empty icon path.
            MainRoleId = _unitConfigData.MainRoleId;

            _mainRoleConfigData = _roleConfigDataDic.GetValue(MainRoleId);
            if (_mainRoleConfigData != null)
                return;

            // 未在配置表中定义主角数据
            _mainRoleConfigData = new GLDLeaderboardRoleConfigData()
            {
                RoleId = MainRoleId,
                NickName = MainRoleId,
                IconAssetPath = string.Empty,
            };

            _roleConfigDataDic.Add(MainRoleId, _mainRoleConfigData);
        }

        private void InitMainRoleStateData()
        {
            _mainRoleRankData = InitMainRoleRankData();

            // The saved nickname replaces the config one, so a name set through MainRoleNickName
            // is restored on each init.
            _mainRoleConfigData.NickName = GLDStateModel.LeaderboardStateData.MainRoleNickName;
        }

        private GLDLeaderboardRoleRankData InitMainRoleRankData()
        {
            GLDLeaderboardRoleRankData dstRankData = null;

            string dstRoleId = MainRoleId;
            List<GLDLeaderboardRoleRankData> dstRankDatas = RoleRankDatas;
            foreach (GLDLeaderboardRoleRankData rankData in dstRankDatas)
            {
                if (rankData.RoleId != dstRoleId)
                    continue;

                dstRankData = rankData;
                break;
            }

            if (dstRankData == null)
            {
                // Reads the last entry's Ranking, so the rank list must hold at least one entry
                // here. A missing main role is appended just below that entry with zero likes.
                int newRanking = dstRankDatas[dstRankDatas.Count - 1].Ranking + 1;

                // 当前状态数据没有该角色排名数据， 则新增已一条数据
                dstRankData = new GLDLeaderboardRoleRankData()
                {
                    RoleId = dstRoleId,
                    Likes = 0,
                    Ranking = newRanking,
                    LastRanking = newRanking,
                };

                dstRankDatas.Add(dstRankData);
            }

            return dstRankData;
        }

        /// <summary>
        /// Adds likes, repositions the main role, reports the total to GameCenterData and saves
        /// unless saveToDB is false. Repositioning and reporting still run when likes is zero or
        /// negative.
        /// </summary>
        public void CommitMainRoleLikes(int likes, bool updateLast, bool saveToDB = true)
        {
            AddRoleRankLikes(_mainRoleRankData, likes);

            int lastRoleRanking = _mainRoleRankData.Ranking;

            RefreshRoleRankings(_mainRoleRankData, updateLast);
            ShouldShowRanking |= _mainRoleRankData.Ranking != lastRoleRanking;

            // Both calls send the running total of likes, not the gain.
            GameCenterData.Instance.AddUserData("achievement_diyguru", _mainRoleRankData.Likes);
            GameCenterData.Instance.SendLeaderBoard(_mainRoleRankData.Likes);

            if (saveToDB)
                GLDStateModel.SaveState();
        }

        public string MainRoleNickName
        {
            get { return _mainRoleConfigData.NickName; }
            // Writes the name to both the config copy and the saved state, then saves.
            set
            {
                _mainRoleConfigData.NickName = value;

                GLDStateModel.LeaderboardStateData.MainRoleNickName = value;
                GLDStateModel.SaveState();
            }
        }

        #endregion


        #region ----------- AI ------------

        /// <summary>
        /// Applies day-change movers and then offline-time movers, measured from
        /// Owner.LastActiveTime to the local DateTime.Now.
        /// </summary>
        public void RefreshAILikes()
        {
            if (_isFirstDaily)
            {
                return;
            }

            DateTime lastActiveTime = Owner.LastActiveTime;

            DateTime currTime = DateTime.Now;

            // Gives no AI gains when the current time is not after the last active time.
            if (currTime <= lastActiveTime)
            {
                return;
            }

            List<GLDLeaderboardRoleRankData> rankDatas = RoleRankDatas;

            // Any calendar-date change grants daily movers once per call, however many days have
            // passed.
            if (IsNewDaily(ref currTime, ref lastActiveTime))
            {
                CalculateDailyMovers(_mainRoleRankData.Ranking, rankDatas, _unitConfigData.AIDailyConfigData);
            }

            // Offline time is applied as well, so a new day gets both kinds of gain.
            float offlineMinutes = GetOfflineMinutes(ref currTime, ref lastActiveTime);
            if (offlineMinutes > 0f)
                CalculateTimeMovers(offlineMinutes, _mainRoleRankData.Ranking, rankDatas, _unitConfigData.AITimeConfigData);
        }

        private bool IsNewDaily(ref DateTime currTime, ref DateTime lastTime)
        {
            // Compares date parts only. For example, 23:59 and 00:01 on the next day count as a
            // new day although two minutes passed.
            return currTime.Day != lastTime.Day
                   || currTime.Year != lastTime.Year
                   || currTime.Month != lastTime.Month;
        }

        private float GetOfflineMinutes(ref DateTime currTime, ref DateTime lastTime)
        {
            return (float)(currTime - lastTime).TotalMinutes;
        }

        /// <summary>
        /// Splits every role except the main one into neighbours near the main role's rank and
        /// others. Each group then gets gains from the behaviour picked by the main role's rank.
        /// </summary>
        private void CalculateDailyMovers(int mainRoleRanking, List<GLDLeaderboardRoleRankData> rankDatas, GLDLeaderboardAIDailyConfigData dailyConfigData)
        {
            GLDLeaderboardAIBehaviorData bevDataInst = GetAIBehaviorData(mainRoleRanking, dailyConfigData);
            // If no bracket matches the rank, there are no daily gains.
            if (bevDataInst == null)
            {
                return;
            }

            List<GLDLeaderboardRoleRankData> neighborRankDatas = new List<GLDLeaderboardRoleRankData>(dailyConfigData.NeighborCount);
            List<GLDLeaderboardRoleRankData> otherRankDatas = new List<GLDLeaderboardRoleRankData>(rankDatas.Count - dailyConfigData.NeighborCount / 2 -1);

            // 自己的上方邻居
            int abovePickNum = dailyConfigData.NeighborCount / 2;
            // Index mainRoleRanking - 2 is the role directly above the main role, and the first
            // NeighborCount / 2 roles going up are neighbours. Example: NeighborCount 5 at rank 4
            // takes indexes 2 and 1 above and 4, 5 and 6 below, leaving index 0 and index 7 onward
            // as others.
            for (int i = mainRoleRanking - 2, counter=0; i >= 0; i--, counter++)
            {
                if (counter < abovePickNum)
                    neighborRankDatas.Add(rankDatas[i]);
                else
                    otherRankDatas.Add(rankDatas[i]);
            }

            // 自己的下方邻居
            int belowPickNum = dailyConfigData.NeighborCount - abovePickNum;
            // Index mainRoleRanking is the role directly below, and the rest of NeighborCount
            // comes from here. An odd count therefore puts the extra neighbour below.
            for (int i = mainRoleRanking, counter = 0; i < rankDatas.Count; i++, counter++)
            {
                if (counter < belowPickNum)
                    neighborRankDatas.Add(rankDatas[i]);
                else
                    otherRankDatas.Add(rankDatas[i]);
            }

            // Neighbours gain first. The lists hold role objects, so the reordering each gain
            // causes does not change which group a role is in.
            GainDailyMoverLikes(neighborRankDatas, bevDataInst.NeighborGainData, rankDatas);
            GainDailyMoverLikes(otherRankDatas, bevDataInst.OtherGainData, rankDatas);
        }

        private GLDLeaderboardAIBehaviorData GetAIBehaviorData(int mainRoleRanking, GLDLeaderboardAIDailyConfigData dailyConfigData)
        {
            List<GLDLeaderboardAIBehaviorData> bevDatas = dailyConfigData.BehaviorDatas;

            foreach (GLDLeaderboardAIBehaviorData bevData in bevDatas)
            {
                // Brackets include both ends, and the first match in list order wins.
                if (mainRoleRanking < bevData.PlayerMinRank || mainRoleRanking > bevData.PlayerMaxRank)
                    continue;

                return bevData;
            }

            return null;
        }

        /// <summary>
        /// Draws a number of roles from the gain data's count range and gives each one a random
        /// gain from its likes range.
        /// </summary>
        private void GainDailyMoverLikes(List<GLDLeaderboardRoleRankData> moverRankDatas, GLDLeaderboardAIGainData gainData, List<GLDLeaderboardRoleRankData> rankDatas)
        {
            TallenorRandomIdGenerator randomGenerator = new TallenorRandomIdGenerator(moverRankDatas.Count);

            int roleCount = TallenorMath.RandomInRange(gainData.RoleMinCount, gainData.RoleMaxCount);
            for(int i = 0; i < roleCount; i++)
            {
                GLDLeaderboardRoleRankData aiRoleData = moverRankDatas[randomGenerator.RandomId];

                int likes = TallenorMath.RandomInRange(gainData.GainMinLikes, gainData.GainMaxLikes);

                GainAILikes(aiRoleData, likes, rankDatas);
            }
        }

        /// <summary>
        /// Adds likes and moves the role only upward: each role with fewer likes shifts down one
        /// slot and gets a new Ranking. This includes the main role, whose Ranking updates with the
        /// shift.
        /// </summary>
        private void GainAILikes(GLDLeaderboardRoleRankData aiRoleData, int likes, List<GLDLeaderboardRoleRankData> rankDatas)
        {
            AddRoleRankLikes(aiRoleData, likes);

            int dstIndex = aiRoleData.Ranking - 1;
            for (int i = dstIndex - 1; i >= 0; i--)
            {
                GLDLeaderboardRoleRankData rankData = rankDatas[i];
                // Ties stop the move, unlike the main role's reposition, so an AI role stays below
                // roles with equal likes. Example: with X at 100 and Y at 80, an AI at rank 3 with
                // 70 that gains 15 passes Y and stops below X at rank 2.
                if (aiRoleData.Likes <= rankData.Likes)
                    break;

                rankDatas[i + 1] = rankData;
                rankData.Ranking = i + 2;

                dstIndex = i;
            }

            rankDatas[dstIndex] = aiRoleData;
            aiRoleData.Ranking = dstIndex + 1;
        }

        private void CalculateTimeMovers(float offlineMinutes, int mainRoleRanking, List<GLDLeaderboardRoleRankData> rankDatas, GLDLeaderbaordAITimeConfigData timeConfigData)
        {
            // Movers scale with offline time at MoversPerDay per 1440 minutes, capped at
            // MaxExtraMovers. Example: 10 per day over 360 minutes gives 2.5.
            float dstMoversCount = Mathf.Min(timeConfigData.MoversPerDay * offlineMinutes / 1440f , timeConfigData.MaxExtraMovers);

            List<GLDLeaderboardRoleRankData> dstMovers = new List<GLDLeaderboardRoleRankData>(Mathf.CeilToInt(dstMoversCount));

            // Each whole unit adds one mover, and the same role can be picked more than once.
            while (dstMoversCount >= 1f)
            {
                GLDLeaderboardRoleRankData mover = GetRandomMover(rankDatas, mainRoleRanking);
                dstMovers.Add(mover);

                --dstMoversCount;
            }

            if (dstMoversCount > 0f)
            {
                // The draw is one of 0.00 to 0.99, since the integer Range excludes 100. The
                // leftover fraction adds one mover when it is at most the draw, so 2.5 gives two
                // movers plus a third when the draw is 0.50 or more.
                float refValue = UnityEngine.Random.Range(0, 100) / 100f;
                if (dstMoversCount <= refValue)
                {
                    GLDLeaderboardRoleRankData mover = GetRandomMover(rankDatas, mainRoleRanking);
                    dstMovers.Add(mover);
                }
            }

            foreach (GLDLeaderboardRoleRankData mover in dstMovers)
            {
                // Higher places gain more, because Count minus Ranking is 0 for the last role.
                // Example: with 50 roles, rank 10, base 20 and place factor 2, the gain is 100
                // before the random factor, and a factor of 1.2 makes it 120.
                int gainLikes = timeConfigData.GainBaseLikes + (rankDatas.Count - mover.Ranking) * timeConfigData.GainPlaceFactor;
                gainLikes = Mathf.RoundToInt(gainLikes * UnityEngine.Random.Range(timeConfigData.GainRandomMinFactor, timeConfigData.GainRandomMaxFactor));

                GainAILikes(mover, gainLikes, rankDatas);
            }
        }

        private GLDLeaderboardRoleRankData GetRandomMover(List<GLDLeaderboardRoleRankData> rankDatas, int mainRoleRanking)
        {
            // Picks an index from 0 to Count - 2, because the integer Range excludes its max. A
            // role ranked above the main role is returned as it is; from the main role's index on,
            // the next index is used. With Ranking equal to index plus one, this skips the main
            // role and still lets the last role be picked.
            int randomIndex = UnityEngine.Random.Range(0, rankDatas.Count - 1);
            GLDLeaderboardRoleRankData mover = rankDatas[randomIndex];
            return mover.Ranking < mainRoleRanking ? mover : rankDatas[randomIndex + 1];
        }

        #endregion
    }
}
