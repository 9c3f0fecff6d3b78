/*
 * Holds DIY configuration loaded lazily from JSON resources. A singleton root read from
 * CONFIG_ASSET_PATH maps scene and step names to further resource paths, and each accessor loads
 * its config on first use and caches it. Public fields without JsonIgnore come from the JSON, and
 * JsonIgnore keeps the computed members out of it. The scene config reloads when CurrSceneType
 * changes; step configs and backgrounds load once per instance.
 */
using System.Collections.Generic;
using ZenmeNia;
using LitJson;
using UnityEngine;

namespace Game.DIY
{
    public class DIYConfigData
    {
        private const string CONFIG_ASSET_PATH = "diy/config/diy_config_data";
        [JsonIgnore] public const string DRAWING_BOARD_ASSET_PATH = "diy/drawing_board_popup";

        private static DIYConfigData _instance;

        /// <summary>
        /// Keys are enum names as produced by ToString(), such as "Cut" for DIYStepType.Cut.
        /// </summary>
        public Dictionary<string, string> SceneConfigAssetPaths = new Dictionary<string, string>();
        public Dictionary<string, string> StepConfigAssetPaths = new Dictionary<string, string>();

        public string BackgroundConfigAssetPath = string.Empty;
        
        private DIYSceneConfigData _currSceneConfigData;
        private DIYCutConfigData _cutConfigData;
        private DIYPatternConfigData _patternConfigData;
        private DIYPatternConfigData _stickerConfigData;
        private DIYPatternConfigData _patternCustomConfigData;
        private DIYPaintConfigData _paintConfigData;
        private DIYDecorationConfigData _decorationConfigData;
        private Dictionary<DIYStepType, DIYStepBackgroundData> _stepBackgroundConfigDataDic;

        public DIYConfigData()
        {
        }
        
        /// <summary>
        /// A missing key yields default(T), which the lazy getters treat as not yet loaded, so they
        /// try again on the next access.
        /// </summary>
        private static T LoadData<T>(IDictionary<string, string> dataPathDic, string dataKey)
        {
            if (!dataPathDic.ContainsKey(dataKey))
            {
                return default(T);
            }

            var assetPath = dataPathDic[dataKey];
            return TallenorData.LoadFromJsonResource<T>(assetPath);
        }
        
        #region -- Entry --

        [JsonIgnore]
        public static DIYConfigData Instance
        {
            get
            {
                // The first access loads the root config; later accesses return the same object.
                return _instance ?? (_instance = LoadConfigData());
            }
        }

        private static DIYConfigData LoadConfigData()
        {
            return TallenorData.LoadFromJsonResource<DIYConfigData>(CONFIG_ASSET_PATH);
        }

        #endregion
        
        #region -- Scene --

        private DIYSceneConfigData LoadSceneConfigData(DIYSceneType sceneType)
        {
            return LoadData<DIYSceneConfigData>(SceneConfigAssetPaths, sceneType.ToString());
        }
        
        [JsonIgnore]
        public DIYSceneType CurrSceneType { get; set; }
        
        [JsonIgnore]
        public DIYSceneConfigData CurrSceneConfigData
        {
            get
            {
                // Reloads when nothing is cached or the cached scene differs. This depends on the
                // loaded data's SceneType matching the key it was loaded under; otherwise every
                // access reloads.
                if (_currSceneConfigData == null || _currSceneConfigData.SceneType != CurrSceneType)
                {
                    _currSceneConfigData = LoadSceneConfigData(CurrSceneType);
                }
                
                return _currSceneConfigData;
            }
        }

        #endregion
        
        #region -- Step --
        
        private T LoadStepConfigData<T>(DIYStepType stepType)
        {
            return LoadData<T>(StepConfigAssetPaths, stepType.ToString());
        }

        #region _CutStep_

        [JsonIgnore]
        public DIYCutConfigData CutConfigData
        {
            get
            {
                if (_cutConfigData == null)
                {
                    _cutConfigData = LoadStepConfigData<DIYCutConfigData>(DIYStepType.Cut);
                }
                return _cutConfigData;
            }
        }

        #endregion
        
        #region _PatternStep_

        [JsonIgnore]
        public DIYPatternConfigData PatternConfigData
        {
            get
            {
                if (_patternConfigData == null)
                {
                    _patternConfigData = LoadStepConfigData<DIYPatternConfigData>(DIYStepType.Pattern);
                }
                return _patternConfigData;
            }
        }

        #endregion
        
        #region _StickerStep_

        /// <summary>
        /// The sticker step reuses the pattern config type under its own step key.
        /// </summary>
        [JsonIgnore]
        public DIYPatternConfigData StickerConfigData
        {
            get
            {
                if (_stickerConfigData == null)
                {
                    _stickerConfigData = LoadStepConfigData<DIYPatternConfigData>(DIYStepType.Sticker);
                }
                return _stickerConfigData;
            }
        }

        #endregion
        
        #region _PatternCustomStep_

        /// <summary>
        /// Customized patterns are read under the Custom step key, again as pattern config data.
        /// </summary>
        [JsonIgnore]
        public DIYPatternConfigData PatternCustomConfigData
        {
            get
            {
                if (_patternCustomConfigData == null)
                {
                    _patternCustomConfigData = LoadStepConfigData<DIYPatternConfigData>(DIYStepType.Custom);
                }
                return _patternCustomConfigData;
            }
        }

        #endregion
        
        #region _PaintStep_

        [JsonIgnore]
        public DIYPaintConfigData PaintConfigData
        {
            get
            {
                if (_paintConfigData == null)
                {
                    _paintConfigData = LoadStepConfigData<DIYPaintConfigData>(DIYStepType.Paint);
                }
                return _paintConfigData;
            }
        }

        #endregion
        
        #region _DecorationStep_

        [JsonIgnore]
        public DIYDecorationConfigData DecorationConfigData
        {
            get
            {
                if (_decorationConfigData == null)
                {
                    _decorationConfigData = LoadStepConfigData<DIYDecorationConfigData>(DIYStepType.Decoration);
                }
                return _decorationConfigData;
            }
        }

        #endregion
        
        #endregion
        
        #region _StepBackground_

        /// <summary>
        /// Reads the resource on every call; StepBackgroundConfigDataDic keeps the cached copy.
        /// </summary>
        public List<DIYStepBackgroundData> LoadBackgroundConfigData()
        {
            return TallenorData.LoadFromJsonResource<List<DIYStepBackgroundData>>(BackgroundConfigAssetPath);
        }

        public Dictionary<DIYStepType, DIYStepBackgroundData> StepBackgroundConfigDataDic
        {
            get
            {
                if (_stepBackgroundConfigDataDic == null)
                {
                    var backgroundDatas = LoadBackgroundConfigData();
                    // The first entry for each step wins, and later duplicates are ignored.
                    _stepBackgroundConfigDataDic = new Dictionary<DIYStepType, DIYStepBackgroundData>(backgroundDatas.Count);
                    foreach (var backgroundData in backgroundDatas)
                    {
                        if (_stepBackgroundConfigDataDic.ContainsKey(backgroundData.StepType))
                        {
                            continue;
                        }

                        _stepBackgroundConfigDataDic.Add(backgroundData.StepType, backgroundData);
                    }
                }

                return _stepBackgroundConfigDataDic;
            }
        }
        
        /// <summary>
        /// Looks up through the map cached by StepBackgroundConfigDataDic, building it on first
        /// use.
        /// </summary>
        public DIYStepBackgroundData GetBackgroundData(DIYStepType stepType)
        {
            return StepBackgroundConfigDataDic.GetValue(stepType);
        }

        #endregion
    }
}
