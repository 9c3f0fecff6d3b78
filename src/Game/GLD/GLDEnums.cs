/*
 * Identifier enums for the GLD module: timers, vote places, contest kinds and statistics. The flag
 * type combines its values by bit, and the count type names tallies.
 */
using System;

namespace Game.GLD
{
    // The value is a bit index of the timer flag word, so it stays below 32.
    public enum GLDTimerID
    {
        DailyGift,
        ContestStageNormal,
        ContestStageVIP,
        ContestStageVIPResult,
    }

    public enum GLDVotePlace
    {
        Unknown,
        First,
        Second,
        Third,
    }

    /// <summary>
    /// With Flags, AllStyling is 1|2|4 = 7 and AllVoteCondition is 8|16 = 24, so one mask test
    /// checks several conditions at once.
    /// </summary>
    [Flags]
    public enum GLDStatisticsFlagType
    {
        None = 0,
        DressUp = 1,
        MakeUp = 2,
        Hair = 4,
        CompleteRequest = 8,
        UseRV = 16,
        AllStyling = DressUp | MakeUp | Hair,
        AllVoteCondition = CompleteRequest | UseRV,
    }

    public enum GLDStatisticsCountType
    {
        CompleteDIY,
        WinContest,
        FinishContest,
    }

    public enum GLDStatisticsValueType
    {
        None,
    }

    public enum GLDContestType
    {
        None,
        First,
        Contest_Free,
        Contest_Normal,
        Contest_VIP,
    }
}
