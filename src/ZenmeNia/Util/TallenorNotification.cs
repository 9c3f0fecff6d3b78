using System;
using System.Collections.Generic;
using strange.extensions.command.impl;
using ZenmeNia.Localization;

namespace ZenmeNia
{
    /// <summary>
    /// Device stand-in for local notifications: it shows nothing and records what it was asked.
    /// </summary>
    public static class TallenorLocalNotification
    {
        public static readonly List<KeyValuePair<DateTime, string>> Scheduled = new List<KeyValuePair<DateTime, string>>();

        public static void Register()
        {
        }

        public static void Schedule(DateTime fireTime, string text)
        {
            Scheduled.Add(new KeyValuePair<DateTime, string>(fireTime, text));
        }
    }

    /// <summary>
    /// Asks the commands bound to it to schedule their local notifications.
    /// </summary>
    public class RequestGeneralLocalNotificationSignal : strange.extensions.signal.impl.Signal
    {
    }

    /// <summary>
    /// Schedules a local notification for every running timer with a notification key held by the
    /// models injected into the command (any injected member exposing a TimerDic).
    /// </summary>
    public class RequestGeneralLocalNotificationCommand : Command
    {
        public override void Execute()
        {
            foreach (var property in GetType().GetProperties())
            {
                var holder = property.GetValue(this, null);
                var timers = holder == null ? null : holder.GetType().GetProperty("TimerDic");
                if (timers == null || !(timers.GetValue(holder, null) is IDictionary<string, TallenorTimerData>))
                {
                    continue;
                }
                foreach (var timer in ((IDictionary<string, TallenorTimerData>)timers.GetValue(holder, null)).Values)
                {
                    if (timer.IsTiming && !string.IsNullOrEmpty(timer.NotificationKey))
                    {
                        TallenorLocalNotification.Schedule(timer.TargetTime, TallenorLocalization.Get(timer.NotificationKey));
                    }
                }
            }
        }
    }
}
