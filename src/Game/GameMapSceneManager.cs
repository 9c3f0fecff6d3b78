/*
 * Runs the map hub scene. It listens to injected signals and ignores map buttons until the request
 * system reports that its startup process has finished. Button names then map to scene changes or
 * popups, and a first-time guide picks its step from the saved flow step. On a first run, Start
 * plays a scripted intro that ends in the DIY-top guide. Each character init renders the avatar
 * camera on black and on white to rebuild alpha, writes PNGs to persistent storage, loads one back
 * into a UI Image and then dispatches the scene-init-finished signal.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using Game.DIY.Request;
using ZenmeNia;

using Game.DIY;
using UnityEngine.UI;
using TabTale;

using Game;

public class GameMapSceneManager : GameGenericSceneBase
{
    
    enum SceneStatus { None, Idle, InFront, End };

    
    [Inject]
    public Game.GameRecordStateModel _gameStateModel { get; set; }

    [Inject]
    public Game.DIY.DIYConfigData DIYConfigData { get; set; }

    [Inject]
    public DIYRequestSystemStartupSignal RequestSystemStartupSignal { get; set; }

    [Inject]
    public DIYRequestSystemProcessFinishSignal RequestSystemProcessFinishSignal { get; set; }

    [Inject]
    public GameUpdateAvatarImageSignal m_GameUpdateAvatarImageSignal { get; set; }

    [Inject]
    public TallenorSceneInitFinishSignal SceneInitFinishSignal { get; set; }

    [Inject]
    public TallenorUIButtonClickSignal ButtonClickSignal { get; set; }

    [Inject]
    public TallenorUIButtonTriggerClickSignal ButtonTriggerClickSignal { get; set; }

    [Inject]
    public TallenorStoreUpdateStateSignal storeUpdateSignal { get; set; }

    [Inject]
    public PsdkSessionStartSignal psdkSessionStartSignal { get; set; }

    [Inject]
    public TallenorTouchPriorityControl TouchPriorityControl { get; set; }
    
    SceneStatus m_Status = SceneStatus.None;
    bool m_RoleIsMoving = false;

    [SerializeField]
    GameMapRoleControl _mapRoleControl;    
    [SerializeField]
    MapSceneUIControl uiControl;
    [SerializeField]
    GameDummyMapCameraControl m_CameraControl;
    [SerializeField]
    TallenorSceneObjectFollow m_CameraFollow;
    [SerializeField]
    Text m_rankingText;

    [Header("intro")]
    [SerializeField] Transform m_StoryRoot;

    /// <summary>
    /// Set only by OnRequestSystemProcessFinish. Until then both button-click overrides return at
    /// once, so map buttons do nothing while the request system is starting.
    /// </summary>
    bool _isRequestSystemStartupFinished = false;
    /// <summary>
    /// Set true by an order button click and false by the request panel's Go or Close.
    /// ShowGuideOrder reads it one second after triggering the order button to decide where the
    /// hand tip goes.
    /// </summary>
    bool _isOrderPanelShowing = false;

    [SerializeField]
    private List<SceneEnterButton> _sceneLockButton;
    [SerializeField]
    private List<DIYSceneEnterButton> _diySceneLockButton;

    [SerializeField]
    private Collider m_DiyDressCollier;
    [SerializeField]
    private Collider m_DiyTopCollier;
    [SerializeField]
    private Collider m_DiyBottomCollier;
    private MapMenu curShowType;
    public bool isJustStart = false;

    /// <summary>
    /// Display sizes given to the target Image's RectTransform after an avatar PNG loads. The
    /// captures are 440 and 220 pixels square, so the sprite is shown scaled to these sizes.
    /// </summary>
    Vector2 mAvatarImageSize = new Vector2(80f, 75f);
    Vector2 mAvatarBigImageSize = new Vector2(255f, 255f);
    Vector2 mAvatarSmallImageSize = new Vector2(50f, 50f);

    [SerializeField]
    private Image m_avatarImage;
    [SerializeField]
    private Camera m_avatarCamera;
    public GameObject focusUIParent;
    public GameObject handTipParent;
    public Transform diyTopTrans, dressUpTrans, photoTrans, orderTrans, orderStartTrans;

    /// <summary>
    /// RemoveListeners detaches the same four handlers, before calling base, so the two lists must
    /// stay in step.
    /// </summary>
    protected override void AddListeners()
    {
        base.AddListeners();

		m_GameUpdateAvatarImageSignal.AddListener(UpdateAvatarImage);
        RequestSystemProcessFinishSignal.AddListener(OnRequestSystemProcessFinish);
        ButtonClickSignal.AddListener(OnButtonClick);
        storeUpdateSignal.AddListener(StoreUpdate);
    }

    protected override void RemoveListeners()
    {
        m_GameUpdateAvatarImageSignal.RemoveListener(UpdateAvatarImage);
        RequestSystemProcessFinishSignal.RemoveListener(OnRequestSystemProcessFinish);
        ButtonClickSignal.RemoveListener(OnButtonClick);
        storeUpdateSignal.RemoveListener(StoreUpdate);
        base.RemoveListeners();
    }

    /// <summary>
    /// The map role control is set up only once the intro is finished; while the intro runs,
    /// PlayIntro drives m_CurRole directly. cleanCharacter checks the same flag so that cleanup
    /// matches setup.
    /// </summary>
    protected override void initCharacter()
    {
        base.initCharacter();
        if (gameRecordStateModel.IsIntroFinished)
        {
            _mapRoleControl.Init(m_CurRole);
        }
        MapUpdateRank();
        // The capture coroutine ends by dispatching the scene-init-finished signal, so each
        // initCharacter leads to one such dispatch.
        StartCoroutine(TakeCharacterAvatarImage());
    }

    protected override void cleanCharacter()
    {
        if(gameRecordStateModel.IsIntroFinished)
        {
            _mapRoleControl.CleanRole();
        }
        base.cleanCharacter();
    }

    protected override void Start()
    {
        InitTouchControl();
        base.Start();
        InitMapUIs();
        // The intro runs only while the saved intro flag is false, and its last step starts the
        // DIY-top guide.
        if (!gameRecordStateModel.IsIntroFinished)
        {
            StartCoroutine(PlayIntro());
        }
    }

    /// <summary>
    /// Touch is disabled and the map UI hidden for the whole sequence. The intro plays, a
    /// transition covers the swap to the live role, two role clips queue, an idea popup appears,
    /// and the camera tweens to a fixed pose over one second. Touch is re-enabled only after the
    /// tween's one-second wait.
    /// </summary>
    IEnumerator PlayIntro()
    {
        TallenorMainController.Instance.TouchEnable = false;
        m_CurRole.Animation.SetAnimatorController("intro_map_animator");
        uiControl.gameObject.SetActive(false);

        var intro = IntroManager.Create();
        yield return intro.Play();
        var transitionView = IntroTransitionView.Create(m_StoryRoot);
        yield return transitionView.PlayIn();

        // Camera follow is turned off before the camera object is tweened to its fixed pose below,
        // so the tween alone places it.
        m_CameraFollow.enabled = false;
        m_CurRole.gameObject.SetActive(true);
        // The intro object is destroyed and the role shown between PlayIn and PlayOut, while the
        // transition view is on screen.
        Destroy(intro.gameObject);
        yield return transitionView.PlayOut();
        Destroy(transitionView.gameObject);


        // The first clip plays once; the second then loops until something else changes the
        // animation.
        m_CurRole.Animation.PlayList(new List<CCAnimationData>() {
            new CCAnimationData("intro_003", string.Empty, WrapMode.Once),
            new CCAnimationData("intro_003_loop", TallenorAudioID.None, WrapMode.Loop),
        });
        yield return new WaitForSeconds(1);

        IntroIdeaPopup.Create(m_StoryRoot);
        yield return new WaitForSeconds(1.0f);

        LeanTween.move(m_CameraFollow.gameObject, new Vector3(-0.995f, 1.298f, 1.903f), 1f).setEaseInSine();
        LeanTween.rotateLocal(m_CameraFollow.gameObject, new Vector3(0f, -177.6f, 0f), 1f).setEaseInSine();
        yield return new WaitForSeconds(1);
        TallenorMainController.Instance.TouchEnable = true;
        // The global flag ensures the session-start signal is dispatched at most once per run,
        // even if the intro plays again.
        if (!gameRecordStateModel.IsIntroFinished && !TallenorGlobalData.m_GamePlayIsStarted)
        {
            TallenorGlobalData.m_GamePlayIsStarted = true;
            psdkSessionStartSignal.Dispatch();
        }
        StartCoroutine(ShowGuideDiyTop());
    }

    /// <summary>
    /// Only element 0 of each list is inspected, so each list needs at least one entry. A locked
    /// scene's button has every child Image tinted to 150/255 grey.
    /// </summary>
    private void InitMapUIs()
    {
        if (null == _sceneLockButton || null == _diySceneLockButton)
        {
            Debug.LogError("no List<SceneEnterButton>!!!");
            return;
        }
        if (gameGlobalData.IsSceneLock(_sceneLockButton[0]._sceneId, DIYSceneType.None))
        {
            Image[] tmpImages = _sceneLockButton[0].GetComponentsInChildren<Image>();
            foreach (Image img in tmpImages)
            {
                img.color = new Color32(150, 150, 150, 255);
            }
        }
        if (gameGlobalData.IsSceneLock(_diySceneLockButton[0]._sceneId, _diySceneLockButton[0]._diySceneType))
        {
            Image[] tmpImages = _diySceneLockButton[0].GetComponentsInChildren<Image>();
            foreach (Image img in tmpImages)
            {
                img.color = new Color32(150, 150, 150, 255);
            }
        }
    }

    /// <summary>
    /// This mirrors InitMapUIs after a store change: any button whose scene is now unlocked returns
    /// to full white. Nothing is greyed again here.
    /// </summary>
    void StoreUpdate()
    {
        if (!gameGlobalData.IsSceneLock(_sceneLockButton[0]._sceneId, DIYSceneType.None))
        {
            Image[] tmpImages = _sceneLockButton[0].GetComponentsInChildren<Image>();
            foreach (Image img in tmpImages)
            {
                img.color = new Color32(255, 255, 255, 255);
            }
        }
        if (!gameGlobalData.IsSceneLock(_diySceneLockButton[0]._sceneId, _diySceneLockButton[0]._diySceneType))
        {
            Image[] tmpImages = _diySceneLockButton[0].GetComponentsInChildren<Image>();
            foreach (Image img in tmpImages)
            {
                img.color = new Color32(255, 255, 255, 255);
            }
        }
    }

    /// <summary>
    /// The startup dispatch here is what later leads to OnRequestSystemProcessFinish, which is the
    /// point where map buttons start to work.
    /// </summary>
    protected override void OnLoadingFinished()
    {
        base.OnLoadingFinished();

        RequestSystemStartupSignal.Dispatch();
        PlayFTUEGuide();
    }

    /// <summary>
    /// Once the first-time flow is finished, notification registration runs only once, guarded by
    /// the saved flag. Otherwise the saved step chooses the guide: 1 presses the video button, 2
    /// dress-up, 3 contest, 4 order, 5 marks the flow finished, and 0 or any other value does
    /// nothing.
    /// </summary>
    void PlayFTUEGuide()
    {
        if (gameRecordStateModel.IsFTUEFinished)
        {
            if (!gameRecordStateModel.IsRegisterNotifications)
            {
                gameRecordStateModel.IsRegisterNotifications = true;
                TallenorMainController.PluginManager.RegisterNotifications();
            }
            return;
        }

        switch (gameRecordStateModel.GameFlowStep)
        {
            case 0:
                break;
            case 1:
                StartCoroutine(ShowGuideDiyClip());
                break;
            case 2:
                StartCoroutine(ShowGuideDressUp());
                break;
            case 3:
                StartCoroutine(ShowGuidePhoto());
                break;
            case 4:
                StartCoroutine(ShowGuideOrder());
                break;
            case 5:
                gameRecordStateModel.IsFTUEFinished = true;
                break;
        }   
    }

    /// <summary>
    /// Either the rank popup or the rate-us check runs. When the rank popup shows, rate-us is
    /// deferred to OnPopupClose for "RankPopup". A saved step of 1 advances to 2 here and starts
    /// the dress-up guide, after the video guide began in PlayFTUEGuide.
    /// </summary>
    private void OnRequestSystemProcessFinish()
    {
        _isRequestSystemStartupFinished = true;
        
        Debug.LogError("OnRequestSystemStartupFinish ----- " + gldControl.LeaderboardUnit.ShouldShowRanking);
        //如果是新用户，弹起那个改名字界面。
        if (gldControl.LeaderboardUnit.ShouldShowRanking)
        {
            TallenorMainController.ShowPopup("RankPopup", IModalMaskType.NonMasked);
        }
        else
        {
            ShowRateUs();
        }

        if (!gameRecordStateModel.IsFTUEFinished && (gameRecordStateModel.GameFlowStep == 1))
        {
            gameRecordStateModel.GameFlowStep = 2;
            StartCoroutine(ShowGuideDressUp());
        }
    }

    private void InitTouchControl()
    {

    }

    /// <summary>
    /// Every scene-entry name first puts the role into "standby_motionless" before the scene
    /// changes. Names not listed fall through to the base handler.
    /// </summary>
    protected override void OnButtonClickWithButtonName(TallenorUINormalButton button, string pButtonName)
    {
        if (!_isRequestSystemStartupFinished)
        {
            return;
        }
        switch (pButtonName)
        {
            case "Dressup":
                roleControl.CurRole.Animation.Play("standby_motionless");
                TallenorMainController.EnterScene(Game.TallenorSceneID.DressupDesigner);
                break;
            case "Contest":
                roleControl.CurRole.Animation.Play("standby_motionless");
                TallenorMainController.EnterScene(Game.TallenorSceneID.Contest);
                break;
            case "Hairsalon":
                roleControl.CurRole.Animation.Play("standby_motionless");
                TallenorMainController.EnterScene(Game.TallenorSceneID.Hairsalon);
                break;
            case "Makeup":
                roleControl.CurRole.Animation.Play("standby_motionless");
                TallenorMainController.EnterScene(Game.TallenorSceneID.Makeup);
                break;
            case "DIY":
                roleControl.CurRole.Animation.Play("standby_motionless");
                TallenorMainController.EnterScene(Game.TallenorSceneID.DIY);
                break;
            case "Rank":
                RankPopupControl.Create();
                break;
            case "Profile":
                TallenorMainController.ShowPopup("ProfilePopup", IModalMaskType.NonMasked);
                break;
            default:
                base.OnButtonClickWithButtonName(button, pButtonName);
                break;
        }
    }

    /// <summary>
    /// Unlike the name handler, base runs for every id, and the store case then acts in addition.
    /// </summary>
    protected override void OnButtonClickWithButtonId(TallenorUINormalButton button, TallenorUIButtonID buttonID)
    {
        if (!_isRequestSystemStartupFinished)
        {
            return;
        }
        base.OnButtonClickWithButtonId(button, buttonID);
        switch (buttonID)
        {
            case TallenorUIButtonID.Map_Btn_Store:
                TallenorMainController.Instance.ShowMainStorePopup(button.transform.position, TallenorStoreID.None);
                break;
        }
    }

    /// <summary>
    /// This handler is not gated by the startup flag, so the order-panel flag is tracked from the
    /// first click. Closing the panel during the first-time flow restarts the order guide, which
    /// keeps looping until Go is pressed.
    /// </summary>
    void OnButtonClick(TallenorUINormalButton button)
    {
        switch (button.ButtonID)
        {
            case TallenorUIButtonID.DIY_Request_Content_Go:
                _isOrderPanelShowing = false;
                handTipParent.SetActive(false);
                break;
            case TallenorUIButtonID.DIY_Request_Content_Close:
                _isOrderPanelShowing = false;
                handTipParent.SetActive(false);
                if (!gameRecordStateModel.IsFTUEFinished)
                {
                    StartCoroutine(ShowGuideOrder());
                }
                break;
            case TallenorUIButtonID.Map_Btn_Order:
                _isOrderPanelShowing = true;
                break;
        }
    }

    /// <summary>
    /// Closing the rank popup refreshes the rank text and runs the rate-us check that
    /// OnRequestSystemProcessFinish skipped when it opened this popup.
    /// </summary>
    protected override void OnPopupClose(string key)
    {
        base.OnPopupClose(key);
        switch (key)
        {
            case "RankPopup":
                MapUpdateRank();
                ShowRateUs();
                break;
        }
    }

    void MapUpdateRank()
    {
        // Shows the rank over the total, for example rank 12 of 300 players gives "12/300".
        m_rankingText.text = string.Format("{0}/{1}", gldControl.LeaderboardUnit.MainRoleRankData.Ranking, gldControl.LeaderboardUnit.RankRoleTotalCount);
    }

    void UpdateAvatarImage()
    {
        StartCoroutine(TakeCharacterAvatarImage());
    }

    /// <summary>
    /// The PNG overwrites any existing file at the persistent path for that name.
    /// </summary>
    public void SaveTextureToPersistentDataPath(Texture2D pTargetTexture, string pTextureName)
    {
        byte[] bytes = pTargetTexture.EncodeToPNG();
        File.WriteAllBytes(gameGlobalData.GetTexturePersistentDataPath(pTextureName), bytes);
    }

    /// <summary>
    /// Rendering waits for the end of the frame. The 440-pixel capture is saved under two names,
    /// the big name and the default name; the 220-pixel one is saved under the small name. The
    /// default file is then loaded back into the avatar Image. One more frame passes before the
    /// init-finished signal is dispatched with true.
    /// </summary>
    public IEnumerator TakeCharacterAvatarImage()
    {
        yield return new WaitForEndOfFrame();
        m_avatarCamera.gameObject.SetActive(true);
        Texture2D pTex = CaptureAlphaScreenBySize(m_avatarCamera, new Rect(0, 0, 440, 440));
        SaveTextureToPersistentDataPath(pTex, "characterAvatarImageBig");
        SaveTextureToPersistentDataPath(pTex, "characterAvatarImage");
        Texture2D pSmallTex = CaptureAlphaScreenBySize(m_avatarCamera, new Rect(0, 0, 220, 220));
        SaveTextureToPersistentDataPath(pSmallTex, "characterAvatarImageSamll");
        Debug.LogError("拍照完成！！");
        m_avatarCamera.gameObject.SetActive(false);
        SetAvatarImage();
        yield return new WaitForEndOfFrame();
        SceneInitFinishSignal.Dispatch(true);
    }

    /// <summary>
    /// Returns early when the object is inactive in the hierarchy, because Unity cannot start a
    /// coroutine on an inactive GameObject. The big and small variants below have no such guard.
    /// </summary>
    public void SetAvatarImage(Image pImage = null)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        string pAvatarImagePath = gameGlobalData.GetTexturePersistentDataPath("characterAvatarImage");
        StartCoroutine(ProcessDownloadImage(pAvatarImagePath, ProcessAvatarImageDownload, pImage, mAvatarImageSize));
    }

    public void SetBigAvatarImage(Image pImage = null)
    {
        string pAvatarImagePath = gameGlobalData.GetTexturePersistentDataPath("characterAvatarImageBig");
        StartCoroutine(ProcessDownloadImage(pAvatarImagePath, ProcessAvatarImageDownload, pImage, mAvatarBigImageSize));
    }

    public void SetSmallAvatarImage(Image pImage = null)
    {
        string pAvatarImagePath = gameGlobalData.GetTexturePersistentDataPath("characterAvatarImageSamll");
        StartCoroutine(ProcessDownloadImage(pAvatarImagePath, ProcessAvatarImageDownload, pImage, mAvatarSmallImageSize));
    }

    /// <summary>
    /// A null target falls back to the scene's avatar Image; if that is null too, nothing happens.
    /// The sprite covers the whole texture, with its pivot at the centre (0.5, 0.5).
    /// </summary>
    private void ProcessAvatarImageDownload(Texture2D pTex, Image pImage, Vector2 pSize)
    {
        if (pImage == null)
        {
            pImage = m_avatarImage;
        }
        if (pImage == null)
        {
            return;
        }
        pImage.sprite = Sprite.Create(pTex, new Rect(0, 0, pTex.width, pTex.height), Vector3.one * 0.5f);
        pImage.GetComponent<RectTransform>().SetSize(pSize);
    }

    /// <summary>
    /// Rebuilds transparency from two renders. A pixel with colour c and alpha a reads a·c on black
    /// and a·c + (1 − a) on white, so a = 1 + black − white and c = black / a. For example, red 0.8
    /// at alpha 0.5 reads 0.4 and 0.9, giving a = 0.5 and r = 0.8.
    /// </summary>
    Texture2D CaptureAlphaScreenBySize(Camera pCamera, Rect pRect)
    {
        var screenBlack = CaptureScreenBySize(pCamera, pRect, Color.black);
        var screenWhite = CaptureScreenBySize(pCamera, pRect, Color.white);
        for (int xIndex = 0; xIndex < screenWhite.width; xIndex++)
        {
            for (int yIndex = 0; yIndex < screenWhite.height; yIndex++)
            {
                Color pColorWhenBlack = screenBlack.GetPixel(xIndex, yIndex);
                Color pColorWhenWhite = screenWhite.GetPixel(xIndex, yIndex);
                // A black-capture pixel exactly equal to Color.clear keeps the white capture's
                // value unchanged.
                if (pColorWhenBlack != Color.clear) screenWhite.SetPixel(xIndex, yIndex, GetColor(pColorWhenBlack, pColorWhenWhite));
            }
        }
        screenWhite.Apply();

        var screen = screenWhite;

        
        // The black capture is only scratch space. The white texture, now holding the rebuilt
        // colours, is returned and belongs to the caller.
        DestroyImmediate(screenBlack);
        return screen;
    }

    /// <summary>
    /// Forces SolidColor so the given background colour fills empty space. It renders into a
    /// temporary 32-bit-depth render texture with 2x anti-aliasing, copies the rect into a new
    /// ARGB32 texture and frees the render texture. The camera is left with Depth clear flags
    /// afterwards.
    /// </summary>
    Texture2D CaptureScreenBySize(Camera pCamera, Rect pRect, Color pCameraBGColor)
    {
        CameraClearFlags cameraClearFlag = pCamera.clearFlags;
        pCamera.clearFlags = CameraClearFlags.SolidColor;
        Texture2D screen = new Texture2D((int)pRect.width, (int)pRect.height, TextureFormat.ARGB32, false);

        RenderTexture pRenderTexture = new RenderTexture((int)pRect.width, (int)pRect.height, 32);
        pRenderTexture.antiAliasing = 2;
        pCamera.backgroundColor = pCameraBGColor;
        pCamera.targetTexture = pRenderTexture;
        pCamera.Render();
        RenderTexture.active = pRenderTexture;
        // ReadPixels copies from RenderTexture.active, so the active texture has to be set on the
        // line before this read.
        screen.ReadPixels(pRect, 0, 0);
        pCamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(pRenderTexture);
        pRenderTexture.Release();
        pRenderTexture = null;
        screen.Apply();
        pCamera.clearFlags = CameraClearFlags.Depth;
        return screen;
    }

    Color GetColor(Color pColorWhenBlack, Color pColorWhenWhite)
    {
        // Alpha is worked out from the red channel alone and then used to divide all three colour
        // channels.
        float alpha = GetAlpha(pColorWhenBlack.r, pColorWhenWhite.r);
        return new Color(pColorWhenBlack.r / alpha, pColorWhenBlack.g / alpha, pColorWhenBlack.b / alpha, alpha);
    }

    static float GetAlpha(float pColorWhenZero, float pColorWhenOne)
    {
        return 1f + pColorWhenZero - pColorWhenOne;
    }

    public IEnumerator ProcessDownloadImage(string pImagePath, Action<Texture2D, Image, Vector2> pImageCallBack, Image pImage, Vector2 pSize)
    {
        string pHeaderPath;
        pHeaderPath = Application.platform == RuntimePlatform.WindowsPlayer ? "file://" : "file://";
        pImagePath = pHeaderPath + pImagePath;
        Texture2D pPreViewTexture = null;
        using (WWW www = new WWW(pImagePath))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(www.error);
                pPreViewTexture = null;
            }
            else
            {
                pPreViewTexture = www.textureNonReadable;
            }
        }

        if (null != pPreViewTexture)
        {
            pImageCallBack(pPreViewTexture, pImage, pSize);
        }
    }

    /// <summary>
    /// This guide alone sets the focus scale, to 1.4. Once the focus button is tapped, the DIY
    /// scene type is set to Top before the DIY scene is entered, so DIY opens on that type.
    /// </summary>
    IEnumerator ShowGuideDiyTop()
    {
        focusUIParent.SetActive(true);
        focusUIParent.transform.position = diyTopTrans.position;
        focusUIParent.transform.localScale = Vector3.one * 1.4f;

        handTipParent.SetActive(true);
        handTipParent.transform.position = diyTopTrans.position;

        yield return StartCoroutine(ProcessGuideButtonEvent());
        yield return new WaitForSeconds(0.1f);
        // hide
        focusUIParent.SetActive(false);
        handTipParent.SetActive(false);

        // goto game
        DIYConfigData.CurrSceneType = DIYSceneType.Top;
        TallenorMainController.EnterScene(Game.TallenorSceneID.DIY);
    }

    /// <summary>
    /// No focus or hand tip here: the video button is pressed through the trigger signal, followed
    /// by a short 0.3-second wait.
    /// </summary>
    IEnumerator ShowGuideDiyClip()
    {
        ButtonTriggerClickSignal.Dispatch(new Game.TallenorUIButtonIDProperty(Game.TallenorUIButtonID.Map_Btn_Video));
        yield return new WaitForSeconds(0.3f);
    }

    IEnumerator ShowGuideDressUp()
    {
        focusUIParent.SetActive(true);
        focusUIParent.transform.position = dressUpTrans.position;

        handTipParent.SetActive(true);
        handTipParent.transform.position = dressUpTrans.position;

        yield return StartCoroutine(ProcessGuideButtonEvent());
        yield return new WaitForSeconds(0.1f);
        // hide
        focusUIParent.SetActive(false);
        handTipParent.SetActive(false);

        TallenorMainController.EnterScene(Game.TallenorSceneID.DressupDesigner);
    }

    IEnumerator ShowGuidePhoto()
    {
        focusUIParent.SetActive(true);
        focusUIParent.transform.position = photoTrans.position;

        handTipParent.SetActive(true);
        handTipParent.transform.position = photoTrans.position;

        yield return StartCoroutine(ProcessGuideButtonEvent());
        yield return new WaitForSeconds(0.1f);
        // hide
        focusUIParent.SetActive(false);
        handTipParent.SetActive(false);

        TallenorMainController.EnterScene(Game.TallenorSceneID.Contest);
    }

    /// <summary>
    /// After the tap, the order button is pressed through the trigger signal. If the order-panel
    /// flag is true one second later, the hand tip reappears over the order start position.
    /// </summary>
    IEnumerator ShowGuideOrder()
    {
        focusUIParent.SetActive(true);
        focusUIParent.transform.position = orderTrans.position;
        handTipParent.SetActive(true);
        handTipParent.transform.position = orderTrans.position;

        yield return StartCoroutine(ProcessGuideButtonEvent());
        yield return new WaitForSeconds(0.1f);

        focusUIParent.SetActive(false);
        handTipParent.SetActive(false);
        ButtonTriggerClickSignal.Dispatch(new Game.TallenorUIButtonIDProperty(Game.TallenorUIButtonID.Map_Btn_Order));
        yield return new WaitForSeconds(1.0f);
        if (_isOrderPanelShowing)
        {
            handTipParent.SetActive(true);
            handTipParent.transform.position = orderStartTrans.position;
        }
    }

    /// <summary>
    /// The deadline starts at Time.time plus float.MaxValue, which in practice never arrives. The
    /// click sets it to 0, so the loop ends at the next end-of-frame check. A Button must exist
    /// under focusUIParent. RemoveAllListeners clears every listener on that button, not only the
    /// one added here.
    /// </summary>
    IEnumerator ProcessGuideButtonEvent()
    {
        Button pButton = focusUIParent.GetComponentInChildren<Button>();
        float time = Time.time + float.MaxValue;
        pButton.onClick.AddListener(delegate
            {
                TallenorAudio.PlaySound(Game.TallenorAudioID.Button_Click_01, false);
                time = 0;
            });
        while (time > Time.time)
        {
            yield return new WaitForEndOfFrame();
        }
        pButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Runs only after the complete-request statistics flag is set, and at most once overall,
    /// because of the saved flag. That flag is set at once, while the popup itself appears 0.2
    /// seconds later.
    /// </summary>
    void ShowRateUs()
    {
        if (!gldControl.StatisticsUnit.IsFlagCompleted(Game.GLD.GLDStatisticsFlagType.CompleteRequest))
        {
            return;
        }
        if (!gameRecordStateModel.IsGameShowedRateUs)
        {
            Debug.LogError("完");
            StartCoroutine(TallenorWait.WaitForTime(0.2f, () => {
                TallenorMainController.ShowPopup("Panel_RateUSPop", IModalMaskType.NonMasked);
                Debug.LogError("完成了一次订单，已弹出 rate us");
            }));
            gameRecordStateModel.IsGameShowedRateUs = true;
        }
    }
}


namespace Game
{
    /// <summary>
    /// Wires the map scene into its module: the avatar-update signal, map data, this manager,
    /// dress-up data, a touch-priority component and five sub-modules. Each Clean method unbinds
    /// what its Init counterpart bound.
    /// </summary>
    public class GameMapSceneModule : TallenorSceneModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();
			this.Bind<GameUpdateAvatarImageSignal>();
        }

        protected override void CleanSignals()
        {
            base.CleanSignals();
			this.Unbind<GameUpdateAvatarImageSignal>();
        }

        protected override void InitDatas()
        {
            base.InitDatas();
            this.Bind<GameMapData>();
            this.Bind<GameMapSceneManager>();
            this.Bind<TallenorDressupData>();
        }

        protected override void CleanDatas()
        {
            base.CleanDatas();
            this.Unbind<GameMapData>();
            this.Unbind<GameMapSceneManager>();
            this.Unbind<TallenorDressupData>();
        }

        protected override void InitObjects()
        {
            base.InitObjects();
            // An existing touch-priority component is reused if present. It is given Drag then Tap
            // as gesture priorities and bound as a value, so it can be supplied to members
            // injected by type, such as the manager's TouchPriorityControl.
            var pTouchLimit = TallenorLoad.GetOrAddComponent<TallenorTouchPriorityControl>(gameObject);
			pTouchLimit.SetGesturePriorities(TallenorGestureType.Drag, TallenorGestureType.Tap);
			this.BindValue<TallenorTouchPriorityControl>(pTouchLimit);
        }

        protected override void CleanObjects()
        {
			this.Unbind<TallenorTouchPriorityControl>();
            base.CleanObjects();
        }

        protected override void InitSubModules()
        {
            base.InitSubModules();
            this.BindSubModule<DailyBonusModule>();
            this.BindSubModule<Game.DIY.Video.DIYVideoPlayModule>();
            this.BindSubModule<Game.DIY.Video.DIYVideoUIPopupModule>();
            this.BindSubModule<Game.DIY.Request.DIYRequestModule>();
            this.BindSubModule<RoleSelectModule>();
        }

        protected override void CleanSubModules()
        {
            this.UnbindSubModule<DailyBonusModule>();
            this.UnbindSubModule<Game.DIY.Video.DIYVideoPlayModule>();
            this.UnbindSubModule<Game.DIY.Video.DIYVideoUIPopupModule>();
            this.UnbindSubModule<Game.DIY.Request.DIYRequestModule>();
            this.UnbindSubModule<RoleSelectModule>();

            base.CleanSubModules();
        }
    }
}
