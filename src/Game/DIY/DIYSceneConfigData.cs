/*
 * Scene-level DIY data deserialized from JSON: items keyed by id, each with cut settings per
 * renderer name and dress settings per target item type. Dress lookups go through a dictionary
 * built lazily from DressDatas on first use.
 */
using System;
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;

namespace Game.DIY
{
    public class DIYSceneConfigData
    {
        public DIYSceneType SceneType { get; set; }
        /// <summary>
        /// Keyed by item id, as looked up by GetItemData.
        /// </summary>
        public Dictionary<string, DIYItemData> ItemDatas = new Dictionary<string, DIYItemData>();

        public DIYItemData GetItemData(string itemId)
        {
            return ItemDatas.GetValue(itemId);
        }
    }

    public class DIYItemData : DIYStepBaesData
    {
        public string CategoryName { get; set; }
        public Dictionary<string, DIYMeshCutData> CutDatas = new Dictionary<string, DIYMeshCutData>();
        public List<DIYItemDressData> DressDatas = new List<DIYItemDressData>();
        public List<string> CutAlignTargetNames = new List<string>();

        public DIYMeshCutData GetCutData(string rendererName)
        {
            return CutDatas.GetValue(rendererName);
        }

        #region _DressData_
        
        private Dictionary<DIYTargetItemType, DIYItemDressData> _dressDataDic;
        
        private Dictionary<DIYTargetItemType, DIYItemDressData> DressDataDic
        {
            get
            {
                // Built once, with the first entry per item type winning; entries added to
                // DressDatas after the first lookup are not seen.
                if (_dressDataDic == null)
                {
                    _dressDataDic = new Dictionary<DIYTargetItemType, DIYItemDressData>(DressDatas.Count);
                    foreach (var dressData in DressDatas)
                    {
                        if (_dressDataDic.ContainsKey(dressData.ItemType))
                        {
                            continue;
                        }

                        _dressDataDic.Add(dressData.ItemType, dressData);
                    }
                }

                return _dressDataDic;
            }
        }
        
        public DIYItemDressData GetDressData(DIYTargetItemType itemType)
        {
            return DressDataDic.GetValue(itemType);
        }

        #endregion
    }

    public class DIYMeshCutData
    {
        public string RendererName;
        public float CutOffsetDistance;
        public float MatchExtend;
        /// <summary>
        /// This default of 0.9 stays when the JSON omits the field.
        /// </summary>
        public float CutOverRatio = 0.9f;
        public Vector3 MoveOutOffset;
        public List<DIYMeshCutPartData> PartDatas = new List<DIYMeshCutPartData>();
    }

    public class DIYItemDressData
    {
        public DIYTargetItemType ItemType;
        public string DressId;
        public Vector2 EdgeXRatio = Vector2.zero;
        public Vector2 EdgeYRatio = Vector2.zero;
    }

    public class DIYMeshCutPartData
    {
        public List<int> VertexIndexes = new List<int>();
    }
}
