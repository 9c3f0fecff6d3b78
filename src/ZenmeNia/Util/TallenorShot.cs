/*
 * Captures camera output into textures, builds solid-colour textures, saves PNGs and answers
 * screen-point raycasts. CaptureScreen and each CCShot capture method end in TallenorShot.Capture.
 * Capture renders the given cameras into one pooled render texture sized to the screen times a
 * scale factor. It then copies the requested rectangle, scaled the same way, into a new Texture2D.
 * CCShot adds bilinear resizing and PNG writing under Application.persistentDataPath. TallenorRay
 * and CCCollider wrap Physics and Collider raycasts from screen or viewport points, several of
 * them through Camera.main; where they choose the layer mask themselves, they skip layer 2,
 * Unity's Ignore Raycast layer.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ZenmeNia;

namespace ZenmeNia
{
    public static class TallenorShot
    {
        /// <summary>
        /// rect is in screen pixels, and scale shrinks both the render target and that rect, so
        /// scale 0.5 on a 1920×1080 screen renders at 960×540.
        /// </summary>
        public static Texture2D CaptureScreen(Rect rect, Camera cam, float scale = 1f, TextureFormat format = TextureFormat.RGB24, int antiAliasing = 1)
        {
            return Capture(new Camera[] { cam }, rect, scale, format, antiAliasing);
        }

        /// <summary>
        /// Cameras render in array order into the same target, so a later camera draws over the
        /// earlier result except where its clear flags keep it. Each camera's own targetTexture is
        /// put back right after its render, so its normal output is unchanged.
        /// </summary>
        internal static Texture2D Capture(Camera[] cams, Rect rect, float scale, TextureFormat format, int antiAliasing)
        {
            // Mathf.Max keeps each side at least 1 pixel when scale is tiny or zero: 1920 × 0.0003
            // = 0.576 truncates to 0 and becomes 1.
            int screenW = Mathf.Max(1, (int)(Screen.width * scale));
            int screenH = Mathf.Max(1, (int)(Screen.height * scale));
            // The 24-bit depth buffer lets each camera depth-test its geometry while rendering
            // into the temporary target.
            RenderTexture rt = RenderTexture.GetTemporary(screenW, screenH, 24, RenderTextureFormat.ARGB32);
            rt.antiAliasing = antiAliasing;
            foreach (Camera cam in cams)
            {
                RenderTexture camTarget = cam.targetTexture;
                cam.targetTexture = rt;
                cam.Render();
                cam.targetTexture = camTarget;
            }

            // rect is scaled into the smaller target's space: with scale 0.5, (100, 50, 400, 300)
            // becomes (50, 25, 200, 150), and the texture below is 200×150.
            Rect source = new Rect(rect.x * scale, rect.y * scale, rect.width * scale, rect.height * scale);
            // Sizes truncate to whole pixels with a floor of 1, and the texture has no mip chain.
            Texture2D tex = new Texture2D(Mathf.Max(1, (int)source.width), Mathf.Max(1, (int)source.height), format, false);
            // ReadPixels copies from whatever RenderTexture.active is, so the previous active
            // target is saved here and restored before the temporary one goes back to the pool.
            RenderTexture active = RenderTexture.active;
            RenderTexture.active = rt;
            tex.ReadPixels(source, 0, 0);
            // Apply uploads the copied pixels to the GPU; without it the texture would draw with
            // its old contents.
            tex.Apply();
            RenderTexture.active = active;
            // The temporary target returns to the pool, but the new Texture2D is neither kept nor
            // destroyed here, so its lifetime is the caller's.
            RenderTexture.ReleaseTemporary(rt);
            return tex;
        }
    }

    public static class TallenorTexture
    {
        /// <summary>
        /// Writes each pixel with SetPixel, then calls Apply once, which also rebuilds the mip
        /// levels when mipmap is true.
        /// </summary>
        public static Texture2D CreateColorTexture(int width, int height, bool mipmap, TextureFormat format, Color color)
        {
            Texture2D tex = new Texture2D(width, height, format, mipmap);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    tex.SetPixel(x, y, color);
                }
            }
            tex.Apply();
            return tex;
        }
    }

    public static class TallenorRay
    {
        /// <summary>
        /// Every layer bit is set except bit 2, Unity's Ignore Raycast layer.
        /// </summary>
        private const int DefaultLayers = ~(1 << 2);

        /// <summary>
        /// Uses Camera.main and DefaultLayers, and keeps only whether something was hit within
        /// maxDistance.
        /// </summary>
        public static bool RaycastByScreenPos(Vector2 screenPos, float maxDistance)
        {
            return RaycastByScreenPos(Camera.main, screenPos, maxDistance, DefaultLayers);
        }

        /// <summary>
        /// Casts the same ray from Camera.main with no distance limit and hands the hit back to the
        /// caller.
        /// </summary>
        public static bool RaycastByScreenPos(Vector2 screenPos, out RaycastHit hit, int layerMask)
        {
            return Physics.Raycast(Camera.main.ScreenPointToRay(screenPos), out hit, Mathf.Infinity, layerMask);
        }

        public static bool RaycastByScreenPos(Camera cam, Vector2 screenPos, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, maxDistance, layerMask);
        }

        /// <summary>
        /// viewportPos is in 0..1 viewport coordinates rather than pixels, with (0, 0) at the
        /// camera's bottom-left.
        /// </summary>
        public static bool RaycastByViewPort(Camera cam, Vector3 viewportPos, out RaycastHit hit, float maxDistance, int layerMask)
        {
            return Physics.Raycast(cam.ViewportPointToRay(viewportPos), out hit, maxDistance, layerMask);
        }

        public static Vector3 GetWorldPosByZ(Vector2 screenPos, float z)
        {
            return GetWorldPosByZ(Camera.main.ScreenPointToRay(screenPos), z);
        }

        /// <summary>
        /// Intersects the ray with the plane at world z by solving origin.z + t × direction.z = z.
        /// For example, origin (0, 0, -10), direction (0, 0.6, 0.8) and z = 0 give t = 12.5 and the
        /// point (0, 7.5, 0). A plane behind the origin gives a negative t and still yields a
        /// point.
        /// </summary>
        public static Vector3 GetWorldPosByZ(Ray ray, float z)
        {
            // A ray almost parallel to the plane would divide by nearly zero, so the origin's x
            // and y are returned with the requested z instead.
            if (Mathf.Abs(ray.direction.z) < 1e-6f)
            {
                return new Vector3(ray.origin.x, ray.origin.y, z);
            }
            float t = (z - ray.origin.z) / ray.direction.z;
            return ray.origin + ray.direction * t;
        }

        /// <summary>
        /// WorldToScreenPoint puts the point's depth from the first camera in z, and
        /// ScreenToWorldPoint reads that z as depth from the second camera. The result therefore
        /// sits under the same pixel in the second camera, at the same depth the point had in the
        /// first.
        /// </summary>
        public static Vector3 ConvertCameraPos(Vector3 worldPos, Camera from, Camera to)
        {
            return to.ScreenToWorldPoint(from.WorldToScreenPoint(worldPos));
        }
    }
}

/// <summary>
/// Convenience wrappers over TallenorShot.Capture, plus texture resizing and PNG saving.
/// </summary>
public static class CCShot
{
    public static Texture2D GetScreenShotWithRect(Rect rect, Camera cam, TextureFormat format)
    {
        return TallenorShot.Capture(new Camera[] { cam }, rect, 1f, format, 1);
    }

    public static Texture2D GetScreenShotWithWidth(int width)
    {
        return GetScreenShotWithWidth(width, Camera.main, TextureFormat.RGB24);
    }

    /// <summary>
    /// Scale is width divided by the screen width, and the cast keeps it from being integer
    /// division, so the height follows the screen's aspect. On a 1920×1080 screen, width 960 gives
    /// scale 0.5 and a 960×540 texture of the whole screen.
    /// </summary>
    public static Texture2D GetScreenShotWithWidth(int width, Camera cam, TextureFormat format)
    {
        return TallenorShot.Capture(new Camera[] { cam }, new Rect(0, 0, Screen.width, Screen.height), (float)width / Screen.width, format, 1);
    }

    /// <summary>
    /// Composites the cameras in array order, at screen resolution, into one RGB24 texture.
    /// </summary>
    public static Texture2D CaptureCameras(Rect rect, Camera[] cams)
    {
        return TallenorShot.Capture(cams, rect, 1f, TextureFormat.RGB24, 1);
    }

    /// <summary>
    /// Samples src at each target pixel's centre with bilinear filtering, so a width of 4 samples u
    /// = 0.125, 0.375, 0.625 and 0.875. src must be readable. The result uses Texture2D's default
    /// RGBA32 format with mipmaps, which Apply fills.
    /// </summary>
    public static Texture2D ScaleTexture(Texture2D src, int width, int height)
    {
        Texture2D tex = new Texture2D(width, height);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                tex.SetPixel(x, y, src.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height));
            }
        }
        tex.Apply();
        return tex;
    }

    /// <summary>
    /// fileName is used as given, extension included; any existing file is overwritten, and the
    /// full path is returned.
    /// </summary>
    public static string SaveTexture(string fileName, Texture2D tex)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        File.WriteAllBytes(path, tex.EncodeToPNG());
        return path;
    }

    /// <summary>
    /// name excludes the extension, since GetTexturePersistentDataPath appends ".png".
    /// </summary>
    public static void SaveTextureToPersistentDataPath(Texture2D tex, string name)
    {
        File.WriteAllBytes(GetTexturePersistentDataPath(name), tex.EncodeToPNG());
    }

    public static string GetTexturePersistentDataPath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name + ".png");
    }
}

public static class CCCollider
{
    /// <summary>
    /// ScreenPointToRay ignores screenPos.z. Every collider on the ray outside layer 2 is tested
    /// with no distance limit, and results keep RaycastAll's order, which Unity leaves unsorted.
    /// GetComponent looks only on the collider's own GameObject, so components on parents are
    /// missed.
    /// </summary>
    public static List<T> GetComponents<T>(Camera cam, Vector3 screenPos) where T : Component
    {
        List<T> result = new List<T>();
        foreach (RaycastHit hit in Physics.RaycastAll(cam.ScreenPointToRay(screenPos), Mathf.Infinity, ~(1 << 2)))
        {
            T comp = hit.collider.GetComponent<T>();
            if (comp != null)
            {
                result.Add(comp);
            }
        }
        return result;
    }

    /// <summary>
    /// Collider.Raycast tests only col, so other colliders in front of it and layer masks have no
    /// effect.
    /// </summary>
    public static bool GetHitEnable(Collider col, Vector3 screenPos, Camera cam)
    {
        RaycastHit hit;
        return col.Raycast(cam.ScreenPointToRay(screenPos), out hit, Mathf.Infinity);
    }

    /// <summary>
    /// Tests against the mouse position current at the time of each call.
    /// </summary>
    public static bool IsTouchCollider(Camera cam, Collider col)
    {
        return GetHitEnable(col, Input.mousePosition, cam);
    }
}
