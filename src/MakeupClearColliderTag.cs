/*
 * Component that labels a collider with the face area that a clear drag matches.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZenmeNia;

public class MakeupClearColliderTag : MonoBehaviour
{
    public MakeupClearTag tag;
}
