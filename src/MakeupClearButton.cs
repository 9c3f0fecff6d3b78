/*
 * An eraser button that is dragged over the character to clear one category of makeup. SetData
 * stores the category and maps it to a face-area tag. On drag start the scene manager is found
 * once and cached, the camera switches to the character, and the category animation plays. Each
 * drag move over a collider carrying that tag dispatches MakeupClearSignal with the category. Drag
 * end stops the guide and the animation and sets one on the parent MakeupNewControl.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZenmeNia;

public class MakeupClearButton : TallenorScrollDragButton  {
    private MakeupClearTag m_ClearTag;
	private TallenorMakeupCategory CurCategory;

    private Game.GameMakeupFaceAndEyeSceneManage manager;

	public static MakeupClearButton CreateClearButton(Transform parent ) {
		MakeupClearButton button = TallenorLoad.InstantiateOrCreate<MakeupClearButton>("prefabs/makeup_item_clear",parent,TallenorLoad.TransStayOption.Non);
		return button;
	}

    /// <summary>
    /// Must run before a drag, since the tag drives the collider test and the category goes into
    /// the signal.
    /// </summary>
    public void SetData(TallenorMakeupCategory category) {
        CurCategory = category;
        InitTag(category);
    }

    protected void InitTag(TallenorMakeupCategory category)
    {
        // Cheek maps to Cheek, the five eye categories to Eye, the two lip categories to Mouth,
        // and any other category to face.
        switch (category)
        {
            case TallenorMakeupCategory.Cheek:
                m_ClearTag = MakeupClearTag.Cheek;
                break;

            case TallenorMakeupCategory.Eyebrow:
            case TallenorMakeupCategory.Eyecolor:
            case TallenorMakeupCategory.Eyelash:
            case TallenorMakeupCategory.Eyeline:
            case TallenorMakeupCategory.Eyeshadow:
                m_ClearTag = MakeupClearTag.Eye;
                break;

            case TallenorMakeupCategory.Lipgloss:
            case TallenorMakeupCategory.Lipstick:
                m_ClearTag = MakeupClearTag.Mouth;
                break;

            default:
                m_ClearTag = MakeupClearTag.face;
                break;
        }
    }
	[Inject]
	public MakeupClearSignal makeupClearSignal{get;set;}

	protected override void OnStartDarg()
	{
		base.OnStartDarg();
        // The lookup runs only while no manager is cached, and drag start needs a
        // GameMakeupFaceAndEyeSceneManage in the scene.
        if (manager == null)
            manager = FindObjectOfType<Game.GameMakeupFaceAndEyeSceneManage>();
	
        manager.CameraCharacter(true);
        manager.PlayCharacterAnimation(CurCategory,true);
	}

	protected override void OnCCDragMove(PointerEventData eventData)
	{
		base.OnCCDragMove(eventData);

		// Only the default drag type clears; other move types skip the collider test.
		if(CurMoveType != m_DefaultDragType) return;

        // Dispatches on every move event while the pointer stays over a matching collider.
        if (MakeupClearTool.IsTouchCollider(m_ClearTag))
		    makeupClearSignal.Dispatch(CurCategory);
	}

	protected override void OnCCDragEnd(PointerEventData eventData) 
	{
		base.OnCCDragEnd(eventData);
        // The manager is still null if no drag start has run, and then the end handling is
        // skipped.
        if (manager != null)
        {
            manager.StopGuide();
            manager.PlayCharacterAnimation(CurCategory, false);
        }
        // Requires a MakeupNewControl among the parent objects.
        GetComponentInParent<MakeupNewControl>().one = true;
	}
	
	protected override void OnMoveBackFinish()
	{
		base.OnMoveBackFinish();
	}

}
