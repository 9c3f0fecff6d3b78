/*
 * Holds the DIY request configuration, loaded once from a JSON resource: lists of follower,
 * step-tool and title entries, plus fixed prefab paths and limits. On first lookup, each list is
 * indexed into a private dictionary keyed by follower id, step type or title id, and the public
 * lookup methods read only those dictionaries. Three small data classes describe one follower, one
 * step tool and one title entry.
 */
using System.Collections.Generic;
using ZenmeNia;
using LitJson;

namespace Game.DIY.Request
{
    public class DIYRequestConfigData
    {
        /// <summary>
        /// Resource path of the JSON that fills the public lists of this class; the other paths
        /// point to panel prefabs.
        /// </summary>
        private const string CONFIG_ASSET_PATH = "request/diy_request_config_data";

        [JsonIgnore]
        public const string FOLLOWER_PANEL_ASSET_PATH = "request/follower/diy_request_follower_panel";

        public List<DIYRequestFollowerConfigData> FollowerDatas;

        private Dictionary<string, DIYRequestFollowerConfigData> _followerDic;

        /// <summary>
        /// Upper bound on stored requests; the request system stops generating new ones once this
        /// many exist.
        /// </summary>
        [JsonIgnore]
        public const int CONTENT_MAX_COUNT = 3;

        [JsonIgnore]
        public const int CONTENT_STEP_MAX_COUNT = 3;

        [JsonIgnore]
        public const string CONTENT_PANEL_ASSET_PATH = "request/content/diy_request_content_panel";

        [JsonIgnore]
        public const string RESULT_PANEL_ASSET_PATH = "request/content/diy_request_result_panel";

        public List<DIYRequestToolConfigData> ToolDatas = new List<DIYRequestToolConfigData>();

        private Dictionary<DIYStepType, DIYRequestToolConfigData> _toolDic;

        public List<DIYRequestTitleConfigData> TitleDatas = new List<DIYRequestTitleConfigData>();
        private Dictionary<string, DIYRequestTitleConfigData> _titleDic;

        [JsonIgnore]
        public static DIYRequestConfigData Instance
        {
            // Loads on first access and keeps the result. If the loader returns null, nothing is
            // cached and the next access tries again.
            get { return _instance ?? (_instance = LoadConfigData()); }
        }

        private static DIYRequestConfigData _instance;

        private static DIYRequestConfigData LoadConfigData()
        {
            return TallenorData.LoadFromJsonResource<DIYRequestConfigData>(CONFIG_ASSET_PATH);
        }

        ///  Follower ///
        private Dictionary<string, DIYRequestFollowerConfigData> FollowerDic
        {
            get
            {
                // The index is built once on first use and then kept; changes made to
                // FollowerDatas afterwards do not reach it.
                if (_followerDic == null) 
                {
                    // FollowerDatas has no initializer, so JSON without the field would leave it
                    // null; an empty list keeps Count and the loop valid.
                    if (FollowerDatas == null) 
                    {
                        FollowerDatas = new List<DIYRequestFollowerConfigData>();
                    }

                    _followerDic = new Dictionary<string, DIYRequestFollowerConfigData>(FollowerDatas.Count);
                    foreach (DIYRequestFollowerConfigData followerData in FollowerDatas)
                    {
                        // On duplicate ids the first entry wins: with two entries both having id
                        // "a", lookups return the one earlier in the list.
                        if (_followerDic.ContainsKey(followerData.Id)) 
                        {
                            continue;
                        }

                        _followerDic.Add(followerData.Id, followerData);
                    }
                }

                return _followerDic;
            }
        }

        /// <summary>
        /// Checks only the configured follower index; the request system uses it to decide whether
        /// a follower goes back into the waiting pool.
        /// </summary>
        public bool HasFollower(string followId)
        {
            return FollowerDic.ContainsKey(followId);
        }

        public DIYRequestFollowerConfigData GetFollowerData(string followId)
        {
            return FollowerDic.GetValue(followId);
        }

        ///  StepTool ///
        private Dictionary<DIYStepType, DIYRequestToolConfigData> ToolDic
        {
            get
            {
                if (_toolDic == null) 
                {
                    _toolDic = new Dictionary<DIYStepType, DIYRequestToolConfigData>(ToolDatas.Count);
                    foreach (DIYRequestToolConfigData toolData in ToolDatas)
                    {
                        // As with followers, the first entry for each step type wins.
                        if (_toolDic.ContainsKey(toolData.StepType)) 
                        {
                            continue;
                        }
                        _toolDic.Add(toolData.StepType, toolData);
                    }
                }
                return _toolDic;
            }
        }

        public DIYRequestToolConfigData GetToolData(DIYStepType stepType)
        {
            return ToolDic.GetValue(stepType);
        }

        ///  Title ///
        private Dictionary<string, DIYRequestTitleConfigData> TitleDic
        {
            get
            {
                if (_titleDic == null)
                {
                    _titleDic = new Dictionary<string, DIYRequestTitleConfigData>(TitleDatas.Count);
                    foreach (DIYRequestTitleConfigData titleData in TitleDatas)
                    {
                        // Title ids follow the same first-entry-wins rule.
                        if (_titleDic.ContainsKey(titleData.Id))
                        {
                            continue;
                        }

                        _titleDic.Add(titleData.Id, titleData);
                    }
                }

                return _titleDic;
            }
        }

        public DIYRequestTitleConfigData GetTitleData(string titleId)
        {
            return TitleDic.GetValue(titleId);
        }
    }

    /// <summary>
    /// One configured follower. Its Id is what DIYRequestContentData.FollowerId and the request
    /// system's waiting pool refer to.
    /// </summary>
    public class DIYRequestFollowerConfigData
    {
        public string Id = string.Empty;
        public string IconAssetPath = string.Empty;
        public string BgAssetPath = string.Empty;
    }

    /// <summary>
    /// Icon for one step type, returned through GetToolData.
    /// </summary>
    public class DIYRequestToolConfigData
    {
        public DIYStepType StepType;
        public string IconAssetPath = string.Empty;
    }

    public class DIYRequestTitleConfigData
    {
        public string Id = string.Empty;
        public string Text = string.Empty;
        public bool ContainCategory;
    }
}
