/*
 * Applies decoration ticks to the scene. Each tick either deletes a placed item or creates, moves,
 * shows or hides one, keyed by its ItemId in _items. The player sets TargetRenderer,
 * RotateTargetTrans and DecorationDatas right after instantiation, and Start then reparents this
 * object next to the target renderer. Those properties must therefore be set before Start runs. An
 * item sticks to the target renderer when its tick names a triangle index, and to this object
 * otherwise.
 */
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;

namespace Game.DIY.Video
{
    public class DIYVideoDecorationPutter : MonoBehaviour
    {
        /// <summary>
        /// Live items by tick ItemId; an entry exists from the tick that creates it until a Delete
        /// tick for the same id.
        /// </summary>
        private readonly Dictionary<int, DIYDecorationItem> _items = new Dictionary<int, DIYDecorationItem>();

        private void Start()
        {
            InitTarget();
        }

        #region TargetRenderers

        public SkinnedMeshRenderer TargetRenderer { get; set; }

        public Transform RotateTargetTrans { get; set; }

        private void InitTarget()
        {
            // The new parent is the target renderer's parent, so this object sits beside the
            // renderer.
            TallenorLoad.SetParent(gameObject, TargetRenderer.transform.parent, TallenorLoad.TransStayOption.Non);
        }
        #endregion

        #region Decoration

        public Dictionary<string, DIYDecorationData> DecorationDatas { get; set; }

        public void DecorationTick(DIYVideoDecorationTickData tickData)
        {
            // Delete needs no decoration data, so it is handled before the id lookup; deleting an
            // unknown ItemId does nothing.
            if (tickData.TickType == DIYVideoTickType.Delete)
            {
                RemoveItem(tickData.ItemId);
                return;
            }

            // A tick with an unknown DecorationId is dropped without touching the rotation or any
            // item.
            if (!DecorationDatas.ContainsKey(tickData.DecorationId))
            {
                return;
            }

            // Each applied tick also turns the rotate target to the yaw recorded with that tick.
            UpdateTargetRotateAngle(tickData.TargetAngle);

            DIYDecorationItem decorationItem;
            // A known ItemId reuses its item even if this tick carries another DecorationId, so
            // the first tick decides the asset.
            if (!_items.ContainsKey(tickData.ItemId))
            {
                decorationItem = GenerateItem(tickData.ItemId, DecorationDatas[tickData.DecorationId]);
                _items.Add(decorationItem.Id, decorationItem);
            }
            else
            {
                decorationItem = _items[tickData.ItemId];
            }

            UpdateItemTransform(decorationItem, tickData);
            // Any tick type other than Hide leaves the item active; Delete has already returned
            // above.
            decorationItem.gameObject.SetActive(tickData.TickType != DIYVideoTickType.Hide);
        }

        private DIYDecorationItem GenerateItem(int itemId, DIYDecorationData decorationData)
        {
            var itemGo = TallenorLoad.Instantiate(decorationData.ItemAssetPath, transform, TallenorLoad.TransStayOption.Non);

            var decorationItem = itemGo.GetOrAddComponent<DIYDecorationItem>();
            decorationItem.Id = itemId;
            decorationItem.Data = decorationData;

            return decorationItem;
        }

        private void RemoveItem(int itemId)
        {
            if (!_items.ContainsKey(itemId))
            {
                return;
            }

            var item = _items[itemId];
            Destroy(item.gameObject);

            _items.Remove(itemId);
        }

        private void UpdateItemTransform(DIYDecorationItem item, DIYVideoDecorationTickData tickData)
        {
            tickData.TransformInfo.ApplyToTransform(item.transform);
            item.AttachedTriangeIndex = tickData.TriangeIndex;

            // A triangle index of 0 or more attaches the item to the target renderer, and a
            // negative index attaches it to this object. Passing false keeps the local values just
            // applied from TransformInfo.
            item.transform.SetParent(tickData.TriangeIndex >= 0 ? TargetRenderer.transform : transform, false);
        }

        private void UpdateTargetRotateAngle(float angle)
        {
            // Only yaw is set; the local x and z rotation are reset to zero.
            RotateTargetTrans.localEulerAngles = new Vector3(0f, angle, 0f);
        }

        #endregion
    }
}
