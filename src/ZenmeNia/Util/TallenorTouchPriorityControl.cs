/*
 * Passes gesture and finger signals to registered handlers and lets chosen gesture types suppress
 * others while they are in progress. The first handler registration subscribes, once, to signal
 * instances from TallenorRoot.GetInstance. Each signal arrival then goes through Deliver with its
 * type and phase. Deliver first updates the set of continuous gestures in progress, then calls the
 * combined handler for that type unless IsBlocked finds a higher-priority type active. OnDestroy
 * removes the signal listeners.
 */
using System;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;

namespace ZenmeNia
{
    public enum TallenorGestureType
    {
        Drag,
        Tap,
        Pinch,
        Twist,
        FingerDown,
        FingerUp,
    }

    public class DragGestureSignal : Signal<DragGesture>
    {
    }

    public class PinchGestureSignal : Signal<PinchGesture>
    {
    }

    public class TapGestureSignal : Signal<TapGesture>
    {
    }

    public class TwoFingerDragGestureSignal : Signal<DragGesture>
    {
    }

    public class DownEventSignal : Signal<FingerDownEvent>
    {
    }

    public class UpEventSignal : Signal<FingerUpEvent>
    {
    }

    public class TallenorTouchPriorityControl : MonoBehaviour
    {
        /// <summary>
        /// Keyed by the lower type; each list holds the types that suppress it.
        /// </summary>
        private readonly Dictionary<TallenorGestureType, List<TallenorGestureType>> m_Higher = new Dictionary<TallenorGestureType, List<TallenorGestureType>>();
        /// <summary>
        /// Holds one multicast delegate per type, whose runtime type is Action&lt;T&gt; for that
        /// type's payload. All handlers for one type must share T, because Delegate.Combine throws
        /// on mismatched delegate types.
        /// </summary>
        private readonly Dictionary<TallenorGestureType, Delegate> m_Handlers = new Dictionary<TallenorGestureType, Delegate>();
        /// <summary>
        /// Types whose most recent event was Started or Updated.
        /// </summary>
        private readonly HashSet<TallenorGestureType> m_Active = new HashSet<TallenorGestureType>();
        private bool m_Hooked;
        /// <summary>
        /// Collects one removal closure per hooked signal, run by OnDestroy.
        /// </summary>
        private Action m_Unhook;

        /// <summary>
        /// Repeated pairs are ignored, and pairs are never removed. After
        /// SetGesturePriorities(Pinch, Drag), drag events are dropped while a pinch is in progress.
        /// </summary>
        public void SetGesturePriorities(TallenorGestureType higher, TallenorGestureType lower)
        {
            List<TallenorGestureType> list;
            if (!m_Higher.TryGetValue(lower, out list))
            {
                list = new List<TallenorGestureType>();
                m_Higher.Add(lower, list);
            }
            if (!list.Contains(higher))
            {
                list.Add(higher);
            }
        }

        /// <summary>
        /// TGesture must match the payload of type: DragGesture for Drag, PinchGesture for Pinch,
        /// TapGesture for Tap. Deliver casts the stored delegate to Action of the payload type, so
        /// a mismatch throws there.
        /// </summary>
        public void EnableGesture<TGesture>(TallenorGestureType type, Action<TGesture> handler)
        {
            AddHandler(type, handler);
        }

        public void DisableGesture<TGesture>(TallenorGestureType type, Action<TGesture> handler)
        {
            RemoveHandler(type, handler);
        }

        public void EnabledFingerEvent<TEvent>(TallenorGestureType type, Action<TEvent> handler)
        {
            AddHandler(type, handler);
        }

        public void DisableFingerEvent<TEvent>(TallenorGestureType type, Action<TEvent> handler)
        {
            RemoveHandler(type, handler);
        }

        private void AddHandler(TallenorGestureType type, Delegate handler)
        {
            // Hooking happens on the first registration, so signals are only listened to once a
            // handler exists.
            Hook();
            Delegate current;
            m_Handlers.TryGetValue(type, out current);
            // Delegate.Combine with a null first argument returns handler, so a type's first
            // handler needs no special case.
            m_Handlers[type] = Delegate.Combine(current, handler);
        }

        private void RemoveHandler(TallenorGestureType type, Delegate handler)
        {
            Delegate current;
            if (m_Handlers.TryGetValue(type, out current))
            {
                // Removing the last handler leaves null in the map, which Deliver skips.
                m_Handlers[type] = Delegate.Remove(current, handler);
            }
        }

        private void Hook()
        {
            // m_Hooked is set even when some signals are missing, and Hook never runs again. A
            // signal that GetInstance cannot supply at the first registration therefore stays
            // unheard.
            if (m_Hooked)
            {
                return;
            }
            m_Hooked = true;
            Listen<DragGestureSignal, DragGesture>(g => Deliver(TallenorGestureType.Drag, g, g.Phase));
            Listen<PinchGestureSignal, PinchGesture>(g => Deliver(TallenorGestureType.Pinch, g, g.Phase));
            // Tap and finger events pass phase None, so they never enter m_Active and never
            // suppress another type.
            Listen<TapGestureSignal, TapGesture>(g => Deliver(TallenorGestureType.Tap, g, ContinuousGesturePhase.None));
            Listen<DownEventSignal, FingerDownEvent>(e => Deliver(TallenorGestureType.FingerDown, e, ContinuousGesturePhase.None));
            Listen<UpEventSignal, FingerUpEvent>(e => Deliver(TallenorGestureType.FingerUp, e, ContinuousGesturePhase.None));
        }

        private void Listen<TSignal, T>(Action<T> listener) where TSignal : Signal<T>
        {
            TSignal signal = TallenorRoot.GetInstance<TSignal>();
            if (signal != null)
            {
                signal.AddListener(listener);
                // The closure keeps the same signal and listener instance, so OnDestroy removes
                // exactly what was added.
                m_Unhook += () => signal.RemoveListener(listener);
            }
        }

        private void Deliver<T>(TallenorGestureType type, T gesture, ContinuousGesturePhase phase)
        {
            // The phase is recorded before the block check, so an Ended event clears its own type
            // first. For example, a pinch Started adds Pinch; a drag Updated then finds Pinch
            // active and is dropped; once the pinch Ended arrives, the next drag event goes
            // through. A blocked drag still marks Drag active.
            if (phase == ContinuousGesturePhase.Started || phase == ContinuousGesturePhase.Updated)
            {
                m_Active.Add(type);
            }
            else
            {
                m_Active.Remove(type);
            }

            Delegate handler;
            if (!IsBlocked(type) && m_Handlers.TryGetValue(type, out handler) && handler != null)
            {
                ((Action<T>)handler)(gesture);
            }
        }

        /// <summary>
        /// Recursive, so blocking passes down a chain: with Pinch over Drag and Drag over Tap, a
        /// tap is dropped while a pinch is active even if no drag is. The priority pairs must not
        /// form a cycle, or this recurses without end.
        /// </summary>
        private bool IsBlocked(TallenorGestureType type)
        {
            List<TallenorGestureType> higher;
            if (m_Higher.TryGetValue(type, out higher))
            {
                foreach (TallenorGestureType h in higher)
                {
                    if (m_Active.Contains(h) || IsBlocked(h))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void OnDestroy()
        {
            if (m_Unhook != null)
            {
                m_Unhook();
            }
        }
    }
}
