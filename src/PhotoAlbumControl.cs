/*
 * Runs one album pick as a coroutine: it asks for storage read permission, opens the Etcetera
 * album chooser, waits until a chooser event sets the result, and hands the loaded texture to the
 * caller's callback. The two private handlers are subscribed only for the length of one pick and
 * write m_ProcessResult, m_PickedImagePath and m_LoadTexture, which Result and ImagePath then
 * expose. Without permission the callback gets null and the fields keep the values from any
 * earlier pick.
 */
using System;
using System.Collections;
using ZenmeNia;
using UnityEngine;

public class PhotoAlbumControl
{
    private AlbumProcessResult m_ProcessResult;
    private string m_PickedImagePath;
    private Texture2D m_LoadTexture;

    public PhotoAlbumControl ()
    {}

    public AlbumProcessResult Result { get { return m_ProcessResult; } }

    public String ImagePath { get { return m_PickedImagePath; } }

    public IEnumerator PhotoAlbumPickImage(Vector2 pPosition, Action<Texture2D> pickedAction = null)
    {
        var granted = false;
        yield return TallenorMainController.PluginManager.RequestPermission(
            "android.permission.READ_EXTERNAL_STORAGE",
            GameLocalization.Get("txt_permission_rationale_pick_from_gallery"),
            (passed => granted = passed)
        );

        if (!granted)
        {
            if (pickedAction != null)
                pickedAction(null);

            yield break;
        }

        // Reset before subscribing so a result from an earlier pick cannot end the wait loop at
        // once.
        m_ProcessResult = AlbumProcessResult.None;
        m_PickedImagePath = null;
        m_LoadTexture = null;

        EtceteraAndroidManager.albumChooserSucceededEvent += PhotoAlbumChooserSucceededEvent;
        EtceteraAndroidManager.albumChooserCancelledEvent += PhotoAlbumChooserCancelledEvent;
        EtceteraAndroid.promptForPictureFromAlbum("albumImage.jpg");

        if (Application.platform == RuntimePlatform.Android)
        {
            while (m_ProcessResult == AlbumProcessResult.None)
                yield return new WaitForEndOfFrame();

        }
        //Editor模式下不会回调，自己回调一次
        else
        {
            yield return new WaitForSeconds(1f);
            // Outside Android the success handler is called by hand after one second with a file
            // under the project folder; for a dataPath of /proj/Assets the prefix becomes /proj/.
            string path = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/") + 1);
            PhotoAlbumChooserSucceededEvent(path + "Assets/TallenorGenericFramework/TallenorCoreModule/CommonBase/TallenorCommon/_MultiPlatformFolder/Splash/splash_default_1366_h.png");
        }

        EtceteraAndroidManager.albumChooserSucceededEvent -= PhotoAlbumChooserSucceededEvent;
        EtceteraAndroidManager.albumChooserCancelledEvent -= PhotoAlbumChooserCancelledEvent;

        // After a cancel m_LoadTexture is still null, so the callback receives null.
        if (pickedAction != null)
            pickedAction(m_LoadTexture);
    }

    private void PhotoAlbumChooserCancelledEvent()
    {
        Debug.LogWarning("GamePluginManager->PhotoAlbumChooserCancelledEvent");
        m_ProcessResult = AlbumProcessResult.Cancelled;
    }

    private void PhotoAlbumChooserSucceededEvent(string pImagePath)
    {
        Debug.LogWarning("GamePluginManager->PhotoAlbumChooserSucceededEvent: " + pImagePath);
        m_PickedImagePath = pImagePath;
        m_ProcessResult = string.IsNullOrEmpty(m_PickedImagePath)
            ? AlbumProcessResult.Failed
            : AlbumProcessResult.Successest;

        //显示图片
        m_LoadTexture = EtceteraAndroid.textureFromFileAtPath(pImagePath);
    }
}
