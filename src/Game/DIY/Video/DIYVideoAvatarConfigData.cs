/*
 * Loads the avatar animation config from a JSON resource the first time Instance is read, and
 * keeps it. Lookups go by clip name to the animation entry whose ClipNames list contains that
 * name.
 */
using System.Collections.Generic;
using LitJson;
using ZenmeNia;

namespace Game.DIY.Video {
    public class DIYVideoAvatarConfigData {
        private const string CONFIG_ASSET_PATH = "video/config/diy_video_config_data_avatar";

        private static DIYVideoAvatarConfigData _instance;

        [JsonIgnore]
        public static DIYVideoAvatarConfigData Instance { get { return _instance ?? (_instance = LoadData()); } }

        private static DIYVideoAvatarConfigData LoadData() {
            var result = TallenorData.LoadFromJsonResource<DIYVideoAvatarConfigData>(CONFIG_ASSET_PATH);
            return result;
        }

        #region Anim

        public List<DIYVideoAvatarAnimData> AnimDatas;

        private Dictionary<string, DIYVideoAvatarAnimData> _animDataDic;

        /// <summary>
        /// The index is built on the first lookup and never rebuilt, so later edits to AnimDatas
        /// are not seen. When a clip name appears under several entries, the first entry keeps it.
        /// </summary>
        private Dictionary<string, DIYVideoAvatarAnimData> AnimDataDic {
            get {
                if (_animDataDic == null) {
                    _animDataDic = new Dictionary<string, DIYVideoAvatarAnimData>();
                    foreach (var data in AnimDatas) {
                        foreach (var clipName in data.ClipNames) {
                            if (_animDataDic.ContainsKey(clipName)) {
                                continue;
                            }
                            _animDataDic.Add(clipName, data);
                        }
                    }
                }
                return _animDataDic;
            }
        }

        public DIYVideoAvatarAnimData GetAvatarAnimData(string clipName) {
            return AnimDataDic.GetValue(clipName);
        }

        #endregion
    }

    public class DIYVideoAvatarAnimData {
        public string AssetPath = string.Empty;

        public List<string> ClipNames = new List<string>();
        public string CameraPointId = string.Empty;
    }
}
