namespace CameraCutscene
{
    // One camera position per DIY step.
    public enum CameraPoint
    {
        Style,
        Cut,
        Pattern,
        Sticker,
        Custom,
        Paint,
        Decoration,
    }
}
