/*
 * Lets the player drag pattern sprites onto the painted mesh, then tap, move, scale, rotate or
 * delete them through a UI edit box. Starting a drag creates a hidden item and selects it. Each
 * move casts the edit box preview image's centre and corners onto the mesh to find a canvas and
 * UV, puts the item into that canvas and positions it. Ending an edit, or switching to another
 * item, commits the current one: it may play a sound, records a video tick, destroys deleted or
 * off-mesh items, and raises OnItemAdded or OnItemRemoved when the item's on-target state changed.
 * A tap picks an item by raycasting from the hit canvas's camera at the hit UV.
 */
using UnityEngine.UI;
using UnityEngine;
using Game.DIY.Video;
using Game.DIY.Customized;
using ZenmeNia;
using TabTale;

namespace Game.DIY
{
	public class DIYCanvasMeshSpritePutter : DIYCanvasMeshPainter, IDIYStepItemDraggable<DIYPatternData>, IDIYStepElementEditable
	{

		[SerializeField]
		private DIYCanvasMeshSpriteItem _spriteItemPrefab;

		//temp data
		private DIYCanvasMeshSpriteItem _currSpriteItem;
        /// <summary>
        /// Layer bitmask for the item raycast in TouchItem. Layer 8, for example, gives 256.
        /// </summary>
        private int _canvasLayerMask;
		private int _nextItemId;
		/// <summary>
		/// Frame of the last committed edit. OnSceneTap ignores taps in this frame or earlier, so a
		/// release and a tap in the same frame do not also change the selection.
		/// </summary>
		private int _updateFinishFrame; //mouse click and release triggered at one frame, double tap touch priority issue 

        //put 
        private bool _isOriginalInTarget;

		//video data
		private bool _isVideoTicking;
		private float _videoTickStartTime;

		//unity methods
		protected override void Start() {
			base.Start();
			InitEditBox();
		}

		protected override void OnDestroy() {
			CleanEditBox();
			base.OnDestroy();
		}

		protected override void AddListeners() {
			base.AddListeners();
            TouchPriorityControl.EnableGesture<TapGesture>(TallenorGestureType.Tap, OnSceneTap);
		}

		protected override void RemoveListeners() {
			TouchPriorityControl.DisableGesture<TapGesture>(TallenorGestureType.Tap, OnSceneTap);
			base.RemoveListeners();
		}

		[Inject]
		public FTUEGuideSignal ftueGuideSignal{ get; set; }

		public string PutItemAudioName { get; set; }

        protected override void InitCanvases() {
			base.InitCanvases();
            _canvasLayerMask = 1 << gameObject.layer;
        }

		public override void CleanCanvasContents() {
			if (_editBox != null) {
				_editBox.Hide();
			}
			// Drops the selection before the canvas contents it points into are cleared.
			_currSpriteItem = null;
			base.CleanCanvasContents();
		}

		/// <summary>
		/// The item starts inactive with no canvas and becomes visible only once MoveItem puts it
		/// into a canvas.
		/// </summary>
		private DIYCanvasMeshSpriteItem GenerateItem(DIYPatternData patternData) {
			DIYCanvasMeshSpriteItem spriteItem = _spriteItemPrefab.gameObject.Instantiate<DIYCanvasMeshSpriteItem>(transform);
			spriteItem.Id = _nextItemId++;
			spriteItem.PatternId = patternData.Id;
			spriteItem.InCanvas = null;
			spriteItem.gameObject.SetActive(false);

			Sprite patternSprite = DIYCustomizedControl.Instance.LoadPatternSprite(patternData);
			spriteItem.Sprite = patternSprite;
			// The Sprite setter has already taken its own reference before this unload call.
			DIYCustomizedControl.Instance.UnloadPatternSprite(patternSprite);
			spriteItem.TileCount = patternData.TileCount;
			RectTransform uiTrans = UICanvas.transform as RectTransform;
			// BaseScale is the canvas screen size over the UI canvas height, or 1 without a
			// RectTransform. Example: 512 / 1024 gives 0.5.
			spriteItem.BaseScale = uiTrans != null ? CanvasScreenSize / uiTrans.sizeDelta.y : 1;
			spriteItem.UpdateScale(patternData.Scale);
			return spriteItem;
		}

		private void MoveItem(Image contentImage) {
			if (_currSpriteItem == null) {
				return;
			}
			//compute screenSpace centerPos
			Vector3 screenPos = contentImage.canvas.worldCamera.WorldToScreenPoint(contentImage.rectTransform.position);

			//compute whether inside target, inside target = hitMesh, outside target = hitNull
			Pair<DIYCanvas, Vector2> hitPair = ContentHitMesh(contentImage);
			DIYCanvas targetCanvas = hitPair != null ? hitPair.First : null;
			// The item is put into a canvas only when its canvas changes. A move within the same
			// canvas only updates its position below.
			if (targetCanvas != _currSpriteItem.InCanvas) {
				_currSpriteItem.InCanvas = targetCanvas;
                if (targetCanvas != null) {
                    targetCanvas.PutInItem(_currSpriteItem.gameObject, hitPair.Second);
                }
			}
			if (targetCanvas != null) {
				Vector2 texUV = hitPair.Second;
				// UV is centred to canvas-local coordinates and the current z is kept. Example: UV
				// (0.75, 0.5) with CanvasSize 256 gives (64, 0).
				Vector3 pos = new Vector3((texUV.x - 0.5f) * CanvasSize, (texUV.y - 0.5f) * CanvasSize, _currSpriteItem.transform.localPosition.z);
	            _currSpriteItem.UpdatePosition(pos, screenPos);
			}
			RefreshEditBoxPreview();
			//video
            StartVideoTick();
        }

		/// <summary>
		/// Tries the centre first, then the four corners, and returns the first hit. The item
		/// therefore stays on the mesh while any of these points still lies over it.
		/// </summary>
		private Pair<DIYCanvas, Vector2> ContentHitMesh(Image contentImage) {
			//check 0 point
			Pair<DIYCanvas, Vector2> retPair = ContentHitMesh(contentImage, Vector2.zero);
			if (retPair != null) {
				return retPair;
			}
			//check 4 corner, if any inside, return;
			retPair = ContentHitMesh(contentImage, new Vector2(-1, -1));
			if (retPair != null) {
				return retPair;
			}
			retPair = ContentHitMesh(contentImage, new Vector2(1, -1));
			if (retPair != null) {
				return retPair;
			}
			retPair = ContentHitMesh(contentImage, new Vector2(-1, 1));
			if (retPair != null) {
				return retPair;
			}
			retPair = ContentHitMesh(contentImage, new Vector2(1, 1));
			return retPair;
		}

		private Pair<DIYCanvas, Vector2> ContentHitMesh(Image contentImage, Vector2 offsetFactor) {
			RectTransform rectTrans = contentImage.rectTransform;
			Camera uiCamera = contentImage.canvas.worldCamera;
			// offsetFactor picks a point at half the rect size in each direction, so (0, 0) is the
			// centre and (±1, ±1) are the corners.
			Vector2 contentPos = Vector2.Scale(rectTrans.sizeDelta / 2, offsetFactor);
			Vector3 contentWorldPos = rectTrans.TransformPoint(contentPos);
			Vector3 contentScreenPos = uiCamera.WorldToScreenPoint(contentWorldPos);
			Pair<DIYCanvas, Vector2> retPair = HitMesh(contentScreenPos);
			if (retPair == null) {
				return null;
			}
			Transform itemTrans = _currSpriteItem.transform;
			Vector2 itemPos = Vector2.Scale(_currSpriteItem.SpriteRenderer.size / 2, offsetFactor);
			// The world offset from the item's centre to the matching corner, divided by
			// CanvasSize to give UV units. Subtracting it turns a corner hit into the UV of the
			// item's centre.
			Vector2 itemOffset = (itemTrans.TransformPoint(itemPos) - itemTrans.position) / CanvasSize;
			retPair.Second -= itemOffset;
			return retPair;
		}

		private void ScaleAndRotateItem(float scale, float angle) {
			if (_currSpriteItem == null) {
				return;
			}
			_currSpriteItem.UpdateScale(scale);
			_currSpriteItem.UpdateAngle(angle);
			//video
			StartVideoTick();
		}

		private void MoveEndItem(bool delete, bool playAudio) {
			if (_currSpriteItem == null) {
				return;
			}
            // An item that ended up on no canvas is treated as deleted.
            delete |= _currSpriteItem.InCanvas == null;
			if (playAudio){
				TallenorAudio.PlaySound(delete ? GameAudioData.DIY_EditBox_Delete : PutItemAudioName);
			}

			_updateFinishFrame = Time.frameCount;
			EndVideoTick();
			CommitVideoTickData(_currSpriteItem, delete);
			
			string currItemId = _currSpriteItem.PatternId;
			bool currInTarget = _currSpriteItem.InCanvas != null;
			bool originalInTarget = _isOriginalInTarget;
			if (!delete) {
				// The implicit bool conversion of a Unity object is true when InCanvas is
				// non-null.
				_isOriginalInTarget = _currSpriteItem.InCanvas;
				//ftue
				ftueGuideSignal.Dispatch(FTUEStatus.BackFaceType, true);
			}
			else {
				// The pattern id and target flags are read above, before the item is destroyed.
				Destroy(_currSpriteItem.gameObject);
				_currSpriteItem = null;
			}
			//delete or outside of target, should delete from this canvas
			CommitCurrItemEditStatus(currItemId, currInTarget, originalInTarget, delete);
			RefreshEditBoxPreview();
		}

		/// <summary>
		/// Passing null commits the current item and leaves nothing selected.
		/// </summary>
		public void SwitchItem(DIYCanvasMeshSpriteItem spriteItem) {
			if (spriteItem == _currSpriteItem) {
				return;
			}
			//move end last item
			if (_currSpriteItem != null) {
				MoveEndItem(false, false);
			}
			if (_editBox != null) {
				_editBox.Hide();
			}
			_currSpriteItem = spriteItem;
			if (_currSpriteItem == null) {
				return;
			}
			_isOriginalInTarget = _currSpriteItem.InCanvas;
			PrepareEditBox();
		}

		/// <summary>
		/// On a delete, OnItemRemoved is raised only if the item was on target before. Otherwise an
		/// event is raised only when the state flipped: true to false gives OnItemRemoved and false
		/// to true gives OnItemAdded.
		/// </summary>
		private void CommitCurrItemEditStatus(string itemId, bool currInTarget, bool originalInTarget, bool clean) {
			if (clean) {
				if (originalInTarget && OnItemRemoved != null) {
					OnItemRemoved(itemId);
				}
				return;
			}

			if (originalInTarget == currInTarget) {
				return;
			}

			if (originalInTarget) {
				if (OnItemRemoved != null) {
					OnItemRemoved(itemId);
				}
			}
			else {
				if (OnItemAdded != null) {
					OnItemAdded(itemId);
				}
			}
		}

        //click item
        [Inject]
        public TallenorTouchPriorityControl TouchPriorityControl { get; set; }
        private void OnSceneTap(TapGesture gesture) {
			if (Time.frameCount <= _updateFinishFrame) {
				return;
			}
            // Starts the duration of the next video tick from the tap.
            _videoTickStartTime = Time.time;
            
			DIYCanvasMeshSpriteItem spriteItem = TouchItem(gesture.Position);
			if (spriteItem != null) {
				ZenmeNia.TallenorAudio.PlaySound(TallenorAudioID.Button_Click_01);
			}
            SwitchItem(spriteItem);
        }

		private DIYCanvasMeshSpriteItem TouchItem(Vector2 screenPos) {
			Pair<DIYCanvas, Vector2> hitPair = HitMesh(screenPos);
            if (hitPair == null) {
                return null;
            }
            // A second raycast, cast from the hit canvas's camera using the UV as a viewport point
            // and limited to this object's layer, finds the item under the finger.
            Camera canvasCamera = hitPair.First.Camera;
            Vector3 itemViewPos = hitPair.Second;
            RaycastHit itemHit;
            if (!TallenorRay.RaycastByViewPort(canvasCamera, itemViewPos, out itemHit, canvasCamera.farClipPlane, _canvasLayerMask)) {
                return null;
            }
            DIYCanvasMeshSpriteItem spriteItem = itemHit.transform.GetComponent<DIYCanvasMeshSpriteItem>();
			return spriteItem;
		}

        //video
        [Inject]
        public DIYVideoRecordPatternTickSignal RecordPatternTickSignal { get; set; }

        /// <summary>
        /// Keeps the start time of the first change in a run of moves, so the tick's duration
        /// covers the whole edit.
        /// </summary>
        private void StartVideoTick() {
            if (_isVideoTicking) {
                return;
            }
            _isVideoTicking = true;
            _videoTickStartTime = Time.time;
        }

        private void EndVideoTick() {
            _isVideoTicking = false;
        }

		private void CommitVideoTickData(DIYCanvasMeshSpriteItem spriteItem, bool clean) {
            // An ordinary update records None, an item that is not on a canvas records Hide, and a
            // delete records Delete.
            DIYVideoTickType tickType = DIYVideoTickType.None;
            if (clean) {
                tickType = DIYVideoTickType.Delete;
            }
            else if (!spriteItem.gameObject.activeSelf) { //insert, put into other canvas, update
                tickType = DIYVideoTickType.Hide;
            }
			DIYVideoPatternTickData recodePatternData = new DIYVideoPatternTickData() {
				TickType = tickType,
				ItemId = spriteItem.Id,
                CanvasId = spriteItem.InCanvas != null ? spriteItem.InCanvas.Id : -1,
				TransformInfo = new TallenorTransformInfo(spriteItem.transform, true),
				PatternId = spriteItem.PatternId,
				TargetAngle = RotateTargetTrans.localEulerAngles.y,
				Duration = Time.time - _videoTickStartTime
			};
			RecordPatternTickSignal.Dispatch(recodePatternData);
		}

		public void CommitVideoCollapseTickData() {
			DIYVideoPatternTickData recodePatternData = new DIYVideoPatternTickData() {
				TickType = DIYVideoTickType.Collapse
			};
			RecordPatternTickSignal.Dispatch(recodePatternData);
		}


        //drag item
        void IDIYStepItemDraggable<DIYPatternData>.OnDraggableBegin(DIYPatternData data, Vector2 screenPos) {
			// With no edit box, drags are ignored and no item is created.
			if (_editBox == null) {
				return;
			}
			DIYCanvasMeshSpriteItem spriteItem = GenerateItem(data);
			SwitchItem(spriteItem);
			MoveEditBox(screenPos);
			MoveItem(_editBox.PreviewImage);
		}

		void IDIYStepItemDraggable<DIYPatternData>.OnDraggableMove(Vector2 screenPos) {
			if (_editBox == null) {
				return;
			}
			MoveEditBox(screenPos);
			MoveItem(_editBox.PreviewImage);
		}

		void IDIYStepItemDraggable<DIYPatternData>.OnDraggableEnd(){
			MoveEndItem(false, true);
		}

        public Canvas UICanvas { get; set; }
        [SerializeField]
		private DIYStepElementUIEditBox _editBoxPrefab;
		private DIYStepElementUIEditBox _editBox;

		private void InitEditBox() {
			if (_editBox != null) {
				return;
			}
			// The edit box is parented to UICanvas, so UICanvas must be set before Start runs.
			_editBox = _editBoxPrefab.gameObject.Instantiate<DIYStepElementUIEditBox>(UICanvas.transform);
			_editBox.Editable = this;
			_editBox.Hide();
		}

		private void CleanEditBox() {
			if (_editBox == null) {
				return;
			}
			Destroy(_editBox.gameObject);
		}

		private void PrepareEditBox() {
			if (_currSpriteItem == null || _editBox == null) {
				return;
			}
			// The edit box is loaded with the item's stored sprite, tile count, scale, screen
			// position and z angle.
			_editBox.Show(_currSpriteItem.Sprite, _currSpriteItem.TileCount, _currSpriteItem.Scale);
			_editBox.UpdatePosition(_currSpriteItem.ScreenPos);
			_editBox.UpdateAngle(_currSpriteItem.transform.localEulerAngles.z);
			RefreshEditBoxPreview();
		}

		private void MoveEditBox(Vector2 screenPos) {
			if (_editBox == null) {
				return;
			}
			_editBox.UpdatePosition(screenPos);
		}

		/// <summary>
		/// The preview image shows while the item is hidden off the mesh and is hidden while the
		/// item itself is visible on a canvas.
		/// </summary>
		private void RefreshEditBoxPreview() {
			if (_editBox == null) {
				return;
			}
			if (_currSpriteItem == null) {
				_editBox.Hide();
			}
			else if (_currSpriteItem.gameObject.activeSelf) {
				_editBox.HidePreview();
			}
			else {
				_editBox.ShowPreview();
			}
		}

		void IDIYStepElementEditable.OnEditableMove(Vector2 screenPos) {
			if (_editBox == null) {
				return;
			}
			MoveItem(_editBox.PreviewImage);
		}

		void IDIYStepElementEditable.OnEditableScaleAndRotate(float scale, float angle) {
			if (_editBox == null) {
				return;
			}
			ScaleAndRotateItem(scale, angle);
		}

		void IDIYStepElementEditable.OnEditableEnd(bool delete) {
			if (_editBox == null) {
				return;
			}
			MoveEndItem(delete, true);
		}
	}
}
