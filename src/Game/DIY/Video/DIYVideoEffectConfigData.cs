/*
 * Holds the transition effect list read from a JSON resource, together with a lookup built over
 * it. Instance loads the file on first access and caches it in a static field. TransitionDataDic
 * is built on the first lookup and keeps the first entry for each duplicate Id. GetBackgroundData
 * finds a transition by id through that dictionary.
 */
using System.Collections.Generic;
using ZenmeNia;
using LitJson;
using UnityEngine;

namespace Game.DIY.Video
{
    public class DIYVideoEffectConfigData
    {
        private const string CONFIG_ASSET_PATH = "video/config/diy_video_config_data_effect";

        public List<DIYVideoEffectData> TransitionDatas = new List<DIYVideoEffectData>();

        #region Load

        private static DIYVideoEffectConfigData _instance;

        [JsonIgnore]
        public static DIYVideoEffectConfigData Instance
        {
            // If loading yields null, nothing is cached and the next access tries to load again.
            get { return _instance ?? (_instance = LoadData()); }
        }

        private static DIYVideoEffectConfigData LoadData()
        {
            return TallenorData.LoadFromJsonResource<DIYVideoEffectConfigData>(CONFIG_ASSET_PATH);
        }

        private Dictionary<string, DIYVideoEffectData> _transitionDataDic;

        private Dictionary<string, DIYVideoEffectData> TransitionDataDic
        {
            get
            {
                if (_transitionDataDic == null)
                {
                    // Built once, so entries added to TransitionDatas afterwards are not seen by
                    // lookups.
                    _transitionDataDic = new Dictionary<string, DIYVideoEffectData>(TransitionDatas.Count);

                    foreach (var transitionData in TransitionDatas)
                    {
                        if (_transitionDataDic.ContainsKey(transitionData.Id))
                        {
                            continue;
                        }

                        _transitionDataDic.Add(transitionData.Id, transitionData);
                    }
                }

                return _transitionDataDic;
            }
        }

        public DIYVideoEffectData GetBackgroundData(string bgId)
        {
            return TransitionDataDic.GetValue(bgId);
        }

        #endregion
    }
}
