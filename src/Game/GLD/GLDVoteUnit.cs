/*
 * Decides the player's place and likes for a contest and records the outcome. The result is
 * created the first time CurrResultData is read. Its place is drawn from the vote config loaded in
 * InitConfig, its likes come from the owner's like unit, and a signal announces it.
 * CommitContestResult writes the result into statistics and the leaderboard, clears the styling
 * and vote flags that steered the draw, drops the result and saves. The next read therefore draws
 * a fresh result.
 */
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Game.GLD
{
    public class GLDVoteUnit : GLDControlUnitBase
    {
        /// <summary>
        /// 配置数据
        /// </summary>
        private GLDVoteUnitConfigData _unitConfigData;
        /// <summary>
        /// 君当前的比赛结果
        /// </summary>
        private GLDVoteResultData _currResultData;

        public GLDVoteUnit(GLDControl owner) : base(owner)
        {
        }

        /// <summary>
        /// 初始化配置
        /// </summary>
        protected override void InitConfig()
        {
            InitConfigData();
        }

        /// <summary>
        /// 初始化状态
        /// </summary>
        protected override void InitState()
        {
        }

        #region Config
        /// <summary>
        /// 初始化配置数据
        /// </summary>
        private void InitConfigData()
        {
            // GeneratePlace walks these place configs in list order, so their order decides which
            // place each band of the roll maps to.
            _unitConfigData = LoadData<GLDVoteUnitConfigData>("gld/gld_vote_config");
        }
        #endregion

        #region Generate

        /// <summary>
        /// 生成名次
        /// </summary>
        /// <returns></returns>
        private GLDVotePlace GeneratePlace()
        {
            //没有参加过比赛固定名次第二
            int finishCount = Owner.StatisticsUnit.GetCount(GLDStatisticsCountType.FinishContest);
            // CommitContestResult is what raises this count, so the fixed place applies only until
            // the first result has been committed.
            if (finishCount <= 0)
            {
                return GLDVotePlace.Second;
            }

            bool hasTaskCompleted = Owner.StatisticsUnit.IsFlagCompleted(GLDStatisticsFlagType.CompleteRequest);
            bool hasUsedRV = Owner.StatisticsUnit.IsFlagCompleted(GLDStatisticsFlagType.UseRV);
            // The two flags choose one of four factor columns in each place config, e.g. a
            // completed request without RV reads TaskNoRVFactor.
            System.Func<GLDVotePlaceConfigData, int> needFactorFunc = null;
            if (hasTaskCompleted)
            {
                if (hasUsedRV)
                {
                    needFactorFunc = (placeData) =>
                    {
                        return placeData.TaskRVFactor;
                    };
                }
                else
                {
                    needFactorFunc = (placeData) =>
                    {
                        return placeData.TaskNoRVFactor;
                    };
                }
            }
            else
            {
                if (hasUsedRV)
                {
                    needFactorFunc = (placeData) =>
                    {
                        return placeData.NoTaskRVFactor;
                    };
                }
                else
                {
                    needFactorFunc = (placeData) =>
                    {
                        return placeData.NoTaskNoRVFactor;
                    };
                }
            }

            // Unknown means the roll passed every configured factor, which can happen when the
            // chosen column sums to less than 100.
            GLDVotePlace place = GeneratePlace(needFactorFunc);

            //当还是未知时，固定第三
            if (place == GLDVotePlace.Unknown)
            {
                place = GLDVotePlace.Third;
            }

            return place;
        }

        /// <summary>
        /// 生成名次
        /// </summary>
        /// <returns></returns>
        private GLDVotePlace GeneratePlace(System.Func<GLDVotePlaceConfigData, int> factorFunc)
        {
            List<GLDVotePlaceConfigData> placeDatas = _unitConfigData.PlaceConfigDatas;
            //基于剔除的随机算法
            int randomValue = Random.Range(0, 100);
            // The roll is 0 to 99, and each config claims the next band as wide as its factor, in
            // list order. With factors 20, 30 and 50, a roll of 45 skips the first (45 - 20 = 25)
            // and lands in the second because 25 < 30.
            foreach (GLDVotePlaceConfigData placeData in placeDatas)
            {
                int needFactor = factorFunc.Invoke(placeData);
                //当前因子大于随机的时候，得到名次
                if (randomValue < needFactor)
                {
                    return placeData.Place;
                }

                //递减随机值
                randomValue -= needFactor;
            }

            // Returned when the factors run out before the roll is used up; the caller turns it
            // into Third.
            return GLDVotePlace.Unknown;
        }

        #endregion

        #region Op Result

        /// <summary>
        /// 当前的结果数据
        /// </summary>
        public GLDVoteResultData CurrResultData
        {
            get
            {
                // Reading this property has side effects: the first read generates the result and
                // dispatches VoteResultGeneratedSignal, and later reads return the same object
                // until a commit clears it.
                if (_currResultData == null)
                {
                    GenerateContestResult();
                }

                return _currResultData;
            }
        }

        /// <summary>
        /// 生成比赛结果
        /// </summary>
        private void GenerateContestResult()
        {
            // This guard prevents regeneration, so the place, the likes and the signal are
            // produced once per contest.
            if (_currResultData != null)
            {
                return;
            }

            //生成名次
            GLDVotePlace place = GeneratePlace();

            //生成获赞
            int likes = Owner.LikeUnit.GenerateContestLikes(place);

            //赋值
            _currResultData = new GLDVoteResultData()
            {
                Place = place,
                Likes = likes,
            };

            Owner.VoteResultGeneratedSignal.Dispatch(_currResultData);
        }

        /// <summary>
        /// 提交比赛结果
        /// </summary>
        public void CommitContestResult()
        {
            // Nothing is recorded when no result was generated since the last commit, so a
            // repeated commit call does nothing.
            if (_currResultData == null)
            {
                return;
            }

            //递增完成比赛
            if (_currResultData.Place == GLDVotePlace.First)
            {
                Owner.StatisticsUnit.IncreaseCount(GLDStatisticsCountType.WinContest, false);
            }

            // Counted for every place, including First, which has already added a win above.
            Owner.StatisticsUnit.IncreaseCount(GLDStatisticsCountType.FinishContest, false);

            //递增获赞
            Owner.LeaderboardUnit.CommitMainRoleLikes(_currResultData.Likes, true, false);

            //清除所有的风格标记
            Owner.StatisticsUnit.CleanFlag(GLDStatisticsFlagType.AllStyling, false);

            //清除所有投票标记
            Owner.StatisticsUnit.CleanFlag(GLDStatisticsFlagType.AllVoteCondition, false);

            //直接清楚，不再保存
            _currResultData = null;

            //手动参与保存
            GLDStateModel.SaveState();
        }

        #endregion
    }
}
