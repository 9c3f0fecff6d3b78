using Game;
using UnityEngine;
using ZenmeNia;

/// <summary>
/// Paints hair dye with a brush: the paint kit stamps a dyed copy of the hair texture where the
/// finger touches the hair, and the result is the hair's texture.
/// </summary>
public class HairPaintColorControl : MonoBehaviour
{
    private const string TextureProperty = "_MainTex";
    private const string BrushPath = "brush/brush";

    [SerializeField]
    private Camera m_Camera;

    private SkinnedMeshRenderer m_HairRenderer;
    private MeshCollider m_HairCollider;
    private Texture2D m_OriginTexture;
    private HairPaintingData m_PaintData;
    private float m_BrushSize = 32f;

    public TallenorMakeupPaintKit PaintKit { get; private set; }

    public float BrushSize
    {
        set
        {
            m_BrushSize = value;
            UpdateBrush();
        }
    }

    /// <summary>
    /// Starts painting on the hair style's texture; textureIndex is the style number.
    /// </summary>
    public void Init(SkinnedMeshRenderer hairRenderer, int textureIndex)
    {
        m_HairRenderer = hairRenderer;
        m_OriginTexture = hairRenderer != null ? hairRenderer.material.GetTexture(TextureProperty) as Texture2D : null;
        PaintKit = new TallenorMakeupPaintKit(m_OriginTexture, 1, false);
        PaintKit.Result.name = string.Format("hair_{0:D3}_dyed", textureIndex);
        if (hairRenderer != null)
        {
            hairRenderer.material.SetTexture(TextureProperty, PaintKit.Result);
            m_HairCollider = hairRenderer.GetComponent<MeshCollider>();
            if (m_HairCollider == null)
            {
                m_HairCollider = hairRenderer.gameObject.AddComponent<MeshCollider>();
            }
            m_HairCollider.sharedMesh = hairRenderer.sharedMesh;
        }
        UpdateBrush();
        UpdateSource();
    }

    public void SetPaintData(HairPaintingData paintData)
    {
        m_PaintData = paintData;
        UpdateSource();
    }

    /// <summary>
    /// Paints where the screen position meets the hair; false when it misses the hair or no
    /// dye is chosen.
    /// </summary>
    public bool Paint(Vector2 screenPos)
    {
        if (PaintKit == null || m_HairCollider == null || m_PaintData == null)
        {
            return false;
        }
        Camera cam = m_Camera != null ? m_Camera : Camera.main;
        RaycastHit hit;
        if (cam == null || !m_HairCollider.Raycast(cam.ScreenPointToRay(screenPos), out hit, Mathf.Infinity))
        {
            return false;
        }
        PaintKit.Paint(hit.textureCoord);
        return true;
    }

    public void PaintEnd()
    {
        if (PaintKit != null)
        {
            PaintKit.PaintEnd();
        }
    }

    private void UpdateBrush()
    {
        if (PaintKit != null)
        {
            PaintKit.CurrentBrush = new TallenorMakeupBrush(Resources.Load<Texture2D>(BrushPath), new Vector2(m_BrushSize, m_BrushSize), Color.white);
        }
    }

    /// <summary>
    /// The dyed hair: each texel keeps its lightness and takes the dye colour.
    /// </summary>
    private void UpdateSource()
    {
        if (PaintKit == null || m_PaintData == null)
        {
            return;
        }
        Color dye = HairColorData.Instance.GetColor(m_PaintData.index);
        Color[] pixels = m_OriginTexture != null ? m_OriginTexture.GetPixels() : new[] { Color.white };
        for (int i = 0; i < pixels.Length; i++)
        {
            Color pixel = pixels[i];
            float light = pixel.r * 0.299f + pixel.g * 0.587f + pixel.b * 0.114f;
            pixels[i] = new Color(dye.r * light, dye.g * light, dye.b * light, pixel.a);
        }
        int width = m_OriginTexture != null ? m_OriginTexture.width : 1;
        int height = m_OriginTexture != null ? m_OriginTexture.height : 1;
        Texture2D source = new Texture2D(width, height);
        source.SetPixels(pixels);
        source.Apply();
        PaintKit.SourceTexture = source;
    }
}
