/*
 * Plain config shapes for GLDLikeUnit, filled from gld/gld_like_config by its LoadData call.
 * Video, vote and contest settings each get their own class. GLDLikeContestConfigData also indexes
 * its place entries by GLDVotePlace on first lookup.
 */
using System.Collections.Generic;
using ZenmeNia;

namespace Game.GLD
{
    public class GLDLikeUnitConfigData
    {
        public float VideoGainDecayFactor;
        public GLDLikeVideoLikeConfigData VideoLikeConfigData;
        public GLDLikeVideoDislikeConfigData VideoDislikeConfigData;
        public GLDLikeVideoViewConfigData VideoViewConfigData;
        public GLDLikeVoteConfigData VoteConfigData;
        public GLDLikeContestConfigData ContestConfigData;
    }

    public class GLDLikeVideoLikeConfigData
    {
        public int BaseLikes;
        public int ContestAddedLikes;
        public int DIYAddedLikes;
        /// <summary>
        /// Percent added per finished step; GLDLikeUnit divides the resulting product by 100.
        /// </summary>
        public int MissionStepBonusFactor;
        /// <summary>
        /// Percent added once all requested steps are done.
        /// </summary>
        public int MissionCompleteBonusFactor;
    }

    public class GLDLikeVideoDislikeConfigData
    {
        /// <summary>
        /// The dislike factors are multiples of likes, and IncompleteAddedFactor is added to the
        /// drawn factor while steps are unfinished.
        /// </summary>
        public float MinBaseFactor;
        public float MaxBaseFactor;
        public float IncompleteAddedFactor;
    }

    public class GLDLikeVideoViewConfigData
    {
        /// <summary>
        /// Range for the multiple of likes plus dislikes that gives views.
        /// </summary>
        public float MinFactor;
        public float MaxFactor;
    }

    public class GLDLikeVoteConfigData
    {
        /// <summary>
        /// Both bounds can be reached in GenerateVoteLikes.
        /// </summary>
        public int MinLikes;
        public int MaxLikes;
    }

    public class GLDLikeContestConfigData
    {
        public float MinRandomFactor;
        public float MaxRandomFactor;
        /// <summary>
        /// Added once per completed styling flag, up to three times.
        /// </summary>
        public float StylingBonusFactor;

        public List<GLDLikeContestPlaceConfigData> PlaceConfigDatas;
        private Dictionary<GLDVotePlace, GLDLikeContestPlaceConfigData> _placeConfigDataDic;
        /// <summary>
        /// Built once on first access from PlaceConfigDatas, which must be set by then. Later list
        /// changes are not seen, and the first entry for each place wins.
        /// </summary>
        private Dictionary<GLDVotePlace, GLDLikeContestPlaceConfigData> PlaceConfigDataDic
        {
            get
            {
                if (_placeConfigDataDic == null)
                {
                    _placeConfigDataDic = new Dictionary<GLDVotePlace, GLDLikeContestPlaceConfigData>(PlaceConfigDatas.Count);
                    foreach(GLDLikeContestPlaceConfigData placeConfigData in PlaceConfigDatas)
                    {
                        if (_placeConfigDataDic.ContainsKey(placeConfigData.Place))
                            continue;

                        _placeConfigDataDic.Add(placeConfigData.Place, placeConfigData);
                    }
                }

                return _placeConfigDataDic;
            }
        }

        public GLDLikeContestPlaceConfigData GetPlaceConfigData(GLDVotePlace place)
        {
            return PlaceConfigDataDic.GetValue(place);
        }
    }

    public class GLDLikeContestPlaceConfigData
    {
        public GLDVotePlace Place;
        public int BaseLikes;
        public int WinExtraLikes;
    }
}
