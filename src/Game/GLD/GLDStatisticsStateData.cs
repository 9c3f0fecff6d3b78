/*
 * Holds statistics state: counts per type, a set of bit flags, and integer values per type. Its
 * methods report whether a call changed anything. Counts live in a list with a lazily built
 * dictionary index, and IncreaseCount updates both so they stay in step.
 */
using System.Collections.Generic;
using ZenmeNia;

namespace Game.GLD
{
    public class GLDStatisticsStateData
    {
        public List<GLDStatisticsCountData> CountDatas = new List<GLDStatisticsCountData>();
        public GLDStatisticsFlagType FlagTypes;
        public Dictionary<GLDStatisticsValueType, int> ValueTypes = new Dictionary<GLDStatisticsValueType, int>();

        /// <summary>
        /// Built from CountDatas on first use; when a type appears twice, the first entry wins.
        /// Changes made to the list afterwards by anything other than IncreaseCount are not
        /// reflected here.
        /// </summary>
        private Dictionary<GLDStatisticsCountType, GLDStatisticsCountData> CountDataDic
        {
            get
            {
                if (_countDataDic == null)
                {
                    _countDataDic = new Dictionary<GLDStatisticsCountType, GLDStatisticsCountData>(CountDatas.Count);
                    foreach (var countData in CountDatas)
                    {
                        if (_countDataDic.ContainsKey(countData.CountType))
                        {
                            continue;
                        }

                        _countDataDic.Add(countData.CountType, countData);
                    }
                }

                return _countDataDic;
            }
        }
        private Dictionary<GLDStatisticsCountType, GLDStatisticsCountData> _countDataDic;


        /// <summary>
        /// An existing entry is incremented in place. A missing type gets a new entry starting at
        /// 1, added to both the list and the index.
        /// </summary>
        public void IncreaseCount(GLDStatisticsCountType countType)
        {
            if (CountDataDic.ContainsKey(countType))
            {
                CountDataDic[countType].Count++;
                return;
            }

            var countData = new GLDStatisticsCountData
            {
                CountType = countType,
                Count = 1,
            };

            CountDatas.Add(countData);
            CountDataDic.Add(countType, countData);
        }

        public int GetCount(GLDStatisticsCountType countType)
        {
            var countData = CountDataDic.GetValue(countType);
            // A null lookup reads as zero.
            return countData != null ? countData.Count : 0;
        }

        /// <summary>
        /// Returns false with no change when every bit of flagType is already set, and true after
        /// setting them.
        /// </summary>
        public bool CompleteFlag(GLDStatisticsFlagType flagType)
        {
            if (IsFlagCompleted(flagType))
            {
                return false;
            }

            FlagTypes |= flagType;
            return true;
        }

        /// <summary>
        /// Returns false when none of the bits is set, and otherwise clears all of them. For
        /// example, with flags 01 and argument 11, IsFlagCompleted is false, IsFlagTouched is true,
        /// and CleanFlag leaves 00.
        /// </summary>
        public bool CleanFlag(GLDStatisticsFlagType flagType)
        {
            if (!IsFlagTouched(flagType))
            {
                return false;
            }

            FlagTypes &= ~flagType;
            return true;
        }

        public bool IsFlagCompleted(GLDStatisticsFlagType flagType)
        {
            return (FlagTypes & flagType) == flagType;
        }

        public bool IsFlagTouched(GLDStatisticsFlagType flagType)
        {
            return (FlagTypes & flagType) != 0;
        }

        /// <summary>
        /// Returns true when a value is added or changed and false when it equals the stored value,
        /// so callers can skip saving.
        /// </summary>
        public bool SetValue(GLDStatisticsValueType valueType, int value)
        {
            if (!ValueTypes.ContainsKey(valueType))
            {
                ValueTypes.Add(valueType, value);
                return true;
            }

            if (value == ValueTypes[valueType])
            {
                return false;
            }

            ValueTypes[valueType] = value;
            return true;
        }

        public int GetValue(GLDStatisticsValueType valueType)
        {
            return ValueTypes.GetValue(valueType);
        }
    }
}
