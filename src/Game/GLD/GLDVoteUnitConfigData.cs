/*
 * Holds per-place vote configuration, four integer factors for each GLDVotePlace, and looks
 * entries up through a dictionary built from the list on first access.
 */
using System.Collections.Generic;
using ZenmeNia;

namespace Game.GLD
{
    public class GLDVoteUnitConfigData
    {
        public List<GLDVotePlaceConfigData> PlaceConfigDatas;

        /// <summary>
        /// When a place appears twice, the first entry wins; the index is built once, so later
        /// edits to the list are not seen.
        /// </summary>
        private Dictionary<GLDVotePlace, GLDVotePlaceConfigData> PlaceConfigDataDic
        {
            get
            {
                if (_placeConfigDataDic == null)
                {
                    _placeConfigDataDic = new Dictionary<GLDVotePlace, GLDVotePlaceConfigData>(PlaceConfigDatas.Count);
                    foreach (var placeConfig in PlaceConfigDatas)
                    {
                        if (_placeConfigDataDic.ContainsKey(placeConfig.Place))
                        {
                            continue;
                        }

                        _placeConfigDataDic.Add(placeConfig.Place, placeConfig);
                    }
                }

                return _placeConfigDataDic;
            }
        }
        private Dictionary<GLDVotePlace, GLDVotePlaceConfigData> _placeConfigDataDic;



        public GLDVotePlaceConfigData GetPlaceConfigData(GLDVotePlace place)
        {
            return PlaceConfigDataDic.GetValue(place);
        }
    }

    /// <summary>
    /// One factor for each pairing of the Task/NoTask and RV/NoRV parts of the field names; which
    /// factor applies is left to callers.
    /// </summary>
    public class GLDVotePlaceConfigData
    {
        public GLDVotePlace Place;
        public int TaskRVFactor;
        public int TaskNoRVFactor;
        public int NoTaskRVFactor;
        public int NoTaskNoRVFactor;
    }
}
