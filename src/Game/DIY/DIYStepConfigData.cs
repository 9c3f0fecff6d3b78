/*
 * Data classes for each DIY step's config, deserialized from resources that DIYConfigData
 * resolves. Pattern, paint and decoration configs share DIYStepBaseConfigData, which holds a list
 * of entries and finds them by Id through a dictionary built on the first lookup. DIYPatternData
 * also describes the customized patterns that DIYCustomizedPatternHelper creates.
 */
using System;
using System.Collections.Generic;
using ZenmeNia;
using Game.DIY;
using UnityEngine;

namespace Game.DIY
{
    #region _CutStep_

    public class DIYCutConfigData
    {
        public List<string> FinishEffectAssetPaths = new List<string>();
    }

    #endregion
    
    #region _FioriituraStep_

    #region _PatternStep_

    public class DIYPatternConfigData : DIYStepBaseConfigData<DIYPatternData>
    {

    }

    #endregion

    #endregion

    #region _PaintStep_

    public class DIYPaintConfigData : DIYStepBaseConfigData<DIYPaintData>
    {
        
    }

    #endregion

    #region _DecorationStep_

    public class DIYDecorationConfigData : DIYStepBaseConfigData<DIYDecorationData>
    {
        
    }

    #endregion

    #region _StepBase_

    public class DIYStepBaseConfigData<T> where T : DIYStepBaesData
    {
        public List<T> ItemDatas = new List<T>();
        
        private Dictionary<string, T> _itemDataDic;
        
        private Dictionary<string, T> ItemDataDic
        {
            get
            {
                // Built once, with the first entry per Id winning; entries added to ItemDatas
                // after the first lookup cannot be found.
                if (_itemDataDic == null)
                {
                    _itemDataDic = new Dictionary<string, T>(ItemDatas.Count);
                    foreach (var itemData in ItemDatas)
                    {
                        if (_itemDataDic.ContainsKey(itemData.Id))
                        {
                            continue;
                        }

                        _itemDataDic.Add(itemData.Id, itemData);
                    }
                }

                return _itemDataDic;
            }
        }
        
        public T GetItemData(string itemId)
        {
            return ItemDataDic.GetValue(itemId);
        }
    }

    public class DIYStepBaesData
    {
        public ZenmeNia.TallenorLockType LockType;
        public string Id = string.Empty;
        public string FuzzyId = string.Empty;
    }
    
    public class DIYPatternData : DIYStepBaesData
    {
        public string SpriteAssetPath;
        public string IconAssetPath;
        /// <summary>
        /// DIYCustomizedPatternHelper sets this for patterns saved as PNG files, whose asset paths
        /// are file names rather than resource paths.
        /// </summary>
        public bool IsCustomized;
        /// <summary>
        /// Scale and TileCount default to 1 when the JSON omits them.
        /// </summary>
        public float Scale = 1f;
        public int TileCount = 1;
    }
    
    public class DIYPaintData : DIYStepBaesData
    {
        public Color BrushColor;
        public string IconAssetPath;
    }

    public class DIYDecorationData : DIYStepBaesData
    {
        public string IconAssetPath;
        public string ItemAssetPath;
        public Vector2 ScaleRange;
    }

    #endregion
}
