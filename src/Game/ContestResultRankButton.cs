/*
 * Button showing the player's overall ranking. On registration and on each OnUpdateRank call, it
 * writes the rank and an up, same or down arrow from the leaderboard data. PlayArrive pulses the
 * avatar and plays its particles, guarded by isPlaying so overlapping calls are ignored.
 */
using ZenmeNia;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class ContestResultRankButton : GameView
    {
		[Header("Role")]
		[SerializeField]
		private Image			m_AvatarImage;
		[SerializeField]
		private Text			m_RankText;
    	[SerializeField]
		private Image			m_RankIndicatorImage;

        bool isPlaying;
        protected override void OnRegister()
        {
            base.OnRegister();
            OnUpdateRank();
        }

        [Inject]
        public Game.GLD.GLDControl gldControl { get; set; }

        /// <summary>
        /// 更新个人总排行
        /// </summary>
        public void OnUpdateRank()
        {
            var m_Data = gldControl.LeaderboardUnit.MainRoleRankData;
            m_RankText.text = string.Format("{0}", m_Data.Ranking);
            // Smaller ranking numbers are better, so a positive difference means a climb. Example:
            // last 12 and now 8 gives 4, which shows "up".
            int indictation = m_Data.LastRanking - m_Data.Ranking;
            string path = string.Empty;
            if (indictation > 0)
            {
                path = "RankIcon/up";
            }
            else if (indictation == 0)
	        {
                path = "RankIcon/same";
	        }
	        else
	        {
                path = "RankIcon/down";
	        }
            TallenorSprite.SetSprite(m_RankIndicatorImage, path, true);
        }

        public void PlayArrive()
        {
            if (isPlaying)
            {
                return;
            }
            isPlaying = true;
            m_AvatarImage.transform.localScale = Vector3.one;

            LeanTween.cancel(m_AvatarImage.transform.gameObject);
            // Two ping-pong passes of 0.15 s to 1.3x, then the guard clears so the next arrival
            // can play.
            LeanTween.scale(m_AvatarImage.transform.gameObject, Vector3.one * 1.3f, 0.15f).setRepeat(2).setLoopPingPong().setOnComplete(() => {
                isPlaying = false;
            });

            var ps = m_AvatarImage.GetComponentInChildren<ParticleSystem>();
            if (ps != null && !ps.isPlaying)
            {
                ps.Play();
            }
        }
    }
}
