using System.Collections.Generic;
using Game;
using UnityEngine;

namespace ZenmeNia
{
    public interface ITallenorAudioData
    {
    }

    public static class TallenorAudio
    {
        private const string SoundOnKey = "TallenorAudio_IsOn";

        private static readonly HashSet<string> s_LoopingSounds = new HashSet<string>();
        private static readonly Dictionary<GameObject, string> s_TargetSounds = new Dictionary<GameObject, string>();
        private static TallenorAudioID s_BgMusic = TallenorAudioID.None;
        private static bool s_Muted;

        public static bool IsOn
        {
            get { return PlayerPrefs.GetInt(SoundOnKey, 1) == 1; }
        }

        public static void PlaySound(TallenorAudioID id, bool loop = false)
        {
            if (id != TallenorAudioID.None)
            {
                PlaySound(id.ToString(), loop);
            }
        }

        public static void PlaySound(string audioName, bool loop = false)
        {
            if (loop && !s_Muted && IsOn && !string.IsNullOrEmpty(audioName))
            {
                s_LoopingSounds.Add(audioName);
            }
        }

        public static void StopSound(TallenorAudioID id)
        {
            StopSound(id.ToString());
        }

        public static void StopSound(string audioName)
        {
            s_LoopingSounds.Remove(audioName);
        }

        public static void PlayOnTarget(GameObject target, TallenorAudioID id, bool loop = false)
        {
            PlayOnTarget(target, id.ToString(), loop);
        }

        public static void PlayOnTarget(GameObject target, string audioName, bool loop = false)
        {
            if (loop && !s_Muted && IsOn)
            {
                s_TargetSounds[target] = audioName;
            }
            else
            {
                s_TargetSounds.Remove(target);
            }
        }

        public static void StopOnTarget(GameObject target)
        {
            s_TargetSounds.Remove(target);
        }

        public static void PlayBgMusic(TallenorAudioID id)
        {
            s_BgMusic = id;
        }

        public static void StopBgMusic()
        {
            s_BgMusic = TallenorAudioID.None;
        }

        public static void StopAll()
        {
            s_LoopingSounds.Clear();
            s_TargetSounds.Clear();
            s_BgMusic = TallenorAudioID.None;
        }

        public static void MuteAll(bool mute)
        {
            s_Muted = mute;
        }
    }
}
