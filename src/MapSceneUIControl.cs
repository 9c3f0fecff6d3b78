/*
 * Plays staggered show and hide animations on one of two serialized button lists. ShowMenu picks
 * the list for MapMenu.Character or MapMenu.DIY and keeps it in curShowMenu. HideMenu animates
 * that same list, so a ShowMenu must come first. endAction goes to TallenorWait.WaitForYield with
 * the animation enumerator.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using TabTale;

public class MapSceneUIControl : GameView
{
    [Header("Menu")]
    [SerializeField]
    private List<SceneEnterButtonControl> characterMenu;

    [Header("Menu")]
    [SerializeField]
    private List<SceneEnterButtonControl> diyMenu;

    private List<SceneEnterButtonControl> curShowMenu;

    public void ShowMenu(MapMenu menuType, Action endAction = null)
    {
        curShowMenu = null;
        if (menuType == MapMenu.Character)
        {
            curShowMenu = characterMenu;
        }
        if (menuType == MapMenu.DIY)
        {
            curShowMenu = diyMenu;
        }

        // Any other menu type returns here without starting a coroutine, and endAction is never
        // called.
        if (curShowMenu == null)
        {
            return;
        }

        StartCoroutine(TallenorWait.WaitForYield(menuShowAnimation(), endAction));
    }

    IEnumerator menuShowAnimation()
    {
        foreach (var button in curShowMenu)
        {
            button.Show();
            // 0.15 s between buttons; e.g. five buttons start at 0, 0.15, 0.3, 0.45 and 0.6 s, and
            // the enumerator ends at 0.75 s.
            yield return new WaitForSeconds(0.15f);
        }
    }

    public void HideMenu(Action endAction = null)
    {
        StartCoroutine(TallenorWait.WaitForYield(menuHideAnimation(), endAction));
    }

    IEnumerator menuHideAnimation()
    {
        foreach (var button in curShowMenu)
        {
            button.Hide();
            yield return new WaitForSeconds(0.1f);
        }

        // Cleared after hiding, so ShowMenu must run again before the next HideMenu.
        curShowMenu = null;
    }
}
