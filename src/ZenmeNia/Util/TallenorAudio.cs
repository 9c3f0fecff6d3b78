/*
 * Offers a static sound API by ID or by name, on a target object, for background music and for
 * muting. Every play, stop and mute method has an empty body, and only IsOn reads stored state.
 */
using Game;
using UnityEngine;

namespace ZenmeNia
{
    public interface ITallenorAudioData
    {
    }

    /// <summary>
    /// Sound is device output: the engine stand-in plays none, so only the player's sound setting is real.
    /// </summary>
    public static class TallenorAudio
    {
        private const string SoundOnKey = "TallenorAudio_IsOn";

        public static bool IsOn
        {
            // A missing key counts as on because the default is 1; any stored value other than 1
            // reads as off.
            get { return PlayerPrefs.GetInt(SoundOnKey, 1) == 1; }
        }

        /// <summary>
        /// Returns at once with no effect, whatever the id or loop flag.
        /// </summary>
        public static void PlaySound(TallenorAudioID id, bool loop = false)
        {
        }

        public static void PlaySound(string audioName, bool loop = false)
        {
        }

        public static void StopSound(TallenorAudioID id)
        {
        }

        public static void StopSound(string audioName)
        {
        }

        public static void PlayOnTarget(GameObject target, TallenorAudioID id, bool loop = false)
        {
        }

        public static void PlayOnTarget(GameObject target, string audioName, bool loop = false)
        {
        }

        public static void StopOnTarget(GameObject target)
        {
        }

        public static void PlayBgMusic(TallenorAudioID id)
        {
        }

        public static void StopBgMusic()
        {
        }

        public static void StopAll()
        {
        }

        public static void MuteAll(bool mute)
        {
        }
    }
}
