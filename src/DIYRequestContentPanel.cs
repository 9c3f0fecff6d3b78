/*
 * Shows a detail panel for one request. On Start it shifts the arrow by a configured offset,
 * spawns a DIYRequestContent from a prefab with step clicks off and no background, and fills the
 * title and reward texts. It then slides the panel in. The panel moves between StartWorldPos,
 * converted into the parent's local space, and its authored local position, and one move tween
 * serves both show and hide. ContentData and StartWorldPos must be set before Start runs, because
 * Start reads both.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using ZenmeNia;
using ZenmeNia.Localization;
using Game.DIY;
using Game.DIY.Request;
using Game.DIY.Video;

/// <summary>
/// 要求詳細面板
/// </summary>
public class DIYRequestContentPanel : GameView, IDIYBackButtonOwner
{
    [SerializeField]
    private TallenorTweenShowOrHide _entity;

    [SerializeField]
    private Transform _arrowTrans;

    [SerializeField]
    private float _arrowOffsetY;

    /// <summary>
    /// _showPos is the panel's authored local position, captured at start. _startPos is
    /// StartWorldPos converted into the parent's local space, with z copied from _showPos so the
    /// panel keeps its depth.
    /// </summary>
    private Vector3 _startPos, _showPos;

    [SerializeField]
    private Transform _contentParent;

    [SerializeField]
    private DIYRequestContent _contentPrefab;
    private DIYRequestContent _content;

    [SerializeField]
    private Text _titleText;

    [SerializeField]
    private Text _likesText;

    [SerializeField]
    private TallenorUINormalButton _closeButton;

    #region GameView

    protected override void Start()
    {
        base.Start();
        InitPosition();
        InitContent();
        InitTexts();
        Show();
    }

    #endregion

    #region Show & Hide

    /// <summary>
    /// Id of the last move tween, so the next show or hide can cancel it; -1 means none has
    /// started.
    /// </summary>
    private int _tweenId = -1;
    private void Show()
    {
        // Show only starts from the fully hidden state, so a repeated call does not restart the
        // slide.
        if (!_entity.IsHided) return;
        _entity.Show(null);
        TweenPos(_showPos);
    }

    public void Hide(Action endAction = null)
    {
        // If the panel is not fully shown, this returns at once and endAction is never invoked.
        if (!_entity.IsShowed) return;
        _entity.Hide(endAction);
        TweenPos(_startPos);
    }

    private void TweenPos(Vector3 toPos)
    {
        // Cancelling the previous move by id stops a show and a hide from fighting over the
        // position. The new move uses the entity's showTime, so the slide lasts as long as the
        // show/hide animation.
        LeanTween.cancel(_entity.gameObject, _tweenId, false);

        LTDescr tween = LeanTween.moveLocal(_entity.gameObject, toPos, _entity.showTime).setEase(LeanTweenType.easeInOutQuad);
        _tweenId = tween.uniqueId;
    }
    
    #endregion

    #region Layout

    public float ArrowOffsetY
    {
        get { return _arrowOffsetY; }
        set { _arrowOffsetY = value; }
    }

    public Vector3 StartWorldPos { get; set; }

    private void InitPosition()
    {
        Vector3 arrowPos = _arrowTrans.localPosition;
        arrowPos.y += _arrowOffsetY;
        _arrowTrans.localPosition = arrowPos;

        Transform trans = _entity.transform;
        _showPos = trans.localPosition;
        _startPos = trans.parent.InverseTransformPoint(StartWorldPos);
        _startPos.z = _showPos.z;
        // The panel starts at _startPos so that Show can slide it out to _showPos.
        trans.localPosition = _startPos;
    }

    #endregion

    #region Contents

    public DIYRequestContentData ContentData { get; set; }

    private void InitContent()
    {
        _content = TallenorLoad.Instantiate<DIYRequestContent>(_contentPrefab.gameObject, _contentParent, TallenorLoad.TransStayOption.Non);
        // ContentData and IsStepClickable must be set before Init, because Init builds from
        // ContentData and applies IsStepClickable to the step buttons.
        _content.ContentData = ContentData;
        _content.IsStepClickable = false;
        _content.Init();
        _content.ShowBgPanel(false);
    }

    #endregion

    #region Texts

    private void InitTexts()
    {
        DIYRequestTitleConfigData titleData = DIYRequestConfigData.Instance.GetTitleData(ContentData.TitleId);
        // With no title config for TitleId, the title text keeps whatever the prefab holds.
        if (titleData != null)
        {
            String titleText = TallenorLocalization.Get(titleData.Text);
            String categoryName = TallenorLocalization.Get(ContentData.CategoryName);
            // When ContainCategory is set, the localized title is a format string and the
            // localized category name fills its {0}.
            _titleText.text = titleData.ContainCategory ? String.Format(titleText, categoryName) : titleText;
        }

        String likesText = TallenorLocalization.Get("txt_request_reward");
        // The localized reward string is a format string and RewardLikes fills its {0}.
        _likesText.text = String.Format(likesText, ContentData.RewardLikes);
    }

    #endregion

    #region Back button owner

    public TallenorUINormalButton CloseButton { get { return _closeButton; } }

    public bool IsShowed { get { return _entity.IsShowed; } }

    /// <summary>
    /// Always reports the back button as held while this panel exists.
    /// </summary>
    public bool IsBackButtonHolded { get { return true; } }

    #endregion
}
