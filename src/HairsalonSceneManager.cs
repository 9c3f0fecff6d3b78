using Game;
using ZenmeNia;
using GLDStatisticsFlagType = Game.GLD.GLDStatisticsFlagType;

/// <summary>
/// The hair salon scene: puts the player's avatar, with her saved hair, in the salon chair, and
/// on leaving saves the new hair and counts the hair styling as done when the hair was changed.
/// </summary>
public class HairsalonSceneManager : GameGenericSceneBase
{
    [UnityEngine.SerializeField]
    private HairSalonRoleControl m_HairRoleControl;

    protected override void Start()
    {
        base.Start();
        SetStyingSceneType(GLDStatisticsFlagType.Hair);
    }

    protected override void initCharacter()
    {
        base.initCharacter();
        HairSalonRoleControl.LoadHair(m_CurRole);
        m_HairRoleControl.InitCharacter();
    }

    protected override void PlayEnd()
    {
        base.PlayEnd();
        if (m_HairRoleControl.hair_updated)
        {
            MarkStylingSceneCompleted();
        }
        m_HairRoleControl.ResetHair();
    }

    protected override void EnterNextScene()
    {
        if (ContestData.InReady)
        {
            TallenorMainController.EnterScene(TallenorSceneID.Contest);
            return;
        }
        base.EnterNextScene();
    }

    protected override void OnBackButtonClick()
    {
        if (ContestData.InReady)
        {
            TallenorMainController.EnterScene(TallenorSceneID.Contest);
            return;
        }
        base.OnBackButtonClick();
    }
}
