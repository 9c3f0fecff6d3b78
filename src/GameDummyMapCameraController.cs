/*
 * Drives the map camera from touch input. On Start it enables a drag gesture through the touch
 * priority control and calls MoveCameraToNormalPos. It then records the follow offset inside that
 * call's callback. A drag sets CameraFollowDumpping to 4 and rotates the camera by each frame's
 * delta. Releasing sets it to 1.5 and returns the camera to its normal position. The pinch handler
 * and the offset tween use the same m_CameraControl and follow component.
 */
using ZenmeNia;
using Game;
using TabTale;
using UnityEngine;

public class GameDummyMapCameraController : GameView
{
    private Camera m_MainCamera;
    public Camera MainCamera
    {
        get
        {
            // Unity's overloaded null check also counts a destroyed camera as null, so the cache
            // fetches Camera.main again after its camera is destroyed.
            if (m_MainCamera == null)
            {
                return m_MainCamera = Camera.main;
            }
            return m_MainCamera;
        }
    }

    [Inject]
    public Game.GameGlobalData m_GameData
    {
        get;
        set;
    }

    [Inject]
    public TallenorRoleControl roleConrol
    {
        get;
        set;
    }

    [Inject]
    public GameMapSceneManager gameMapSceneManager
    {
        get;
        set;
    }

    [SerializeField]
    private GameDummyMapCameraControl m_CameraControl;
    /// <summary>
    /// Vector3.zero until the MoveCameraToNormalPos callback in Start assigns it.
    /// </summary>
    private Vector3 m_CameraFollowTargetNormalOffset;

    [Inject]
    public TallenorTouchPriorityControl TouchPriorityControl
    {
        get;
        set;
    }

    protected override void Start()
    {
        base.Start();
        InitTouchControl();

        // The offset is read inside the callback, not right after the call, so it holds the value
        // the follow component has once the callback runs.
        m_CameraControl.MoveCameraToNormalPos(1f, () =>
        {
            m_CameraFollowTargetNormalOffset = m_CameraControl.CameraFollow.FollowTargetOffset;
        });
    }

    protected override void AddListeners()
    {
        base.AddListeners();
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
    }

    private void InitTouchControl()
    {
        // Drag is the only gesture this method enables.
        TouchPriorityControl.EnableGesture<DragGesture>(TallenorGestureType.Drag, OnSceneDrag);
    }

    private void OnSceneDrag(DragGesture pDragGesture)
    {
        switch (pDragGesture.Phase)
        {
            // Started and Ended both set CameraFollowDumpping, 4 during the gesture and 1.5 after
            // it; any other phase is ignored.
            case ContinuousGesturePhase.Started:
                {
                    m_CameraControl.CameraFollowDumpping = 4;
                }
                break;
            case ContinuousGesturePhase.Updated:
                {
                    m_CameraControl.RotateCamera(pDragGesture.DeltaMove);
                }
                break;
            case ContinuousGesturePhase.Ended:
                {
                    m_CameraControl.CameraFollowDumpping = 1.5f;
                    m_CameraControl.ResumeCameraToNormalPos();
                }
                break;
        }
    }

    /// <summary>
    /// Same phase pattern as the drag handler, but Updated zooms by the pinch delta instead of
    /// rotating.
    /// </summary>
    private void OnScenePinch(PinchGesture pPinchGesture)
    {
        switch (pPinchGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                {
                    m_CameraControl.CameraFollowDumpping = 4;
                }
                break;
            case ContinuousGesturePhase.Updated:
                {
                    m_CameraControl.ZoomCamera(pPinchGesture.Delta);
                }
                break;
            case ContinuousGesturePhase.Ended:
                {
                    m_CameraControl.CameraFollowDumpping = 1.5f;
                    m_CameraControl.ResumeCameraToNormalPos();
                }
                break;
        }
    }

    /// <summary>
    /// Without a follow target it returns before touching any tween. Otherwise it cancels earlier
    /// tweens on the follow object, switches followDumpping.Used off, and tweens FollowTargetOffset
    /// to toOffset over 0.75 s with ease-out quad. onComplete switches Used back on when the tween
    /// finishes.
    /// </summary>
    private void TweenCameraFollowTargetOffset(Vector3 toOffset)
    {
        var cameraFollow = m_CameraControl.CameraFollow;

        if (cameraFollow.FollowTargetTrans == null)
        {
            return;
        }

        LeanTween.cancel(cameraFollow.gameObject);
        cameraFollow.followDumpping.Used = false;

        LeanTween.value(cameraFollow.gameObject,
            (Vector3 offset) =>
            {
                cameraFollow.FollowTargetOffset = offset;
            },
            cameraFollow.FollowTargetOffset,
            toOffset,
            0.75f)
            .setEase(LeanTweenType.easeOutQuad)
            .onComplete = () =>
            {
                cameraFollow.followDumpping.Used = true;
            };
    }
}
