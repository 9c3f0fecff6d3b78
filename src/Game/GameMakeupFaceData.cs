/*
 * Supplies the face-makeup configuration as hard-coded tables that are built lazily and then
 * cached. There are two tables: a list of category descriptors (icons, item prefab, paint
 * settings, target paint layer) and, per category, a list of items with their sprite and texture
 * resource paths. GetCategoryList and GetCategoryData build the category list on their first call,
 * and GetItemList builds the item dictionary on its first call. Each builder runs only while its
 * field is still null, so it runs once per instance. Category descriptors take their brush and
 * mask settings from CreatePaintData_PaintTexture, with brush sizes from GetPaintSize. The static
 * GetGridInfo gives the item grid layout for each category.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    public class GameMakeupFaceData:ITallenorMakeupData
    {
        /// <summary>
        /// Null until GetCategoryList or GetCategoryData first runs. After that it holds seven
        /// descriptors in display order. It is handed out by reference, so any change a caller
        /// makes is seen by every later caller.
        /// </summary>
        private List<TallenorMakeupCategoryData> m_CategoryList;
        /// <summary>
        /// Null until GetItemList first runs. After that it maps nine categories to ten items each.
        /// The lists are returned by reference and are not copied.
        /// </summary>
        private Dictionary<TallenorMakeupCategory,List<TallenorMakeupItemData>> m_ItemDatas;

        public GameMakeupFaceData()
        {
        }

        /// <summary>
        /// 获取类别列表
        /// </summary>
        /// <returns></returns>
        public virtual List<TallenorMakeupCategoryData> GetCategoryList()
        {
            if (m_CategoryList == null)
            {
                InitCategoryData();
            }
            // The same list instance is returned on every call, not a new list.
            return m_CategoryList;
        }

        /// <summary>
        /// 获取对应类别的数据
        /// </summary>
        /// <param name="pCategory"></param>
        /// <returns></returns>
        public virtual TallenorMakeupCategoryData GetCategoryData(TallenorMakeupCategory pCategory)
        {
            // Builds the category list on first use if GetCategoryList has not run yet.
            if (m_CategoryList == null)
            {
                InitCategoryData();
            }
            // Linear search that returns the first descriptor whose Category matches. A category
            // that InitCategoryData did not append falls through to null.
            foreach (var cData in m_CategoryList)
            {
                if (cData.Category == pCategory)
                {
                    return cData;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the two category getters this one is not virtual. It shares no state with them,
        /// so item data can load without category data and the reverse.
        /// </summary>
        public List<TallenorMakeupItemData> GetItemList(TallenorMakeupCategory pCategory)
        {
            if (m_ItemDatas == null)
            {
                InitItemData();
            }
            // Returns null, not an empty list, for a category with no entry. Callers must check
            // for null before iterating.
            if (m_ItemDatas.ContainsKey(pCategory))
            {
                return m_ItemDatas[pCategory];
            }
            return null;
        }

        /// <summary>
        /// Maps the paint layers to texture property names: Head_Layer1 gives "_LayerTex1",
        /// Head_Layer2 gives "_LayerTex2", Head_Layer3 gives "_LayerTex3". Every other layer,
        /// including Head, EyeLash, EyeBrow and Eye, yields an empty string.
        /// </summary>
        public string GetMaterialProperty(TallenorMakeupPaintLayer layer)
        {
            switch (layer)
            {
                case TallenorMakeupPaintLayer.Head_Layer1:
                    return "_LayerTex1";
                case TallenorMakeupPaintLayer.Head_Layer2:
                    return "_LayerTex2";
                case TallenorMakeupPaintLayer.Head_Layer3:
                    return "_LayerTex3";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds one descriptor per category and appends seven of them to m_CategoryList. Each
        /// descriptor combines icon paths, an item prefab path, paint data and a target paint
        /// layer.
        /// </summary>
        private void InitCategoryData()
        {
            // The list is reused if it already exists, so a second call would append duplicate
            // descriptors. The null guards in the public getters keep this from running twice.
            if((m_CategoryList == null))
            {
                m_CategoryList = new List<TallenorMakeupCategoryData>();
            }
            // A single instance is assigned below to both the Eyebrow and Eyecolor descriptors, so
            // a change made through one descriptor's PaintData also shows on the other.
            TallenorMakeupCategoryPaintData_ChangeTexture change = new TallenorMakeupCategoryPaintData_ChangeTexture();
            #region cheek

            TallenorMakeupCategoryData data = new TallenorMakeupCategoryData();
            data.Category = TallenorMakeupCategory.Cheek;
            data.m_IconNormalPath = "Sprite/Category/ico_cheek_normal";
            data.m_IconSelectedPath = "Sprite/Category/ico_cheek_focus";
            data.m_ItemPrefabsPath = "prefabs/Makeup_Item_Cheek";
            // Cheek gets mask path "mask/cheek_mask", a 32x32 brush and layer id 0. It paints on
            // the Head layer, for which GetMaterialProperty returns an empty string.
            data.PaintData = CreatePaintData_PaintTexture("cheek", GetPaintSize(TallenorMakeupCategory.Cheek));
            data.PaintLayer = TallenorMakeupPaintLayer.Head;
           
            #endregion

            #region Lipgloss
            TallenorMakeupCategoryData data_Lipgloss = new TallenorMakeupCategoryData();
            data_Lipgloss.Category = TallenorMakeupCategory.Lipgloss;
            data_Lipgloss.m_IconNormalPath = "Sprite/Category/ico_lipgloss_normal";
            data_Lipgloss.m_IconSelectedPath = "Sprite/Category/ico_lipgloss_focus";
            data_Lipgloss.m_ItemPrefabsPath = "prefabs/Makeup_Item_Lipgloss";
            // Lipgloss gets mask path "mask/lipgloss_mask" and a 32x32 brush. It shares
            // Head_Layer1 with Lipstick and Painting.
            data_Lipgloss.PaintData = CreatePaintData_PaintTexture("lipgloss", GetPaintSize(TallenorMakeupCategory.Lipgloss));
            data_Lipgloss.PaintLayer = TallenorMakeupPaintLayer.Head_Layer1;
            
            #endregion

            #region Lipstick
            TallenorMakeupCategoryData data_Lipstick = new TallenorMakeupCategoryData();
            data_Lipstick.Category = TallenorMakeupCategory.Lipstick;
            data_Lipstick.m_IconNormalPath = "Sprite/Category/ico_lipstick_normal";
            data_Lipstick.m_IconSelectedPath = "Sprite/Category/ico_lipstick_focus";
            data_Lipstick.m_ItemPrefabsPath = "prefabs/Makeup_Item_Lipstick";
            // The mask tag here is also "lipgloss", so Lipstick's mask path is the same
            // "mask/lipgloss_mask" as Lipgloss.
            data_Lipstick.PaintData = CreatePaintData_PaintTexture("lipgloss", GetPaintSize(TallenorMakeupCategory.Lipstick));
            data_Lipstick.PaintLayer = TallenorMakeupPaintLayer.Head_Layer1;
            
            #endregion

            #region Painting
            TallenorMakeupCategoryData data_Painting = new TallenorMakeupCategoryData();
            data_Painting.Category = TallenorMakeupCategory.Painting;
            data_Painting.m_IconNormalPath = "Sprite/Category/ico_painting_normal";
            data_Painting.m_IconSelectedPath = "Sprite/Category/ico_painting_focus";
            data_Painting.m_ItemPrefabsPath = "prefabs/Makeup_Item_Painting";
            // An empty mask tag makes CreatePaintData_PaintTexture set an empty mask path. The
            // trailing 1 sets paintLayerId to 1 instead of the default 0.
            data_Painting.PaintData = CreatePaintData_PaintTexture(string.Empty, GetPaintSize(TallenorMakeupCategory.Painting), 1);
            data_Painting.PaintLayer = TallenorMakeupPaintLayer.Head_Layer1;
            
            #endregion

            #region Eyeshadow

            TallenorMakeupCategoryData data_Eyeshadow = new TallenorMakeupCategoryData();
            data_Eyeshadow.Category = TallenorMakeupCategory.Eyeshadow;
            data_Eyeshadow.m_IconNormalPath = "Sprite/Category/ico_eyeshadow_normal";
            data_Eyeshadow.m_IconSelectedPath = "Sprite/Category/ico_eyeshadow_focus";
            data_Eyeshadow.m_ItemPrefabsPath = "prefabs/Makeup_Item_EyeShadow";
            // GetPaintSize returns 60x60 for Eyeshadow. The mask tag keeps its capital letter,
            // giving "mask/Eyeshadow_mask".
            data_Eyeshadow.PaintData = CreatePaintData_PaintTexture("Eyeshadow", GetPaintSize(data_Eyeshadow.Category));
            data_Eyeshadow.PaintLayer = TallenorMakeupPaintLayer.Head_Layer2;
            
            #endregion

            #region Eyeline

            TallenorMakeupCategoryData data_Eyeline = new TallenorMakeupCategoryData();
            data_Eyeline.Category = TallenorMakeupCategory.Eyeline;
            data_Eyeline.m_IconNormalPath = "Sprite/Category/ico_eyeliner_normal";
            data_Eyeline.m_IconSelectedPath = "Sprite/Category/ico_eyeliner_focus";
            data_Eyeline.m_ItemPrefabsPath = "prefabs/Makeup_Item_EyeLine";
            // Eyeline uses paintLayerId 1 and the default 32x32 brush, and draws on Head_Layer2
            // alongside Eyeshadow.
            data_Eyeline.PaintData = CreatePaintData_PaintTexture("Eyeline", GetPaintSize(data_Eyeline.Category),1);
            data_Eyeline.PaintLayer = TallenorMakeupPaintLayer.Head_Layer2;
            
            #endregion

            #region Eyelash

            TallenorMakeupCategoryData data_Eyelash = new TallenorMakeupCategoryData();
            data_Eyelash.Category = TallenorMakeupCategory.Eyelash;
            data_Eyelash.m_IconNormalPath = "Sprite/Category/ico_eyelash_normal";
            data_Eyelash.m_IconSelectedPath = "Sprite/Category/ico_eyelash_focus";
            data_Eyelash.m_ItemPrefabsPath = "prefabs/Makeup_Item_EyeLash";
            // Eyelash shares the 60x60 brush with Eyeshadow but targets its own EyeLash paint
            // layer.
            data_Eyelash.PaintData = CreatePaintData_PaintTexture("Eyelash", GetPaintSize(data_Eyelash.Category));
            data_Eyelash.PaintLayer = TallenorMakeupPaintLayer.EyeLash;
            
            #endregion

            #region Eyebrow

            TallenorMakeupCategoryData data_Eyebrow = new TallenorMakeupCategoryData();
            data_Eyebrow.Category = TallenorMakeupCategory.Eyebrow;
            // Normal and selected icons point at the same sprite, so the selected state has no
            // separate icon.
            data_Eyebrow.m_IconNormalPath = "Sprite/CategoryOld/makeup_icon_eyebrow";
            data_Eyebrow.m_IconSelectedPath = "Sprite/CategoryOld/makeup_icon_eyebrow";
            data_Eyebrow.m_ItemPrefabsPath = "prefabs/Makeup_Item_Eyebrow";
            data_Eyebrow.PaintData = change;
            data_Eyebrow.PaintLayer = TallenorMakeupPaintLayer.EyeBrow;
            
            #endregion

            #region Eyecolor

            TallenorMakeupCategoryData data_Eyecolor = new TallenorMakeupCategoryData();
            data_Eyecolor.Category = TallenorMakeupCategory.Eyecolor;
            data_Eyecolor.m_IconNormalPath = "Sprite/CategoryOld/makeup_icon_eyecolor";
            data_Eyecolor.m_IconSelectedPath = "Sprite/CategoryOld/makeup_icon_eyecolor";
            data_Eyecolor.m_ItemPrefabsPath = "prefabs/Makeup_Item_EyeColor";
            data_Eyecolor.PaintData = change;
            data_Eyecolor.PaintLayer = TallenorMakeupPaintLayer.Eye;
            
            #endregion

            // The order of these Add calls, not the order of construction above, sets the list
            // order: Eyeshadow, Eyeline, Eyelash, Cheek, Lipgloss, Lipstick, Painting.
            m_CategoryList.Add(data_Eyeshadow);
            m_CategoryList.Add(data_Eyeline);
            m_CategoryList.Add(data_Eyelash);
            m_CategoryList.Add(data);
            m_CategoryList.Add(data_Lipgloss);
            m_CategoryList.Add(data_Lipstick);
            m_CategoryList.Add(data_Painting);

            
        }

        /// <summary>
        /// Every category gets ten items with m_Index 0 to 9. Resource file numbers run from 1 to
        /// 10 and are zero-padded to three digits.
        /// </summary>
        private void InitItemData()
        {
            // Reuses an existing dictionary. Since Dictionary.Add throws on a key that is already
            // present, a second run on the same dictionary would fail at the first category.
            if (m_ItemDatas == null)
            {
                m_ItemDatas = new Dictionary<TallenorMakeupCategory, List<TallenorMakeupItemData>>();
            }

            #region Cheek

            List<TallenorMakeupItemData> cheekData = new List<TallenorMakeupItemData>();
            TallenorMakeupItemData data = new TallenorMakeupItemData();
            for (int i = 0; i < 10; i++)
            {
                data = new TallenorMakeupItemData();
                data.m_Index = i;
                data.Category = TallenorMakeupCategory.Cheek;
                // i + 1 with the D3 format pads to three digits: i = 0 gives
                // "Sprite/cheek/makeup_cheek_001" and i = 9 gives "Sprite/cheek/makeup_cheek_010".
                string path1 = string.Format("Sprite/cheek/makeup_cheek_{0:D3}", i + 1);
                string path2 = string.Format("Sprite/cheek/makeup_cheek_shua_{0:D3}", i + 1);
                // Cheek items carry two icon paths, the numbered sprite first and the numbered
                // "shua" sprite second.
                data.m_IconPaths = new string[] { path1, path2 };
                data.m_TexturePath = string.Format("texture/cheek/cheek_{0:D3}", i + 1);
                cheekData.Add(data);
            }
            // Dictionary.Add throws ArgumentException if the key exists, so each category may be
            // added only once.
            m_ItemDatas.Add(TallenorMakeupCategory.Cheek, cheekData);
            #endregion

            #region Lipgloss
            List<TallenorMakeupItemData> lipglossData = new List<TallenorMakeupItemData>();
            for (int i = 0; i < 10; i++)
            {
                data = new TallenorMakeupItemData();
                data.m_Index = i;
                data.Category = TallenorMakeupCategory.Lipgloss;
                string path1 = string.Format("Sprite/lip_gloss/makeup_lipgloss_{0:D3}", i + 1);
                string path2 = string.Format("Sprite/lip_gloss/makeup_lipgloss_shua_{0:D3}", i + 1);
                // Lipgloss follows the same two-icon pattern as Cheek, with textures under
                // "texture/lipgloss".
                data.m_IconPaths = new string[] { path1, path2 };
                data.m_TexturePath = string.Format("texture/lipgloss/lipgloss_{0:D3}", i + 1);
                lipglossData.Add(data);
            }
            m_ItemDatas.Add(TallenorMakeupCategory.Lipgloss, lipglossData);
            #endregion

            #region Lipstick

            List<TallenorMakeupItemData> lipsticktData = new List<TallenorMakeupItemData>();
            for (int i = 0; i < 10; i++)
            {
                data = new TallenorMakeupItemData();
                data.m_Index = i;
                data.Category = TallenorMakeupCategory.Lipstick;
                string path1 = string.Format("Sprite/lipstick/makeup_lipstick_{0:D3}", i + 1);
                // Lipstick items carry only one icon path, so m_IconPaths has length 1 here
                // instead of 2.
                data.m_IconPaths = new string[] { path1 };
                data.m_TexturePath = string.Format("texture/lipstick/lipstick_{0:D3}", i + 1);
                lipsticktData.Add(data);
            }
            m_ItemDatas.Add(TallenorMakeupCategory.Lipstick, lipsticktData);

            #endregion

            #region painting

            List<TallenorMakeupItemData> paintingData = new List<TallenorMakeupItemData>();
            for (int i = 0; i < 10; i++)
            {
                data = new TallenorMakeupItemData();
                data.m_Index = i;
                data.Category = TallenorMakeupCategory.Painting;
                string path1 = string.Format("Sprite/painting/makeup_painting_{0:D3}", i + 1);
                // The second icon path has no number, so all ten painting items share the same
                // brush sprite.
                string path2 = string.Format("Sprite/painting/makeup_painting_brush");
                data.m_IconPaths = new string[] { path1, path2 };
                data.m_TexturePath = string.Format("texture/painting/painting_{0:D3}", i + 1);
                paintingData.Add(data);
            }
            m_ItemDatas.Add(TallenorMakeupCategory.Painting, paintingData);

            #endregion

            #region Eyebrow
            List<TallenorMakeupItemData> eyebrowData = new List<TallenorMakeupItemData>();
            // The count lives in a local constant here. It still produces ten items, like the
            // literal 10 in the loops above.
            const int eyebrow_num = 10;
            for (int i = 0; i < eyebrow_num; i++)
            {
                data = new TallenorMakeupItemData();
                data.m_Index = i;
                data.Category = TallenorMakeupCategory.Eyebrow;
                // Eyebrow icons use the "facemorph_eyebrow" prefix, while their textures are under
                // "texture/eyebrow".
                string path = string.Format("Sprite/eyebrow/facemorph_eyebrow_{0:D3}", (i + 1));
                data.m_IconPaths = new string[] { path };
                // "d3" and "D3" format integers identically, so this gives "eyebrow_001" through
                // "eyebrow_010".
                string texturePath = string.Format("texture/eyebrow/eyebrow_{0:d3}", i + 1);
                data.m_TexturePath = texturePath;
                eyebrowData.Add(data);
            }
            m_ItemDatas.Add(TallenorMakeupCategory.Eyebrow, eyebrowData);
            #endregion

            #region Eyecolor
            List<TallenorMakeupItemData> eyecolorData = new List<TallenorMakeupItemData>();
            const int eyecolor_num = 10;
            for(int i=0; i<eyecolor_num; i++)
            {
                data = new TallenorMakeupItemData();
                data.m_Index = i;
                data.Category = TallenorMakeupCategory.Eyecolor;
                string path = string.Format("Sprite/eyecolor/facemorph_eyecolor_{0:d3}", i + 1);
                // Eyecolor items carry a single icon path.
                data.m_IconPaths = new string[] { path };
                string texturePath = string.Format("texture/eyecolor/eyecolor_{0:d3}", i + 1);
                data.m_TexturePath = texturePath;
                eyecolorData.Add(data);
            }
            m_ItemDatas.Add(TallenorMakeupCategory.Eyecolor, eyecolorData);
            #endregion

            #region Eyelash


            List<TallenorMakeupItemData> eyelashData = new List<TallenorMakeupItemData>();
            const int eyelash_num = 10;
            for(int i=0; i<eyelash_num; i++)
            {
                data = new TallenorMakeupItemData();
                data.m_Index = i;
                data.Category = TallenorMakeupCategory.Eyelash;
                string path = string.Format("Sprite/eyelash/eyelash_{0:d3}", (i + 1));
                string path2 = string.Format("Sprite/eyelash/eyelash_brush_{0:d3}", (i + 1));
                // Eyelash items carry two icon paths, the numbered sprite and the numbered brush
                // sprite.
                data.m_IconPaths = new string[] { path, path2 };
                string texturePath = string.Format("texture/eyelash/eyelash_{0:d3}", i + 1);
                data.m_TexturePath = texturePath;
                eyelashData.Add(data);
            }
            m_ItemDatas.Add(TallenorMakeupCategory.Eyelash, eyelashData);

            #endregion

            #region Eyeline

            List<TallenorMakeupItemData> eyelineData = new List<TallenorMakeupItemData>();
            const int eyeline_num = 10;
            for(int i=0; i<eyeline_num; i++)
            {
                data = new TallenorMakeupItemData();
                data.m_Index = i;
                data.Category = TallenorMakeupCategory.Eyeline;
                // The sprite folder is "eyeliner" while the texture folder below is "eyeline".
                // Both must match the resource layout.
                string path = string.Format("Sprite/eyeliner/makeup_eyeline_{0:d3}", (i + 1));
                data.m_IconPaths = new string[] { path };
                string texturePath = string.Format("texture/eyeline/eyeline_{0:d3}", (i + 1));
                data.m_TexturePath = texturePath;
                eyelineData.Add(data);
            }
            m_ItemDatas.Add(TallenorMakeupCategory.Eyeline, eyelineData);
            #endregion

            #region Eyeshadow

            List<TallenorMakeupItemData> eyeshadowData = new List<TallenorMakeupItemData>();
            const int eyeshadow_num = 10;
            for (int i = 0; i < eyeshadow_num; i++)
            {
                data = new TallenorMakeupItemData();
                data.m_Index = i;
                data.Category = TallenorMakeupCategory.Eyeshadow;
                string path = string.Format("Sprite/eyeshadow/makeup_eyeshadow_{0:d3}",  (i + 1));
                string path2 = string.Format("Sprite/eyeshadow/makeup_eyeshadow_shua_{0:d3}", (i + 1));
                // Eyeshadow items carry two icon paths, the numbered sprite and the numbered
                // "shua" sprite.
                data.m_IconPaths = new string[] { path, path2 };
                string texturePath = string.Format("texture/eyeshadow/eyeshadow_{0:d3}", (i + 1));
                data.m_TexturePath = texturePath;
                eyeshadowData.Add(data);
            }
            // Orders the list ascending by m_Index before it is stored.
            eyeshadowData.Sort((x, y) => x.m_Index.CompareTo(y.m_Index));
            m_ItemDatas.Add(TallenorMakeupCategory.Eyeshadow, eyeshadowData);
            #endregion
        }

      

        #region create data
        /// <summary>
        /// Builds paint settings with a fixed brush path "brush/brush". The optional arguments
        /// default to layer id 0, no color blending and facing the camera while painting.
        /// </summary>
        protected TallenorMakeupCategoryPaintData_PaintTexture CreatePaintData_PaintTexture(string maskTag, Vector2 brushSize, int paintLayerId = 0, bool blendColor = false, bool faceToCamera = true)
        {
            TallenorMakeupCategoryPaintData_PaintTexture paintTexture = new TallenorMakeupCategoryPaintData_PaintTexture();
            paintTexture.paintBrushPath = "brush/brush";
            // An empty or null tag gives no mask. Any other tag is wrapped as "mask/<tag>_mask",
            // so "cheek" becomes "mask/cheek_mask".
            if(string.IsNullOrEmpty(maskTag))
            {
                paintTexture.paintMaskPath = string.Empty;
            }
            else
            {
                paintTexture.paintMaskPath = "mask/" + maskTag + "_mask";
            }
            paintTexture.paintLayerId = paintLayerId;
            paintTexture.BrushSize = brushSize;
            paintTexture.paintBlendColor = blendColor;
            paintTexture.faceToCameraWhenPaint = faceToCamera;
            return paintTexture;
        }

        /// <summary>
        /// Virtual, so a subclass can change brush sizes per category without rewriting
        /// InitCategoryData.
        /// </summary>
        protected virtual Vector2 GetPaintSize(TallenorMakeupCategory category)
        {
            switch (category)
            {
                // Eyelash and Eyeshadow get a 60x60 brush.
                case TallenorMakeupCategory.Eyelash:
                case TallenorMakeupCategory.Eyeshadow:
                    return new Vector2(60f, 60f);
                // Lipgloss and Lipstick return the same 32x32 as the default branch, so every
                // other category also gets 32x32.
                case TallenorMakeupCategory.Lipgloss:
                case TallenorMakeupCategory.Lipstick:
                    return new Vector2(32f, 32f);
                default:
                    return new Vector2(32f, 32f);
            }
        }
        #endregion


        /// <summary>
        /// Static and independent of the cached data. It returns a new layout object on each call.
        /// </summary>
        public static GridInfo GetGridInfo(TallenorMakeupCategory category)
        {
            GridInfo info;
            info = new GridInfo();
            switch (category)
            {
                case TallenorMakeupCategory.Eyeline:
                    {
                        // RectOffset takes left, right, top, bottom, so every case pads 25 at the
                        // top and bottom and nothing at the sides. All cells are 168 wide.
                        info.padding = new RectOffset(0, 0, 25, 25);
                        info.cellSize = new Vector2(168, 115);
                        info.spacing = new Vector2(0, 12);
                    }
                    break;
                case TallenorMakeupCategory.Lipstick:
                    {
                        info.padding = new RectOffset(0, 0, 25, 25);
                        info.cellSize = new Vector2(168, 135);
                        // The negative vertical spacing makes the 135-high Lipstick cells overlap
                        // by 10.
                        info.spacing = new Vector2(0, -10);
                    }
                    break;
                case TallenorMakeupCategory.Lipgloss:
                    {
                        info.padding = new RectOffset(0, 0, 25, 25);
                        info.cellSize = new Vector2(168, 118);
                        info.spacing = new Vector2(0, 10);
                    }
                    break;
                case TallenorMakeupCategory.Painting:
                case TallenorMakeupCategory.Cheek:
                    {
                        info.padding = new RectOffset(0, 0, 25, 25);
                        info.cellSize = new Vector2(168, 160);
                        info.spacing = new Vector2(0, 0);
                    }
                    break;
                // Eyelash and any category without its own case get the same 168x160 cells and
                // zero spacing as Cheek and Painting.
                case TallenorMakeupCategory.Eyelash:
                default:
                    {
                        info.padding = new RectOffset(0, 0, 25, 25);
                        info.cellSize = new Vector2(168, 160);
                        info.spacing = new Vector2(0, 0);
                    }
                    break;
            }
            return info;
        }
    }
}
