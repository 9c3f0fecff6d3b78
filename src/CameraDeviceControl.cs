/*
 * Picks a phone camera and streams it into a WebCamTexture. The constructor scans the devices
 * once. It remembers the first front-facing and the first rear-facing camera and selects the rear
 * one when it exists. SwitchCamera and SetCameraType then move the selection between those two
 * names. InitCamTexture opens whichever name is current, so it must run after the selection is
 * made, usually after RequestPermission. GetOrientationScale reads the same selection to choose a
 * mirroring scale, and ClearAssets stops and destroys the texture.
 */
using System.Collections;
using ZenmeNia;
using UnityEngine;

public class CameraDeviceControl
{
    private WebCamTexture m_WebCamTexture;
    /// <summary>
    /// Cleared when InitCamTexture starts and set only after the texture reports a usable size, so
    /// it stays false when authorization or a device is missing.
    /// </summary>
    private bool mNextWebCameraTextureIsReady;
    
    private string mForeWebCamDeviceName;
    private string mBackWebCamDeviceName;
    /// <summary>
    /// Makes InitDeviesName a one-time scan; later calls return without reading the device list
    /// again.
    /// </summary>
    private bool m_CameraInited;
    /// <summary>
    /// Stays null when no camera was found, which makes InitCamTexture stop early.
    /// </summary>
    private string m_CurrentDeviceName;
    private CameraDeviceType m_CameraDeviceType;

    private bool m_PermissionEnable;

    public CameraDeviceControl()
    {
        InitDeviesName();
    } 

    public WebCamTexture CameraTexture{get{ return  m_WebCamTexture;}}
    public CameraDeviceType CameraType{get{return m_CameraDeviceType;}}
    public bool HasPermission{get{return m_PermissionEnable;}}
    
    public IEnumerator RequestPermission()
    {
        // The plugin's coroutine is yielded so the caller resumes after the user answers; until
        // the callback runs, HasPermission keeps its previous value, false by default.
        yield return TallenorMainController.PluginManager.RequestPermission(
            "android.permission.CAMERA", 
            GameLocalization.Get("txt_permission_rationale_use_camera"),
            (enable)=> {this.m_PermissionEnable = enable;}
        );
    }

    public IEnumerator InitCamTexture()
    {
        mNextWebCameraTextureIsReady =  false;
        m_WebCamTexture = null;
        // Unity's own webcam authorization is requested here, separately from the plugin
        // permission, and the coroutine ends without a texture when it is refused.
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if (!Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            Debug.LogError("PrepareCamTexture: no UserAuthorization");
            yield break;
        }

        if (string.IsNullOrEmpty(m_CurrentDeviceName))
        {
            Debug.LogError("PrepareCamTexture: no camera");
            yield break;
        }

        Debug.LogError("m_CurrentDeviceName = " + m_CurrentDeviceName);
        float textureRatio = 1f;

        int textureWidth = (int)(Screen.width * textureRatio);
        int textureHeight = (int)(Screen.height * textureRatio);
        int textureFPS = 24;
        // Requests a square using the longer screen side, e.g. a 1080x1920 screen asks for
        // 1920x1920 at 24 fps; the device may deliver a different size.
        int size = textureWidth > textureHeight ? textureWidth : textureHeight;
        m_WebCamTexture = new WebCamTexture(m_CurrentDeviceName, size, size, textureFPS);
        
        Debug.LogWarning("WebCamTexture: fore-" + m_CurrentDeviceName + " (" + textureWidth + ", " + textureHeight + "), fps-" + textureFPS);
        if (m_WebCamTexture != null)
        {
            m_WebCamTexture.Play();
            // Waits one frame at a time until both reported dimensions reach 64, treating smaller
            // sizes as the camera not yet delivering frames.
            while (m_WebCamTexture.width < 64 || m_WebCamTexture.height < 64)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        mNextWebCameraTextureIsReady = true;
    }

    private void InitDeviesName()
    {        
        if(m_CameraInited)
            return;

        foreach(var device in WebCamTexture.devices) 
        {
            // Only the first device of each facing is kept, because a name is recorded only while
            // its field is still null.
            if(mForeWebCamDeviceName == null && device.isFrontFacing)
                mForeWebCamDeviceName = device.name;
            else if(mBackWebCamDeviceName == null && device.isFrontFacing == false)
                mBackWebCamDeviceName = device.name;
        }
        
        // The rear camera wins when both exist; when neither exists, the current name and type
        // stay unset.
        if(!string.IsNullOrEmpty(mBackWebCamDeviceName))
        {
            m_CurrentDeviceName = mBackWebCamDeviceName;
            m_CameraDeviceType = CameraDeviceType.Back;
        }
        else if(!string.IsNullOrEmpty(mForeWebCamDeviceName))
        {
            m_CurrentDeviceName = mForeWebCamDeviceName;
            m_CameraDeviceType = CameraDeviceType.Front;
        }
        
        m_CameraInited = true;
    }

    public string GetWebCamDeviceName()
    {
        return string.IsNullOrEmpty(mBackWebCamDeviceName) ? mForeWebCamDeviceName : mBackWebCamDeviceName;
    }

    public void ClearAssets()
    {
        if (m_WebCamTexture != null)
        {
            m_WebCamTexture.Stop();
            GameObject.Destroy(m_WebCamTexture);
        }
    }


    public bool HasFrontCamera{get{return !string.IsNullOrEmpty(mForeWebCamDeviceName);}}
    public bool HasBackCamera{get{return !string.IsNullOrEmpty(mBackWebCamDeviceName);}}

    /// <summary>
    /// Toggles between the two remembered names by comparing them with the current name, and
    /// updates the type to match; the running texture is not changed here, so InitCamTexture must
    /// run again to show the other camera.
    /// </summary>
    public void SwitchCamera()
    {
        // With one camera missing, the current selection is kept.
        if(m_CurrentDeviceName == mForeWebCamDeviceName && HasBackCamera)
        {
            m_CurrentDeviceName = mBackWebCamDeviceName;
            m_CameraDeviceType = CameraDeviceType.Back;
        }
        else if(m_CurrentDeviceName == mBackWebCamDeviceName && HasFrontCamera)
        {
            m_CurrentDeviceName = mForeWebCamDeviceName;
            m_CameraDeviceType = CameraDeviceType.Front;
        }
    }

    /// <summary>
    /// Selects a facing explicitly; asking for a type whose camera is absent leaves the selection
    /// as it was.
    /// </summary>
    public void SetCameraType(CameraDeviceType type)
    {
        if(type == CameraDeviceType.Front && HasFrontCamera)
        {
            m_CurrentDeviceName = mForeWebCamDeviceName;
            m_CameraDeviceType = CameraDeviceType.Front;
        }
        else if(type == CameraDeviceType.Back && HasBackCamera)
        {
            m_CurrentDeviceName = mBackWebCamDeviceName;
            m_CameraDeviceType = CameraDeviceType.Back;
        }
    }



    /// <summary>
    /// Builds the camera image scale from plugin-provided per-camera factors. For the rear camera,
    /// LandscapeRight negates x and every other orientation negates y. For the front camera,
    /// LandscapeRight negates both and every other orientation uses the factors as given. For
    /// example, rear factors (1, 1) give (1, -1, 1) in LandscapeLeft and (-1, 1, 1) in
    /// LandscapeRight.
    /// </summary>
    public Vector3 GetOrientationScale(ScreenOrientation orientationType)
    {
        Debug.LogError("GetOrientationScale = " + m_CameraDeviceType);
        if(m_CameraDeviceType == CameraDeviceType.Back)
        {
            var xScale = TallenorMainController.PluginManager.BackCamScaleXReverse;
            var yScale = TallenorMainController.PluginManager.BackCamScaleYReverse;
     
            switch(orientationType)
            {
                case ScreenOrientation.LandscapeLeft:
                    return new Vector3(xScale, -yScale, 1);
                case ScreenOrientation.LandscapeRight:
                    return new Vector3(-xScale, yScale, 1);
            }
            
            return new Vector3(xScale, -yScale, 1);
        }
        else if(m_CameraDeviceType == CameraDeviceType.Front)
        {
            var xScale = TallenorMainController.PluginManager.FrontCamScaleXReverse;
            var yScale = TallenorMainController.PluginManager.FrontCamScaleYReverse;
     
            switch(orientationType)
            {
                case ScreenOrientation.LandscapeLeft:
                    return new Vector3(xScale, yScale, 1);
                case ScreenOrientation.LandscapeRight:
                    return new Vector3(-xScale, -yScale, 1);
            }
            
            return new Vector3(xScale, yScale, 1);
        }

        // Reached only when the type matches neither Back nor Front.
        return Vector3.one;
    }


}
