/*
 * A tool whose content entries are colors: it reports the number of colors as its content count
 * and gives each DrawingToolContent the color at its index. DrawingManager fills ContentColors
 * from its own color list.
 */
using UnityEngine;

using ZenmeNia;

namespace DrawingBoard
{
    public class DrawingColorTool : DrawingTool
    {
        [Header("Color")]
        public Color[] ContentColors;

        protected override int ContentCount
        {
            get
            {
                // A null array counts as zero content entries.
                return ContentColors == null ? 0 : ContentColors.Length;
            }
        }

        protected override void InitContent(DrawingToolContent toolContent, int index)
        {
            if(ContentColors == null)
            {
                return;
            }

            // An index outside the array is ignored and leaves the content's color as it was.
            if(index < 0 || index >= ContentColors.Length)
            {
                return;
            }

            toolContent.Color = ContentColors[index];
        }
    }
}
