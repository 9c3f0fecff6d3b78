/*
 * Drives the map camera. RotateCamera and ZoomCamera only move the target yaw and distance. Each
 * frame, LateUpdate eases the current values toward those targets by a factor taken from
 * CameraFollowDumpping, then turns the pivot and sets the camera back along its local z.
 * ResumeCameraToNormalPos only retargets the normal pose. MoveCameraToNormalPos also snaps the
 * camera to that pose after the given seconds and then calls back.
 */
using System;
using System.Collections;
using UnityEngine;
using ZenmeNia;

/// <summary>
/// The map camera rig: a pivot turned by drags and a camera zoomed along its arm by pinches, both
/// easing toward their targets at the follow damping. Releasing sends them back to normal.
/// </summary>
public class GameDummyMapCameraControl : MonoBehaviour
{
    [SerializeField]
    private TallenorSceneObjectFollow m_CameraFollow;

    [SerializeField]
    private Transform m_Pivot;

    [SerializeField]
    private Transform m_Camera;

    [SerializeField]
    private float m_NormalYaw = 0f;

    [SerializeField]
    private float m_NormalDistance = 5f;

    [SerializeField]
    private float m_MinDistance = 3f;

    [SerializeField]
    private float m_MaxDistance = 8f;

    [SerializeField]
    private float m_RotateSpeed = 0.2f;

    [SerializeField]
    private float m_ZoomSpeed = 0.01f;

    private float m_Yaw;
    private float m_Distance;
    private float m_TargetYaw;
    private float m_TargetDistance;

    public TallenorSceneObjectFollow CameraFollow
    {
        get { return m_CameraFollow; }
    }

    public float CameraFollowDumpping { get; set; }

    private void Awake()
    {
        // This is the default easing rate; higher values close the gap faster.
        CameraFollowDumpping = 1.5f;
        m_Yaw = m_TargetYaw = m_NormalYaw;
        m_Distance = m_TargetDistance = m_NormalDistance;
        Apply();
    }

    public void RotateCamera(Vector2 deltaMove)
    {
        // Only horizontal drag turns the pivot, and yaw has no bounds. At speed 0.2, a 100-pixel
        // drag adds 20 degrees of target yaw.
        m_TargetYaw += deltaMove.x * m_RotateSpeed;
    }

    public void ZoomCamera(float pinchDelta)
    {
        // A positive delta shortens the arm. At zoom speed 0.01, a delta of 100 takes 1 off the
        // target, which stays clamped to 3..8 by default.
        m_TargetDistance = Mathf.Clamp(m_TargetDistance - pinchDelta * m_ZoomSpeed, m_MinDistance, m_MaxDistance);
    }

    public void ResumeCameraToNormalPos()
    {
        m_TargetYaw = m_NormalYaw;
        m_TargetDistance = m_NormalDistance;
    }

    public void MoveCameraToNormalPos(float duration, Action onComplete)
    {
        ResumeCameraToNormalPos();
        StartCoroutine(WaitNormalPos(duration, onComplete));
    }

    private IEnumerator WaitNormalPos(float duration, Action onComplete)
    {
        yield return new WaitForSeconds(duration);
        // Snapping after the wait ends any easing still in progress, so the callback runs with the
        // camera exactly at the normal pose.
        m_Yaw = m_TargetYaw;
        m_Distance = m_TargetDistance;
        Apply();
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void LateUpdate()
    {
        // The easing does not depend on frame rate. At rate 1.5 and 1/60 s per frame, t ≈ 0.025,
        // so about 2.5% of the remaining gap closes each frame.
        float t = 1f - Mathf.Exp(-CameraFollowDumpping * Time.deltaTime);
        m_Yaw = Mathf.Lerp(m_Yaw, m_TargetYaw, t);
        m_Distance = Mathf.Lerp(m_Distance, m_TargetDistance, t);
        Apply();
    }

    private void Apply()
    {
        m_Pivot.localEulerAngles = new Vector3(0f, m_Yaw, 0f);
        m_Camera.localPosition = new Vector3(0f, 0f, -m_Distance);
    }
}
