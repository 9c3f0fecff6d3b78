/*
 * Root leaderboard config: the main role id, the role display entries and the two AI configs.
 */
using System.Collections.Generic;

namespace Game.GLD
{
    /// <summary>
    /// 排行榜配置数据
    /// </summary>
    public class GLDLeaderboardUnitConfigData
    {
        public string MainRoleId;
        
        public List<GLDLeaderboardRoleConfigData> RoleConfigDatas = new List<GLDLeaderboardRoleConfigData>();

        public GLDLeaderboardAIDailyConfigData AIDailyConfigData;
        
        public GLDLeaderbaordAITimeConfigData AITimeConfigData;
        
        public override string ToString()
        {
            // Each role prints on its own line. string.Format prints null AI configs as empty
            // text.
            var roleString = "\n";
            foreach (var roleConfigData in RoleConfigDatas)
            {
                roleString += roleConfigData + "\n";
            }
            
            return string.Format("MainRoleId: {0}, RoleConfigDatas: {1}, AIDailyConfigData: {2}, AITimeConfigData: {3}", MainRoleId, roleString, AIDailyConfigData, AITimeConfigData);
        }
    }
}
