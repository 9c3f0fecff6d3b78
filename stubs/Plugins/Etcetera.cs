// Stand-in for Prime31 Etcetera for Android (outside library, stubs/Plugins): an alert answers with its first button, the album chooser with no pick;
// a picture saved to the gallery is recorded (its path and title) and saved when its file exists.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class EtceteraAndroid
{
    public static void initTTS()
    {
    }

    public static void setAlertDialogTheme(int theme)
    {
    }

    public static void showAlert(string title, string message, string positiveButton) =>
        EtceteraAndroidManager.RaiseAlertButtonClicked(positiveButton);

    public static void showAlert(string title, string message, string positiveButton, string negativeButton) =>
        EtceteraAndroidManager.RaiseAlertButtonClicked(positiveButton);

    public static void promptForPictureFromAlbum(string name) => EtceteraAndroidManager.RaiseAlbumChooserCancelled();

    public static readonly List<KeyValuePair<string, string>> GallerySaves = new List<KeyValuePair<string, string>>();

    public static bool saveImageToGallery(string pathToPhoto, string title)
    {
        GallerySaves.Add(new KeyValuePair<string, string>(pathToPhoto, title));
        return File.Exists(pathToPhoto);
    }

    public static Texture2D textureFromFileAtPath(string filePath)
    {
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            return null;
        var tex = new Texture2D(2, 2);
        return tex.LoadImage(File.ReadAllBytes(filePath)) ? tex : null;
    }
}

public class EtceteraAndroidManager : MonoBehaviour
{
    public static event Action<string> alertButtonClickedEvent;
    public static event Action alertCancelledEvent;
    public static event Action<string> albumChooserSucceededEvent;
    public static event Action albumChooserCancelledEvent;

    internal static void RaiseAlertButtonClicked(string button) => alertButtonClickedEvent?.Invoke(button);

    internal static void RaiseAlbumChooserCancelled() => albumChooserCancelledEvent?.Invoke();
}
