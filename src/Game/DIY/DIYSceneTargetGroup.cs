/*
 * Keeps per-scene-type setups, each holding dress item slots with their locations and named camera
 * point transforms. Setting CurrSceneType picks the active setup; every item and point query then
 * works on it and returns null or does nothing while none is picked. Dress data is pushed in
 * through UpdateDressIdByData. LoadTargetItemGo then loads each item's model once, caches it on
 * the item and places it at the item's location until UnloadTargetItemGo destroys it. Background
 * switching and the scene camera are passed straight through.
 */
using System;
using System.Collections.Generic;
using ZenmeNia;
using TabTale;
using UnityEngine;

namespace Game.DIY
{
    public class DIYSceneTargetGroup : MonoBehaviour
    {
        [Serializable]
        private class SceneTarget
        {
            [SerializeField] private DIYSceneType _sceneType;
            public DIYSceneType SceneType { get { return _sceneType; } }

            [SerializeField] private Item[] _items;

            private Dictionary<DIYTargetItemType, Item> _itemDic;

            /// <summary>
            /// A null itemData clears every item's dress data, but already loaded DressGo instances
            /// are left in place.
            /// </summary>
            public void UpdateDressData(DIYItemData itemData)
            {
                foreach (var item in _items)
                    item.DressData = itemData != null ? itemData.GetDressData(item.ItemType) : null;
            }

            public Item GetItem(DIYTargetItemType itemType)
            {
                // The lookup is built lazily and rebuilt whenever its size differs from the array.
                // Duplicate item types keep the first entry, which leaves the dictionary smaller
                // and makes it rebuild on each call.
                if (_itemDic == null || _itemDic.Count != _items.Length)
                {
                    _itemDic = new Dictionary<DIYTargetItemType, Item>(_items.Length);
                    foreach (var item in _items)
                    {
                        if (!_itemDic.ContainsKey(item.ItemType))
                            _itemDic.Add(item.ItemType, item);
                    }
                }
                return _itemDic.GetValue(itemType);
            }

            [SerializeField] private CameraPointTrans[] _cameraPointsTrans;
            private Dictionary<CameraCutscene.CameraPoint, Transform> _pointTransDic;

            public Transform GetPointTrans(CameraCutscene.CameraPoint cameraPoint)
            {
                // Built the same way as the item lookup, with the first transform winning for a
                // repeated camera point.
                if (_pointTransDic == null || _pointTransDic.Count != _cameraPointsTrans.Length)
                {
                    _pointTransDic = new Dictionary<CameraCutscene.CameraPoint, Transform>(_cameraPointsTrans.Length);
                    foreach (var pointTrans in _cameraPointsTrans)
                    {
                        if (!_pointTransDic.ContainsKey(pointTrans.Point))
                            _pointTransDic.Add(pointTrans.Point, pointTrans.Trans);
                    }
                }
                return _pointTransDic.GetValue(cameraPoint);
            }
        }

        /// <summary>
        /// DressData comes from UpdateDressData. DressGo caches the loaded model until it is
        /// unloaded.
        /// </summary>
        [Serializable]
        private class Item
        {
            [SerializeField] private DIYTargetItemType _itemType;
            [SerializeField] private DIYObjectLocation _location;

            public DIYTargetItemType ItemType { get { return _itemType; } }
            public DIYObjectLocation Location { get { return _location; } }

            public GameObject DressGo { get; set; }
            public DIYItemDressData DressData { get; set; }
        }

        [Serializable]
        private class CameraPointTrans
        {
            [SerializeField] private CameraCutscene.CameraPoint _point;
            [SerializeField] private Transform _trans;

            public CameraCutscene.CameraPoint Point { get { return _point; } }
            public Transform Trans { get { return _trans; } }
        }

        #region Properties

        [SerializeField] private SceneTarget[] _sceneSceneTargets;

        private DIYSceneType _currSceneType;
        public DIYSceneType CurrSceneType
        {
            get { return _currSceneType; }
            set
            {
                // The early return only applies once a target is chosen, so setting the default
                // enum value still triggers the first search. If no setup matches, the previous
                // _currTarget stays selected while the type changes.
                if (_currSceneType == value && _currTarget != null)
                    return;

                _currSceneType = value;
                foreach (var sceneTarget in _sceneSceneTargets)
                {
                    if (sceneTarget.SceneType == _currSceneType)
                    {
                        _currTarget = sceneTarget;
                        break;
                    }
                }
            }
        }

        private SceneTarget _currTarget;
        public bool HasCurrTarget { get { return _currTarget != null; } }

        private TallenorDressItemLoader _dressItemLoader;
        private TallenorDressItemLoader DressItemLoader
        {
            // The loader component is fetched or added on first use and cached after that.
            get { return _dressItemLoader ?? (_dressItemLoader = TallenorLoad.GetOrAddComponent<TallenorDressItemLoader>(this.gameObject)); }
        }

        [SerializeField] private DIYSceneBackground _background;
        [SerializeField] private Camera _sceneCamera;

        #endregion

        #region Methods

        public void UpdateDressIdByData(DIYItemData itemData)
        {
            if (_currTarget == null)
                return;
            _currTarget.UpdateDressData(itemData);
        }

        private Item GetTargetItem(DIYTargetItemType itemType)
        {
            if (_currTarget == null)
                return null;
            return _currTarget.GetItem(itemType);
        }

        /// <summary>
        /// Returns null when there is no current target or item. DressGo inside the pair is null
        /// until the model is loaded.
        /// </summary>
        public Pair<DIYItemDressData, GameObject> GetTargetItemDress(DIYTargetItemType itemType)
        {
            var item = GetTargetItem(itemType);
            if (item == null)
                return null;
            return new Pair<DIYItemDressData, GameObject>(item.DressData,item.DressGo);
        }

        /// <summary>
        /// endAction receives null when the item is missing, or the cached object straight away.
        /// Otherwise it receives the object once the loader finishes.
        /// </summary>
        public void LoadTargetItemGo(DIYTargetItemType itemType, Action<GameObject> endAction)
        {
            var item = GetTargetItem(itemType);
            if (item == null)
            {
                if (endAction != null)
                    endAction(null);
                return;
            }

            if (item.DressGo != null)
            {
                if (endAction != null)
                    endAction(item.DressGo);
                return;
            }

            // DressData must already be set through UpdateDressIdByData, since its DressId is read
            // here. The callback stores the result on the captured item even if the scene type
            // changes before it finishes.
            DressItemLoader.LoadItemModel(item.DressData.DressId, (go) =>
            {
                item.DressGo = go;
                item.Location.PutInObject(go);
                if (endAction != null)
                    endAction(go);
            }, string.Empty);
        }

        /// <summary>
        /// Clearing the cache after Destroy makes the next LoadTargetItemGo load a fresh model.
        /// Unity carries out the destroy at the end of the frame.
        /// </summary>
        public void UnloadTargetItemGo(DIYTargetItemType itemType)
        {
            var item = GetTargetItem(itemType);
            if (item == null)
                return;

            if (item.DressGo != null)
            {
                GameObject.Destroy(item.DressGo);
                item.DressGo = null;
            }
        }

        public Transform GetTargetItemParent(DIYTargetItemType itemType)
        {
            var item = GetTargetItem(itemType);
            if (item == null)
                return null;
            return item.Location.transform;
        }

        public void ActivateTargetLocation(DIYTargetItemType itemType, bool active)
        {
            var item = GetTargetItem(itemType);
            if (item == null)
                return;
            // Because the loaded model is parented under the location, this also shows or hides
            // that model.
            item.Location.gameObject.SetActive(active);
        }

        public Transform GetPointTrans(CameraCutscene.CameraPoint cameraPoint)
        {
            if (_currTarget == null)
                return null;
            return _currTarget.GetPointTrans(cameraPoint);
        }


        public string BackgroundAssetPath { get { return _background.BgAssetPath; } }

        public void SwitchBackground(string bgAssetPath)
        {
            _background.SwitchBackground(bgAssetPath);
        }

        public Camera SceneCamera { get { return _sceneCamera; } }


        #endregion
    }
}
