/*
 * Saves a drawn texture as a PNG and builds a customized pattern entry that uses the saved file
 * name for both its sprite and its icon.
 */
using UnityEngine;

namespace Game.DIY.Customized
{
    public static class DIYCustomizedPatternHelper
    {
        public static DIYPatternData GeneratePatternData(Texture2D texture, string fileName, float scale, int tileCount)
        {
            var textureFileName = DIYCustomizedHelper.SaveTexture(texture, fileName);
            return new DIYPatternData
            {
                Id = fileName,
                SpriteAssetPath = textureFileName,
                IconAssetPath = textureFileName,
                IsCustomized = true,
                Scale = scale,
                TileCount = tileCount,
                FuzzyId = "pattern_custom"
            };
        }
    }
}
