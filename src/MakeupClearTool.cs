/*
 * Static lookups that gather MakeupClearColliderTag components under a screen point through
 * CCCollider and the main camera, then match them by area tag.
 */
using System.Collections.Generic;
using UnityEngine;

public class MakeupClearTool : MonoBehaviour {

    /// <summary>
    /// Tests the current mouse position and returns true at the first matching tag.
    /// </summary>
    public static bool IsTouchCollider(MakeupClearTag tag)
    {
        List<MakeupClearColliderTag> colliders = CCCollider.GetComponents<MakeupClearColliderTag>(Camera.main, Input.mousePosition);
        foreach (MakeupClearColliderTag pTag in colliders)
        {
            if (pTag.tag == tag) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first matching component at pos, or null when none matches.
    /// </summary>
    public static MakeupClearColliderTag GetTouchClearTag(MakeupClearTag tag, Vector3 pos)
    {
        List<MakeupClearColliderTag> colliders = CCCollider.GetComponents<MakeupClearColliderTag>(Camera.main, pos);
        foreach (MakeupClearColliderTag pTag in colliders)
        {
            if (pTag.tag == tag) return pTag;
        }
        return null;
    }

}
