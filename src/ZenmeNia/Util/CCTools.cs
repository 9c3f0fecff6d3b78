/*
 * Holds small shared helpers for scene animation and tutorial hints: a record pairing an animation
 * name with audio and a wrap mode, one-line LeanTween wrappers, and transform, color, JSON, camera
 * and particle helpers. It also holds a guide overlay. CCGuideManager owns a hand-click marker and
 * a CCGuideDrag finger. Callers create it under a parent, then show or hide either hint, and Stop
 * hides both. The finger tweens between two world points and cancels its own earlier tweens before
 * each new run.
 */
using Game;
using LitJson;
using UnityEngine;
using ZenmeNia;

public interface ISceneAnimationData
{
    CCAnimationData GetNextAnimData();
}

public class CCAnimationData
{
    public string AnimName { get; private set; }
    public string AudioName { get; private set; }
    public TallenorAudioID AudioID { get; private set; }
    public WrapMode mWrapMode { get; private set; }

    /// <summary>
    /// Audio defaults to an empty name and the wrap mode to Once; every constructor ends in the
    /// three-argument one, so AudioID starts as None.
    /// </summary>
    public CCAnimationData(string animName) : this(animName, string.Empty, WrapMode.Once)
    {
    }

    public CCAnimationData(string animName, string audioName) : this(animName, audioName, WrapMode.Once)
    {
    }

    public CCAnimationData(string animName, string audioName, WrapMode wrapMode)
    {
        AnimName = animName;
        AudioName = audioName;
        AudioID = TallenorAudioID.None;
        mWrapMode = wrapMode;
    }

    /// <summary>
    /// Chains with an empty name, then replaces the None set there with the given ID, so records
    /// built here carry an ID and an empty audio name.
    /// </summary>
    public CCAnimationData(string animName, TallenorAudioID audioId, WrapMode wrapMode) : this(animName, string.Empty, wrapMode)
    {
        AudioID = audioId;
    }
}

public enum CCPaintMode
{
    MixOrigin,
    NonMixOrigin,
}

public static class CCAction
{
    /// <summary>
    /// Cancels every LeanTween tween running on go, including those started through the methods
    /// below.
    /// </summary>
    public static void Stop(GameObject go)
    {
        LeanTween.cancel(go);
    }

    /// <summary>
    /// Each wrapper starts the tween, applies the ease (linear unless given) and returns the
    /// descriptor, so callers can chain more settings or keep it for cancelling.
    /// </summary>
    public static LTDescr MoveLocalX(GameObject go, float x, float time, LeanTweenType ease = LeanTweenType.linear)
    {
        return LeanTween.moveLocalX(go, x, time).setEase(ease);
    }

    public static LTDescr MoveLocalY(GameObject go, float y, float time, LeanTweenType ease = LeanTweenType.linear)
    {
        return LeanTween.moveLocalY(go, y, time).setEase(ease);
    }

    public static LTDescr Move(GameObject go, Vector3 to, float time, LeanTweenType ease = LeanTweenType.linear)
    {
        return LeanTween.move(go, to, time).setEase(ease);
    }

    public static LTDescr RotateTo(GameObject go, Vector3 euler, float time, LeanTweenType ease = LeanTweenType.linear)
    {
        return LeanTween.rotate(go, euler, time).setEase(ease);
    }

    public static LTDescr RotateToX(GameObject go, float x, float time, LeanTweenType ease = LeanTweenType.linear)
    {
        return LeanTween.rotateX(go, x, time).setEase(ease);
    }

    public static LTDescr ScaleTo(GameObject go, Vector3 scale, float time, LeanTweenType ease = LeanTweenType.linear)
    {
        return LeanTween.scale(go, scale, time).setEase(ease);
    }
}

public static class CCPosition
{
    public static void Set_Y(Transform t, float y)
    {
        // Copies, edits and writes back because position returns a Vector3 value; setting p.y
        // alone would not move the transform. Works in world space.
        Vector3 p = t.position;
        p.y = y;
        t.position = p;
    }
}

public static class CCTool
{
    public static Sprite TextureToSprite(this Texture2D tex)
    {
        if (tex == null)
        {
            return null;
        }
        // Uses the whole texture as the sprite rect, with the pivot at the center.
        return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
    }

    public static Color Color255To1(int r, int g, int b, int a)
    {
        // No clamping: (255, 128, 0, 255) gives (1, about 0.502, 0, 1), and 300 would give about
        // 1.18.
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    public static bool JSContainsKey(JsonData data, string key)
    {
        // Returns false for null data and for arrays or plain values, since IsObject is checked
        // before any key lookup.
        return data != null && data.IsObject && data.ContainsKey(key);
    }

    public static Vector3 GetScreenToUIWorldPos(Vector3 screenPos)
    {
        // Goes through the UI camera; screenPos.z is the distance in front of that camera, so a z
        // of 0 lands on the camera's own plane.
        return TallenorMainController.UICamera.ScreenToWorldPoint(screenPos);
    }

    public static Vector3 GetUIToScreenPos(Vector3 uiWorldPos)
    {
        return TallenorMainController.UICamera.WorldToScreenPoint(uiWorldPos);
    }

    public static void PlayParticle(GameObject root)
    {
        // Passing true includes inactive children, and GetComponentsInChildren also returns
        // systems on root itself.
        foreach (ParticleSystem ps in root.GetComponentsInChildren<ParticleSystem>(true))
        {
            ps.Play();
        }
    }
}

public class CCGuideManager : MonoBehaviour
{
    private const string PrefabPath = "Guide/CCGuideManager";

    [SerializeField] private GameObject m_HandClick;
    [SerializeField] private CCGuideDrag m_Drag;

    public CCGuideDrag Drag
    {
        get { return m_Drag; }
    }

    private void Awake()
    {
        // Both hints start hidden until a Show call.
        m_HandClick.SetActive(false);
        m_Drag.gameObject.SetActive(false);
    }

    public static CCGuideManager Create(Transform parent)
    {
        // Loads the prefab and keeps its local transform under parent; if the path does not load,
        // a bare object with this component added is created instead.
        return TallenorLoad.InstantiateOrCreate<CCGuideManager>(PrefabPath, parent, TallenorLoad.TransStayOption.Local);
    }

    public void ShowHandClick(Vector3 worldPos)
    {
        m_HandClick.SetActive(true);
        // worldPos is a world-space point, not an offset from the parent.
        m_HandClick.transform.position = worldPos;
    }

    public void HideHandClick()
    {
        m_HandClick.SetActive(false);
    }

    public void ShowFinger(Vector3 from, Vector3 to, bool loop = true)
    {
        m_Drag.Play(from, to, loop);
    }

    public void HideFinger()
    {
        m_Drag.Stop();
    }

    public void Stop()
    {
        HideHandClick();
        HideFinger();
    }
}

public class CCGuideDrag : MonoBehaviour
{
    private const float MoveTime = 1f;

    public void Play(Vector3 from, Vector3 to, bool loop = true)
    {
        // Cancels tweens already on this object so that a second Play restarts the move rather
        // than stacking two; the position is then reset to from before the new tween.
        LeanTween.cancel(gameObject);
        gameObject.SetActive(true);
        transform.position = from;
        LTDescr tween = LeanTween.move(gameObject, to, MoveTime).setEase(LeanTweenType.easeInOutQuad);
        if (loop)
        {
            // A repeat count of -1 makes LeanTween repeat the one-second pass with no end, until
            // Stop or another Play cancels it.
            tween.setRepeat(-1);
        }
    }

    public void Stop()
    {
        LeanTween.cancel(gameObject);
        gameObject.SetActive(false);
    }
}
