/*
 * Manages the clothes a role wears. Each dress id is looked up in the asset config, its model
 * prefabs are instantiated under the role's model, and the objects are kept in a model set that
 * can be shown, hidden or destroyed as one. Adding an item first destroys any worn item it covers.
 * TallenorRoleDressHolder picks a random configured suit. TallenorDressSceneHolder keeps, for each
 * category, only the scene items the asset config knows, and the dress component caches one per
 * scene id. TallenorDressItemLoader builds a standalone object holding an item's models under its
 * own transform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    public class TallenorDressItemModelSet
    {
        private readonly List<GameObject> m_Models;

        public TallenorDressItemModelSet(TallenorDressItemHolder itemHolder, List<GameObject> models)
        {
            ItemHolder = itemHolder;
            m_Models = models;
            ItemRenderers = new List<SkinnedMeshRenderer>();
            foreach (GameObject model in models)
            {
                // Passing true also collects renderers from inactive children, so hidden models
                // still contribute.
                ItemRenderers.AddRange(model.GetComponentsInChildren<SkinnedMeshRenderer>(true));
            }
        }

        public TallenorDressItemHolder ItemHolder { get; private set; }

        public List<SkinnedMeshRenderer> ItemRenderers { get; private set; }

        public string CategoryId
        {
            // Items without a parent holder report an empty category, so they all match a query
            // for "".
            get { return ItemHolder.ParentHolder != null ? ItemHolder.ParentHolder.id : string.Empty; }
        }

        public void SetActive(bool active)
        {
            m_Models.ForEach(model => model.SetActive(active));
        }

        public void Destroy()
        {
            // Unity defers Object.Destroy to the end of the frame; the set keeps its list of
            // references afterwards.
            m_Models.ForEach(model => UnityEngine.Object.Destroy(model));
        }

        /// <summary>
        /// A null or empty modelName loads every path; otherwise only paths ending with it, a
        /// suffix match: "hat" selects both "x/hat" and "x/tophat". Paths that fail to instantiate
        /// are skipped. Every loaded object is renamed to the holder id, so models of one item
        /// share a name.
        /// </summary>
        public static List<GameObject> LoadModels(TallenorDressItemHolder holder, Transform parent, string modelName)
        {
            List<GameObject> models = new List<GameObject>();
            foreach (string path in holder.models)
            {
                if (!string.IsNullOrEmpty(modelName) && !path.EndsWith(modelName))
                {
                    continue;
                }
                SkinnedMeshRenderer renderer = TallenorLoad.Instantiate<SkinnedMeshRenderer>(path, parent);
                if (renderer != null)
                {
                    renderer.gameObject.name = holder.id;
                    models.Add(renderer.gameObject);
                }
            }
            return models;
        }
    }

    public class TallenorRoleDressHolder
    {
        private readonly TallenorRoleConfig m_Config;
        /// <summary>
        /// -1 means no suit has been picked yet, so the first pick is never adjusted.
        /// </summary>
        private int m_LastSuitIndex = -1;

        public TallenorRoleDressHolder(TallenorRoleConfig config)
        {
            m_Config = config;
        }

        public List<string> GetRandomSuitItemIds(bool avoidLastSuit)
        {
            int count = m_Config.suits.Count;
            if (count == 0)
            {
                return new List<string>();
            }
            // The integer Random.Range excludes its upper bound, giving 0..count-1.
            int index = UnityEngine.Random.Range(0, count);
            if (avoidLastSuit && count > 1 && index == m_LastSuitIndex)
            {
                // Steps past a repeat and wraps around. With 3 suits and last index 2, a roll of 2
                // becomes 0; the suit after the last one is therefore twice as likely.
                index = (index + 1) % count;
            }
            m_LastSuitIndex = index;
            // A copy, so callers may change the list without touching the config.
            return new List<string>(m_Config.suits[index]);
        }
    }

    public class TallenorDressSceneHolder
    {
        public TallenorDressSceneHolder(TallenorRoleSceneConfig sceneConfig, TallenorAssetConfigHolder assetConfig)
        {
            // With no scene config the dictionary stays empty rather than null.
            CategoryItemHolderDic = new Dictionary<string, List<TallenorRoleDressItemHolder>>();
            if (sceneConfig == null)
            {
                return;
            }
            foreach (KeyValuePair<string, List<TallenorRoleDressItemHolder>> pair in sceneConfig.categories)
            {
                List<TallenorRoleDressItemHolder> items = new List<TallenorRoleDressItemHolder>();
                foreach (TallenorRoleDressItemHolder item in pair.Value)
                {
                    // Writes the link into the config's own item objects, so every holder built
                    // from the same config sees it.
                    item.LinkedDressItemHolder = assetConfig.GetItemHolder(item.id);
                    // Items unknown to the asset config are dropped; a category whose items are
                    // all dropped is still kept, with an empty list.
                    if (item.LinkedDressItemHolder != null)
                    {
                        items.Add(item);
                    }
                }
                CategoryItemHolderDic[pair.Key] = items;
            }
        }

        public Dictionary<string, List<TallenorRoleDressItemHolder>> CategoryItemHolderDic { get; private set; }
    }

    public class TallenorRoleDress : MonoBehaviour
    {
        /// <summary>
        /// Worn items in the order they were added.
        /// </summary>
        private readonly List<TallenorDressItemModelSet> m_Items = new List<TallenorDressItemModelSet>();
        /// <summary>
        /// Scene holders built on first request and kept for the component's lifetime; a null scene
        /// id is stored under "".
        /// </summary>
        private readonly Dictionary<string, TallenorDressSceneHolder> m_SceneHolders = new Dictionary<string, TallenorDressSceneHolder>();
        private TallenorRoleEntity m_Role;
        private Transform m_Model;
        private TallenorAssetConfigHolder m_AssetConfig;

        public TallenorRoleDressHolder DressHolder { get; private set; }

        /// <summary>
        /// Must run before any other call; TallenorRoleEntity.Init calls it with the role's model
        /// transform.
        /// </summary>
        public void Init(TallenorRoleEntity role, Transform model, TallenorAssetConfigHolder assetConfig)
        {
            m_Role = role;
            m_Model = model;
            m_AssetConfig = assetConfig;
            DressHolder = new TallenorRoleDressHolder(role.Config);
        }

        public void AddDressItem(string dressId, Action<TallenorDressItemModelSet> onLoaded = null)
        {
            // An item already worn is not reloaded, but the callback still receives its existing
            // set.
            TallenorDressItemModelSet existing = GetDressItem(dressId);
            if (existing == null)
            {
                TallenorDressItemHolder holder = m_AssetConfig.GetItemHolder(dressId);
                if (holder == null)
                {
                    Debug.LogWarning("TallenorRoleDress: unknown dress item " + dressId);
                    // An unknown id logs a warning and returns without calling the callback.
                    return;
                }
                // Covered items go before the new models load, so the two never coexist in
                // m_Items.
                RemoveCovered(holder);
                existing = new TallenorDressItemModelSet(holder, TallenorDressItemModelSet.LoadModels(holder, m_Model, null));
                m_Items.Add(existing);
            }
            if (onLoaded != null)
            {
                onLoaded(existing);
            }
        }

        public void AddDressItem(List<string> dressIds, Action<TallenorDressItemModelSet> onLoaded = null)
        {
            if (dressIds == null)
            {
                return;
            }
            // Walks a copy, so the caller's list may change inside the callback.
            foreach (string id in new List<string>(dressIds))
            {
                AddDressItem(id, onLoaded);
            }
        }

        public void RemoveDressItem(string dressId, Action onRemoved = null)
        {
            TallenorDressItemModelSet item = GetDressItem(dressId);
            if (item != null)
            {
                m_Items.Remove(item);
                item.Destroy();
            }
            if (onRemoved != null)
            {
                // Runs even when the item was not worn.
                onRemoved();
            }
        }

        public void RemoveDressItem(List<string> dressIds, Action onRemoved = null)
        {
            foreach (string id in new List<string>(dressIds))
            {
                RemoveDressItem(id, null);
            }
            // The callback runs once after all removals, not per item.
            if (onRemoved != null)
            {
                onRemoved();
            }
        }

        public void RemoveDressItemByCategory(string category)
        {
            RemoveDressItem(GetDressIdsByCategory(category), null);
        }

        public bool ItemIsDressed(string dressId)
        {
            return GetDressItem(dressId) != null;
        }

        public TallenorDressItemModelSet GetDressItem(string dressId)
        {
            // Returns the first match; ids do not repeat because AddDressItem reuses an item
            // already worn.
            return m_Items.Find(item => item.ItemHolder.id == dressId);
        }

        public List<TallenorDressItemModelSet> GetDressItemsByCategory(string category)
        {
            return m_Items.FindAll(item => item.CategoryId == category);
        }

        public List<string> GetDressIdsByCategory(string category)
        {
            return GetDressItemsByCategory(category).ConvertAll(item => item.ItemHolder.id);
        }

        public List<TallenorDressItemModelSet> GetAllDressItems()
        {
            // A copy, so callers can change it while items are added or removed.
            return new List<TallenorDressItemModelSet>(m_Items);
        }

        public List<string> GetAllDressIds()
        {
            return m_Items.ConvertAll(item => item.ItemHolder.id);
        }

        public void SetDressItemsActiveByCategory(string category, bool active)
        {
            GetDressItemsByCategory(category).ForEach(item => item.SetActive(active));
        }

        public void SetDressItemsActiveByCoverLayer(TallenorDressCoverLayer layer, bool active)
        {
            m_Items.FindAll(item => item.ItemHolder.coverLayers.Contains(layer)).ForEach(item => item.SetActive(active));
        }

        /// <summary>
        /// Searches depth-first through the whole model, which includes dress models since they
        /// load under the same transform.
        /// </summary>
        public Transform GetBone(string boneName)
        {
            return TallenorRoleEntity.FindDeep(m_Model, boneName);
        }

        public TallenorDressSceneHolder GetDressSceneHolder(string sceneId)
        {
            TallenorDressSceneHolder holder;
            if (sceneId == null)
            {
                // Dictionary keys cannot be null, so a null id becomes "".
                sceneId = string.Empty;
            }
            if (!m_SceneHolders.TryGetValue(sceneId, out holder))
            {
                // An unknown scene id yields a null config and so a holder with no categories,
                // which is cached as well.
                holder = new TallenorDressSceneHolder(m_Role.Config.scenes.Find(s => s.id == sceneId), m_AssetConfig);
                m_SceneHolders[sceneId] = holder;
            }
            return holder;
        }

        private void RemoveCovered(TallenorDressItemHolder holder)
        {
            // A worn item is covered when it shares any cover layer with the new item, or when the
            // new item has no layers and both have the same parent holder. A new item with layers
            // [Top] removes a worn [Top, Arm] but keeps a worn [Head].
            List<TallenorDressItemModelSet> covered = m_Items.FindAll(item =>
                item.ItemHolder.coverLayers.Exists(layer => holder.coverLayers.Contains(layer))
                || (holder.coverLayers.Count == 0 && item.ItemHolder.ParentHolder == holder.ParentHolder));
            foreach (TallenorDressItemModelSet item in covered)
            {
                m_Items.Remove(item);
                item.Destroy();
            }
        }
    }

    public class TallenorDressItemLoader : MonoBehaviour
    {
        // The models come from Resources, loaded at once: the callback runs before this returns.
        public void LoadItemModel(string dressId, Action<GameObject> onLoaded, string modelName)
        {
            // Uses the global asset control rather than a role's config holder.
            TallenorDressItemHolder holder = TallenorRoot.GetInstance<TallenorAssetControl>().ConfigHolder.GetItemHolder(dressId);
            if (holder == null)
            {
                Debug.LogWarning("TallenorDressItemLoader: unknown dress item " + dressId);
                return;
            }
            // The root is created and passed to the callback even when no model path loads, in
            // which case it stays empty.
            GameObject root = new GameObject(dressId);
            root.transform.SetParent(transform, false);
            TallenorDressItemModelSet.LoadModels(holder, root.transform, modelName);
            if (onLoaded != null)
            {
                onLoaded(root);
            }
        }
    }
}
