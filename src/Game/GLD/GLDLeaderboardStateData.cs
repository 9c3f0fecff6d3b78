/*
 * Saved leaderboard state: the main role's nickname and one rank record per role. Each record
 * holds likes, current ranking and previous ranking. ToString lists the records on separate lines
 * for logging.
 */
using System.Collections.Generic;

namespace Game.GLD
{
    /// <summary>
    /// 排行榜数据
    /// </summary>
    public class GLDLeaderboardStateData
    {
        public string MainRoleNickName = string.Empty;
        
        /// <summary>
        /// Starts as an empty list, so enumeration in ToString works before any data is added.
        /// </summary>
        public List<GLDLeaderboardRoleRankData> RankDatas = new List<GLDLeaderboardRoleRankData>();
        
        public override string ToString()
        {
            var rankString = "\n";
            foreach (var rankData in RankDatas)
            {
                rankString += rankData + "\n";
            }
            
            return string.Format("MainRoleNickName: {0}, RankDatas: {1}", MainRoleNickName, rankString);
        }
    }
    
    /// <summary>
    /// 排行榜单个角色数据
    /// </summary>
    public class GLDLeaderboardRoleRankData : GLDLeaderboardBaseData
    {
        public int Likes;
        
        public int Ranking;
        public int LastRanking;
        
        public override string ToString()
        {
            // The inherited RoleId is not included, so log lines do not show which role each
            // record belongs to.
            return string.Format("Likes: {0}, Ranking: {1}, LastRanking: {2}", Likes, Ranking, LastRanking);
        }
    }
}
