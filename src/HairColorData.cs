using Game;
using UnityEngine;
using ZenmeNia;

/// <summary>
/// The hair dye palette. Indices run from 1 to 21 in the order of ParticleColors; 0 is the
/// undyed hair and has no paint data.
/// </summary>
public class HairColorData
{
    private const string HueProperty = "_Hue";

    private static HairColorData s_Instance;

    public static HairColorData Instance
    {
        get { return s_Instance ?? (s_Instance = new HairColorData()); }
    }

    /// <summary>
    /// Dye colours as hex without '#', also used to tint the dye particles.
    /// </summary>
    public string[] ParticleColors { get; private set; }

    private readonly HairPaintingData[] m_PaintDatas;

    private HairColorData()
    {
        ParticleColors = new[]
        {
            "FFFFFF", "222032", "FFC46C", "FDC718", "FF930B", "AE5600", "EE4F2B", "723224", "90583A", "C6474A", "C32715",
            "F03434", "F03486", "F74EF9", "9912E1", "672DE2", "2972EA", "26BEF0", "36EEC8", "45D746", "9FD745",
        };
        m_PaintDatas = new HairPaintingData[ParticleColors.Length];
        for (int i = 0; i < m_PaintDatas.Length; i++)
        {
            Color color = GetColor(i + 1);
            float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
            float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
            m_PaintDatas[i] = new HairPaintingData
            {
                index = i + 1,
                // Greys (white, near black) keep the hair's hue and only take its lightness.
                replaceHue = max > 0f && (max - min) / max > 0.2f,
            };
        }
    }

    public HairPaintingData GetPaintData(int index)
    {
        return index >= 1 && index <= m_PaintDatas.Length ? m_PaintDatas[index - 1] : null;
    }

    public Color GetColor(int index)
    {
        Color color = Color.white;
        ColorUtility.TryParseHtmlString("#" + ParticleColors[index - 1], out color);
        return color;
    }

    /// <summary>
    /// Puts the dye into the hair shader: _Hue carries the colour, its alpha whether to replace
    /// the hue. No paint data clears the dye.
    /// </summary>
    public void SetHairMaterial(Renderer renderer, HairPaintingData paintData)
    {
        Color hue = paintData != null ? GetColor(paintData.index) : Color.white;
        hue.a = paintData != null && paintData.replaceHue ? 1f : 0f;
        renderer.material.SetColor(HueProperty, hue);
    }

    public void SetHairMaterial(TallenorRoleEntity role, int index)
    {
        HairPaintingData paintData = GetPaintData(index);
        foreach (TallenorDressItemModelSet item in role.Dress.GetDressItemsByCategory("hair"))
        {
            foreach (SkinnedMeshRenderer renderer in item.ItemRenderers)
            {
                SetHairMaterial(renderer, paintData);
            }
        }
    }
}
