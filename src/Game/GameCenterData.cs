using UnityEngine;

namespace Game
{
    /// <summary>
    /// Achievements and the leaderboard of the platform's game services. No game service is
    /// reachable here, so each report is only logged.
    /// </summary>
    public class GameCenterData
    {
        private static GameCenterData s_Instance;

        public static GameCenterData Instance
        {
            get { return s_Instance ?? (s_Instance = new GameCenterData()); }
        }

        public void AddUserData(string achievementId, int value)
        {
            Debug.Log(string.Format("GameCenterData: achievement {0} = {1}", achievementId, value));
        }

        public void AddUserData(string achievementId, string[] itemIds)
        {
            Debug.Log(string.Format("GameCenterData: achievement {0} items {1}", achievementId, string.Join(",", itemIds)));
        }

        public void SendLeaderBoard(int score)
        {
            Debug.Log("GameCenterData: leaderboard score " + score);
        }
    }
}
