/*
 * Drives the tutorial hints for the makeup screen. A region marker can be blinked on its own, and
 * an idle drag hint repeats every 14 seconds. That idle hint runs from the item button nearest
 * AbsPos (by height) to a face target. A second finger hint plays while the player drags an item.
 * Category clicks and finger-up restart the idle countdown, finger-down cancels it, drag start
 * begins the finger hint and paint end stops it. Both hint loops read category and endPos, which
 * InitTargetPosition overwrites before each loop starts.
 */
using TabTale;
using UnityEngine;
using System.Collections.Generic;
using ZenmeNia;

public class MakeupGuideControl : GameView
{
    [SerializeField]
    private GameObject m_EyeColor;
    [SerializeField]
    private GameObject m_EyeShadow;
    [SerializeField]
    private GameObject m_EyeLine;
    [SerializeField]
    private GameObject m_EyeBrow;
    [SerializeField]
    private GameObject m_EyeLash;
    [SerializeField]
    private GameObject m_Lip;
    [SerializeField]
    private GameObject m_Cheek;
    [SerializeField]
    private GameObject m_PattingDown;
    [SerializeField]
    private GameObject m_PattingUp;
    [SerializeField]
    private GameObject m_PattingUp_Down;
    
    /// <summary>
    /// Marker blinked by Play; chosen by PlayPosGuide and reused until it is chosen again.
    /// </summary>
    private GameObject m_GuideTarget;
    
    [SerializeField]
    private CCGuideManager m_GuideManager;

    [Inject]
	public DownEventSignal m_DownSingal { get; set; }

	[Inject]
	public UpEventSignal m_UpEventSingal { get; set; }

    [Inject]
    public Game.MakeupCategoryClickSignal m_CategoryBtnClickSignal { get; set; }

    [Inject]
    public Game.MakeupItemDragStartSignal m_ItemDragStartSignal { get; set; }

    [Inject]
    public TallenorMakeupPaintEndSignal m_PaintEndSignal { get; set; }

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

    /// <summary>
    /// Last clicked category, read whenever the idle hint or finger hint computes its target.
    /// </summary>
    private TallenorMakeupCategory category;
    private List<Game.MakeupItemButton> itemDataList;
    /// <summary>
    /// Destination of the drag and finger hints, written only by InitTargetPosition.
    /// </summary>
    public Vector3 endPos;
    /// <summary>
    /// Idle-hint coroutine; stopped on finger-down and before a new countdown replaces it.
    /// </summary>
    private Coroutine hand;
    [SerializeField]
    private Transform[] m_FarPos;
    public Transform AbsPos;


    /// <summary>
    /// Lets only the first category click use the short 1.5 second delay instead of 5 seconds.
    /// </summary>
    private bool One = true;
    protected override void AddListeners()
    {
        base.AddListeners();

        m_CategoryBtnClickSignal.AddListener(getMakeupCategoryButton);
        m_ItemDragStartSignal.AddListener(OnMakeupItemStartDrag);
        m_PaintEndSignal.AddListener(OnItemEndDrag);
        m_DownSingal.AddListener(OnSceneDown);
        m_UpEventSingal.AddListener(OnSceneUP);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        m_CategoryBtnClickSignal.RemoveListener(getMakeupCategoryButton);
        m_ItemDragStartSignal.RemoveListener(OnMakeupItemStartDrag);
        m_PaintEndSignal.RemoveListener(OnItemEndDrag);
        m_DownSingal.RemoveListener(OnSceneDown);
        m_UpEventSingal.RemoveListener(OnSceneUP);
    }

    /// <summary>
    /// For Painting, index 0 picks the upper marker, -1 (the default) the combined one, any other
    /// index the lower one. Categories with no case keep the previous target.
    /// </summary>
    public void PlayPosGuide(TallenorMakeupCategory category, int index = -1)
    {
        switch (category)
        {
            case TallenorMakeupCategory.Painting:
                if (index == 0) { m_GuideTarget = m_PattingUp; }
                      else if(index == -1) { m_GuideTarget = m_PattingUp_Down; }
                      else { m_GuideTarget = m_PattingDown; }
                break;
            case TallenorMakeupCategory.ForeheadPainting:
                m_GuideTarget = m_PattingUp;
                break;
            case TallenorMakeupCategory.Cheek:
                m_GuideTarget = m_Cheek;
                break;
            case TallenorMakeupCategory.Eyelash:
                m_GuideTarget = m_EyeLash;
                break;
            case TallenorMakeupCategory.Eyeline:
                m_GuideTarget = m_EyeLine;
                break;
            case TallenorMakeupCategory.Eyebrow:
                m_GuideTarget = m_EyeBrow;
                break;
            case TallenorMakeupCategory.Eyeshadow:
                m_GuideTarget = m_EyeShadow;
                break;
            case TallenorMakeupCategory.Eyecolor:
                m_GuideTarget = m_EyeColor;
                break;
            case TallenorMakeupCategory.Lipstick:
            case TallenorMakeupCategory.Lipgloss:
                m_GuideTarget = m_Lip;
                break;
            default:
                break;
        }

        StartCoroutine(Play());
    }
    private System.Collections.IEnumerator Play()
    {
        // Six toggles 0.35 seconds apart take 2.1 seconds; a hidden marker flashes three times,
        // then is forced hidden.
        for (int i = 0; i < 6; i++)
        {
            yield return new WaitForSeconds(0.35f);
            m_GuideTarget.SetActive(!m_GuideTarget.activeSelf);
        }

        m_GuideTarget.SetActive(false);
    }

    public void Stop()
    {
        // Also ends the idle and finger coroutines, since they run on this same behaviour.
        StopAllCoroutines();
        if (null != m_GuideTarget)
            m_GuideTarget.SetActive(false);
    }

    private void OnSceneDown(FingerDownEvent downEvent)
    {
        if (hand != null)
        {
            StopCoroutine(hand);
        }
        // Touching the scene cancels the pending idle countdown and hides the drag hint currently
        // playing.
        m_GuideManager.Drag.Stop();
    }

    private void OnSceneUP(FingerUpEvent downEvent)
    {
        // Releasing restarts the 5 second idle countdown; StartKeepTime itself stops the previous
        // one.
        hand = StartCoroutine(StartKeepTime());
    }
    private void getMakeupCategoryButton(Game.MakeupCategoryButton pButton)
    {
        category = pButton.CategoryData.Category;
        if (One)
        {
            One = false;
            // Both branches store the new coroutine in hand so later touches can stop it.
            hand = StartCoroutine(StartKeepTime(true));
        }
        else { hand = StartCoroutine(StartKeepTime()); }

        
    }
    private System.Collections.IEnumerator StartKeepTime(bool isInit = false)
    {
        // StartCoroutine runs this body up to its first yield before returning, so hand still
        // refers to the previous coroutine here.
        if (hand != null)
        {
            StopCoroutine(hand);
        }

        if (isInit) { yield return new WaitForSeconds(1.5f); }

        if (!isInit)
        {
            yield return new WaitForSeconds(5);
        }

        InitTargetPosition(category);
        // The character is turned toward the camera before the hint loop begins.
        GetComponentInParent<Game.GameMakeupFaceAndEyeSceneManage>().MakeCharacterFaceToCamera();

        // Repeats without end until a touch or Stop ends it; the start button is looked up again
        // each time.
        while (true)
        {
            m_GuideManager.Drag.Play(InitStartPosition().position, endPos );
            yield return new WaitForSeconds(14f);
        }
    }

    private void InitTargetPosition(TallenorMakeupCategory _category, bool noFar = false,int pIndex = -1)
    {
        // A camera z above 0.7 counts as the far view. noFar forces the close targets, which the
        // finger hint uses. A category with no case, such as ForeheadPainting, leaves endPos
        // unchanged.
        if(Camera.main.transform.position.z > 0.7f && noFar == false)
        {
            switch (_category)
            {
                case TallenorMakeupCategory.Eyebrow:
                    endPos = m_FarPos[0].position;
                    break;
                case TallenorMakeupCategory.Eyecolor:
                case TallenorMakeupCategory.Eyelash:
                case TallenorMakeupCategory.Eyeline:
                case TallenorMakeupCategory.Eyeshadow:
                    endPos = m_FarPos[1].position;
                    break;
                case TallenorMakeupCategory.Cheek:
                    endPos = m_FarPos[2].position;
                    break;
                case TallenorMakeupCategory.Lipgloss:
                case TallenorMakeupCategory.Lipstick:
                    endPos = m_FarPos[3].position;
                    break;
                case TallenorMakeupCategory.Painting:
                    endPos = m_FarPos[2].position;
                    break;
            }
        }
        else
        {
            switch (_category)
            {
                case TallenorMakeupCategory.Eyebrow:
                    endPos = m_EyeBrowPos.position;
                    break;

                case TallenorMakeupCategory.Eyecolor:
                case TallenorMakeupCategory.Eyelash:
                case TallenorMakeupCategory.Eyeline:
                case TallenorMakeupCategory.Eyeshadow:
                    endPos = m_EyePos.position;
                    break;

                case TallenorMakeupCategory.Cheek:
                    endPos = m_CheekPos.position;
                    break;

                case TallenorMakeupCategory.Lipgloss:
                case TallenorMakeupCategory.Lipstick:
                    endPos = m_LipPos.position;
                    break;

                case TallenorMakeupCategory.Painting:
                    endPos = m_PaintPos.position;
                    if (pIndex == 0)
                    {
                        endPos = m_FarPos[4].position;
                    }
                    break;
            }
        }
        
    }

    /// <summary>
    /// Picks the item button whose height is closest to AbsPos. For example, with AbsPos at y 0 and
    /// buttons at y 3 and -1, the button at -1 wins. Ties keep the earlier button, and an empty
    /// list returns null.
    /// </summary>
    private Transform InitStartPosition()
    {
        itemDataList = GetComponentInParent<Game.GameMakeupUIControl>().ButtonList;
        // A large starting distance so the first button always becomes the current best.
        float distance = 1000000;
        Transform start = null;
        foreach (Game.MakeupItemButton item in itemDataList)
        {
            float temp = Mathf.Abs(AbsPos.position.y - item.transform.position.y);
            if (temp < distance) 
            {
                distance = temp;
                start = item.transform;
            }
        }

        return start;
    }

    private void OnMakeupItemStartDrag(Game.MakeupItemButton pButton)
    {
        PlayFinger(pButton.transform, pButton.MakeupItemData.m_Index);
    }
    private void OnItemEndDrag(TallenorMakeupCategory _category)
    {
        StopFinger();
    }
    private bool m_InFingerGuide;
    public void PlayFinger(Transform start, int pIndex)
    {
        // Uses the close-view target with the dragged item's index, so painting item 0 aims at
        // m_FarPos[4].
        InitTargetPosition(category, true, pIndex);
        finger = StartCoroutine(PlayFignerEffect(start));
        m_InFingerGuide = true;
    }

    private Coroutine finger;
    System.Collections.IEnumerator PlayFignerEffect(Transform start)
    {
        // The counter resets in the same pass it reaches zero, so every pass shows the hint. The
        // result is one finger hint every 7 seconds (a 2 second wait plus a 5 second wait).
        int temp = 3;
        while (true)
        {
            if (temp > 0)
            {
                temp--;
                m_GuideManager.ShowFinger(start.position, endPos);
                yield return new WaitForSeconds(2f);
            }
            if (temp == 0)
            {
                temp = 3;
            }
                yield return new WaitForSeconds(5f);
        }        
    }
    public void StopFinger()
    {
        // Acts only after PlayFinger, so a paint end without a guided drag leaves the guide
        // manager untouched.
        if (m_InFingerGuide == true)
        {
            if (finger != null) { StopCoroutine(finger); }
            m_GuideManager.Stop();
            m_InFingerGuide = false;
        }
        
    }
}
