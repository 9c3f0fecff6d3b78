/*
 * Shared makeup definitions: the category, paint layer and paint type enums, the per-category and
 * per-item data, the data-source interface and the two painting signals. A category's PaintData
 * picks how it paints, either onto a canvas layer with a brush or by swapping a whole texture. Its
 * PaintLayer is the key of the executor cache in the makeup control.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;

namespace ZenmeNia
{
    public enum TallenorMakeupCategory
    {
        Cheek,
        Lipgloss,
        Lipstick,
        Painting,
        ForeheadPainting,
        Eyeshadow,
        Eyeline,
        Eyelash,
        Eyebrow,
        Eyecolor,
    }

    public enum TallenorMakeupPaintLayer
    {
        Head,
        Head_Layer1,
        Head_Layer2,
        Head_Layer3,
        Eye,
        EyeLash,
        EyeBrow,
    }

    public enum TallenorMakeupPaintType
    {
        PaintTexture,
        ChangeTexture,
    }

    public abstract class TallenorMakeupCategoryPaintData
    {
        public abstract TallenorMakeupPaintType paintType { get; }
    }

    public class TallenorMakeupCategoryPaintData_PaintTexture : TallenorMakeupCategoryPaintData
    {
        public string paintBrushPath;
        public string paintMaskPath;
        /// <summary>
        /// Selects the canvas layer inside the paint kit; values out of range are clamped to the
        /// kit's layer count.
        /// </summary>
        public int paintLayerId;
        /// <summary>
        /// Gives the brush width and height in texels of the painted texture, truncated to whole
        /// pixels and at least 1.
        /// </summary>
        public Vector2 BrushSize;
        public bool paintBlendColor;
        public bool faceToCameraWhenPaint;

        public override TallenorMakeupPaintType paintType
        {
            get { return TallenorMakeupPaintType.PaintTexture; }
        }
    }

    public class TallenorMakeupCategoryPaintData_ChangeTexture : TallenorMakeupCategoryPaintData
    {
        public override TallenorMakeupPaintType paintType
        {
            get { return TallenorMakeupPaintType.ChangeTexture; }
        }
    }

    public class TallenorMakeupCategoryData
    {
        public TallenorMakeupCategory Category;
        public string m_IconNormalPath;
        public string m_IconSelectedPath;
        public string m_ItemPrefabsPath;
        public TallenorMakeupCategoryPaintData PaintData;
        /// <summary>
        /// Categories with the same layer share one executor, and therefore one texture and one
        /// paint kit.
        /// </summary>
        public TallenorMakeupPaintLayer PaintLayer;
    }

    public class TallenorMakeupItemData
    {
        public int m_Index;
        public TallenorMakeupCategory Category;
        public string[] m_IconPaths;
        public string m_TexturePath;
    }

    public interface ITallenorMakeupData
    {
        List<TallenorMakeupCategoryData> GetCategoryList();
        TallenorMakeupCategoryData GetCategoryData(TallenorMakeupCategory category);
        List<TallenorMakeupItemData> GetItemList(TallenorMakeupCategory category);
        string GetMaterialProperty(TallenorMakeupPaintLayer layer);
    }

    /// <summary>
    /// Carries the screen position of each touch point in a stroke and the category it is meant
    /// for.
    /// </summary>
    public class TallenorMakeupPaintSignal : Signal<Vector3, TallenorMakeupCategory>
    {
    }

    public class TallenorMakeupPaintEndSignal : Signal<TallenorMakeupCategory>
    {
    }

    public class TallenorMakeupSceneModule : TallenorSceneModuleBase
    {
    }
}
