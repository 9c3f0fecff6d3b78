/*
 * Stores the player's open DIY requests and saves them as JSON under the app's persistent data
 * folder. A lazily loaded Instance reads the file, or starts empty. AddContentData and
 * RemoveContentData keep the ContentDatas list and an id-keyed dictionary in step and save after
 * each change. ProcessingContentId marks the request being worked on; it is not saved, so it is -1
 * after each load. The classes at the end describe one request and its steps.
 */
using System.Collections.Generic;
using ZenmeNia;
using LitJson;
using System.IO;
using UnityEngine;

namespace Game.DIY.Request
{
    public class DIYRequestData
    {
        private const string RECORD_FILE_NAME = "diy_request_data.json";

        /// <summary>
        /// -1 means no request is in progress; CurrContentData looks this id up through the
        /// dictionary.
        /// </summary>
        [JsonIgnore]
        public int ProcessingContentId = -1;

        private static string AssetDirectory
        {
            get 
            {
                // Creates persistentDataPath/diy whenever it is missing, on every access, so the
                // save file can be created inside it.
                string directory = Path.Combine(Application.persistentDataPath, "diy");
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                return directory;
            }
        }

        private static string GetAssetFullPath(string path)
        {
            return Path.Combine(AssetDirectory, path);
        }

        [JsonIgnore]
        public static DIYRequestData Instance
        {
            get { return _instance ?? (_instance = LoadData()); }
        }

        private static DIYRequestData _instance;

        private static DIYRequestData LoadData()
        {
            string jsonAssetPath = GetAssetFullPath(RECORD_FILE_NAME);
            DIYRequestData jsonData = TallenorData.LoadFromJsonFile<DIYRequestData>(jsonAssetPath);

            // If the loader returns null, a fresh empty instance is used, so Instance is never
            // null.
            return jsonData ?? new DIYRequestData();
        }

        private static void SaveData()
        {
            string jsonAssetPath = GetAssetFullPath(RECORD_FILE_NAME);
            // Always writes Instance, not the object the change was made on; the saved data
            // matches only when changes go through Instance.
            TallenorData.SaveToJsonFile(Instance, jsonAssetPath);
        }

        public List<DIYRequestContentData> ContentDatas = new List<DIYRequestContentData>();

        [JsonIgnore]
        public DIYRequestContentData CurrContentData
        {
            get { return GetContentData(ProcessingContentId); }
        }

        /// <summary>
        /// Saved counter for request ids. The request system passes it to the generator and
        /// increments it just before AddContentData, whose save then stores the new value.
        /// </summary>
        public int NextContentId = 1;

        private Dictionary<int, DIYRequestContentData> _contentDataDic;

        private Dictionary<int, DIYRequestContentData> ContentDataDic
        {
            get
            {
                // Indexed from ContentDatas once, on first use; on duplicate ids the first entry
                // is kept.
                if (_contentDataDic == null)
                {
                    _contentDataDic = new Dictionary<int, DIYRequestContentData>();
                    foreach (DIYRequestContentData contentDta in ContentDatas) 
                    {
                        if (_contentDataDic.ContainsKey(contentDta.Id)) 
                        {
                            continue;
                        }

                        _contentDataDic.Add(contentDta.Id, contentDta);
                    }
                }

                return _contentDataDic;
            }
        }

        public void AddContentData(DIYRequestContentData contentData)
        {
            if (contentData == null)
            {
                return;
            }

            // A request whose id is already stored is ignored and nothing is saved, so each id
            // maps to at most one request.
            if (ContentDataDic.ContainsKey(contentData.Id))
            {
                return;
            }

            ContentDatas.Add(contentData);
            ContentDataDic.Add(contentData.Id, contentData);

            SaveData();
        }

        public DIYRequestContentData GetContentData(int contentId)
        {
            return ContentDataDic.GetValue(contentId);
        }

        public void RemoveContentData(DIYRequestContentData contentData)
        {
            if (contentData == null)
            {
                return;
            }

            if (!ContentDataDic.ContainsKey(contentData.Id))
            {
                return;
            }

            // The list and the dictionary are updated together so they stay in step, and the
            // result is saved.
            ContentDatas.Remove(contentData);
            ContentDataDic.Remove(contentData.Id);

            SaveData();
        }
    }

    public class DIYRequestContentData
    {
        public int Id;
        public DIYSceneType SceneType;
        public string FollowerId = string.Empty;

        public string TitleId = string.Empty;
        public string CategoryName = string.Empty;

        public List<DIYRequestContentStepData> StepDatas = new List<DIYRequestContentStepData>();

        public int RewardLikes;

        public void AddStepData(DIYRequestContentStepData contentStepData)
        {
            if (contentStepData == null)
            {
                return;
            }

            StepDatas.Add(contentStepData);
        }

        /// <summary>
        /// Linear scan that returns the first step of the given type, or null when none matches.
        /// </summary>
        public DIYRequestContentStepData GetStepData(DIYStepType stepType)
        {
            foreach (DIYRequestContentStepData stepData in StepDatas)
            {
                if (stepData.StepType == stepType)
                {
                    return stepData;
                }
            }

            return null;
        }
    }

    [System.Serializable]
    public class DIYRequestContentStepData
    {
        public DIYStepType StepType;
        public string ContentId = string.Empty;
        public string FuzzyId = string.Empty;
        public bool IsFinished;
    }
}
