/*
 * Gives the makeup screen its own eye categories in place of the face data's: five category
 * records, built on first use and then cached. Eyebrow and eye colour share one texture-swap paint
 * data. Eyelash, eyeline and eyeshadow each get their own painted texture, sized by GetPaintSize.
 * Every record also names its normal and selected icons, its item prefab and the paint layer it
 * draws on.
 */
using System.Collections.Generic;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The eyes makeup: eyebrow and eye colour change textures, eyelash, eyeline and eyeshadow
    /// are painted. Items are the face data's own.
    /// </summary>
    public class GameMakeupEyesData : GameMakeupFaceData
    {
        private List<TallenorMakeupCategoryData> m_EyesCategoryList;

        /// <summary>
        /// Builds the list on the first call and returns that same list afterwards, so changes that
        /// callers make to it persist.
        /// </summary>
        public override List<TallenorMakeupCategoryData> GetCategoryList()
        {
            if (m_EyesCategoryList == null)
            {
                InitEyesCategoryData();
            }
            return m_EyesCategoryList;
        }

        /// <summary>
        /// Searches only this eye list, so any category outside these five gives null.
        /// </summary>
        public override TallenorMakeupCategoryData GetCategoryData(TallenorMakeupCategory pCategory)
        {
            return GetCategoryList().Find(data => data.Category == pCategory);
        }

        private void InitEyesCategoryData()
        {
            // One instance serves both eyebrow and eye colour, so any state on it is shared by the
            // two.
            TallenorMakeupCategoryPaintData_ChangeTexture change = new TallenorMakeupCategoryPaintData_ChangeTexture();
            // Eyeline and eyeshadow paint onto the same layer, Head_Layer2, and the order here is
            // the order GetCategoryList returns.
            m_EyesCategoryList = new List<TallenorMakeupCategoryData>
            {
                CreateCategory(TallenorMakeupCategory.Eyebrow, "Sprite/CategoryOld/makeup_icon_eyebrow", "Sprite/CategoryOld/makeup_icon_eyebrow", "prefabs/Makeup_Item_Eyebrow", change, TallenorMakeupPaintLayer.EyeBrow),
                CreateCategory(TallenorMakeupCategory.Eyecolor, "Sprite/CategoryOld/makeup_icon_eyecolor", "Sprite/CategoryOld/makeup_icon_eyecolor", "prefabs/Makeup_Item_EyeColor", change, TallenorMakeupPaintLayer.Eye),
                CreateCategory(TallenorMakeupCategory.Eyelash, "Sprite/Category/ico_eyelash_normal", "Sprite/Category/ico_eyelash_focus", "prefabs/Makeup_Item_EyeLash",
                    CreatePaintData_PaintTexture("Eyelash", GetPaintSize(TallenorMakeupCategory.Eyelash)), TallenorMakeupPaintLayer.EyeLash),
                CreateCategory(TallenorMakeupCategory.Eyeline, "Sprite/Category/ico_eyeliner_normal", "Sprite/Category/ico_eyeliner_focus", "prefabs/Makeup_Item_EyeLine",
                    CreatePaintData_PaintTexture("Eyeline", GetPaintSize(TallenorMakeupCategory.Eyeline), 1), TallenorMakeupPaintLayer.Head_Layer2),
                CreateCategory(TallenorMakeupCategory.Eyeshadow, "Sprite/Category/ico_eyeshadow_normal", "Sprite/Category/ico_eyeshadow_focus", "prefabs/Makeup_Item_EyeShadow",
                    CreatePaintData_PaintTexture("Eyeshadow", GetPaintSize(TallenorMakeupCategory.Eyeshadow)), TallenorMakeupPaintLayer.Head_Layer2),
            };
        }

        /// <summary>
        /// Copies each argument into a new record without checks, so a null paint data or path is
        /// stored as given.
        /// </summary>
        private static TallenorMakeupCategoryData CreateCategory(TallenorMakeupCategory category, string iconNormal, string iconSelected, string itemPrefab,
            TallenorMakeupCategoryPaintData paintData, TallenorMakeupPaintLayer layer)
        {
            TallenorMakeupCategoryData data = new TallenorMakeupCategoryData();
            data.Category = category;
            data.m_IconNormalPath = iconNormal;
            data.m_IconSelectedPath = iconSelected;
            data.m_ItemPrefabsPath = itemPrefab;
            data.PaintData = paintData;
            data.PaintLayer = layer;
            return data;
        }
    }
}
