/*
 * Lets the player add, move, scale, rotate, select and delete decoration items over a skinned
 * target model. A drag from outside calls OnDraggableBegin/Move/End, and the edit box UI calls the
 * IDIYStepElementEditable methods; both paths meet in MoveItem, ScaleAndRotateItem and
 * MoveEndItem, which act on the single selected item `_currItem`. Each move raycasts against a
 * MeshCollider built from the target mesh: on a hit the item is parented to the model, and on a
 * miss it slides on a plane at the model's z. Ending an edit records a video tick and raises
 * OnItemAdded/OnItemRemoved only when the item's on-model state changed or a placed item was
 * deleted.
 */
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;
using TabTale;
using Game.DIY.Video;

namespace Game.DIY
{
    /// <summary>
    /// DIY装饰物放置器，用于管理放置/移动/编辑装饰物
    /// </summary>
    public class DIYDecorationPutter : GameView, IDIYStepItemDraggable<DIYDecorationData>, IDIYStepElementEditable
    {
        /// <summary>
        /// TargetRenderer, TargetCamera, RotateTargetTrans and EditBoxParent must be set before
        /// Start runs, because Start reads TargetRenderer and EditBoxParent, and the later raycasts
        /// and video ticks use the other two.
        /// </summary>
        public SkinnedMeshRenderer TargetRenderer { get; set; }
        public Camera TargetCamera { get; set; }
        public Transform RotateTargetTrans { get; set; }

        [Inject]
        public FTUEGuideSignal ftueGuideSignal { get; set; }

        [Inject]
        public DIYVideoRecordDecorationTickSignal RecordDecorationTickSignal { get; set; }

        [Inject]
        public TallenorTouchPriorityControl TouchPriorityControl { get; set; }

        /// <summary>
        /// InitTarget builds the collider that MoveItem and HitItem raycast against, so it has to
        /// exist before any drag or tap can arrive.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            InitTarget();

            InitEditBox();
            InitItem();
        }

        protected override void OnDestroy()
        {
            CleanEditBox();

            base.OnDestroy();
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            TouchPriorityControl.EnableGesture<TapGesture>(TallenorGestureType.Tap, OnSceneTap);
        }

        protected override void RemoveListeners()
        {
            TouchPriorityControl.DisableGesture<TapGesture>(TallenorGestureType.Tap, OnSceneTap);

            base.RemoveListeners();
        }

        // 初始化射线碰撞体
        private void InitTarget()
        {
            // The collider copies the renderer's sharedMesh once, so later skinning deformation is
            // not reflected in hits.
            _meshCollider = TargetRenderer.GetOrAddComponent<MeshCollider>();
            _meshCollider.sharedMesh = TargetRenderer.sharedMesh;
        }

        private MeshCollider _meshCollider;

        /// <summary>
        /// Fallback depth for items off the model: a ray that misses the mesh is intersected with
        /// the plane at the model's world z.
        /// </summary>
        private float _itemStandardPosZ;

        /// <summary>
        /// Keyed by each item's collider so that a raycast hit can be mapped straight back to its
        /// item.
        /// </summary>
        private Dictionary<Collider, DIYDecorationItem> _items;
        private DIYDecorationItem _currItem;

        /// <summary>
        /// Whether the selected item is currently over the model; MoveItem reparents the item only
        /// when this flips.
        /// </summary>
        private bool _isCurrInTarget = false;
        private int _nextItemId;

        /// <summary>
        /// Frame in which the last edit ended; OnSceneTap ignores taps in that same frame so the
        /// tap that ends a drag does not also reselect.
        /// </summary>
        private int _updateFinishFrame;

        /// <summary>
        /// On-model state when the current selection or edit began; CommitCurrItemEditStatus
        /// compares it with the end state.
        /// </summary>
        private bool _isOriginalInTarget = false;
        /// <summary>
        /// Both events receive the decoration data Id (a string), not the per-instance item Id.
        /// </summary>
        public System.Action<string> OnItemAdded;
        public System.Action<string> OnItemRemoved;

        /// <summary>
        /// A tick start time is kept from the first GenerateItem or tap until MoveEndItem, and
        /// becomes the Duration of the recorded tick.
        /// </summary>
        private bool _isVideoTicking = false;
        private float _videoTickStartTime;

        private void InitItem()
        {
            _itemStandardPosZ = TargetRenderer.transform.position.z;

            _items = new Dictionary<Collider, DIYDecorationItem>();
            _nextItemId = 0;
        }

        /// <summary>
        /// Spawns the asset under this transform with a fresh sequential Id, registers it by
        /// collider and leaves it inactive, so the edit box shows its preview until the item itself
        /// becomes active.
        /// </summary>
        private DIYDecorationItem GenerateItem(DIYDecorationData itemData)
        {
            var go = TallenorLoad.Instantiate(itemData.ItemAssetPath, transform, TallenorLoad.TransStayOption.Non);
            var item = go.GetOrAddComponent<DIYDecorationItem>();

            item.Id = _nextItemId;
            item.Data = itemData;
            StartVideoTick();

            _nextItemId++;

            // Dictionary.Add throws if two items share a collider; each spawned prefab is expected
            // to carry its own.
            _items.Add(item.Collider, item);

            item.gameObject.SetActive(false);

            return item;
        }

        /// <summary>
        /// The layer mask is the target mesh's layer, so items can only be hit if they sit on that
        /// same layer. Hitting the model itself, or nothing, returns null, which deselects.
        /// </summary>
        private DIYDecorationItem HitItem(Vector2 screenPos)
        {
            RaycastHit hit;
            Ray ray = TargetCamera.ScreenPointToRay(screenPos);
            int layerMask = 1 << _meshCollider.gameObject.layer;
            if (Physics.Raycast(ray, out hit, TargetCamera.farClipPlane, layerMask))
            {
                return _items.ContainsKey(hit.collider) ? _items[hit.collider] : null;
            }
            return null;
        }

        /// <summary>
        /// The mesh is raycast on its own collider here, so other colliders between the camera and
        /// the model do not block placement.
        /// </summary>
        private void MoveItem(Vector2 screenPos)
        {
            if (_currItem == null)
                return;

            RaycastHit hit;
            Ray ray = TargetCamera.ScreenPointToRay(screenPos);
            bool currInTarget = _meshCollider.Raycast(ray, out hit, TargetCamera.farClipPlane);

            if (_isCurrInTarget != currInTarget)
            {
                _isCurrInTarget = currInTarget;
                // Parenting under the model makes attached items follow its rotation; off the
                // model they go back under this putter.
                _currItem.transform.SetParent(_isCurrInTarget ? TargetRenderer.transform : transform);
            }

            if (_isCurrInTarget)
            {
                _currItem.MoveTo(hit);
            }
            else
            {
                // Example: with the model at z = 5, a ray that misses the mesh places the item
                // where the ray crosses z = 5.
                var worldPos = TallenorRay.GetWorldPosByZ(ray, _itemStandardPosZ);
                _currItem.MoveTo(worldPos);
            }
            RefreshEditBoxPreview();
        }

        /// <summary>
        /// The angle is negated on the way in, and PrepareEditBox negates the item angle again on
        /// the way out, so the edit box and the item use opposite rotation signs.
        /// </summary>
        private void ScaleAndRotateItem(float scale, float angle)
        {
            if (_currItem == null)
                return;

            _currItem.ScaleTo(scale);
            _currItem.RotateTo(-angle);
        }

        /// <summary>
        /// Ends the current edit. An item that is not attached to a triangle (AttachedTriangeIndex
        /// &lt; 0) is always deleted, even if the caller passed delete = false.
        /// </summary>
        private void MoveEndItem(bool delete, bool playAudio)
        {
            if (_currItem == null)
                return;

            delete |= _currItem.AttachedTriangeIndex < 0;

            if (playAudio)
            {
                TallenorAudio.PlaySound(delete ? GameAudioData.DIY_EditBox_Delete : GameAudioData.DIY_Decoration_Placing);
            }

            // Taps in this same frame are ignored by OnSceneTap.
            _updateFinishFrame = Time.frameCount;

            EndVideoTick();
            // The tick is committed before the item is destroyed, because it reads the item's
            // transform and active state.
            CommitVideoTickData(_currItem, delete);

            var itemId = _currItem.Data.Id;//第一个参数给出需要移除时的item的id

            // Both states are captured here because the non-delete branch overwrites
            // `_isOriginalInTarget`.
            var currInTarget = _isCurrInTarget;
            var originalInTarget = _isOriginalInTarget;

            if (!delete)
            {
                // After a successful placement the new state becomes the baseline for the next
                // edit of this item.
                _isOriginalInTarget = _isCurrInTarget;
                ftueGuideSignal.Dispatch((int)PagePopIconGuideID.DIYDecorationPut, true);
            }
            else
            {
                // Only items still registered are destroyed; either way the selection is cleared.
                if(_items.ContainsKey(_currItem.Collider))
                {
                    _items.Remove(_currItem.Collider);
                    UnityEngine.Object.Destroy(_currItem.gameObject);
                }
                _currItem = null;
            }

            CommitCurrItemEditStatus(itemId, currInTarget, originalInTarget, delete);

            RefreshEditBoxPreview();
        }

        /// <summary>
        /// Selecting another item first ends the previous one silently (no sound) and commits it.
        /// Passing null just deselects and hides the edit box.
        /// </summary>
        public void SwitchItem(DIYDecorationItem item)
        {
            if (item == _currItem)
                return;

            if (_currItem != null)
            {
                MoveEndItem(false, false);
            }

            if(_editBox != null) _editBox.Hide();

            _currItem = item;
            if (_currItem == null)
                return;

            // The baseline comes from the item's attachment, not from where it is parented.
            _isCurrInTarget = _currItem.AttachedTriangeIndex >= 0;

            _isOriginalInTarget = _isCurrInTarget;

            PrepareEditBox();
        }

        /// <summary>
        /// Maps the start and end on-model states to events. Example: original true and current
        /// false raises OnItemRemoved; original false and current true raises OnItemAdded; equal
        /// states raise nothing. On delete only an item that started on the model raises
        /// OnItemRemoved.
        /// </summary>
        private void CommitCurrItemEditStatus(string itemId, bool currInTarget, bool originalInTarget, bool clean)
        {
            if (clean)
            {
                if (originalInTarget)
                {
                    OnItemRemoved?.Invoke(itemId);
                }
                return;
            }

            if (originalInTarget == currInTarget)
                return;

            if (originalInTarget)
                OnItemRemoved?.Invoke(itemId);
            else
                OnItemAdded?.Invoke(itemId);
        }

        /// <summary>
        /// 清空所有装饰物
        /// </summary>
        public void CleanItems()
        {
            // Clears the selection and destroys every item without raising OnItemRemoved, and
            // `_nextItemId` keeps counting.
            if (_editBox != null) _editBox.Hide();
            _currItem = null;

            if (_items == null)
                return;

            foreach (var i in _items)
            {
                UnityEngine.Object.Destroy(i.Value.gameObject);
            }
            _items.Clear();

        }

        /// <summary>
        /// 将装饰物内容应用到模型中
        /// </summary>
        public void ApplyContents()
        {
            //只留下吸附到模型的装饰物
            var removeItems = new List<DIYDecorationItem>();
            // Loose items are collected first and removed afterwards, because removing from the
            // dictionary while enumerating its Values would throw.
            foreach (var i in _items.Values)
            {
                if (i.AttachedTriangeIndex < 0)
                {
                    removeItems.Add(i);
                }
            }
            foreach (var i in removeItems)
            {
                _items.Remove(i.Collider);
                UnityEngine.Object.Destroy(i.gameObject);
            }
        }

        private void OnSceneTap(TapGesture gesture)
        {
            //如果物件被激活了，那么在该帧就不支持点击位置切换模型物件了
            if (Time.frameCount <= _updateFinishFrame)
                return;

            // Restarts the tick clock, so the Duration of the next commit is measured from this
            // tap.
            _videoTickStartTime = Time.time;

            var item = HitItem(gesture.Position);
            if (item != null)
            {
                TallenorAudio.PlaySound(TallenorAudioID.Button_Click_01);
            }

            SwitchItem(item);
        }

        /// <summary>
        /// Begin spawns, selects and places the item under the finger in one call; PrepareEditBox
        /// runs again after MoveItem so the box is positioned at the item's new spot.
        /// </summary>
        void IDIYStepItemDraggable<DIYDecorationData>.OnDraggableBegin(DIYDecorationData data, Vector2 screenPos)
        {
            var item = GenerateItem(data);
            SwitchItem(item);
            MoveItem(screenPos);
            PrepareEditBox();
        }

        void IDIYStepItemDraggable<DIYDecorationData>.OnDraggableMove(Vector2 screenPos)
        {
            MoveItem(screenPos);
            MoveEditBox(screenPos);
        }

        void IDIYStepItemDraggable<DIYDecorationData>.OnDraggableEnd()
        {
            MoveEndItem(false, true);
        }

        public Transform EditBoxParent { get; set; }

        [SerializeField]
        private DIYStepElementUIEditBox _editBoxPrefab;
        private DIYStepElementUIEditBox _editBox;

        private void InitEditBox()
        {
            if (_editBox != null)
                return;

            // The edit box is created once under EditBoxParent and is routed back to this putter
            // through Editable.
            _editBox = TallenorLoad.Instantiate<DIYStepElementUIEditBox>(_editBoxPrefab.gameObject, EditBoxParent, TallenorLoad.TransStayOption.Non);
            _editBox.Editable = this;
            _editBox.Hide();
        }

        private void CleanEditBox()
        {
            if (_editBox == null)
                return;

            Destroy(_editBox.gameObject);
        }

        /// <summary>
        /// Places the edit box over the item by converting the item position from TargetCamera into
        /// the box canvas camera, then sizes it from the item's Extents corner.
        /// </summary>
        private void PrepareEditBox()
        {
            if (_currItem == null || _editBox == null)
                return;

            var localPos = TallenorRay.ConvertCameraPos(_currItem.transform.position, TargetCamera, _editBox.CanvasCamera);
            localPos.z = _editBox.transform.position.z;
            _editBox.transform.position = localPos;

            var icon = Resources.Load<Sprite>(_currItem.Data.IconAssetPath);
            var sizePos = _currItem.transform.position + _currItem.Extents;
            sizePos = TallenorRay.ConvertCameraPos(sizePos, TargetCamera, _editBox.CanvasCamera);
            sizePos.z = localPos.z;
            var size = (Vector2)_editBox.transform.InverseTransformPoint(sizePos);
            // Example: a corner at local (30, 40) has magnitude 50, giving radius 100; a corner at
            // (10, 0) gives 20, so the 64 minimum is used.
            var radius = Mathf.Max(size.magnitude * 2, 64f);
            _editBox.Show(icon, 1, 1f, new Vector2(radius, radius));
            _editBox.ScaleRange = _currItem.Data.ScaleRange;
            _editBox.UpdateScale(_currItem.Scale);
            _editBox.UpdateAngle(-_currItem.Angle);

            RefreshEditBoxPreview();
        }

        private void MoveEditBox(Vector2 screenPos)
        {
            if (_editBox == null)
                return;

            _editBox.UpdatePosition(screenPos);
        }

        private void RefreshEditBoxPreview()
        {
            if (_editBox == null)
                return;

            if (_currItem == null)
            {
                _editBox.Hide();
                return;
            }

            // An inactive item (just spawned and not yet shown) is shown through the box's preview
            // instead.
            if (_currItem.gameObject.activeSelf)
                _editBox.HidePreview();
            else
                _editBox.ShowPreview();
        }

        void IDIYStepElementEditable.OnEditableMove(Vector2 screenPos)
        {
            MoveItem(screenPos);
        }

        void IDIYStepElementEditable.OnEditableScaleAndRotate(float scale, float angle)
        {
            ScaleAndRotateItem(scale, angle);
        }

        void IDIYStepElementEditable.OnEditableEnd(bool delete)
        {
            MoveEndItem(delete, true);
        }

        /// <summary>
        /// Only the first call in a tick sets the start time; later calls before EndVideoTick keep
        /// it.
        /// </summary>
        private void StartVideoTick()
        {
            if (_isVideoTicking)
                return;

            _isVideoTicking = true;
            _videoTickStartTime = Time.time;
        }

        private void EndVideoTick()
        {
            _isVideoTicking = false;
        }

        private void CommitVideoTickData(DIYDecorationItem item, bool clean)
        {
            // Delete wins over Hide, and Hide covers an item that ended while still inactive;
            // otherwise the type is None.
            var type = DIYVideoTickType.None;
            if (clean)
                type = DIYVideoTickType.Delete;
            else if (!item.gameObject.activeSelf)
                type = DIYVideoTickType.Hide;

            var data = new DIYVideoDecorationTickData()
            {
                TickType = type,
                ItemId = item.Id,
                TriangeIndex = item.AttachedTriangeIndex,
                TransformInfo = new TallenorTransformInfo(item.transform, true),
                DecorationId = item.Data.Id,
                TargetAngle = RotateTargetTrans.localEulerAngles.y,
                Duration = Time.time - _videoTickStartTime
            };
            RecordDecorationTickSignal.Dispatch(data);
        }
    }
}
