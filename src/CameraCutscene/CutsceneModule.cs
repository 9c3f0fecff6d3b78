/*
 * Declares the signal types for cutscene and transition requests and notifications. The module
 * binds all seven after the base class sets up its signals, and unbinds them before the base
 * cleanup. It also holds the single registered CutsceneControl: registering replaces any earlier
 * control, and unregistering clears it only when the caller is the one held.
 */
using ZenmeNia;
using strange.extensions.signal.impl;
using UnityEngine;

namespace CameraCutscene
{
    /// <summary>
    /// Carries the from/to points and whether a transition plays first.
    /// </summary>
    public class PlayCutsceneSignal : Signal<CutsceneFromToPoint, bool>
    {
    }

    /// <summary>
    /// Sent when a chain ends; the bool is true when every cutscene ran or no playback was needed,
    /// and false when a chain was replaced midway.
    /// </summary>
    public class CutscenePlayEndSignal : Signal<CutsceneFromToPoint, bool>
    {
    }

    public class CutscenePlayWillEndSignal : Signal<CutsceneFromToPoint>
    {
    }

    /// <summary>
    /// Clears the queued and playing chains; a non-null Transform also runs a random transition to
    /// it.
    /// </summary>
    public class StopCutsceneSignal : Signal<Transform>
    {
    }

    /// <summary>
    /// Carries the target transform and a transition id; an empty or unknown id picks a random
    /// transition.
    /// </summary>
    public class PlayTransitionSignal : Signal<Transform, string>
    {
    }

    public class TransitionPlayEndSignal : Signal<Transform, string>
    {
    }

    public class TransitionPlayInSignal : Signal<Transform, string>
    {
    }

    public class CutsceneModule : TallenorModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();

            Bind<PlayCutsceneSignal>();
            Bind<CutscenePlayEndSignal>();
            Bind<CutscenePlayWillEndSignal>();
            Bind<StopCutsceneSignal>();

            Bind<PlayTransitionSignal>();
            Bind<TransitionPlayEndSignal>();
            Bind<TransitionPlayInSignal>();
        }

        protected override void CleanSignals()
        {
            Unbind<PlayCutsceneSignal>();
            Unbind<CutscenePlayEndSignal>();
            Unbind<CutscenePlayWillEndSignal>();
            Unbind<StopCutsceneSignal>();

            Unbind<PlayTransitionSignal>();
            Unbind<TransitionPlayEndSignal>();
            Unbind<TransitionPlayInSignal>();

            base.CleanSignals();
        }

        #region Control

        private CutsceneControl _control;

        public CutsceneControl Control { get { return _control; } }

        public void RegisterControl(CutsceneControl control)
        {
            _control = control;
        }

        public void UnRegisterControl(CutsceneControl control)
        {
            if (_control == control)
            {
                _control = null;
            }
        }

        #endregion Control
    }
}
