/*
 * Steers the MakeupGestureMove hand guide toward a face area chosen by makeup category. A category
 * button sets the target and starts the guide after its delay. A finger down stops it, and a
 * finger up restarts it and, 3 s later, moves it onto the item button vertically closest to this
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;
using TabTale;

namespace Game
{
/// <summary>
/// 动画遵照分类
/// </summary>

public class MakeupGestureManager : GameView {
    [SerializeField]
    private MakeupGestureMove makeupGestureMove;
    [SerializeField]
    private Transform m_EyeBrowPos;
    [SerializeField]
    private Transform m_EyePos;
    [SerializeField]
    private Transform m_LipPos;
    [SerializeField]
    private Transform m_CheekPos;
    [SerializeField]
    private Transform m_PaintPos;

    ZenmeNia.TallenorMakeupCategory category;

    [Inject]
    public DownEventSignal m_DownSingal { get; set; }

    [Inject]
    public UpEventSignal m_UpEventSingal { get; set; }

    private List<MakeupItemButton> itemDataList;

    protected override void AddListeners()
    {
        base.AddListeners();
    }
    protected override void RemoveListeners()
    {
        base.RemoveListeners();
    }

    private void getMakeupCategoryButton(MakeupCategoryButton pButton)
    {
        category = pButton.CategoryData.Category;
        InitTargetPosition(category);
        makeupGestureMove.StartGesture(true);
    }

    private void OnSceneDown(FingerDownEvent downEvent)
    {
        makeupGestureMove.stop();
    }

    private void OnSceneUP(FingerUpEvent downEvent)
    {
        StartCoroutine(StartKeepTime());
    }
    /// <summary>
    /// Restarts the guide with its 5 s delay; after 3 s its start point jumps to the nearest item
    /// button.
    /// </summary>
    IEnumerator StartKeepTime()
    {
        makeupGestureMove.StartGesture(true);
        yield return new WaitForSeconds(3f);
        makeupGestureMove.transform.position = InitStartPosition().position;
    }
    /// <summary>
    /// Eye-related categories share one target. Any category not listed, such as ForeheadPainting,
    /// leaves the previous target.
    /// </summary>
    private void InitTargetPosition(TallenorMakeupCategory _category)
    {
        Debug.LogError(_category);
        switch (_category)
        {
            case TallenorMakeupCategory.Eyebrow:
                makeupGestureMove.m_ToPos = m_EyeBrowPos.position;
                break;
            case TallenorMakeupCategory.Eyecolor:
            case TallenorMakeupCategory.Eyelash:
            case TallenorMakeupCategory.Eyeline:
            case TallenorMakeupCategory.Eyeshadow:
                makeupGestureMove.m_ToPos = m_EyePos.position;
                break;
            case TallenorMakeupCategory.Cheek:
                Debug.LogError("cheek");
                makeupGestureMove.m_ToPos = m_CheekPos.position;
                break;
            case TallenorMakeupCategory.Lipgloss:
            case TallenorMakeupCategory.Lipstick:
                Debug.LogError("lip");
                makeupGestureMove.m_ToPos = m_LipPos.position;
                break;
            case TallenorMakeupCategory.Painting:
                makeupGestureMove.m_ToPos = m_PaintPos.position;
                break;
        }
    }

    /// <summary>
    /// Picks the item with the smallest vertical distance, and a tie keeps the earlier item. With
    /// this object at y 100 and items at 80 and 130, the item at 80 wins (20 against 30). An empty
    /// list returns null.
    /// </summary>
    private Transform InitStartPosition()
    {
        float difference = 1000000f;
        Transform itemButton = null;
        foreach (var item in itemDataList)
        {
            float result = Mathf.Abs(transform.position.y - item.transform.position.y);
            if (result < difference)
            {
                difference = result;
                itemButton = item.transform;
            }
        }
        return itemButton;
    }
}
}
