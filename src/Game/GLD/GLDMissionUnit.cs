/*
 * Builds DIY request contents and the step list of a DIY scene from a config loaded at init.
 * GenerateRequestContent picks a scene type and writes it to the shared DIYConfigData. It then
 * fills the content from the id's mission config when one exists, or at random otherwise, and
 * finally sets the reward from the number of steps added. GenerateSceneStepSequence starts from
 * Style and Cut, adds a request's own steps, tops up from a random pool up to SceneStepMaxCount,
 * and orders the result by the config's StepSequence. The completed-DIY count from the statistics
 * unit steers several of these choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenmeNia;
using Game.DIY;
using Game.DIY.Request;

namespace Game.GLD
{
    public class GLDMissionUnit : GLDControlUnitBase
    {
        #region Public technical methods

        public GLDMissionUnit(GLDControl owner) : base(owner) {}

        #endregion


        #region Protected technical methods

        protected override void InitConfig()
        {
            InitConfigData();
        }

        protected override void InitState() {}

        #endregion


        #region Config

        /// <summary>
        /// Loaded in InitConfig; every generation method reads its pools, groups and sequences from
        /// here, so none of them can run before init.
        /// </summary>
        private GLDMissionUnitConfigData _unitConfigData;

        private void InitConfigData()
        {
            _unitConfigData = LoadData<GLDMissionUnitConfigData>("gld/gld_mission_config");
        }

        #endregion


        #region Generate missions

        public DIYRequestContentData GenerateRequestContent(int id, string followerId)
        {
            var diyConfigData = DIYConfigData.Instance;
            var missionData = _unitConfigData.GetMissionConfigData(id);
            // The scene type is stored on the shared DIYConfigData before filling, because both
            // fill paths read its CurrSceneConfigData to choose the style item.
            diyConfigData.CurrSceneType = GenerateRequestSceneType(missionData);

            // The title is drawn from all titles, whether or not the id has a mission.
            var titleData = DIYRequestConfigData.Instance.TitleDatas.GetRandomItem();
            var requestContentData = new DIYRequestContentData
            {
                Id = id,
                FollowerId = followerId,
                SceneType = diyConfigData.CurrSceneType,
                TitleId = titleData.Id,
            };

            // A null mission config means the id has no mission entry, and the content is then
            // built entirely at random.
            if (missionData != null)
            {
                FillRequestMissionContent(requestContentData, missionData);
            }
            else
            {
                FillRequestRandomContent(requestContentData);
            }

            // The reward is computed after filling so it follows the steps actually added, the
            // Style step included.
            var rewardLikes = GenerateRequestRewardLikes(requestContentData.StepDatas.Count);
            requestContentData.RewardLikes = rewardLikes;

            return requestContentData;
        }

        private int GenerateRequestRewardLikes(int contentStepCount)
        {
            var baseLikes = Owner.LikeUnit.GenerateVideoBaseLikes();
            // The step count is passed as both of the last two arguments.
            var rewardLikes = Owner.LikeUnit.GenerateVideoRequestRewardLikes(baseLikes, contentStepCount, contentStepCount);
            return rewardLikes;
        }

        /// <summary>
        /// Mission path: a specified scene wins; otherwise a random scene is drawn, limited to
        /// unlocked scenes when the mission is OnlyFree.
        /// </summary>
        private DIYSceneType GenerateRequestSceneType(GLDMissionConfigData missionData)
        {
            var globalData = TallenorRoot.GetInstance<GameGlobalData>();
            if (missionData != null)
            {
                if (missionData.SpecifiedSceneType != DIYSceneType.Undefined)
                {
                    return missionData.SpecifiedSceneType;
                }

                return GetRandomSceneType(globalData, missionData.OnlyFree);
            }

            // Without a mission, counts the existing request contents whose scene is still locked;
            // that count decides below whether only unlocked scenes are offered.
            int lockedSceneCount = 0;
            if (globalData != null)
            {
                var requestContentDatas = DIYRequestData.Instance.ContentDatas;
                foreach (var contentData in requestContentDatas)
                {
                    if (!globalData.IsSceneLock(TallenorSceneID.DIY, contentData.SceneType))
                    {
                        continue;
                    }

                    ++lockedSceneCount;
                }
            }

            var completeDIYCount = Owner.StatisticsUnit.GetCount(GLDStatisticsCountType.CompleteDIY);
            bool onlyFree = false;
            // Fewer than 10 completed DIYs restricts to unlocked scenes once one pending request
            // is locked, otherwise once two are. For example, 12 completed with 1 locked request
            // leaves every scene open, and 2 locked requests restrict. With no GameGlobalData the
            // count stays 0 and nothing is restricted.
            if (completeDIYCount < 10 && lockedSceneCount >= 1)
            {
                onlyFree = true;
            }
            else if (completeDIYCount >= 10 && lockedSceneCount >= 2)
            {
                onlyFree = true;
            }

            return GetRandomSceneType(globalData, onlyFree);
        }

        private DIYSceneType GetRandomSceneType(GameGlobalData globalData, bool onlyFree)
        {
            // The filtered pool is a new list, so the config's own pool is left unchanged.
            var scenePool = _unitConfigData.RandomScenePool;
            if (onlyFree && globalData != null)
            {
                var onlyFreeScenePool = new List<DIYSceneType>(scenePool.Count);
                foreach (var sceneType in scenePool)
                {
                    if (globalData.IsSceneLock(TallenorSceneID.DIY, sceneType))
                    {
                        continue;
                    }

                    onlyFreeScenePool.Add(sceneType);
                }

                scenePool = onlyFreeScenePool;
            }

            // When the pool is empty, or filtering leaves no scene, Top is returned as the
            // fallback.
            if (scenePool.Count <= 0)
            {
                return DIYSceneType.Top;
            }

            // The int overload excludes the upper bound, so with 3 scenes the roll is 0..299.
            // Modulo 3 maps each scene to exactly 100 of those values; for example, 157 gives
            // index 1.
            int randValue = UnityEngine.Random.Range(0, scenePool.Count * 100);
            var randSceneType = scenePool[randValue % scenePool.Count];
            return randSceneType;
        }

        private void FillRequestMissionContent(DIYRequestContentData contentData, GLDMissionConfigData missionData)
        {
            // The mission's Style step may name a fixed item. When it is absent, its id is empty,
            // or the current scene has no such item, a random style item is used instead.
            var styleStepData = missionData.GetStepData(DIYStepType.Style);
            var diySceneData = DIYConfigData.Instance.CurrSceneConfigData;

            DIYItemData styleItemData = null;

            if (styleStepData != null && !string.IsNullOrEmpty(styleStepData.SpecifiedId))
            {
                styleItemData = diySceneData.GetItemData(styleStepData.SpecifiedId);
            }

            if (styleItemData == null)
            {
                var styleItemValueCollection = diySceneData.ItemDatas.Values;
                List<DIYItemData> styleItemDatas;
                // OnlyFree keeps only items whose LockType is Non.
                if (missionData.OnlyFree)
                {
                    styleItemDatas = new List<DIYItemData>(styleItemValueCollection.Count);
                    foreach (var itemData in styleItemValueCollection)
                    {
                        if (itemData.LockType != TallenorLockType.Non)
                        {
                            continue;
                        }

                        styleItemDatas.Add(itemData);
                    }
                }
                else
                {
                    styleItemDatas = new List<DIYItemData>(styleItemValueCollection);
                }

                styleItemData = styleItemDatas.GetRandomItem();
            }

            contentData.CategoryName = styleItemData.CategoryName;

            var missionStepDatas = GenerateRequestMissionSteps(missionData);
            foreach (var missionStepData in missionStepDatas)
            {
                // Every step receives the style item id, which becomes the content id for steps
                // without their own data (Style and Cut). A null result, returned for unsupported
                // step types, is skipped.
                var contentStepData = GenerateRequestContentStep(missionStepData.StepType, styleItemData.Id, missionStepData.SpecifiedId, missionData.OnlyFree);
                if (contentStepData == null)
                {
                    continue;
                }

                contentData.AddStepData(contentStepData);
            }
        }

        /// <summary>
        /// Picks at most one step per configured group by a weighted roll, stops once three are
        /// picked, then orders them by StepSequence.
        /// </summary>
        private List<GLDMissionStepConfigData> GenerateRequestMissionSteps(GLDMissionConfigData missionData)
        {
            var stepGroupConfigDatas = _unitConfigData.MissionStepGroups;
            var randomStepDic = new Dictionary<DIYStepType, GLDMissionStepConfigData>();
            foreach (var groupConfig in stepGroupConfigDatas)
            {
                // One roll per group: each candidate's Ratio is subtracted, and the first
                // candidate that brings the roll to zero or below is taken. For example, a roll of
                // 45 with ratios 30 and 40 gives 15, then -25, so the second step wins. When the
                // group's ratios sum to less than the roll, the group adds nothing. Steps the
                // mission does not define are skipped and use up no ratio.
                var randValue = UnityEngine.Random.Range(0, 100);
                foreach (var stepType in groupConfig.StepTypes)
                {
                    var stepData = missionData.GetStepData(stepType);
                    if (stepData == null)
                    {
                        continue;
                    }

                    randValue -= stepData.Ratio;
                    if (randValue > 0)
                    {
                        continue;
                    }

                    randomStepDic.Add(stepType, stepData);
                    break;
                }

                if (randomStepDic.Count >= 3)
                {
                    break;
                }
            }

            // Picked types missing from StepSequence are dropped here, so the sequence also
            // decides which picks survive.
            var stepSequence = _unitConfigData.StepSequence;
            var missionStepDatas = new List<GLDMissionStepConfigData>(randomStepDic.Count);
            foreach (var stepType in stepSequence)
            {
                if (!randomStepDic.ContainsKey(stepType))
                {
                    continue;
                }

                missionStepDatas.Add(randomStepDic[stepType]);
            }

            return missionStepDatas;
        }

        /// <summary>
        /// Random path: the style item is drawn from all items of the current scene with no lock
        /// filter, and one or two random extra steps follow.
        /// </summary>
        private void FillRequestRandomContent(DIYRequestContentData contentData)
        {
            var styleItemDatas = new List<DIYItemData>(DIYConfigData.Instance.CurrSceneConfigData.ItemDatas.Values);
            var styleItemData = styleItemDatas.GetRandomItem();
            contentData.CategoryName = styleItemData.CategoryName;

            // Style steps have no step data, so the content id comes from styleItemId whatever id
            // is passed as specified.
            var styleContentStepData = GenerateRequestContentStep(DIYStepType.Style, styleItemData.Id, styleItemData.Id, false);
            contentData.AddStepData(styleContentStepData);

            var randomStepTypes = GenerateRequestRandomSteps();
            foreach (var stepType in randomStepTypes)
            {
                // An empty specified id makes each extra step pick its content at random.
                var contentStepData = GenerateRequestContentStep(stepType, styleItemData.Id, string.Empty, false);
                if (contentStepData != null)
                {
                    contentData.AddStepData(contentStepData);
                }
            }
        }

        private List<DIYStepType> GenerateRequestRandomSteps()
        {
            var randomStepPool = _unitConfigData.RandomStepPool;
            var cherryIdGenerator = new TallenorRandomIdGenerator(randomStepPool.Count);
            // The int overload excludes the upper bound, so this yields 1 or 2.
            int randomStepCount = UnityEngine.Random.Range(1, 3);

            var requestStepTypes = new HashSet<DIYStepType>();
            // Style draws are skipped without being counted. A repeated draw is still counted, but
            // the set keeps only one copy, so the result can hold fewer steps than the count.
            while (randomStepCount > 0)
            {
                var stepType = randomStepPool[cherryIdGenerator.RandomId];
                if (stepType == DIYStepType.Style)
                {
                    continue;
                }

                requestStepTypes.Add(stepType);
                --randomStepCount;
            }

            if (requestStepTypes.Count <= 0)
            {
                var diyConfig = DIYConfigData.Instance;
                int stickerDataCount = diyConfig.StickerConfigData.ItemDatas.Count;
                int markerDataCount = diyConfig.StickerConfigData.ItemDatas.Count;
                int randValue = UnityEngine.Random.Range(0, stickerDataCount + markerDataCount);
                requestStepTypes.Add(randValue < stickerDataCount ? DIYStepType.Sticker : DIYStepType.Marker);
            }

            var sortedStepTypes = SortRandomSteps(requestStepTypes);
            return sortedStepTypes;
        }

        /// <summary>
        /// Builds one content step. Style and Cut carry no step data, each other listed type picks
        /// an entry from its own config collection, and any other type returns null so callers skip
        /// it.
        /// </summary>
        private DIYRequestContentStepData GenerateRequestContentStep(DIYStepType stepType, string styleItemId, string specifiedId, bool onlyFree)
        {
            var diyConfigData = DIYConfigData.Instance;

            DIYStepBaesData stepData;
            switch (stepType)
            {
            case DIYStepType.Style:
            case DIYStepType.Cut:
                stepData = null;
                break;

            case DIYStepType.Pattern:
                stepData = GetDIYStepData(diyConfigData.PatternConfigData, specifiedId, onlyFree);
                break;

            case DIYStepType.Sticker:
                stepData = GetDIYStepData(diyConfigData.StickerConfigData, specifiedId, onlyFree);
                break;

            case DIYStepType.Custom:
                stepData = GetDIYStepData(diyConfigData.PatternCustomConfigData, specifiedId, onlyFree);
                break;

            case DIYStepType.Paint:
                stepData = GetDIYStepData(diyConfigData.PaintConfigData, specifiedId, onlyFree);
                break;

            case DIYStepType.Decoration:
                stepData = GetDIYStepData(diyConfigData.DecorationConfigData, specifiedId, onlyFree);
                break;

            default:
                return null;
            }
            
            // Without step data, the content id falls back to the style item id and FuzzyId stays
            // empty.
            var stepDataId = styleItemId;
            var fuzzyId = string.Empty;
            if (stepData != null)
            {
                stepDataId = stepData.Id;
                fuzzyId = stepData.FuzzyId;
            }

            var contentData = new DIYRequestContentStepData
            {
                StepType = stepType,
                ContentId = stepDataId,
                FuzzyId = fuzzyId,
                IsFinished = false,
            };

            return contentData;
        }

        /// <summary>
        /// A specified id is tried first. When it is empty or not found, a random entry is drawn
        /// from all entries or, with onlyFree, only from entries whose LockType is Non.
        /// </summary>
        private T GetDIYStepData<T>(DIYStepBaseConfigData<T> stepConfigData, string specifiedId, bool onlyFree) where T : DIYStepBaesData
        {
            T stepData = null;
            if (!string.IsNullOrEmpty(specifiedId))
            {
                stepData = stepConfigData.GetItemData(specifiedId);
            }

            if (stepData != null)
            {
                return stepData;
            }

            List<T> stepDatas;
            if (onlyFree)
            {
                var allStepDatas = stepConfigData.ItemDatas;
                stepDatas = new List<T>(allStepDatas.Count);
                foreach (var singleStepData in allStepDatas)
                {
                    if (singleStepData.LockType != TallenorLockType.Non)
                    {
                        continue;
                    }

                    stepDatas.Add(singleStepData);
                }
            }
            else
            {
                stepDatas = stepConfigData.ItemDatas;
            }

            stepData = stepDatas.GetRandomItem();
            return stepData;
        }

        #endregion


        #region Generate random

        /// <summary>
        /// Style and Cut are always present. A request adds its own step types and removes them
        /// from the copied random pool, so the fill cannot draw them again.
        /// </summary>
        public List<DIYStepType> GenerateSceneStepSequence(DIYRequestContentData requestContentData)
        {
            var stepTypes = new HashSet<DIYStepType>();
            stepTypes.Add(DIYStepType.Style);
            stepTypes.Add(DIYStepType.Cut);

            var randomStepPool = new HashSet<DIYStepType>(_unitConfigData.RandomStepPool);
            if (requestContentData != null)
            {
                var stepDatas = requestContentData.StepDatas;
                foreach (var singleStepData in stepDatas)
                {
                    if (stepTypes.Contains(singleStepData.StepType))
                    {
                        continue;
                    }

                    stepTypes.Add(singleStepData.StepType);
                    randomStepPool.Remove(singleStepData.StepType);
                }

                // With a request, Pattern is offered first during the fill; without one, Custom
                // is.
                FillRandomSceneStepsByPool(stepTypes, randomStepPool, DIYStepType.Pattern);
            }
            else
            {
                FillRandomSceneStepsByPool(stepTypes, randomStepPool, DIYStepType.Custom);
            }

            var sortedStepTypes = SortRandomSteps(stepTypes);
            return sortedStepTypes;
        }

        /// <summary>
        /// Output order follows StepSequence; types in the set but absent from the sequence are
        /// dropped.
        /// </summary>
        private List<DIYStepType> SortRandomSteps(HashSet<DIYStepType> randomStepTypes)
        {
            var sortedSteps = new List<DIYStepType>(randomStepTypes.Count);
            var stepSequence = _unitConfigData.StepSequence;
            sortedSteps.AddRange(stepSequence.Where(randomStepTypes.Contains));

            return sortedSteps;
        }

        /// <summary>
        /// Fill order: on the first DIY (no completions yet) Sticker is tried first, then the
        /// priority type, then random draws until SceneStepMaxCount. An earlier stage returns early
        /// only when the set is full; otherwise the next stage keeps adding.
        /// </summary>
        private void FillRandomSceneStepsByPool(HashSet<DIYStepType> randomStepTypes, HashSet<DIYStepType> randomStepPool, DIYStepType priorityStepType)
        {
            var completeDIYCount = Owner.StatisticsUnit.GetCount(GLDStatisticsCountType.CompleteDIY);
            if (completeDIYCount <= 0 && FillSceneStepByPool(randomStepTypes, randomStepPool, DIYStepType.Sticker))
            {
                return;
            }

            if (FillSceneStepByPool(randomStepTypes, randomStepPool, priorityStepType))
            {
                return;
            }

            // For example, a max of 5 with Style, Cut and Pattern present leaves 2 draws. A draw
            // already in the set is absorbed by the HashSet, so fewer steps may result.
            int fillingStepCount = _unitConfigData.SceneStepMaxCount - randomStepTypes.Count;
            var cherryListPool = new List<DIYStepType>(randomStepPool);
            var cherryIdGenerator = new TallenorRandomIdGenerator(cherryListPool.Count);
            for (int i = 0; i < fillingStepCount; ++i)
            {
                var fillingStepType = cherryListPool[cherryIdGenerator.RandomId];
                randomStepTypes.Add(fillingStepType);
            }
        }

        /// <summary>
        /// Returns true when the set is full, either before or after adding the step. Returns false
        /// when the step is already present, is not in the pool, or leaves room after being added,
        /// so the caller moves on to its next stage.
        /// </summary>
        private bool FillSceneStepByPool(HashSet<DIYStepType> randomStepTypes, HashSet<DIYStepType> randomStepPool, DIYStepType stepType)
        {
            int fillingStepCount = _unitConfigData.SceneStepMaxCount - randomStepTypes.Count;
            if (fillingStepCount <= 0)
            {
                return true;
            }

            if (randomStepTypes.Contains(stepType) || !randomStepPool.Contains(stepType))
            {
                return false;
            }

            randomStepTypes.Add(stepType);
            // Removing the step from the pool keeps the later random fill from drawing it again.
            randomStepPool.Remove(stepType);
            --fillingStepCount;
            return fillingStepCount <= 0;
        }

        #endregion
    }
}
