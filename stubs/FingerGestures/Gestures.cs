// Stand-in for FingerGestures' gesture and finger-event data (outside library, stubs/FingerGestures).
using UnityEngine;

public enum ContinuousGesturePhase
{
    None = 0,
    Started,
    Updated,
    Ended,
    Began = Started,
    Finished = Ended
}

public abstract class Gesture
{
    public Vector2 Position { get; set; }
}

public abstract class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; set; }
}

public class TapGesture : Gesture
{
}

public class DragGesture : ContinuousGesture
{
    public Vector2 DeltaMove { get; set; }
}

public class PinchGesture : ContinuousGesture
{
    public float Delta { get; set; }
}

public abstract class FingerEvent
{
    public Vector2 Position { get; set; }
}

public class FingerDownEvent : FingerEvent
{
}

public class FingerUpEvent : FingerEvent
{
    public float TimeHeldDown { get; set; }
}
