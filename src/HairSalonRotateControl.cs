/*
 * Turns drag gestures in the hair salon scene into either rotating the character or painting hair
 * colour. SetRotateEnable adds or removes the two gesture handlers, and RemoveListeners also
 * detaches them. A one-finger drag makes its choice when it starts. If the screen raycast hits
 * nothing, the drag rotates the role; otherwise it paints, but only while painting is enabled and
 * the UI control has paint data. When a drag ends after a successful paint, the hair is marked
 * updated and the colour index is recorded. Show slides the colour plate in and then shows a
 * finger guide, and the first rotation hides that guide.
 */
using ZenmeNia;
using Game;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HairSalonRotateControl : GameView
{
    [SerializeField]
    private HairSalonRoleControl m_RoleControl;

    [SerializeField]
    private HairSalonUIControl m_UIControl;

    [SerializeField]
    private HairPaintColorControl m_PaintControl;

    [SerializeField]
    private Collider m_RotateCollider;

    [SerializeField]
    private Camera _mainCamera;

    [SerializeField]
    private GameObject m_ColorPlate;

    [SerializeField]
    private GameObject m_Guide_Left;

    [SerializeField]
    private GameObject m_Guide_Right;

    [SerializeField]
    private HairPaintGuide GuideColor;

    [Inject]
    public GameGlobalData m_GameData { get; set; }

    [Inject]
    public TwoFingerDragGestureSignal twoDragGestureSignal { get; set; }
    [Inject]
    public DragGestureSignal dragGestureSignal { get; set; }

    /// <summary>
    /// Captured when a gesture starts, so a drag that begins over UI is ignored for its whole
    /// length, even after the finger leaves the UI.
    /// </summary>
    private bool isUGUITouched;
    private bool paintEnalbe = false;
    /// <summary>
    /// Decided once per drag at its start and cleared at its end.
    /// </summary>
    bool InRotateRole = false;

    /// <summary>
    /// Reset at drag start, set by Paint when a stroke lands, and read at drag end.
    /// </summary>
    bool m_PaintWorked;
    bool sendGold = false;
    bool isHaveRotated = false;

    public void SetPaintEnable(bool value)
    {
        paintEnalbe = value;
    }

    #region Injections

    protected override void RemoveListeners()
    {
        base.RemoveListeners();

        twoDragGestureSignal.RemoveListener(OnTwoFingerDrag);
        dragGestureSignal.RemoveListener(OnPaintDrag);
    }

    public void SetRotateEnable(bool enable)
    {
        if (enable)
        {
            twoDragGestureSignal.AddListener(OnTwoFingerDrag);
            dragGestureSignal.AddListener(OnPaintDrag);
        }
        else
        {
            twoDragGestureSignal.RemoveListener(OnTwoFingerDrag);
            dragGestureSignal.RemoveListener(OnPaintDrag);
        }
    }

    void OnTwoFingerDrag(DragGesture pDragGesture)
    {
        var phaseType = pDragGesture.Phase;
        switch (phaseType)
        {
            case ContinuousGesturePhase.Started:
                isUGUITouched = IsUITouched;
                break;
            case ContinuousGesturePhase.Updated:
                if (!isUGUITouched)
                {
                    // Turns the role about Y by -0.5 degrees per unit of horizontal movement; a
                    // DeltaMove.x of 20 rotates it -10 degrees.
                    m_RoleControl.Role.transform.Rotate(0, -pDragGesture.DeltaMove.x * 0.5f, 0);
                }
                break;
            case ContinuousGesturePhase.Ended:
                isUGUITouched = false;
                break;
        }
    }

    public bool IsUITouched
    {
        get
        {
            // On mobile the check uses the first touch's fingerId; other platforms use the
            // mouse-pointer overload.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                return EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
            }
            else
            {
                return EventSystem.current.IsPointerOverGameObject();
            }
        }

    }

    private void OnPaintDrag(DragGesture pDragGesture)
    {
        var phaseType = pDragGesture.Phase;
        switch (phaseType)
        {
            case ContinuousGesturePhase.Started:
                // The ray reaches the camera's far clip plane and tests the camera's culling mask.
                // A miss means the drag began on empty space and rotates the role; a hit starts
                // painting.
                InRotateRole = !TallenorRay.RaycastByScreenPos(_mainCamera, pDragGesture.Position, _mainCamera.farClipPlane, _mainCamera.cullingMask);
                isUGUITouched = IsUITouched;
                m_PaintWorked = false;                
                break;
            case ContinuousGesturePhase.Updated:
                if(isUGUITouched)
                {
                    break;
                }
                if(InRotateRole)
                {
                    RotateRole(pDragGesture);
                }
                else
                {
                    if (paintEnalbe)
                        Paint(pDragGesture);
                }
                
                
                break;
            case ContinuousGesturePhase.Ended:
                // PaintEnd runs at the end of every drag, including rotations and drags that began
                // over UI.
                m_PaintControl.PaintEnd();
                isUGUITouched = false;
                InRotateRole = false;
                // The hair update and colour recording happen at most once per drag, however many
                // strokes landed.
                if (m_PaintWorked == true)
                {
                    m_RoleControl.SetHairUpdatred();
                    m_UIControl.RecordPaintColorIndex();                    
                }
                
                if (paintEnalbe && m_PaintWorked == true && sendGold == false)
                {
                    sendGold = true;                    
                }
                break;
        }
    }

    private void RotateRole(DragGesture pDragGesture)
    {
        m_RoleControl.Role.transform.Rotate(0, -pDragGesture.DeltaMove.x * 0.5f, 0);
        // The first rotation hides the rotate collider's Image and the finger guide; isHaveRotated
        // keeps this from repeating.
        if(isHaveRotated == false)
        {
            m_RotateCollider.GetComponent<Image>().enabled = false;
            isHaveRotated = true;
            HideGuide();
        }
    }

    private void Paint(DragGesture pDragGesture)
    {
        // Without PaintData the stroke is ignored and m_PaintWorked stays false.
        if(m_UIControl.PaintData == null)
        { return; }
        bool result = m_PaintControl.Paint(pDragGesture.Position);
        if (result)
        {
            m_PaintWorked = true;
            // A successful stroke stops the colour guide.
            GuideColor.Stop();
        }        
    }
    #endregion    

    public void Show()
    {
        // Moves the plate to local Y 250 over 0.3 seconds, and the finger guide appears only after
        // the tween completes.
        LeanTween.moveLocalY(m_ColorPlate, 250.0f, 0.3f).onComplete = ShowGuide;
    }

    private CCGuideManager m_Guide;
    public void ShowGuide()
    {
        // Created under the colour plate the first time it is needed and reused afterwards.
        if (m_Guide == null)
        {
            m_Guide = CCGuideManager.Create(m_ColorPlate.transform);
        }

        // Passes the world positions of the left and right markers to ShowFinger.
        m_Guide.ShowFinger(m_Guide_Left.transform.position, m_Guide_Right.transform.position);
    }

    public void HideGuide()
    {
        // Does nothing if the guide was never shown.
        if(m_Guide != null)
        {
            m_Guide.HideFinger();
        }
    }    
}
