/*
 * Shared enums for DIY video comment levels, unit kinds and tick handling, and the contract for a
 * view that owns a back button.
 */
using ZenmeNia;

namespace Game.DIY.Video
{
    public enum DIYVideoUICommentLevel
    {
        Normal,
        High,
        Excellent,
    }

    public enum DIYVideoUnitType
    {
        None,
        Avatar,
        Effect,
        DIYStep,
    }

    public enum DIYVideoTickType
    {
        None,
        Delete,
        Hide,
        Collapse,
    }

    public interface IDIYBackButtonOwner
    {
        TallenorUINormalButton CloseButton { get; }
        bool IsShowed { get; }
        bool IsBackButtonHolded { get; }
    }
}
