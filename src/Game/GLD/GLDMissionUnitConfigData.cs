/*
 * Config shapes for missions made of DIY steps: sequences and pools of step and scene types, step
 * groups, and a list of missions with per-step settings. Missions are looked up by id, and their
 * steps by step type, through dictionaries built lazily on first lookup.
 */
using System.Collections.Generic;
using ZenmeNia;
using Game.DIY;

namespace Game.GLD
{
    public class GLDMissionUnitConfigData
    {
        public int SceneStepMaxCount;

        public List<DIYStepType> StepSequence;

        public List<DIYSceneType> RandomScenePool;

        public List<DIYStepType> RandomStepPool;
        public List<GLDMissionStepGroupConfig> MissionStepGroups;

        public List<GLDMissionConfigData> MissionDatas;
        private Dictionary<int, GLDMissionConfigData> _missionDic;
        /// <summary>
        /// Filled from MissionDatas on first access and never rebuilt, so later list changes are
        /// not seen. A repeated Id keeps its first entry, and MissionDatas must be set before the
        /// first lookup.
        /// </summary>
        private Dictionary<int, GLDMissionConfigData> MissionDic
        {
            get
            {
                if (_missionDic == null)
                {
                    _missionDic = new Dictionary<int, GLDMissionConfigData>(MissionDatas.Count);
                    foreach (GLDMissionConfigData missionData in MissionDatas)
                    {
                        if (_missionDic.ContainsKey(missionData.Id))
                            continue;

                        _missionDic.Add(missionData.Id, missionData);
                    }
                }

                return _missionDic;
            }
        }
        public GLDMissionConfigData GetMissionConfigData(int id)
        {
            return MissionDic.GetValue(id);
        }
    }

    public class GLDMissionConfigData
    {
        public int Id;
        public DIYSceneType SpecifiedSceneType;
        public bool OnlyFree;
        public List<GLDMissionStepConfigData> StepDatas;

        private Dictionary<DIYStepType, GLDMissionStepConfigData> _stepDic;
        /// <summary>
        /// Same lazy pattern keyed by StepType: built once from StepDatas, keeping the first entry
        /// for each step type.
        /// </summary>
        private Dictionary<DIYStepType, GLDMissionStepConfigData> StepDic
        {
            get
            {
                if (_stepDic == null)
                {
                    _stepDic = new Dictionary<DIYStepType, GLDMissionStepConfigData>(StepDatas.Count);
                    foreach (GLDMissionStepConfigData stepData in StepDatas)
                    {
                        if (_stepDic.ContainsKey(stepData.StepType))
                            continue;

                        _stepDic.Add(stepData.StepType, stepData);
                    }
                }

                return _stepDic;
            }
        }

        public GLDMissionStepConfigData GetStepData(DIYStepType stepType)
        {
            return StepDic.GetValue(stepType);
        }
    }

    public class GLDMissionStepGroupConfig
    {
        public List<DIYStepType> StepTypes;
    }

    public class GLDMissionStepConfigData
    {
        public DIYStepType StepType;
        public int Ratio;
        /// <summary>
        /// Initialised to an empty string when the object is constructed.
        /// </summary>
        public string SpecifiedId = string.Empty;
    }
}
