/*
 * Supplies a stamp tool's content items, one per entry in StampSpriteAssetPaths. For each item it
 * loads up to three sprites from Resources: the base path, the path plus the shadow suffix, and
 * the path plus the select suffix. It assigns them to the item's indicator images, starting at the
 * last image and moving backwards, and stops once the images run out. A sprite that fails to load
 * leaves that image's current sprite in place.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrawingBoard
{
    public class DrawingStampTool : DrawingTool
    {
        [Header("Stamp")]
        public string[] StampSpriteAssetPaths;
        public string StampShadowAssetSuffix = "_1";
        public string StampSelectAssetSuffix = "_xz";
        public float StampThicknessFactor = 100;

        protected override int ContentCount
        {
            // A null path array gives zero items, so InitContents creates nothing.
            get { return StampSpriteAssetPaths == null ? 0 : StampSpriteAssetPaths.Length; }
        }

        protected override void InitContent(DrawingToolContent toolContent, int index)
        {
            if (StampSpriteAssetPaths == null)
            {
                return;
            }

            if (index < 0 || index >= StampSpriteAssetPaths.Length)
            {
                return;
            }

            var indicatorImages = toolContent.IndicatorImages;
            if (indicatorImages == null)
            {
                return;
            }

            // The last image gets the stamp itself. With three images, index 2 gets the stamp, 1
            // the shadow and 0 the select sprite. With one image only the stamp is set.
            var imgIndex = indicatorImages.Length - 1;
            if (imgIndex < 0)
            {
                return;
            }

            var assetPath = StampSpriteAssetPaths[index];
            var sprite = Resources.Load<Sprite>(assetPath);
            if (sprite != null)
            {
                indicatorImages[imgIndex].sprite = sprite;
            }

            // shadow
            imgIndex--;
            if (imgIndex < 0)
            {
                return;
            }

            sprite = Resources.Load<Sprite>(assetPath + StampShadowAssetSuffix);
            if (sprite != null)
            {
                indicatorImages[imgIndex].sprite = sprite;
            }

            // background
            imgIndex--;
            if (imgIndex < 0)
            {
                return;
            }

            sprite = Resources.Load<Sprite>(assetPath + StampSelectAssetSuffix);
            if (sprite != null)
            {
                indicatorImages[imgIndex].sprite = sprite;
            }
        }
    }
}
