/*
 * Replaces the base click handling with the assigned callback and does nothing when no callback is
 * set.
 */
using System;
using UnityEngine;
using ZenmeNia;

/// <summary> 打开详情界面按钮 </summary>
public class RankProfileButton : TallenorUINormalButton {
    public Action OnClickAction;
    protected override void OnClick()
    {
        if (OnClickAction != null)
            OnClickAction();
    }
}
