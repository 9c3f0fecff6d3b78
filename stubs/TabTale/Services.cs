// Stand-ins for TabTale publisher types: modal handles, sound layer, rate-us, back button, locations, PSDK signals, DictionaryMapper (outside library, stubs/TabTale).
using System.Collections.Generic;
using strange.extensions.signal.impl;
using TabTale.Ads;
using UnityEngine;

namespace TabTale
{
    public enum IModalMaskType
    {
        Masked,
        NonMasked,
    }

    public class AppModalHandle
    {
        public AppModalHandle(string name, IModalMaskType maskType)
        {
            Name = name;
            MaskType = maskType;
        }

        public string Name { get; }
        public IModalMaskType MaskType { get; }
    }

    public enum SoundLayer
    {
        Main,
    }

    public class DictionaryMapper<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    public class PsdkSessionStartSignal : Signal
    {
    }

    public class ApplicationLocation
    {
        private ApplicationLocation()
        {
        }

        public static ApplicationLocation NameToEvent(string name) => new ApplicationLocation();
    }

    public interface IRateUsService
    {
    }

    public class RateUsService : IRateUsService
    {
        private const string NeverShowKey = "TabTale.RateUs.NeverShow";

        public bool NeverShow => PlayerPrefs.GetInt(NeverShowKey, 0) == 1;

        public void DialogResultEvent(RateUsDialogResult result, bool askStatus)
        {
            if (result == RateUsDialogResult.Rate) SetActive(false);
        }

        public void SetActive(bool active)
        {
            PlayerPrefs.SetInt(NeverShowKey, active ? 0 : 1);
            PlayerPrefs.Save();
        }
    }

    public interface IBackButtonListener
    {
        bool HandleBackButtonPress();
    }

    public interface IBackButtonService
    {
        void AddListener(IBackButtonListener listener);
        void RemoveListener(IBackButtonListener listener);
        bool HandleBackButtonPress();
    }

    public class BackButtonService : IBackButtonService
    {
        private readonly List<IBackButtonListener> _listeners = new List<IBackButtonListener>();

        public void AddListener(IBackButtonListener listener)
        {
            _listeners.Remove(listener);
            _listeners.Add(listener);
        }

        public void RemoveListener(IBackButtonListener listener) => _listeners.Remove(listener);

        public bool HandleBackButtonPress()
        {
            for (int i = _listeners.Count - 1; i >= 0; i--)
                if (i < _listeners.Count && _listeners[i].HandleBackButtonPress()) return true;
            return false;
        }
    }
}

namespace TabTale.Ads
{
    public enum RateUsDialogResult
    {
        Close,
        Rate,
    }
}

namespace TabTale.Publishing
{
    public class LocationResult
    {
    }

    public class LocationClosedSignal : Signal<LocationResult>
    {
    }
}
