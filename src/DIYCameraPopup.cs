/*
 * Shows a live device-camera preview in a popup, captures a square screenshot of it, shrinks it
 * and flies it to a given screen point before handing the texture on through an injected signal.
 * Create asks for camera permission and opens the popup only if it is granted, passing the target
 * point and camera control through Init. Start then runs InitCamerea to attach the camera texture.
 * The flags m_InShot and m_InInitCamera block closing and button clicks while a capture or camera
 * setup is running. ClosePopup clears the static InShow guard and releases the camera's assets.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;
using Game.DIY;

public class DIYCameraPopup : TallenorGenericPopupBase {
    [SerializeField] RawImage m_RawImage;
    [SerializeField] RawImage m_ShotImage;
    [SerializeField] GameObject m_ButtonRoot;

    CameraDeviceControl m_CameraControl;
    Camera m_ScreenShotCamera;
    bool m_InShot;
    bool m_InInitCamera;

    Vector3 m_EndPos;
    public static bool InShow = false;

    /// <summary>
    /// InShow is set before the permission request is awaited, so a second call made during the
    /// request also exits at once. On denial it is cleared here, because no popup exists to clear
    /// it in ClosePopup.
    /// </summary>
    public static IEnumerator Create(Vector3 screenPos) {
        if (InShow) {
            yield break;
        }
        InShow = true;


        CameraDeviceControl cameraControl = new CameraDeviceControl();
        yield return cameraControl.RequestPermission();

        if (cameraControl.HasPermission) {
            var popup = 
            ZenmeNia.TallenorMainController.ShowPopup<DIYCameraPopup>("diy/DIYCameraPopup");
            popup.Init(screenPos, cameraControl);
        }else {
            InShow = false;
            Debug.LogError("PrepareCamTexture: no UserAuthorization");
        }
    }

    public void Init(Vector3 pos, CameraDeviceControl cameraControl) {
        m_EndPos = pos;
        m_CameraControl = cameraControl;
    }
    /// <summary>
    /// The preview is hidden by a clear color until the texture is ready. Without permission the
    /// popup closes instead of waiting for a texture.
    /// </summary>
    IEnumerator InitCamerea() {
        m_InInitCamera = true;

        m_RawImage.color = Color.clear;

        if (!m_CameraControl.HasPermission) {
            ClosePopup();
            m_InInitCamera = false;
            yield break;
        }

        yield return m_CameraControl.InitCamTexture();

        m_RawImage.color = Color.white;
        m_RawImage.texture = m_CameraControl.CameraTexture;
        UpdateUVRect();
        UpdateCameraOrientation();

        // Waiting to the end of the frame keeps buttons and closing blocked until the new texture
        // has drawn once.
        yield return new WaitForEndOfFrame();

        m_InInitCamera = false;
    }

    /// <summary>
    /// Crops the camera texture through uvRect so it fills the screen without stretching. Example:
    /// a 1080x2160 screen has rate 0.5 and a 1280x720 texture has rate about 1.78, so nw = 0.28125
    /// and the rect is x 0.359, width 0.281, full height.
    /// </summary>
    public void UpdateUVRect()
    {
        Texture tex = m_CameraControl.CameraTexture;
         if (tex == null)
        {
            return;
        }

        float screenWhRate = (float)Screen.width / Screen.height;
        float texWhRate = (float)tex.width / tex.height;
        if (screenWhRate > texWhRate)
        {
            float nh = texWhRate / screenWhRate;
            m_RawImage.uvRect = new Rect(0, (1 - nh) / 2, 1, nh);
        }
        else
        {
            float nw = screenWhRate / texWhRate;
            m_RawImage.uvRect = new Rect((1 - nw)/2, 0, nw, 1);
        }

        Debug.LogError("UpdateUVRectUpdateUVRect : "+ m_RawImage.uvRect);
    }
    /// <summary>
    /// The last orientation that was applied; Update compares against it and rescales only when it
    /// changes.
    /// </summary>
    ScreenOrientation selfOrientation;
    private void UpdateCameraOrientation() {
        selfOrientation = Screen.orientation;
        m_RawImage.transform.localScale = m_CameraControl.GetOrientationScale(Screen.orientation);
    }
    
    protected override void Start() {
        base.Start();
        m_ScreenShotCamera = GameObject.Find("DialogCanvas Camera").GetComponent<Camera>();
        StartCoroutine(InitCamerea());
    }
    private void Update() {
        if (selfOrientation == Screen.orientation) {
            return;
        }
        UpdateCameraOrientation();
    }

    /// <summary>
    /// Shows the popup at full scale at once and reports the show as finished.
    /// </summary>
    protected override void ShowPopup() {
        m_ScaleParent.transform.localScale = Vector3.one;
        gameObject.SetActive(true);
        OnShowFinished();
    }
    protected override void CloseBtnClick() {
        if (m_InShot || m_InInitCamera) {
            return;
        }
        ClosePopup();
    }
    protected override void OnUIButtonClick(TallenorUINormalButton button) {
        if (m_InShot || m_InInitCamera) {
            return;
        }

        base.OnUIButtonClick(button);

        if (button.ButtonKey == "camera_shot" && !m_InInitCamera) {
            StartCoroutine(CameraShot());

        } else if (button.ButtonKey == "camera_switch") {
            SwitchCamera();
        }
    }

    protected override void ClosePopup() {
        base.ClosePopup();
        InShow = false;
        if (m_CameraControl != null) {
            m_CameraControl.ClearAssets();
        }
    }

    /// <summary>
    /// The preview is paused and the buttons are hidden, and the frame is left to finish, so the
    /// capture shows a still image without buttons.
    /// </summary>
    IEnumerator CameraShot() {
        m_InShot = true;

        if (m_CameraControl.CameraTexture != null) {
            m_CameraControl.CameraTexture.Pause();
        }
        m_ButtonRoot.gameObject.SetActive(false);

        yield return new WaitForEndOfFrame();


        // The capture is a square from the screen origin whose side is the screen height.
        Rect rect = new Rect(0, 0, Screen.height, Screen.height);

        Debug.LogError("CameraShotCameraShot : "+rect);

        Texture2D tex = CCShot.GetScreenShotWithRect(rect, m_ScreenShotCamera, TextureFormat.RGB24); //将所需截图的范围传入，把摄像机捕捉到的内容存到tex中
        m_RawImage.texture = tex;
        // If compression returns null the full capture is kept; otherwise the original texture is
        // destroyed and the 512 version is used.
        Texture2D cmpText = ZenmeNia.TextureCompress.Size(tex, 512);
        Texture2D shotTexture;
        if (cmpText == null) {
            shotTexture = tex;
        } else {
            Destroy(tex);
            shotTexture = cmpText;
        }
        m_ShotImage.texture = shotTexture;
        m_ShotImage.gameObject.SetActive(true);

        // Hiding the scale parent leaves only the shot image on screen. m_EndPos is then turned
        // into a world point through the canvas camera.
        m_ScaleParent.SetActive(false);
        yield return new WaitForEndOfFrame();


        Camera cameraComp = GetComponentInParent<Canvas>().worldCamera;


        Vector3 end = cameraComp.ScreenToWorldPoint(m_EndPos);
        LeanTween.move(m_ShotImage.gameObject, end, 0.5f);
        LeanTween.scale(m_ShotImage.gameObject, Vector3.one / 6.4f, 0.5f);

        // This wait matches the 0.5 s move and scale tweens, so the texture is dispatched after
        // the image has arrived.
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForEndOfFrame();

        PatternTextureGenerateSignal.Dispatch(shotTexture);
        yield return new WaitForEndOfFrame();

        // The flag is cleared first because CloseBtnClick does nothing while m_InShot is true.
        m_InShot = false;
        CloseBtnClick();
    }

    /// <summary>
    /// The current camera's assets are released before switching, then the new camera is set up
    /// again through InitCamerea.
    /// </summary>
    private void SwitchCamera() {
        m_CameraControl.ClearAssets();
        m_CameraControl.SwitchCamera();
        StartCoroutine(InitCamerea());
    }

    [Inject]
    public DIYPatternTextureGenerateSignal PatternTextureGenerateSignal { get; set; }

}
