/*
 * Holds process-wide state: a gameplay-started flag, lazily created debug settings and the
 * age-gate service. The service persists the chosen age in PlayerPrefs and shows the age popup
 * only until an age is stored.
 */
using UnityEngine;

namespace ZenmeNia
{
    public class TallenorGlobalRecordModel
    {
    }

    public static class TallenorGlobalData
    {
        public static bool m_GamePlayIsStarted;
    }

    public class TallenorDebugSettingsData
    {
        private static TallenorDebugSettingsData s_Instance;

        public static TallenorDebugSettingsData Instance
        {
            get { return s_Instance ?? (s_Instance = new TallenorDebugSettingsData()); }
        }

        public bool IsDebugStoreMode { get; set; }
        public bool IsFPSHudEnabled { get; set; }
    }

    public class TallenorGcGpgsService
    {
        private const string AgeKey = "TallenorAgeGateAge";
        public const string AgeGatePopupPath = "GameAgeGatePopup";

        private static TallenorGcGpgsService s_Instance;

        public static TallenorGcGpgsService Instance
        {
            get { return s_Instance ?? (s_Instance = new TallenorGcGpgsService()); }
        }

        public bool AgeGateAgeSelected
        {
            // True once any age has been saved, whatever its value.
            get { return PlayerPrefs.HasKey(AgeKey); }
        }

        public void ShowAgeGatePopup()
        {
            if (!AgeGateAgeSelected)
            {
                TallenorMainController.ShowPopup<TallenorAgeGatePopup>(AgeGatePopupPath);
            }
        }

        internal void SelectAge(int age)
        {
            PlayerPrefs.SetInt(AgeKey, age);
            // Saves to disk at once, so the choice survives the app closing before a normal save.
            PlayerPrefs.Save();
        }
    }
}
