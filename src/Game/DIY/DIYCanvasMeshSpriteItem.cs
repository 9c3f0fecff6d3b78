/*
 * A pattern sprite placed on a DIYCanvas, drawn as a tiled SpriteRenderer with a thin BoxCollider
 * so raycasts can pick it. Setting Sprite references the new sprite with DIYCustomizedControl and
 * unreferences the old one. OnDestroy clears the sprite so that reference is given back. The
 * object is active only while InCanvas is non-null, and the Update methods store the screen
 * position and scale that the edit box reads back later.
 */
using UnityEngine;
using ZenmeNia;
using Game.DIY.Customized;

namespace Game.DIY
{
	public class DIYCanvasMeshSpriteItem : MonoBehaviour {
		
		[SerializeField]
		private DIYCanvas _inCanvas;

		private SpriteRenderer _spriteRenderer;
		[SerializeField]
		private Sprite _sprite;
		/// <summary>
		/// True only when this item took a reference for _sprite. A sprite set in the inspector is
		/// never unreferenced, since this flag starts false.
		/// </summary>
		private bool _spriteReferenced;
		[SerializeField]
		private Vector2 _screenPos;
		[SerializeField]
		private float _baseScale = 1;
		[SerializeField]
		private float _colliderThickness = 0.01f;
		[SerializeField]
		private int _tileCount = 1; //tiled wrap mode
		[SerializeField]
		private float _scale = 1;
		
		//unity methods
		private void Start() {
			InitSprite();
			InitCollider();
		}

		private void OnDestroy() {
			CleanSprite();
		}

		public int Id { get; set; }
		public string PatternId { get; set; }

		public DIYCanvas InCanvas {
			get {
				return _inCanvas;
			}
			set {
				// Assigning the same canvas does nothing, so the active state is left alone.
				if (value == _inCanvas) {
					return;
				}
				_inCanvas = value;
				gameObject.SetActive(_inCanvas != null);
			}
		}

		public float BaseScale {
			get {
				return _baseScale;
			}
			set {
				_baseScale = value;
			}
		}

		public float ColliderThickness {
			get {
				return _colliderThickness;
			}
			set {
				_colliderThickness = value;
			}
		}

		public SpriteRenderer SpriteRenderer {
			get {
				if (_spriteRenderer == null){
					_spriteRenderer = GetComponent<SpriteRenderer> ();
				}
				return _spriteRenderer;
			}
		}

		/// <summary>
		/// InitSprite runs first, so the box matches the tiled sprite size, centred, with
		/// ColliderThickness as its depth.
		/// </summary>
		private void InitCollider() {
			BoxCollider boxCollider = gameObject.GetOrAddComponent<BoxCollider>();
			boxCollider.center = Vector3.zero;
			Vector3 boxSize = SpriteRenderer.size;
			boxSize.z = ColliderThickness;
			boxCollider.size = boxSize;
		}

		public Sprite Sprite {
			get {
				return _sprite;
			}
			set {
				if (_sprite == value) {
					return;
				}
				if (_sprite != null && _spriteReferenced) {
					DIYCustomizedControl.Instance.UnReferenceAsset(_sprite);
				}
				_sprite = value;
				_spriteReferenced = false;
				if (_sprite != null) {
					DIYCustomizedControl.Instance.ReferenceAsset(_sprite);
					_spriteReferenced = true;
				}
			}
		}
		public int TileCount {
			get {
				return _tileCount;
			}
			set {
				_tileCount = value;
			}
		}
		public float Scale {
			get {
				return _scale;
			}
		}
		public Vector2 ScreenPos {
			get {
				return _screenPos;
			}
		}

		private void InitSprite() {
			if (Sprite == null) {
				return;
			}
			SpriteRenderer spriteRenderer = SpriteRenderer;
			spriteRenderer.sprite = Sprite;
			spriteRenderer.drawMode = SpriteDrawMode.Tiled;
			// Size in units is the pixel rect × tile count / pixels per unit. Example: 64 px, tile
			// count 2 and 100 ppu give 1.28 units.
			spriteRenderer.size = Sprite.rect.size * _tileCount / Sprite.pixelsPerUnit;
		}

		private void CleanSprite() {
			if (Sprite == null) {
				return;
			}
			SpriteRenderer.sprite = null;
			// Going through the property unreferences the sprite if this item referenced it.
			Sprite = null;
		}

		public void UpdatePosition(Vector3 pos, Vector2 screenPos) {
			transform.localPosition = pos;
			_screenPos = screenPos;
		}

		public void UpdateScale(float scale) {
			_scale = scale;
			// The pixels-per-unit factor is part of the scale. Example: scale 0.5 × BaseScale 2 ×
			// 100 ppu gives 100.
			float finalScale = _scale * BaseScale * Sprite.pixelsPerUnit;
			transform.localScale = new Vector3(finalScale, finalScale, 1);
		}

		public void UpdateAngle(float angle) {
			transform.localEulerAngles = new Vector3(0, 0, angle);
		}

	}
}
