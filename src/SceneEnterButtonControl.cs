/*
 * Animates a scene-entry button's line, icon and title with LeanTween. Show first fills the line
 * over 0.15 seconds. It then stretches the title and bounces the icon in, and calls onShow when
 * the icon finishes. Hide shrinks all three at once but leaves them active. Each tween cancels
 * earlier tweens on the same object, so Show and Hide can interrupt each other.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class SceneEnterButtonControl : GameView
{
    [Header("Content")]
    [SerializeField]
    private Image lineMask;
    [SerializeField]
    private GameObject iconGo;
    [SerializeField]
    private GameObject titleGo;
    public Action onShow = () => { };
    /// <summary>
    /// Makes the hidden starting state apply once, so a Show that runs before Start is not reset by
    /// Start.
    /// </summary>
    bool haveInit = false;

    void Start()
    {
        InitUI();
    }

    void InitUI()
    {
        if (haveInit)
            return;
        lineMask.fillAmount = 0;
        iconGo.transform.localScale = Vector3.zero;
        titleGo.transform.localScale = new Vector3(0, 1, 1);
        haveInit = true;
    }

    public void Show()
    {
        InitUI();
        ActiveChilds(true);
        TweenLine(1, () => {
            TweenTitle(1);
            TweenIcon(1, LeanTweenType.easeOutBack, () => {
                onShow();
            });
        });
    }

    public void Hide()
    {
        TweenLine(0);
        TweenIcon(0, LeanTweenType.easeInBack);
        TweenTitle(0);
    }

    void TweenLine(float to, Action endAction = null)
    {
        LeanTween.cancel(lineMask.gameObject);
        // Starts from the current fill, so an interrupted Show or Hide continues from the partial
        // state.
        LeanTween.value(lineMask.gameObject, (val) => {
            lineMask.fillAmount = val;
        }, lineMask.fillAmount, to, 0.15f).onComplete = endAction;
    }
    void TweenIcon(float to, LeanTweenType easeType, Action endAction = null)
    {
        LeanTween.cancel(iconGo);
        LeanTween.scale(iconGo, Vector3.one * to, 0.3f).setEase(easeType).onComplete = endAction;
    }
    void TweenTitle(float to, Action endAction = null)
    {
        LeanTween.cancel(titleGo);
        LeanTween.scaleX(titleGo, to, 0.1f).onComplete = endAction;
    }

    void ActiveChilds(bool active)
    {
        lineMask.gameObject.SetActive(active);
        iconGo.SetActive(active);
        titleGo.SetActive(active);
    }
}
