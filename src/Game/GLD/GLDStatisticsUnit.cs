/*
 * Exposes the statistics state held on GLDStateModel to the rest of the GLD control. Each call
 * delegates to StatisticsStateData and, when saveToDB is true, saves the whole state afterwards.
 * Flag and value changes save only when the state reports a change; counts always change, so they
 * always save. Passing false lets a caller make several updates and save once.
 */
namespace Game.GLD
{
    public class GLDStatisticsUnit : GLDControlUnitBase
    {
        #region Public technical methods

        public GLDStatisticsUnit(GLDControl owner) : base(owner) {}

        #endregion


        #region Protected technical methods

        protected override void InitConfig() {}

        protected override void InitState() {}

        #endregion


        #region Count

        /// <summary>
        /// Other units read these counts; for example, the mission unit checks CompleteDIY when
        /// choosing scenes and filling scene steps.
        /// </summary>
        public void IncreaseCount(GLDStatisticsCountType countType, bool saveToDB = true)
        {
            GLDStateModel.StatisticsStateData.IncreaseCount(countType);

            if (saveToDB)
            {
                GLDStateModel.SaveState();
            }
        }

        public int GetCount(GLDStatisticsCountType countType)
        {
            return GLDStateModel.StatisticsStateData.GetCount(countType);
        }

        #endregion


        #region Flag

        /// <summary>
        /// Read-only view of the raw flag bits, which the vote result displayer prints.
        /// </summary>
        public GLDStatisticsFlagType FlagTypes
        {
            get { return GLDStateModel.StatisticsStateData.FlagTypes; }
        }

        /// <summary>
        /// A flag that is already complete returns before saving.
        /// </summary>
        public void CompleteFlag(GLDStatisticsFlagType flagType, bool saveToDB = true)
        {
            if (!GLDStateModel.StatisticsStateData.CompleteFlag(flagType))
            {
                return;
            }

            if (saveToDB)
            {
                GLDStateModel.SaveState();
            }
        }

        public void CleanFlag(GLDStatisticsFlagType flagType, bool saveToDB = true)
        {
            if (!GLDStateModel.StatisticsStateData.CleanFlag(flagType))
            {
                return;
            }

            if (saveToDB)
            {
                GLDStateModel.SaveState();
            }
        }

        public bool IsFlagCompleted(GLDStatisticsFlagType flagType)
        {
            return GLDStateModel.StatisticsStateData.IsFlagCompleted(flagType);
        }

        public bool IsFlagTouched(GLDStatisticsFlagType flagType)
        {
            return GLDStateModel.StatisticsStateData.IsFlagTouched(flagType);
        }

        #endregion


        #region Value

        /// <summary>
        /// An unchanged value returns before saving.
        /// </summary>
        public void SetValue(GLDStatisticsValueType valueType, int value, bool saveToDB = true)
        {
            if (!GLDStateModel.StatisticsStateData.SetValue(valueType, value))
            {
                return;
            }

            if (saveToDB)
            {
                GLDStateModel.SaveState();
            }
        }

        public int GetValue(GLDStatisticsValueType valueType)
        {
            return GLDStateModel.StatisticsStateData.GetValue(valueType);
        }

        #endregion
    }
}
