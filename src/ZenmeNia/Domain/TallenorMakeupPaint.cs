/*
 * CPU texture painting for makeup. A paint kit copies a base texture's pixels, keeps several
 * transparent canvas layers and stamps brush dabs into the current one; after each change it
 * composites the base and the layers into a result texture that a material displays. Executors
 * bind a renderer's material to this work: the paint executors drive a kit from category and item
 * data, while the change executor swaps the material's whole texture and restores the original on
 * clear.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    public class TallenorMakeupBrush
    {
        public TallenorMakeupBrush(Texture2D brushTexture, Vector2 size, Color color)
        {
            BrushTexture = brushTexture;
            Size = size;
            Color = color;
        }

        public Texture2D BrushTexture { get; private set; }
        public Vector2 Size { get; private set; }
        public Color Color { get; private set; }
    }

    public class TallenorMakeupPaintKit
    {
        private const int DefaultSize = 256;

        /// <summary>
        /// A snapshot of a texture's pixels in GetPixels order, row by row from the bottom; later
        /// edits to the texture are not seen.
        /// </summary>
        private class Pixels
        {
            public readonly Color[] Data;
            public readonly int Width;
            public readonly int Height;

            private Pixels(Color[] data, int width, int height)
            {
                Data = data;
                Width = width;
                Height = height;
            }

            public static Pixels From(Texture2D texture)
            {
                // Returns null for a missing or empty texture, or when the pixel count disagrees
                // with the size, so callers treat an unusable texture like no texture. GetPixels
                // needs a readable texture.
                if (texture == null || texture.width <= 0 || texture.height <= 0)
                {
                    return null;
                }
                Color[] data = texture.GetPixels();
                return data.Length == texture.width * texture.height ? new Pixels(data, texture.width, texture.height) : null;
            }

            public Color Sample(float u, float v)
            {
                // A nearest-pixel lookup with clamping: on a 256-wide texture, u = 1 gives x =
                // 256, which is clamped to 255.
                int x = Mathf.Clamp((int)(u * Width), 0, Width - 1);
                int y = Mathf.Clamp((int)(v * Height), 0, Height - 1);
                return Data[y * Width + x];
            }
        }

        private readonly int m_Width;
        private readonly int m_Height;
        private readonly Pixels m_Origin;
        /// <summary>
        /// One full-size canvas per layer, each starting transparent; the layer index order is the
        /// stacking order in Compose.
        /// </summary>
        private readonly Color[][] m_Layers;
        private readonly Color[] m_ResultPixels;
        private int m_CurrentLayer;
        private CCPaintMode m_MixMode = CCPaintMode.MixOrigin;
        private Pixels m_Source;
        private Pixels m_Mask;
        private Pixels m_BrushPixels;
        private TallenorMakeupBrush m_Brush;

        /// <summary>
        /// With no usable origin, the kit works on a blank 256x256 canvas. paintInPlace writes
        /// results straight into the origin texture, otherwise into a new texture. The first
        /// Compose fills Result before any painting happens.
        /// </summary>
        public TallenorMakeupPaintKit(Texture2D origin, int layerCount, bool paintInPlace)
        {
            m_Origin = Pixels.From(origin);
            m_Width = m_Origin != null ? m_Origin.Width : DefaultSize;
            m_Height = m_Origin != null ? m_Origin.Height : DefaultSize;
            m_Layers = new Color[Mathf.Max(1, layerCount)][];
            for (int i = 0; i < m_Layers.Length; i++)
            {
                m_Layers[i] = new Color[m_Width * m_Height];
            }
            m_ResultPixels = new Color[m_Width * m_Height];
            Result = paintInPlace && m_Origin != null ? origin : new Texture2D(m_Width, m_Height);
            Compose();
        }

        public Texture2D Result { get; private set; }

        public TallenorMakeupBrush CurrentBrush
        {
            get { return m_Brush; }
            set
            {
                m_Brush = value;
                m_BrushPixels = value != null ? Pixels.From(value.BrushTexture) : null;
            }
        }

        public Texture2D SourceTexture
        {
            set { m_Source = Pixels.From(value); }
        }

        public Texture2D MaskTexture
        {
            set { m_Mask = Pixels.From(value); }
        }

        public void SetCurrentCanvasLayer(int layer)
        {
            m_CurrentLayer = Mathf.Clamp(layer, 0, m_Layers.Length - 1);
        }

        public void SetMixMode(CCPaintMode mode)
        {
            m_MixMode = mode;
            Compose();
        }

        /// <summary>
        /// Stamps a brush-sized block of texels centred on uv. Example: on a 256-wide canvas, uv.x
        /// = 0.5 with brush width 32 gives left = 128 - 16 = 112, so columns 112 to 143 are
        /// covered; texels off the canvas are skipped. Each cell's coverage is the brush texture's
        /// alpha at that cell's centre, or 1 (a solid rectangle) when there is no brush texture.
        /// </summary>
        public void Paint(Vector2 uv)
        {
            if (m_Brush == null)
            {
                return;
            }
            int width = Mathf.Max(1, (int)m_Brush.Size.x);
            int height = Mathf.Max(1, (int)m_Brush.Size.y);
            int left = (int)(uv.x * m_Width) - width / 2;
            int bottom = (int)(uv.y * m_Height) - height / 2;
            for (int by = 0; by < height; by++)
            {
                int y = bottom + by;
                if (y < 0 || y >= m_Height)
                {
                    continue;
                }
                for (int bx = 0; bx < width; bx++)
                {
                    int x = left + bx;
                    if (x < 0 || x >= m_Width)
                    {
                        continue;
                    }
                    float shape = m_BrushPixels != null ? m_BrushPixels.Sample((bx + 0.5f) / width, (by + 0.5f) / height).a : 1f;
                    Stamp(x, y, shape);
                }
            }
            // The whole result is recomposed and uploaded after every dab.
            Compose();
        }

        public void PaintEnd()
        {
            Compose();
        }

        /// <summary>
        /// Covers every texel of the current layer at full coverage, still scaled by the source,
        /// brush and mask alphas.
        /// </summary>
        public void PaintAll()
        {
            for (int y = 0; y < m_Height; y++)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    Stamp(x, y, 1f);
                }
            }
            Compose();
        }

        public void ClearCurrentLayer()
        {
            Color[] layer = m_Layers[m_CurrentLayer];
            for (int i = 0; i < layer.Length; i++)
            {
                layer[i] = Color.clear;
            }
            Compose();
        }

        private void Stamp(int x, int y, float shape)
        {
            float u = (x + 0.5f) / m_Width;
            float v = (y + 0.5f) / m_Height;
            // The paint colour comes from the source texture at the same texel position, so
            // painting reveals the item texture. Without a source it is the brush colour, or white
            // when there is no brush.
            Color paint = m_Source != null ? m_Source.Sample(u, v) : (m_Brush != null ? m_Brush.Color : Color.white);
            float alpha = shape * paint.a;
            // Brush alpha is multiplied in here only when there is a source; otherwise it is
            // already part of paint.a.
            if (m_Source != null && m_Brush != null)
            {
                alpha *= m_Brush.Color.a;
            }
            if (m_Mask != null)
            {
                alpha *= m_Mask.Sample(u, v).a;
            }
            // Zero alpha leaves the texel untouched, so masked-out areas keep their earlier paint.
            if (alpha <= 0f)
            {
                return;
            }
            paint.a = alpha;
            int index = y * m_Width + x;
            // Dabs accumulate: two passes at alpha 0.5 over an empty texel give alpha 0.5 + 0.5 *
            // 0.5 = 0.75.
            m_Layers[m_CurrentLayer][index] = Over(paint, m_Layers[m_CurrentLayer][index]);
        }

        /// <summary>
        /// Porter-Duff "over" on straight (non-premultiplied) colours. Example: red at alpha 0.5
        /// over opaque blue gives alpha 0.5 + 1 * 0.5 = 1 and colour (0.5, 0, 0.5).
        /// </summary>
        private static Color Over(Color top, Color bottom)
        {
            float alpha = top.a + bottom.a * (1f - top.a);
            if (alpha <= 0f)
            {
                return Color.clear;
            }
            Color result = (top * top.a + bottom * bottom.a * (1f - top.a)) / alpha;
            result.a = alpha;
            return result;
        }

        private void Compose()
        {
            // Only MixOrigin with a usable origin starts each texel from the base texture; any
            // other mode starts from transparent, so the result shows the layers alone.
            bool mix = m_MixMode == CCPaintMode.MixOrigin && m_Origin != null;
            for (int y = 0; y < m_Height; y++)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    int index = y * m_Width + x;
                    Color color = mix ? m_Origin.Sample((x + 0.5f) / m_Width, (y + 0.5f) / m_Height) : Color.clear;
                    // Layers are stacked in index order, so a higher layer id is drawn on top;
                    // fully transparent texels are skipped.
                    for (int l = 0; l < m_Layers.Length; l++)
                    {
                        if (m_Layers[l][index].a > 0f)
                        {
                            color = Over(m_Layers[l][index], color);
                        }
                    }
                    m_ResultPixels[index] = color;
                }
            }
            Result.SetPixels(m_ResultPixels);
            Result.Apply();
        }
    }

    public abstract class TallenorMakeupControlExecutorBase
    {
        protected readonly GameObject m_Target;
        protected readonly string m_MaterialProperty;
        protected readonly bool m_NeedToBeReplaced;
        protected readonly Material m_Material;

        protected TallenorMakeupControlExecutorBase(GameObject target, string materialProperty, bool needToBeReplaced)
        {
            m_Target = target;
            m_MaterialProperty = materialProperty;
            m_NeedToBeReplaced = needToBeReplaced;
            Renderer renderer = target != null ? target.GetComponent<Renderer>() : null;
            // Unity's Renderer.material gives this renderer its own material instance, so texture
            // changes affect only this object. The material is null when the target or renderer is
            // missing, and then GetTexture and SetTexture do nothing.
            m_Material = renderer != null ? renderer.material : null;
        }

        public TallenorMakeupPaintKit PaintKit { get; protected set; }

        public GameObject Target
        {
            get { return m_Target; }
        }

        public virtual void SetCategoryData(TallenorMakeupCategoryData data)
        {
        }

        public abstract void SetItemData(TallenorMakeupItemData data);

        public abstract void Paint(Vector2 uv);

        public abstract void PaintEnd();

        public abstract void PaintDirectly();

        public abstract void ClearPatting();

        protected Texture GetTexture()
        {
            if (m_Material == null)
            {
                return null;
            }
            // An empty property name means the material's main texture.
            return string.IsNullOrEmpty(m_MaterialProperty) ? m_Material.mainTexture : m_Material.GetTexture(m_MaterialProperty);
        }

        protected void SetTexture(Texture texture)
        {
            if (m_Material == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(m_MaterialProperty))
            {
                m_Material.mainTexture = texture;
            }
            else
            {
                m_Material.SetTexture(m_MaterialProperty, texture);
            }
        }
    }

    public class TallenorMakeupControlPaint : TallenorMakeupControlExecutorBase
    {
        /// <summary>
        /// Each kit has this many canvas layers, so paintLayerId ends up clamped to 0 or 1.
        /// </summary>
        private const int CanvasLayerCount = 2;

        public TallenorMakeupControlPaint(GameObject target, string materialProperty, bool needToBeReplaced, Texture2D faceTexture, bool isFaceTextureEditable)
            : base(target, materialProperty, needToBeReplaced)
        {
            // A given face texture takes priority over the material's current texture. A material
            // texture that is not a Texture2D becomes null, and the kit then uses a blank canvas.
            Texture2D origin = faceTexture != null ? faceTexture : GetTexture() as Texture2D;
            // The kit paints straight into the origin unless the origin must be replaced. When it
            // must, only an editable face texture is still painted in place; otherwise a new
            // texture is made and assigned to the material.
            bool inPlace = !needToBeReplaced || (faceTexture != null && isFaceTextureEditable);
            PaintKit = new TallenorMakeupPaintKit(origin, CanvasLayerCount, inPlace);
            SetTexture(PaintKit.Result);
        }

        /// <summary>
        /// Data that is not paint-texture data is ignored. The brush is replaced with a white one,
        /// so item data must be applied after this call.
        /// </summary>
        public override void SetCategoryData(TallenorMakeupCategoryData data)
        {
            TallenorMakeupCategoryPaintData_PaintTexture paintData = data.PaintData as TallenorMakeupCategoryPaintData_PaintTexture;
            if (paintData == null)
            {
                return;
            }
            PaintKit.SetCurrentCanvasLayer(paintData.paintLayerId);
            PaintKit.MaskTexture = string.IsNullOrEmpty(paintData.paintMaskPath) ? null : Resources.Load<Texture2D>(paintData.paintMaskPath);
            PaintKit.CurrentBrush = new TallenorMakeupBrush(Resources.Load<Texture2D>(paintData.paintBrushPath), paintData.BrushSize, Color.white);
        }

        public override void SetItemData(TallenorMakeupItemData data)
        {
            ApplyItemTexture(data != null ? Resources.Load<Texture2D>(data.m_TexturePath) : null);
        }

        protected virtual void ApplyItemTexture(Texture2D itemTexture)
        {
            PaintKit.SourceTexture = itemTexture;
        }

        public override void Paint(Vector2 uv)
        {
            PaintKit.Paint(uv);
        }

        public override void PaintEnd()
        {
            PaintKit.PaintEnd();
        }

        public override void PaintDirectly()
        {
            PaintKit.PaintAll();
        }

        public override void ClearPatting()
        {
            PaintKit.ClearCurrentLayer();
        }
    }

    public class TallenorMakeupControlPaintBlendColor : TallenorMakeupControlPaint
    {
        public TallenorMakeupControlPaintBlendColor(GameObject target, string materialProperty, bool needToBeReplaced, Texture2D faceTexture, bool isFaceTextureEditable)
            : base(target, materialProperty, needToBeReplaced, faceTexture, isFaceTextureEditable)
        {
        }

        /// <summary>
        /// Paints a flat colour instead of sampling the item texture: the source is dropped and the
        /// brush is rebuilt with the item's average colour, keeping its shape and size. If there is
        /// no brush yet, only the source is changed.
        /// </summary>
        protected override void ApplyItemTexture(Texture2D itemTexture)
        {
            PaintKit.SourceTexture = null;
            TallenorMakeupBrush brush = PaintKit.CurrentBrush;
            if (brush != null)
            {
                PaintKit.CurrentBrush = new TallenorMakeupBrush(brush.BrushTexture, brush.Size, AverageColor(itemTexture));
            }
        }

        /// <summary>
        /// An alpha-weighted mean, returned opaque. Example: one opaque red pixel and one
        /// transparent blue pixel average to red. A null, empty or fully transparent texture gives
        /// white.
        /// </summary>
        private static Color AverageColor(Texture2D texture)
        {
            Color sum = Color.clear;
            float weight = 0f;
            if (texture != null && texture.width > 0 && texture.height > 0)
            {
                foreach (Color c in texture.GetPixels())
                {
                    sum += c * c.a;
                    weight += c.a;
                }
            }
            if (weight <= 0f)
            {
                return Color.white;
            }
            Color average = sum / weight;
            average.a = 1f;
            return average;
        }
    }

    public class TallenorMakeupControlChange : TallenorMakeupControlExecutorBase
    {
        /// <summary>
        /// The texture on the material when the executor was created; ClearPatting puts it back.
        /// </summary>
        private readonly Texture m_OriginTexture;
        private Texture2D m_ItemTexture;

        public TallenorMakeupControlChange(GameObject target, string materialProperty, bool needToBeReplaced)
            : base(target, materialProperty, needToBeReplaced)
        {
            m_OriginTexture = GetTexture();
        }

        public override void SetItemData(TallenorMakeupItemData data)
        {
            m_ItemTexture = data != null ? Resources.Load<Texture2D>(data.m_TexturePath) : null;
        }

        /// <summary>
        /// The touch position is ignored: any paint on the target swaps the whole texture.
        /// </summary>
        public override void Paint(Vector2 uv)
        {
            PaintDirectly();
        }

        public override void PaintEnd()
        {
        }

        public override void PaintDirectly()
        {
            if (m_ItemTexture != null)
            {
                // With needToBeReplaced, each call assigns a fresh copy of the item texture rather
                // than the loaded asset; with no item loaded, nothing changes.
                SetTexture(m_NeedToBeReplaced ? Object.Instantiate(m_ItemTexture) : m_ItemTexture);
            }
        }

        public override void ClearPatting()
        {
            ResetTexture();
        }

        public void ResetTexture()
        {
            SetTexture(m_OriginTexture);
        }
    }
}
