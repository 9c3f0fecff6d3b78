/*
 * Holds the video settings. Instance loads them lazily from a JSON resource, and the constants are
 * left out of JSON. Three config lists (background images, titles and background music) each get a
 * dictionary keyed by Id the first time they are looked up, and the Get methods read from those
 * dictionaries.
 */
using System.Collections.Generic;
using LitJson;
using ZenmeNia;

namespace Game.DIY.Video {
    public class DIYVideoConfigData {

        private const string CONFIG_ASSET_PATH = "video/config/diy_video_config_data";

        /// <summary>
        /// These fixed values are never read from the config file. VIDEO_MAX_COUNT also sets how
        /// many recorded videos DIYVideoRecordData keeps.
        /// </summary>
        [JsonIgnore]
        public const float VIDEO_MAIN_SIZE_RATIO = 0.625f;

        [JsonIgnore]
        public const float VIDEO_RECOMMEND_SIZE_RATIO = 0.195f;

        [JsonIgnore]
        public const int VIDEO_MAX_COUNT = 10;

        [JsonIgnore]
        public const int VIDEO_RECOMMEND_MIN_COUNT = 5;

        [JsonIgnore]
        public const int VIDEO_COMMENT_MAX_COUNT = 10;

        [JsonIgnore]
        public const string VIDEO_POPUP_ASSET_PATH = "video/diy_video_popup";

        [JsonIgnore]
        public const int VIDEO_CAMERA_DEPTH = 10;

        /// <summary>
        /// Loaded on first access through Instance and then cached for the rest of the session.
        /// </summary>
        private static DIYVideoConfigData _instance;

        [JsonIgnore]
        public static DIYVideoConfigData Instance { get { return _instance ?? (_instance = LoadData()); } }

        private static DIYVideoConfigData LoadData() {
            var result = TallenorData.LoadFromJsonResource<DIYVideoConfigData>(CONFIG_ASSET_PATH);
            return result;
        }

        #region BgImage

        /// <summary>
        /// Starts as an empty list, so the index builder has something to iterate when the JSON
        /// leaves this field out.
        /// </summary>
        public List<DIYVideoBgImageConfigData> BgImageDatas = new List<DIYVideoBgImageConfigData>();

        private Dictionary<string, DIYVideoBgImageConfigData> _bgImageDataDic;

        /// <summary>
        /// Built once on the first lookup, with capacity preset to the list size. Entries with a
        /// repeated Id are skipped, so the first one wins, and later changes to BgImageDatas are
        /// not reflected.
        /// </summary>
        private Dictionary<string, DIYVideoBgImageConfigData> BgImageDataDic {
            get {
                if (_bgImageDataDic == null) {
                    _bgImageDataDic = new Dictionary<string, DIYVideoBgImageConfigData>(BgImageDatas.Count);
                    foreach (var item in BgImageDatas) {
                        if (_bgImageDataDic.ContainsKey(item.Id)) {
                            continue;
                        }
                        _bgImageDataDic.Add(item.Id, item);
                    }
                }
                return _bgImageDataDic;
            }
        }

        public DIYVideoBgImageConfigData GetBgImageData(string bgId) {
            var bgImageData = BgImageDataDic.GetValue(bgId);
            return bgImageData;
        }

        #endregion

        #region Title

        public List<DIYVideoTitleConfigData> TitleDatas = new List<DIYVideoTitleConfigData>();

        private Dictionary<string, DIYVideoTitleConfigData> _titleDataDic;

        /// <summary>
        /// Same lazy, first-Id-wins index as the background images, here over TitleDatas.
        /// </summary>
        private Dictionary<string, DIYVideoTitleConfigData> TitleDataDic {
            get {
                if (_titleDataDic == null) {
                    _titleDataDic = new Dictionary<string, DIYVideoTitleConfigData>(TitleDatas.Count);
                    foreach (var item in TitleDatas) {
                        if (_titleDataDic.ContainsKey(item.Id)) {
                            continue;
                        }
                        _titleDataDic.Add(item.Id, item);
                    }
                }
                return _titleDataDic;
            }
        }

        /// <summary>
        /// Despite its parameter name, this looks up TitleDatas by title Id.
        /// </summary>
        public DIYVideoTitleConfigData GetTitleData(string bgId) {
            var bgImageData = TitleDataDic.GetValue(bgId);
            return bgImageData;
        }

        #endregion

        #region BgMusic

        public List<DIYVideoBgMusicData> BgMusicDatas = new List<DIYVideoBgMusicData>();

        private Dictionary<string, DIYVideoBgMusicData> _bgMusicDataDic;

        /// <summary>
        /// Same lazy, first-Id-wins index, here over BgMusicDatas.
        /// </summary>
        private Dictionary<string, DIYVideoBgMusicData> BgMusicDataDic {
            get {
                if (_bgMusicDataDic == null) {
                    _bgMusicDataDic = new Dictionary<string, DIYVideoBgMusicData>(BgMusicDatas.Count);
                    foreach (var item in BgMusicDatas) {
                        if (_bgMusicDataDic.ContainsKey(item.Id)) {
                            continue;
                        }
                        _bgMusicDataDic.Add(item.Id, item);
                    }
                }
                return _bgMusicDataDic;
            }
        }

        public DIYVideoBgMusicData GetBgMusicData(string bgId) {
            var data = BgMusicDataDic.GetValue(bgId);
            return data;
        }

        #endregion
    }

    public class DIYVideoBgImageConfigData {
        public string Id = string.Empty;
        public string BgAssetPath = string.Empty;
    }

    public class DIYVideoTitleConfigData {
        public string Id = string.Empty;
        public string SpriteAssetPath = string.Empty;
    }

    /// <summary>
    /// Maps a music Id from the config to the audio clip played for it.
    /// </summary>
    public class DIYVideoBgMusicData {
        public string Id = string.Empty;
        public TallenorAudioID AudioId;
    }
}
