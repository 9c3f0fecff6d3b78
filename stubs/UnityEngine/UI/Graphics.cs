// Stand-in for Unity's UI graphics (Graphic, Image, RawImage, Text) and Canvas, CanvasGroup, RectTransformUtility (engine stand-in, stubs/UnityEngine/UI).
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { MiddleCenter = 4 }

    public enum HorizontalWrapMode { Wrap = 0 }

    // The game's canvases render through a camera; an unset worldCamera falls back to the game's UI camera (tagged UICamera), else Camera.main.
    public sealed class Canvas : Behaviour
    {
        private Camera m_WorldCamera;
        public Camera worldCamera
        {
            // Unity's own getter gives null when no camera is set.
            get { return m_WorldCamera != null ? m_WorldCamera : UICamera; }
            set { m_WorldCamera = value; }
        }

        internal static Camera UICamera
        {
            get
            {
                GameObject go = GameObject.FindWithTag("UICamera");
                Camera camera = go != null ? go.Find<Camera>() : null;
                return camera != null ? camera : Camera.main;
            }
        }
        public int sortingOrder { get; set; }

        // Looks up without adding: GetComponent on a placeholder object adds the component asked for.
        internal static Canvas FindInParents(Transform from)
        {
            for (var t = from; t != null; t = t.parent)
            {
                var c = t.gameObject.Find<Canvas>();
                if (c != null && t.gameObject.activeInHierarchy) return c;
            }
            return null;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        /// <summary>
        /// Tests the screen box spanned by the projected bottom-left and top-right corners, so a
        /// rotated rect can answer differently from Unity, which maps the point into the rect's own
        /// plane and checks it there.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            Vector2 min = WorldToScreenPoint(cam, corners[0]), max = WorldToScreenPoint(cam, corners[2]);
            return screenPoint.x >= Mathf.Min(min.x, max.x) && screenPoint.x <= Mathf.Max(min.x, max.x)
                && screenPoint.y >= Mathf.Min(min.y, max.y) && screenPoint.y <= Mathf.Max(min.y, max.y);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Vector3 origin, direction;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
                direction = Vector3.forward;
            }
            else
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                origin = ray.origin;
                direction = ray.direction;
            }
            Vector3 normal = rect.TransformDirection(Vector3.back);
            float denom = Vector3.Dot(direction, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / denom;
            worldPoint = origin + direction * t;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultGraphicMaterial;
        protected Material m_Material;
        private Color m_Color = Color.white;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultGraphicMaterial == null) s_DefaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
                return s_DefaultGraphicMaterial;
            }
        }

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; }
        }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return Canvas.FindInParents(transform) ?? GetComponentInParent<Canvas>(); } }

        /// <summary>
        /// Empty here; Unity's version registers the graphic for a material rebuild on its canvas.
        /// </summary>
        public virtual void SetMaterialDirty() { }
    }

    public class Image : Graphic
    {
        public enum Type { Simple = 0, Tiled = 2 }

        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillClockwise { get; set; } = true;
        /// <summary>
        /// Unity divides the sprite height by the image's pixels per unit; this stub gives the raw
        /// height.
        /// </summary>
        public virtual float preferredHeight { get { return sprite != null ? sprite.rect.height : 0f; } }

        public void SetNativeSize()
        {
            var s = sprite;
            var rt = rectTransform;
            if (s == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            // Sizes from the raw sprite rect, without the division by pixels per unit that Unity
            // applies.
            rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class Text : Graphic
    {
        private const float FontSize = 14f;
        private static readonly Regex s_Tags = new Regex("<[^>]*>");
        private string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;

        // Width estimate at the default font size, rich-text tags left out: half the size per narrow character, the full size per wide (CJK) one.
        public virtual float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (var line in s_Tags.Replace(m_Text, string.Empty).Split('\n'))
                {
                    float w = 0f;
                    foreach (char ch in line) w += ch > 0x2E7F ? FontSize : FontSize * 0.5f;
                    widest = Mathf.Max(widest, w);
                }
                return widest;
            }
        }
    }
}
