/*
 * Shows the outcome of a DIY request as a popup. On Start it creates a follower avatar and a
 * read-only copy of the request content from ContentData, then plays the show tween. Once the
 * panel is shown, a coroutine reveals one good or bad flag per step result every half second and
 * counts the successes. It then swaps the avatar for a happy or sad emoji, waits, and hides the
 * panel while moving it toward CloseWorldPos, calling OnClosed at the end. ContentData must be set
 * before Start, and CloseWorldPos before the hide begins.
 */
using ZenmeNia;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using Game.DIY.Request;
using Game.DIY.Video;

public class DIYRequestResultPanel : GameView, IDIYBackButtonOwner {

    [SerializeField]
    private TallenorTweenShowOrHide _entity;

    public Action<DIYRequestResultPanel> OnClosed;

    #region Content

    [Header("Content")]
    [SerializeField]
    private Transform _contentParent;
    [SerializeField]
    private DIYRequestContent _contentPrefab;
    private DIYRequestContent _content;

    #endregion

    #region

    [Header("Flag")]
    [SerializeField]
    private Transform _resultFlagParent;
    [SerializeField]
    private Image _resultImagePrefab;
    [SerializeField]
    private Sprite _resultGoodSprite;
    [SerializeField]
    private Sprite _resultBadSprite;

    #endregion

    #region Follower

    [Header("Follower")]
    [SerializeField]
    private Transform _followerParent;
    [SerializeField]
    private DIYRequestFollowerAvatar _avatarPreafb;
    [SerializeField]
    private Image _emojiImage;
    [SerializeField]
    private Sprite _emojiHappySprite;
    [SerializeField]
    private Sprite _emojiSadSprite;

    private DIYRequestFollowerAvatar _avatar;

    #endregion

    /// <summary>
    /// InitFollower and InitContent both read ContentData, so the creator has to assign it between
    /// instantiating the panel and its first frame.
    /// </summary>
    protected override void Start() {
        base.Start();

        InitFollower();
        InitContent();

        this.Show();
    }

    private void Show() {
        // The result coroutine starts only after the show tween completes, so flags never appear
        // on a half-shown panel.
        _entity.Show(delegate {
            this.StartCoroutine(this.ShowResult());
        });
    }

    private void Hide(Action endAction = null) {
        _entity.Hide(endAction);

        // 飛向開啟 popup 的按鈕
        Vector3 localPos = _entity.transform.parent.InverseTransformPoint(this.CloseWorldPos);
        // Flattening z keeps the panel on the UI plane while it flies.
        localPos.z = 0;
        // Reusing showTime makes the move last as long as the hide tween started just above, so
        // both finish together.
        LeanTween.moveLocal(_entity.gameObject, localPos, _entity.showTime)
                 .setEaseInOutQuad();
    }
    #region Properties

    public DIYRequestContentData ContentData {
        get;
        set;
    }

    public Vector3 CloseWorldPos {
        get;
        set;
    }

    #endregion

    #region Content

    private void InitContent() {
        _content = TallenorLoad.Instantiate<DIYRequestContent>(_contentPrefab.gameObject, _contentParent);
        _content.ContentData = this.ContentData;
        // Steps are display-only here; clicking them is disabled.
        _content.IsStepClickable = false;
        _content.Init();
        _content.ShowBgPanel(false);
    }

    public int StepCompleteCount {
        get;
        private set;
    }

    private IEnumerator ShowResult() {
        // In each result pair, First is used as the flag's x position and Second says whether the
        // step succeeded.
        var results = _content.GetStepResults();
        // With no results the coroutine stops here, so no emoji is shown, the panel is not hidden
        // and OnClosed is not invoked.
        if (results.Count <= 0) {
            yield break;
        }

        StepCompleteCount = 0;
        foreach (var result in results) {
            yield return new WaitForSeconds(0.5f);

            Image resultImage = TallenorLoad.Instantiate<Image>(_resultImagePrefab.gameObject, _resultFlagParent);
            // Flags sit on one row inside _resultFlagParent, offset only along x by the step's own
            // position.
            resultImage.transform.localPosition = new Vector3(result.First, 0, 0);
            if (result.Second) {
                resultImage.sprite = _resultGoodSprite;
                TallenorAudio.PlaySound(Game.TallenorAudioID.Contest_Lighting_Up_Stars, false);
                ++StepCompleteCount;
            }
            else {
                resultImage.sprite = _resultBadSprite;
                TallenorAudio.PlaySound(Game.GameAudioData.Request_Follow_Unhappy, false);
            }
        }
        Debug.LogErrorFormat("result {0}/{1}", this.StepCompleteCount, results.Count);

        yield return new WaitForSeconds(0.3f);

        // The 1f factor forces float division. For example, 2 of 3 steps gives about 0.667 and a
        // sad face, and only 3 of 3 reaches 1 and a happy face.
        float completeRatio = 1f * StepCompleteCount / results.Count;
        this.ShowEmoji(completeRatio);

        // 等結果動畫結束
        yield return new WaitForSeconds(2f);

        // 關閉
        Hide(delegate {
            // OnClosed runs as the hide tween's end callback, after the panel has finished hiding.
            OnClosed(this);
        });
    }


    #endregion

    #region Followe

    private void InitFollower() {
        _emojiImage.gameObject.SetActive(false);

        _avatar = TallenorLoad.Instantiate<DIYRequestFollowerAvatar>(_avatarPreafb.gameObject, _followerParent);
        _avatar.FollowerId = ContentData.FollowerId;
    }

    private void ShowEmoji(float completeRatio) {
        // The emoji replaces the avatar in the same spot rather than appearing beside it.
        _avatar.gameObject.SetActive(false);
        if (completeRatio >= 1f) {
            _emojiImage.sprite = _emojiHappySprite;
            TallenorAudio.PlaySound(Game.TallenorAudioID.Box_Open, false);
        }
        else {
            _emojiImage.sprite = _emojiSadSprite;
            TallenorAudio.PlaySound(Game.TallenorAudioID.Button_Click_01, false);
        }

        _emojiImage.gameObject.SetActive(true);
    }

    #endregion

    #region IDIYBackButtonOwner

    /// <summary>
    /// There is no close button. IsBackButtonHolded always returns true, and the panel closes only
    /// through its own timed hide.
    /// </summary>
    public TallenorUINormalButton CloseButton { get { return null; } }

    public bool IsShowed { get { return _entity.IsShowed; } }

    public bool IsBackButtonHolded { get { return true; } }

    #endregion
}
