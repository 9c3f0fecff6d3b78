/*
 * Coroutine helpers wait for time, frames, another routine or a condition, then call an optional
 * callback. They do nothing until a MonoBehaviour runs them with StartCoroutine. TallenorTimerData
 * is a countdown kept in plain fields: its target is DateTime.Now ticks, and LitJson skips the
 * derived properties, so only the raw fields are saved.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ZenmeNia
{
    public static class TallenorWait
    {
        /// <summary>
        /// WaitForSeconds counts scaled time, so a time scale of 0 holds the callback back.
        /// </summary>
        public static IEnumerator WaitForTime(float seconds, Action onDone)
        {
            yield return new WaitForSeconds(seconds);
            if (onDone != null)
            {
                onDone();
            }
        }

        /// <summary>
        /// With frames of 0 or less, the callback runs on the first step without waiting a frame.
        /// </summary>
        public static IEnumerator WaitForFrame(int frames = 1, Action onDone = null)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
            if (onDone != null)
            {
                onDone();
            }
        }

        /// <summary>
        /// Yielding the inner routine runs it to its end before the callback.
        /// </summary>
        public static IEnumerator WaitForYield(IEnumerator routine, Action onDone)
        {
            yield return routine;
            if (onDone != null)
            {
                onDone();
            }
        }

        /// <summary>
        /// Waits while condition is true and calls back once it turns false, checking once per
        /// frame; a condition that is already false calls back at once.
        /// </summary>
        public static IEnumerator WaitForFunc(Func<bool> condition, Action onDone)
        {
            while (condition())
            {
                yield return null;
            }
            if (onDone != null)
            {
                onDone();
            }
        }
    }

    public interface ITallenorTimerData
    {
        bool IsTargetReached { get; }
        DateTime TargetTime { get; }
    }

    public class TallenorTimerData : ITallenorTimerData
    {
        public long DurationTicks;
        public long TargetTicks;
        public bool Timing;
        public int Finished;
        public string NotificationKey;

        public TallenorTimerData()
        {
        }

        public TallenorTimerData(TimeSpan duration, string notificationKey)
        {
            DurationTicks = duration.Ticks;
            NotificationKey = notificationKey;
        }

        [LitJson.JsonIgnore]
        public bool IsTiming
        {
            get { return Timing; }
        }

        [LitJson.JsonIgnore]
        public DateTime TargetTime
        {
            get { return new DateTime(TargetTicks, DateTimeKind.Local); }
        }

        [LitJson.JsonIgnore]
        public bool IsTargetReached
        {
            // Compares local DateTime.Now ticks, so changing the device clock moves the moment
            // this turns true. A timer that is not running never counts as reached.
            get { return Timing && DateTime.Now.Ticks >= TargetTicks; }
        }

        [LitJson.JsonIgnore]
        public int FinishCount
        {
            get { return Finished; }
        }

        /// <summary>
        /// A running timer is not restarted and keeps its target; the call returns false.
        /// </summary>
        public bool StartTimer()
        {
            if (Timing)
            {
                return false;
            }
            Timing = true;
            // A 5-minute duration is 3,000,000,000 ticks of 100 ns, so the target lands that far
            // past now.
            TargetTicks = DateTime.Now.Ticks + DurationTicks;
            return true;
        }

        /// <summary>
        /// Stops the timer and counts a finish whether or not the target was reached.
        /// </summary>
        public void FinishTimer()
        {
            Timing = false;
            Finished++;
        }

        /// <summary>
        /// Pulls the target to now, so IsTargetReached is true from the next check while the timer
        /// is still running.
        /// </summary>
        public void ReachTargetNow()
        {
            TargetTicks = DateTime.Now.Ticks;
        }

        public void ResetFinishCount()
        {
            Finished = 0;
        }
    }
}
