/*
 * Fits a RectTransform to a pixel rectangle by turning the rectangle into normalized anchors.
 * GetSafeArea describes the whole screen, and GetLandscapeRatio reports the anchored width as a
 * fraction of the screen.
 */
using UnityEngine;

public class SetCanvasBounds : MonoBehaviour
{
    public RectTransform panel;

    private Rect lastSafeArea = new Rect(0f, 0f, 0f, 0f);

    Rect GetSafeArea()
    {
        float x = 0f;
        float y = 0f;
        float width = Screen.width;
        float height = Screen.height;

        return new Rect(x, y, width, height);
    }

    void ApplySafeArea(Rect area)
    {
        // Convert safe area rectangle from absolute pixels to normalised anchor coordinates
        Vector2 anchorMin = area.position;
        Vector2 anchorMax = area.position + area.size;

        // Dividing by the screen size maps pixels to 0..1, e.g. area (0, 0, 1920, 1080) on a
        // 1920x1080 screen gives anchors (0, 0) to (1, 1), so GetLandscapeRatio returns 1.
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        panel.anchorMin = anchorMin;
        panel.anchorMax = anchorMax;

        lastSafeArea = area;
    }

    public float GetLandscapeRatio()
    {
        return panel.anchorMax.x - panel.anchorMin.x;
    }

    private void Update()
    {
    }
}
