/*
 * Builds fixed dressup configuration: animation descriptors, six clothing categories with their
 * sprite paths, item prefab and grid layout, and a scene-to-id map. The constructor fills
 * everything once, and GetCategoryData and GetSceneID then only read it, returning null for
 * unknown keys. Categories hold references to the shared animation fields rather than copies of
 * them.
 */
using System.Collections.Generic;
using ZenmeNia;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 动画数据定义
    /// </summary>
    public class TallenorDressupData
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these objects already exist when
        /// InitDressupData assigns them to categories. Dress, bottom, top and diy share
        /// CA_Dressup_dress, so a change to it affects all four.
        /// </summary>
        public CCAnimationData CA_Dressup_Standby = new CCAnimationData("standby", string.Empty);
		public CCAnimationData CA_Dressup_Standby2 = new CCAnimationData("standby02", string.Empty, WrapMode.Once);
        public CCAnimationData CA_Dressup_dress = new CCAnimationData ("dress_jacket", GameAudioData.player_dress_clothes);
        public CCAnimationData CA_Dressup_shoes = new CCAnimationData ("dress_shoes", GameAudioData.player_dress_shoes);
		public CCAnimationData CA_Dressup_hair = new CCAnimationData ("dress_hair");

        private List<TallenorDressupCategoryData> m_CategoryList;
        /// <summary>
        /// Static, so one flag is shared by every instance.
        /// </summary>
        public static bool isInGuide = false;
        /// <summary>
        /// Only DressupDesigner is mapped, to "common".
        /// </summary>
        private Dictionary<TallenorSceneID,string> m_SceneIDs;
        public TallenorDressupData()
        {
            InitDressupData();
        }

        private void InitDressupData()
        {
            m_SceneIDs = new Dictionary<TallenorSceneID,string>();
            m_SceneIDs.Add (TallenorSceneID.DressupDesigner,"common");

            // List order is the search order of GetCategoryData: dress, bottom, shoes, top,
            // accessories, diy. If two entries shared a CategoryID, the first would win.
            m_CategoryList = new List<TallenorDressupCategoryData>();

            TallenorDressupCategoryData dress = new TallenorDressupCategoryData();
            dress.CategoryID = "dress";
            dress.m_IconNormalPath = "Sprite/Category/btn_dresses_normal";
            dress.m_IconSelectedPath = "Sprite/Category/btn_dresses_focus";
            // The background names and item prefab path are identical for every category; only the
            // icons, grid and animation differ.
            dress.m_BGNormalPath = "btn_sidebar_normal";
            dress.m_BGSelectPath = "btn_sidebar_focus";
            dress.m_ItemPrefabsPath = "prefabs/Dressup_Item";
            // GetGridInfo is virtual and is called here from the constructor, so a subclass
            // override runs before the subclass constructor body has executed.
            dress.m_ItemGridInfo = GetGridInfo(dress.CategoryID);
            dress.m_Animation = CA_Dressup_dress;
            m_CategoryList.Add(dress);

            TallenorDressupCategoryData bottom = new TallenorDressupCategoryData();
            bottom.CategoryID = "bottom";
            bottom.m_IconNormalPath = "Sprite/Category/ico_bottom_normal";
            bottom.m_IconSelectedPath = "Sprite/Category/ico_bottom_focus";
            bottom.m_BGNormalPath = "btn_sidebar_normal";
            bottom.m_BGSelectPath = "btn_sidebar_focus";
            bottom.m_ItemPrefabsPath = "prefabs/Dressup_Item";
            bottom.m_ItemGridInfo = GetGridInfo(bottom.CategoryID);
            bottom.m_Animation = CA_Dressup_dress;
            m_CategoryList.Add(bottom);

            TallenorDressupCategoryData shoes = new TallenorDressupCategoryData();
            shoes.CategoryID = "shoes";
            shoes.m_IconNormalPath = "Sprite/Category/ico_shoes_normal";
            shoes.m_IconSelectedPath = "Sprite/Category/ico_shoes_focus";
            shoes.m_BGNormalPath = "btn_sidebar_normal";
            shoes.m_BGSelectPath = "btn_sidebar_focus";
            shoes.m_ItemPrefabsPath = "prefabs/Dressup_Item";
            shoes.m_ItemGridInfo = GetGridInfo(shoes.CategoryID);
            shoes.m_Animation = CA_Dressup_shoes;
            m_CategoryList.Add(shoes);

            TallenorDressupCategoryData top = new TallenorDressupCategoryData();
            top.CategoryID = "top";
            top.m_IconNormalPath = "Sprite/Category/ico_top_normal";
            top.m_IconSelectedPath = "Sprite/Category/ico_top_focus";
            top.m_BGNormalPath = "btn_sidebar_normal";
            top.m_BGSelectPath = "btn_sidebar_focus";
            top.m_ItemPrefabsPath = "prefabs/Dressup_Item";
            top.m_ItemGridInfo = GetGridInfo(top.CategoryID);
            top.m_Animation = CA_Dressup_dress;
            m_CategoryList.Add(top);

            TallenorDressupCategoryData accessories = new TallenorDressupCategoryData();
            accessories.CategoryID = "accessories";
            accessories.m_IconNormalPath = "Sprite/Category/btn_accessories_normal";
            accessories.m_IconSelectedPath = "Sprite/Category/btn_accessories_focus";
            accessories.m_BGNormalPath = "btn_sidebar_normal";
            accessories.m_BGSelectPath = "btn_sidebar_focus";
            accessories.m_ItemPrefabsPath = "prefabs/Dressup_Item";
            accessories.m_ItemGridInfo = GetGridInfo(accessories.CategoryID);
            // Accessories play the hair animation rather than the dress one.
            accessories.m_Animation = CA_Dressup_hair;
            m_CategoryList.Add(accessories);

            TallenorDressupCategoryData diy = new TallenorDressupCategoryData();
            diy.CategoryID = "diy";
            diy.m_IconNormalPath = "Sprite/Category/ico_diy_normal";
            diy.m_IconSelectedPath = "Sprite/Category/ico_diy_focus";
            diy.m_BGNormalPath = "btn_sidebar_normal";
            diy.m_BGSelectPath = "btn_sidebar_focus";
            diy.m_ItemPrefabsPath = "prefabs/Dressup_Item";
            diy.m_ItemGridInfo = GetGridInfo(diy.CategoryID);
            diy.m_Animation = CA_Dressup_dress;
            m_CategoryList.Add(diy);
        }
				

        /// <summary>
        /// 直接返回分类的数据
        /// </summary>
        /// <returns>The category data.</returns>
        /// <param name="pCategoryID">P category I.</param>
        public TallenorDressupCategoryData GetCategoryData(string pCategoryID)
        {
            // Linear scan using ordinal, case-sensitive string equality. "dress" finds the first
            // category, while "Dress" or an unknown id returns null.
            foreach(TallenorDressupCategoryData _data in m_CategoryList)
            {
                if(_data.CategoryID == pCategoryID)
                {
                    return _data;
                }
            }
            return null;
        }

		public string GetSceneID(TallenorSceneID pSceneID)
        {
            // Returns "common" for DressupDesigner and null for every other scene.
            if(m_SceneIDs.ContainsKey(pSceneID))
            {
                return m_SceneIDs[pSceneID];
            }
            return null;
        }

		/// <summary>
		/// Gets the grid info.
		/// </summary>
		/// <returns>The grid info.</returns>
		protected virtual GridInfo GetGridInfo(string categoryID)
		{

			// A new GridInfo is built on each call, so categories never share one. Every category
			// gets 20 of top and bottom padding and 140 by 140 cells. Only "dress" uses a vertical
			// spacing of 25; the rest use 15.
			GridInfo info;
			info = new GridInfo();

			switch(categoryID)
			{

			case "dress":
				info.padding = new RectOffset(0, 0, 20, 20);
				info.cellSize = new Vector2(140,140);
				info.spacing = new Vector2(0, 25);
				break;
			
			default:
				info.padding = new RectOffset(0, 0, 20, 20);
				info.cellSize = new Vector2(140,140);
				info.spacing = new Vector2(0, 15);
				break;
			}

			return info;
		}
	}

	/// <summary>
	/// 装扮具体分类
	/// </summary>
	public class TallenorDressupCategoryData
	{
		/// <summary>
		/// Plain data per category. CategoryID is the lookup key, and the path fields hold the
		/// resource names assigned in InitDressupData. m_ItemGridInfo is the item layout, and
		/// m_Animation is one of TallenorDressupData's shared instances.
		/// </summary>
		public string CategoryID;
		public string m_IconNormalPath;
		public string m_IconSelectedPath;
		public string m_BGNormalPath;
		public string m_BGSelectPath;
		public string m_ItemPrefabsPath;
		public GridInfo m_ItemGridInfo;
		public CCAnimationData m_Animation;
	}

    /// <summary>
    /// 场景常量定义
    /// </summary>
    public enum TallenorSceneID
    {
        /// <summary>
        /// Values are explicit only at None (0) and DressupDesigner (5000), and the rest count up
        /// by one. So Intro to PersonalStylist are 1 to 10, and DressupDesigner2 to DressupUrban
        /// are 5001 to 5005.
        /// </summary>
        None = 0,
        Intro,
        Map,
        DIY,
        Makeup,
        MakeupFace,
        MakeupEyes,
        Hairsalon,
        Contest,
        NailSalon,
        PersonalStylist,
        DressupDesigner = 5000,
        DressupDesigner2,
        DressupCasual,
        DressupParty,
        DressupSummer,
        DressupUrban,
    }
}
