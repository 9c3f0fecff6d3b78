/*
 * Extends the color tool with line settings: a material, a thickness factor, point spacing, and an
 * optional dot sprite with its scale. The class only holds these values and reads none of them
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

using ZenmeNia;

namespace DrawingBoard
{
    public class DrawingLineTool : DrawingColorTool
    {
        public Material LineMaterial;

        [Header("Line")]
        public float LineThicknessFactor = 0.5f;

        public float LinePointSpacing = 4;

        public bool CreateDotSprite = true;

        public Sprite DotSprite;
        public Vector2 DotScaleFactor = new Vector2(32, 32);
    }
}
