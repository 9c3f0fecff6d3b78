// Stand-in for FingerGestures' recognizer and detector components (outside library, stubs/FingerGestures): no recognition, gestures are raised by the player or tests.
using System;
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
    public int RequiredFingerCount { get; set; } = 1;
    public bool IsExclusive { get; set; }
    public bool UseSendMessage { get; set; } = true;
    public string EventMessageName { get; set; }

    protected bool Live => enabled && gameObject.activeInHierarchy;

    protected void Send(object data)
    {
        if (!UseSendMessage || string.IsNullOrEmpty(EventMessageName))
            return;
        gameObject.SendMessage(EventMessageName, data, SendMessageOptions.DontRequireReceiver);
    }
}

public abstract class GestureRecognizerTS<T> : GestureRecognizer where T : Gesture, new()
{
    public event Action<T> OnGesture;

    // Delivers a gesture as a recognition would: the C# event, then the message. Null when the recognizer is off.
    public T RaiseGesture(T gesture)
    {
        if (!Live)
            return null;
        OnGesture?.Invoke(gesture);
        Send(gesture);
        return gesture;
    }
}

public class TapRecognizer : GestureRecognizerTS<TapGesture>
{
    public TapRecognizer()
    {
        EventMessageName = "OnTap";
    }
}

public class DragRecognizer : GestureRecognizerTS<DragGesture>
{
    public DragRecognizer()
    {
        EventMessageName = "OnDrag";
    }

    public float MoveTolerance { get; set; } = 5f;

    // position: where the finger is now; delta: its move since the last event (on Started, since it went down).
    public DragGesture RaiseDrag(Vector2 position, Vector2 delta, ContinuousGesturePhase phase) =>
        RaiseGesture(new DragGesture { Phase = phase, Position = position, DeltaMove = delta });
}

public class PinchRecognizer : GestureRecognizerTS<PinchGesture>
{
    public PinchRecognizer()
    {
        EventMessageName = "OnPinch";
        RequiredFingerCount = 2;
    }

    // delta: change of the gap between the two fingers since the last event.
    public PinchGesture RaisePinch(Vector2 position, float delta, ContinuousGesturePhase phase) =>
        RaiseGesture(new PinchGesture { Phase = phase, Position = position, Delta = delta });
}

public class FingerDownDetector : GestureRecognizer
{
    public event Action<FingerDownEvent> OnFingerDown;

    public FingerDownDetector()
    {
        EventMessageName = "OnFingerDown";
    }

    public FingerDownEvent RaiseFingerDown(Vector2 position)
    {
        if (!Live)
            return null;
        var e = new FingerDownEvent { Position = position };
        OnFingerDown?.Invoke(e);
        Send(e);
        return e;
    }
}

public class FingerUpDetector : GestureRecognizer
{
    public event Action<FingerUpEvent> OnFingerUp;

    public FingerUpDetector()
    {
        EventMessageName = "OnFingerUp";
    }

    public FingerUpEvent RaiseFingerUp(Vector2 position, float timeHeldDown)
    {
        if (!Live)
            return null;
        var e = new FingerUpEvent { Position = position, TimeHeldDown = timeHeldDown };
        OnFingerUp?.Invoke(e);
        Send(e);
        return e;
    }
}
