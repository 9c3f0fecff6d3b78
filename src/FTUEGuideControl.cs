/*
 * Drives first-time-user guidance through the DIY steps using masks, a tap-hand marker and
 * drag-finger animations. ShowGuide(DIYStepType) is called when a step starts: it records the step
 * and sets up that step's masks or finger animation. The injected FTUEGuideSignal carries an index
 * and a show flag and toggles specific hints: 0 a tap hand, 1 the scroll mask, 2 a scale gesture,
 * 3 a gallery drag. Shared flags make some hints run only once or stop them from repeating.
 * StopGuide halts both drag and cut animations.
 */
using System.Collections;
using ZenmeNia;
using Game;
using Game.DIY;
using TabTale;
using UnityEngine;

public class FTUEGuideControl : GameView
{
    [Inject]
    public GameRecordStateModel gameRecordStateModel { get; set; }
    [Inject]
    public FTUEGuideSignal ftueGuideSignal { get; set; }

    [SerializeField]
    CCGuideDrag m_GuideDrag;
    [SerializeField]
    HairPaintGuide m_CutGuide;
    [SerializeField]
    Transform m_NextButton;
    [SerializeField]
    GameObject m_ftueMask;
    [SerializeField]
    GameObject m_scale_ftueMask;
    [SerializeField]
    GameObject m_scrollItemMask;
    [SerializeField]
    GameObject m_HandClick;
    [SerializeField]
    public GameObject m_HandMoveTrans;
    [SerializeField]
    public Transform m_StartPos;
    [SerializeField]
    public Transform m_EndPos;

    [SerializeField] 
    public Transform m_scaleStartPos;
    [SerializeField]
    public Transform m_scaleEndPos;
    [SerializeField]
    public Transform m_galleryStartPos;
    [SerializeField] 
    public Transform m_galleryClickPos;

    [SerializeField]
    public Transform m_canvasUI;

    public Transform m_wavePos1;
    public Transform m_wavePos2;

    private bool isGuideProcessing = false;
    private bool m_isWave = false;
    private bool isFingerMoving = false;
    private bool isCutGuided = false;
    private bool canCutGuide = true;
    private bool isScaleGuided = false;
    private bool isGalleryClickGuided = false;
    private float time = 1.5f;
    private DIYStepType _curStepType;
    private DIYStepElementUIEditBox _EditBox;
    private Vector3 m_Dir;
    public CCGuideDrag Drag
    {
        get { return m_GuideDrag; }
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        ftueGuideSignal.AddListener(ShowGuide);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        ftueGuideSignal.RemoveListener(ShowGuide);
    }

    void ShowGuide(int _index, bool _isShow)
    {
        // Only signal-driven hints check for a finished FTUE; ShowGuide(DIYStepType) does not.
        if (gameRecordStateModel.IsFTUEFinished)
        {
            return;
        }
        switch (_index)
        {
            case 0:
                if (!_isShow)
                {
                    HideHandClick();
                }
                else
                {
                    // The next-button hand shows only while no finger drag is marked as running.
                    // FingerTip and ShowGalleryGuide set isFingerMoving, and StopGuide clears it.
                    if (!isFingerMoving)
                        StartCoroutine(ShowHandClick(m_NextButton.position));
                    // ShowHandClick moves the hand before its first yield, so this second call
                    // wins and leaves the hand on the gallery position.
                    if (_curStepType == DIYStepType.Custom && !isGalleryClickGuided)
                    {
                        StartCoroutine(ShowHandClick(m_galleryClickPos.position));
                        ShowViewAbove();
                    }
                }
                break;

            case 1:  //滚动条
                if (!_isShow)
                {
                    StopGuide();
                    m_scrollItemMask.SetActive(false);
                }
                break;

            case 2:
                if (!_isShow)
                {
                    // Marking the gesture as done before stopping makes later index-2 show
                    // requests return early in ShowScaleFinger.
                    isScaleGuided = true;
                    StopGuide();
                }
                else
                {
                    ShowScaleFinger();
                }
                break;

            case 3:
                if (!_isShow)
                {
                    StopGuide();
                }
                else
                {
                    ShowGalleryGuide();
                }
                break;
            
        }
    }

    public void ShowGuide(DIYStepType _step)
    {
        _curStepType = _step;
        switch (_step)
        {
            //点击下一步按钮指引点击
            case DIYStepType.Style:
                // Moves the mask onto the next button and to last sibling so it draws above its
                // siblings.
                m_ftueMask.transform.position = m_NextButton.position;
                m_ftueMask.SetActive(true);
                m_ftueMask.transform.SetAsLastSibling();
                ShowViewAbove();
                break;

            //图案，装饰，贴纸风格选择  滚动条引导
            case DIYStepType.Pattern:
            case DIYStepType.Decoration:
            case DIYStepType.Sticker:
                m_scrollItemMask.SetActive(true);
                // Raises the mask's grandparent to last sibling so the whole branch holding the
                // mask draws on top.
                m_scrollItemMask.transform.parent.parent.SetAsLastSibling();
                // Re-allows the scale gesture hint for this step. Touch stays disabled until
                // FingerTip turns it back on after its one-second wait.
                isScaleGuided = false;
                TallenorMainController.Instance.TouchEnable = false;
                ShowFinger(false);
                break;

            //剪发指引
            case DIYStepType.Cut:
                // Re-arms the cut loop, which replays the cut guide every 8 seconds until
                // StopGuide clears this flag.
                canCutGuide = true;
                m_ftueMask.SetActive(false);
                StartCoroutine(ShowCutGuide());
                break;

            //涂色指引
            case DIYStepType.Paint:
                m_scrollItemMask.SetActive(false);
                ShowFinger(true);
                break;
            //成品页引导编辑
            case DIYStepType.Custom:
                m_scrollItemMask.SetActive(false);
                // Blocks the scale gesture hint in the Custom step, so index-2 shows do nothing
                // there.
                isScaleGuided = true;
                break;
        }
    }

    /// <summary>
    /// 手指动画 视图置顶
    /// </summary>
    /// <param name="isWave"></param>
    public void ShowFinger(bool isWave = false)
    {
        // StopGuide clears isFingerMoving; the coroutine started next sets it again.
        HideHandClick();
        ShowViewAbove();
        StopGuide();
        StartCoroutine(FingerTip(isWave));
    }

    /// <summary>
    /// 显示手指动画协成
    /// </summary>
    /// <param name="isWave"></param>
    /// <returns></returns>
    IEnumerator FingerTip(bool isWave = false)
    {
        isFingerMoving = true;
        m_isWave = isWave;
        // The finger animation and re-enabled touch both wait one second of scaled time.
        yield return new WaitForSeconds(1f);
        TallenorMainController.Instance.TouchEnable = true;//打开初始点击
        if (m_isWave)
        {
            m_GuideDrag.Play(m_wavePos1.position, m_wavePos2.position, true);
        }
        else
        {
            m_GuideDrag.Play(m_StartPos.position, m_EndPos.position, true);
        }

    }

    IEnumerator ShowCutGuide()
    {
        HideHandClick();
        // The flag is checked only after each 8-second wait, so a stop ends the loop at its next
        // wake-up. StopGuide clears canCutGuide only once isCutGuided is set, which happens after
        // the first play.
        while (canCutGuide)
        {
            m_CutGuide.PlayGuide();
            isCutGuided = true;
            yield return new WaitForSeconds(8.0f);
        }
    }

    /// <summary>
    /// 引导缩放手势
    /// </summary>
    void ShowScaleFinger()
    {
        if (isScaleGuided)
        {
            return;
        }
        ShowViewAbove();
        if (_EditBox == null)
        {
            _EditBox = m_canvasUI.GetComponentInChildren<DIYStepElementUIEditBox>();
        }
        if (_EditBox == null)
        {
            Debug.LogError("not get this component: DIYStepElementUIEditBox");
            return;
        }
        // m_Dir points from the close button to the scale button. Example: scale at (100,0) and
        // close at (0,0) give m_Dir (100,0). Decoration then drags to (70,0), toward the close
        // button; other steps drag to (150,0), outward.
        m_Dir = _EditBox._scaleButton.transform.position - _EditBox._closeButton.transform.position;
        m_scaleStartPos.position = _EditBox._scaleButton.transform.position;
        if (_curStepType == DIYStepType.Decoration)
        {
            m_scaleEndPos.position = m_scaleStartPos.position - m_Dir * 0.3f;
        }
        else
        {
            m_scaleEndPos.position = m_scaleStartPos.position + m_Dir * 0.5f;
        }
        m_GuideDrag.Play(m_scaleStartPos.position, m_scaleEndPos.position, true);

        if (!gameRecordStateModel.IsFTUEFinished)
        {
            m_scale_ftueMask.SetActive(true);
            m_scale_ftueMask.transform.SetAsLastSibling();
            m_scale_ftueMask.transform.position = m_scaleStartPos.position;
        }
    }

    /// <summary>
    /// 引导图库
    /// </summary>
    void ShowGalleryGuide()
    {
        if (isGalleryClickGuided)
        {
            return;
        }
        // Runs once per lifetime. Setting isFingerMoving keeps index-0 shows from placing the
        // next-button hand during this drag.
        isFingerMoving = true;
        isGalleryClickGuided = true;
        HideHandClick();
        // Ends at the same m_EndPos as the standard finger drag.
        m_GuideDrag.Play(m_galleryStartPos.position, m_EndPos.position, true);
    }

    public void StopGuide()
    {
        isFingerMoving = false;
        m_GuideDrag.Stop();
        m_CutGuide.Stop();
        if (isCutGuided)
        {
            canCutGuide = false;
        }
        if (m_scale_ftueMask != null)
        {
            m_scale_ftueMask.SetActive(false);
        }
    }

    public IEnumerator ShowHandClick(Vector3 position)
    {
        var handPoint = position;
        m_HandClick.transform.position = handPoint;
        m_HandClick.SetActive(true);
        // The hand stays visible after the coroutine ends, until HideHandClick runs.
        yield return new WaitForEndOfFrame();
    }

    public void HideHandClick()
    {
        m_HandClick.SetActive(false);
    }

    /// <summary>
    /// 将视图置前
    /// </summary>
    void ShowViewAbove()
    {
        // Last sibling draws above the other children of the same parent.
        transform.SetAsLastSibling();
    }
}
