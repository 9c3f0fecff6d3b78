/*
 * Data model for the dress-up asset config: categories of dress items plus per-role settings, read
 * lazily from a JSON resource by TallenorAssetControl. After loading, Link builds lookups from
 * item id to item, both per category and across all categories, and gives each item a back
 * reference to its category. These lookups and ParentHolder are valid only after Link has run.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace ZenmeNia
{
    public enum TallenorDressCoverLayer
    {
        Head_Hair,
        Head_Hat,
        Head_Glasses,
        Ear,
        Neck,
        Body_Top,
        Body_Bottom,
        Feet,
    }

    public class TallenorDressItemHolder
    {
        public string id;
        public string icon;
        public List<string> models = new List<string>();
        public List<TallenorDressCoverLayer> coverLayers = new List<TallenorDressCoverLayer>();

        /// <summary>
        /// This is set by Link, not by JSON, and stays null for an item that was never linked.
        /// </summary>
        private TallenorDressCategoryHolder m_ParentHolder;

        [JsonIgnore]
        public TallenorDressCategoryHolder ParentHolder
        {
            get { return m_ParentHolder; }
        }

        public void LinkParent(TallenorDressCategoryHolder parent)
        {
            m_ParentHolder = parent;
        }

        /// <summary>
        /// A missing image or icon path leaves everything as it is, including the image's current
        /// sprite.
        /// </summary>
        public void LoadIconImage(Image image, bool setNativeSize)
        {
            if (image == null || string.IsNullOrEmpty(icon))
            {
                return;
            }
            image.sprite = Resources.Load<Sprite>(icon);
            if (setNativeSize)
            {
                image.SetNativeSize();
            }
        }
    }

    public class TallenorDressCategoryHolder
    {
        public string id;
        public List<TallenorDressItemHolder> itemHolders = new List<TallenorDressItemHolder>();

        /// <summary>
        /// This is filled only by Link and is marked JsonIgnore, so it is not read from the config.
        /// </summary>
        private Dictionary<string, TallenorDressItemHolder> m_ItemHolderDic = new Dictionary<string, TallenorDressItemHolder>();

        [JsonIgnore]
        public Dictionary<string, TallenorDressItemHolder> ItemHolderDic
        {
            get { return m_ItemHolderDic; }
        }
    }

    public class TallenorRoleDressItemHolder
    {
        public string id;
        public int price;
        public int order;
        public TallenorLockType lockType;

        [JsonIgnore]
        public TallenorDressItemHolder LinkedDressItemHolder { get; set; }
    }

    public class TallenorRoleSceneConfig
    {
        public string id;
        /// <summary>
        /// Maps a category id to the role's dress entries for that scene.
        /// </summary>
        public Dictionary<string, List<TallenorRoleDressItemHolder>> categories = new Dictionary<string, List<TallenorRoleDressItemHolder>>();
    }

    public class TallenorRoleConfig
    {
        public string id;
        public string prefab;
        /// <summary>
        /// These are the default child names used when the config leaves these fields out.
        /// </summary>
        public string model = "model";
        public string shadow = "shadow";
        public Dictionary<string, string> renderers = new Dictionary<string, string>();
        public Dictionary<string, string> bones = new Dictionary<string, string>();
        public List<string> defaultDress = new List<string>();
        public List<List<string>> suits = new List<List<string>>();
        public List<TallenorRoleSceneConfig> scenes = new List<TallenorRoleSceneConfig>();
    }

    public class TallenorAssetConfigHolder
    {
        public List<TallenorDressCategoryHolder> categories = new List<TallenorDressCategoryHolder>();
        public List<TallenorRoleConfig> roles = new List<TallenorRoleConfig>();

        private Dictionary<string, TallenorDressItemHolder> m_ItemHolderDic = new Dictionary<string, TallenorDressItemHolder>();

        [JsonIgnore]
        public Dictionary<string, TallenorDressItemHolder> ItemHolderDic
        {
            get { return m_ItemHolderDic; }
        }

        /// <summary>
        /// Both levels of lookup are cleared and rebuilt, so calling Link again after editing the
        /// lists gives fresh results. A repeated id overwrites the earlier entry, so for an id used
        /// in two categories the global lookup returns the item from the later category.
        /// </summary>
        public void Link()
        {
            m_ItemHolderDic.Clear();
            foreach (TallenorDressCategoryHolder category in categories)
            {
                category.ItemHolderDic.Clear();
                foreach (TallenorDressItemHolder item in category.itemHolders)
                {
                    item.LinkParent(category);
                    category.ItemHolderDic[item.id] = item;
                    m_ItemHolderDic[item.id] = item;
                }
            }
        }

        public TallenorDressItemHolder GetItemHolder(string id)
        {
            TallenorDressItemHolder holder;
            // The null id is checked first because Dictionary lookups throw on a null key.
            if (id != null && m_ItemHolderDic.TryGetValue(id, out holder))
            {
                return holder;
            }
            return null;
        }

        /// <summary>
        /// The result keeps the order of the ids, drops ids with no item and keeps repeats; a null
        /// list gives an empty list rather than null.
        /// </summary>
        public List<TallenorDressItemHolder> GetItemHolders(List<string> ids)
        {
            List<TallenorDressItemHolder> result = new List<TallenorDressItemHolder>();
            if (ids == null)
            {
                return result;
            }
            foreach (string id in ids)
            {
                TallenorDressItemHolder holder = GetItemHolder(id);
                if (holder != null)
                {
                    result.Add(holder);
                }
            }
            return result;
        }

        public TallenorDressCategoryHolder GetCategoryHolder(string categoryId)
        {
            // A linear search that returns the first match, or null when none matches.
            return categories.Find(c => c.id == categoryId);
        }

        public TallenorRoleConfig GetRoleConfig(string roleConfigId)
        {
            return roles.Find(r => r.id == roleConfigId);
        }
    }

    public class TallenorAssetControl
    {
        public const string ConfigPath = "config/tallenor_asset_config";

        private TallenorAssetConfigHolder m_ConfigHolder;

        public TallenorAssetConfigHolder ConfigHolder
        {
            get
            {
                if (m_ConfigHolder == null)
                {
                    // The config is loaded once, on first access. A failed load falls back to an
                    // empty holder, so callers always get a non-null object, and Link runs before
                    // the holder is returned.
                    m_ConfigHolder = TallenorData.LoadFromJsonResource<TallenorAssetConfigHolder>(ConfigPath) ?? new TallenorAssetConfigHolder();
                    m_ConfigHolder.Link();
                }
                return m_ConfigHolder;
            }
        }
    }
}
