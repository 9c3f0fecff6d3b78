/*
 * Turns config from gld/gld_like_config, plus the player's counts and flags from
 * Owner.StatisticsUnit, into like, dislike and view numbers using Unity's random ranges. For a
 * video, base likes get a mission-step reward added, dislikes come from that total, and views come
 * from likes plus dislikes. Vote likes and contest likes are drawn separately. The unit keeps no
 * state of its own, so InitState does nothing.
 */
using UnityEngine;

namespace Game.GLD
{
    public class GLDLikeUnit : GLDControlUnitBase
    {
        private GLDLikeUnitConfigData _unitConfigData;

        public GLDLikeUnit(GLDControl owner) : base(owner) { }

        protected override void InitConfig()
        {
            InitConfigData();
        }

        protected override void InitState()
        {
        }

        private void InitConfigData()
        {
            _unitConfigData = LoadData<GLDLikeUnitConfigData>("gld/gld_like_config");
        }

        public float VideoGainDecayFactor { get { return _unitConfigData.VideoGainDecayFactor; } }
        public float ContestStylingBonusFactor { get { return _unitConfigData.ContestConfigData.StylingBonusFactor;} }

        public GLDLikeStatusData GenerateVideoStatusData(int requestStepTotalCount, int requestStepCompleteCount)
        {
            int likes = GenerateVideoBaseLikes();
            int rewardLikes = GenerateVideoRequestRewardLikes(likes,requestStepTotalCount, requestStepCompleteCount);
            likes += rewardLikes;

            int dislikes = GenerateVideoDisikes(likes, requestStepTotalCount, requestStepCompleteCount);
            int views = GenerateVideoViews(likes, dislikes);

            return new GLDLikeStatusData(){Likes = likes, Dislikes = dislikes, Views = views};
        }

        /// <summary>
        /// Example: base 100, 3 contest wins at 20 each and 4 DIYs at 5 each give 180.
        /// </summary>
        public int GenerateVideoBaseLikes()
        {
            GLDLikeVideoLikeConfigData configData = _unitConfigData.VideoLikeConfigData;

            int winContestCount = Owner.StatisticsUnit.GetCount(GLDStatisticsCountType.WinContest);
            int winContestVideoAddedLikes = configData.ContestAddedLikes * winContestCount;

            int completeDIYCount = Owner.StatisticsUnit.GetCount(GLDStatisticsCountType.CompleteDIY);
            int completeDIYVideoAddedLikes = configData.DIYAddedLikes * completeDIYCount;

            int baseLikes = configData.BaseLikes + winContestVideoAddedLikes + completeDIYVideoAddedLikes;

            return baseLikes;
        }

        public int GenerateVideoRequestRewardLikes(int baseLikes, int requestStepTotalCount, int requestStepCompleteCount)
        {
            // No requested steps means no reward.
            if (requestStepTotalCount <= 0)
                return 0;

            GLDLikeVideoLikeConfigData configData = _unitConfigData.VideoLikeConfigData;

            // The bonus factors are percents: each finished step adds MissionStepBonusFactor, and
            // finishing all of them adds MissionCompleteBonusFactor. Example: base 180 with step
            // bonus 10 and 2 of 3 steps done gives 20%, or 36; all 3 done with a complete bonus of
            // 30 gives 60%, or 108.
            float factor = configData.MissionStepBonusFactor * requestStepCompleteCount;
            if (requestStepCompleteCount >= requestStepTotalCount)
            {
                factor += configData.MissionCompleteBonusFactor;
            }
            int addedLikes = Mathf.RoundToInt(baseLikes * factor / 100f);

            return addedLikes;
        }

        public int GenerateVideoDisikes(int likes, int requestStepTotalCount, int requestStepCompleteCount)
        {
            GLDLikeVideoDislikeConfigData configData = _unitConfigData.VideoDislikeConfigData;

            // The factor is a share of likes, drawn from the base range.
            float factor = UnityEngine.Random.Range(configData.MinBaseFactor, configData.MaxBaseFactor);

            // With no requested steps, only the base factor applies.
            if (requestStepTotalCount > 0)
            {
                if (requestStepCompleteCount < requestStepTotalCount)
                {
                    factor += configData.IncompleteAddedFactor;
                }
                // Scales by the share of steps left, so finishing every step gives zero dislikes.
                // Example: 0.1 plus 0.2 with 1 of 3 steps done becomes 0.2, so 200 likes give 40
                // dislikes.
                factor *= (requestStepTotalCount -requestStepCompleteCount) / (float)requestStepTotalCount;
            }

            int dislikes = Mathf.RoundToInt(likes * factor);

            return dislikes;
        }

        public int GenerateVideoViews(int likes, int dislikes)
        {
            GLDLikeVideoViewConfigData configData = _unitConfigData.VideoViewConfigData;

            float factor = UnityEngine.Random.Range(configData.MinFactor, configData.MaxFactor);
            // Views are a random multiple of likes plus dislikes.
            int views = Mathf.RoundToInt((likes + dislikes) * factor);

            return views;
        }

        public int GenerateVoteLikes()
        {
            GLDLikeVoteConfigData configData = _unitConfigData.VoteConfigData;

            // The integer Range excludes its max, so the + 1 makes MaxLikes reachable.
            int likes = UnityEngine.Random.Range(configData.MinLikes, configData.MaxLikes + 1);

            return likes;
        }

        public int GenerateContestBaseLikes(GLDVotePlace place)
        {
            GLDLikeContestConfigData contestConfigData = _unitConfigData.ContestConfigData;
            GLDLikeContestPlaceConfigData placeConfigData = contestConfigData.GetPlaceConfigData(place);
            // A place with no config gives no base likes, and so no contest likes.
            if (placeConfigData == null)
                return 0;

            int baseLikes = placeConfigData.BaseLikes;

            int winContestCount = Owner.StatisticsUnit.GetCount(GLDStatisticsCountType.WinContest);
            baseLikes += placeConfigData.WinExtraLikes * winContestCount;

            return baseLikes;
        }

        public int GenerateContestLikes(GLDVotePlace place)
        {
            int baseLikes = GenerateContestBaseLikes(place);
            // A zero or negative base is returned unscaled, skipping the random draw.
            if (baseLikes <= 0)
                return baseLikes;

            GLDLikeContestConfigData configData = _unitConfigData.ContestConfigData;

            float randomFactor = UnityEngine.Random.Range(configData.MinRandomFactor, configData.MaxRandomFactor);
            float stylingBonusFactor = StylingTotalBonusFactor;
            // Example: base 100 with random factor 1.1 and two styling flags at 0.1 gives 100
            // times 1.1 times 1.2, which is 132.
            int likes = Mathf.RoundToInt(baseLikes * randomFactor * (1f + stylingBonusFactor));

            return likes;
        }

        /// <summary>
        /// Adds ContestStylingBonusFactor once for each completed DressUp, MakeUp and Hair flag, so
        /// the total runs from zero to three times that factor.
        /// </summary>
        private float StylingTotalBonusFactor
        {
            get
            {
                float stylingFactor = ContestStylingBonusFactor;

                float ret = 0f;
                if (Owner.StatisticsUnit.IsFlagCompleted(GLDStatisticsFlagType.DressUp))
                {
                    ret += stylingFactor;
                }
                if (Owner.StatisticsUnit.IsFlagCompleted(GLDStatisticsFlagType.MakeUp))
                {
                    ret += stylingFactor;
                }
                if (Owner.StatisticsUnit.IsFlagCompleted(GLDStatisticsFlagType.Hair))
                {
                    ret += stylingFactor;
                }

                return ret;
            }
        }
    }
}
