/*
 * Plain data classes for leaderboard AI config. The daily config holds a neighbor count and
 * behaviors keyed by player rank bounds. Each behavior has separate role-count and like-gain
 * ranges for neighbors and for others. The time config holds movers per day, extra movers and
 * like-gain factors. Each ToString formats its fields for logging, and nested objects print
 * through their own ToString.
 */
using System.Collections.Generic;

namespace Game.GLD
{
    /// <summary>
    /// AI的每日每点赞配置数据
    /// </summary>
    public class GLDLeaderboardAIDailyConfigData
    {
        public int NeighborCount;
        
        public List<GLDLeaderboardAIBehaviorData> BehaviorDatas = new List<GLDLeaderboardAIBehaviorData>();
        
        public override string ToString()
        {
            // Each behavior prints on its own line after a leading newline. An empty list prints
            // only that newline.
            var behaviorString = "\n";
            foreach (var behaviorData in BehaviorDatas)
            {
                behaviorString += behaviorData + "\n";
            }
            
            return string.Format("NeighborCount: {0}, BehaviorDatas: {1}", NeighborCount, behaviorString);
        }
    }
    
    /// <summary>
    /// AI的单个行为数据
    /// </summary>
    public class GLDLeaderboardAIBehaviorData
    {
        public int PlayerMinRank;
        public int PlayerMaxRank;
        
        public GLDLeaderboardAIGainData NeighborGainData;
        public GLDLeaderboardAIGainData OtherGainData;
        
        public override string ToString()
        {
            // string.Format prints a null gain entry as empty text.
            return string.Format("PlayerMinRank: {0}, PlayerMaxRank: {1}, NeighborGainData: {2}, OtherGainData: {3}", PlayerMinRank, PlayerMaxRank, NeighborGainData, OtherGainData);
        }
    }

    /// <summary>
    /// AI的获取数据
    /// </summary>
    public class GLDLeaderboardAIGainData
    {
        public int RoleMinCount;
        public int RoleMaxCount;
        
        public int GainMinLikes;
        public int GainMaxLikes;
        
        public override string ToString()
        {
            return string.Format("RoleMinCount: {0}, RoleMaxCount: {1}, GainMinLikes: {2}, GainMaxLikes: {3}", RoleMinCount, RoleMaxCount, GainMinLikes, GainMaxLikes);
        }
    }
    
    /// <summary>
    /// AI的每点赞配置数据
    /// </summary>
    public class GLDLeaderbaordAITimeConfigData
    {
        /// <summary>
        /// Spelling of this class name must match wherever it is referenced, including
        /// GLDLeaderboardUnitConfigData.
        /// </summary>
        public int MoversPerDay;
        
        public int MaxExtraMovers;
        
        public int GainBaseLikes;
        public int GainPlaceFactor;
        
        public float GainRandomMinFactor;
        public float GainRandomMaxFactor;
        
        public override string ToString()
        {
            return string.Format("MoversPerDay: {0}, MaxExtraMovers: {1}, GainBaseLikes: {2}, GainPlaceFactor: {3}, GainRandomMinFactor: {4}, GainRandomMaxFactor: {5}", MoversPerDay, MaxExtraMovers, GainBaseLikes, GainPlaceFactor, GainRandomMinFactor, GainRandomMaxFactor);
        }
    }
}
