/*
 * Game-wide enums for roles, aside lines, makeup view distance, contest stages, steps and ratings,
 * photo sources and photo filters.
 */
namespace Game
{
    /// <summary>
    /// The values index GameRoleStateModel's preset look array, from Tallenor 0 to Rose 3, so
    /// reordering them gives each role another default look.
    /// </summary>
    public enum GameRoleID
    {
        Tallenor,
        Ava,
        Lily,
        Rose,
    }

    public enum AsideType
    {
        Contest_Ready,
        Contest_VoteForOther,
        Contest_ResultAre,
    }

    public enum MakeupEffectState
    {
        Default,
        Near,
        Far,
    }

    public enum ContestStageID
    {
        /// <summary>
        /// None is 0, so an unset stage field reads as no stage.
        /// </summary>
        None,
        DiyAddtionBg1,
        DiyAddtionBg2,
        DiyAddtionBg3,
        DiyAddtionBg4,
        DiyAddtionBg5,
        DiyStudio,
        DiyStudio_2,
        DiyStudio_3,
    }

    public enum ContestStep
    {
        /// <summary>
        /// None is 0, and the other steps are listed from scene choice to result.
        /// </summary>
        None,
        SelectScene,
        Catwalk,
        ApplyFilter,
        Sticker,
        Vote,
        Result,
    }

    public enum ContestStageType
    {
        Free,
        Normal,
        VIP,
    }

    public enum ContestStageStatus
    {
        None,
        Available,
    }

    public enum ContestCatwalkEffectType
    {
        None,
        Miss,
        Good,
        Cool,
        Perfect,
    }

    public enum ContestPhotoFactoryType
    {
        MainRole,
        Random,
    }

    // The filter buttons and the saved filter ints count from 0 in this order.
    public enum GameInstaFilterType
    {
        IF_Amaro,
        IF_Rise,
        IF_Hudson,
        IF_Xproii,
        IF_Sierra,
        IF_Lomofi,
        IF_Earlybird,
        IF_Sutro,
        IF_Toaster,
        IF_Brannan,
        IF_Inkwell,
        IF_Walden,
        IF_Hefe,
        IF_Valencia,
        IF_Nashville,
        IF_1977,
        IF_Lordkelvin,
        IF_Sepia,
    }
}
