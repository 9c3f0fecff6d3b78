/*
 * Renders a square drawing surface: an orthographic camera parented to this object looks at a
 * textured base plane and at items stacked in front of it, and draws them into a lazily created
 * 512x512 RenderTexture. Start must run InitCanvas before InitContainer, because the container's
 * position and depth limit are computed from the camera and base renderer transforms set up there.
 * Callers add items through PutInItem, which places each one by UV at a fresh depth slot, and read
 * the picture back with GenerateTexture.
 */
using ZenmeNia;
using UnityEngine;

namespace Game.DIY
{
	public class DIYCanvas : MonoBehaviour
	{
		#region Refs
		[SerializeField]
		private Camera _camera;
		[SerializeField]
		private Renderer _baseRenderer;
		private RenderTexture _targetTexture;
		#endregion
		
		
		#region Parnera
		[SerializeField]
		private float _cameraClipping = 100f;
		[SerializeField]
		private float _canvasSize = 256f;
		#endregion
		
		
		#region Container
		[SerializeField]
		private Transform _itemContainer;
		[SerializeField]
		private float _itemSpacing = 0.01f;
		private float _itemPosLimitZ;
		private float _itemNextPosZ;
		#endregion
		
		
		#region Unity event
		private void Start()
		{
			InitCanvas();
			InitContainer();
		}
		
		private void OnDestroy()
		{
			CleanContainer();
			CleanCanvas();
		}
		#endregion
		
		
		#region Data
		public int Id { get; set; }
		
		public Camera Camera
		{
			get { return _camera; }
		}

		public float CanvasSize
		{
			get { return _canvasSize; }
			set { _canvasSize = value; }
		}
		#endregion
		
		
		#region Canvas
		public RenderTexture TargetTexture
		{
			get
			{
				if (_targetTexture == null)
				{
					_targetTexture = new RenderTexture(512, 512, 24, RenderTextureFormat.ARGB32)
					{
						useMipMap = true,
						autoGenerateMips = true
					};
				}
				return _targetTexture;
			}
		}
		
		private void InitCanvas()
		{
			TallenorLoad.SetParent(_camera, this.transform, TallenorLoad.TransStayOption.Non);
			_camera.orthographic = true;
			// Orthographic size is half the view height, so the camera frames exactly CanvasSize
			// units; a size of 256 gives 128.
			_camera.orthographicSize = _canvasSize / 2f;
			_camera.nearClipPlane = 0f;
			_camera.farClipPlane = _cameraClipping;
			_camera.targetTexture = TargetTexture;
			// Only objects on this object's layer are rendered, which is why PutInItem moves each
			// item onto the container's layer.
			_camera.cullingMask = 1 << this.gameObject.layer;
			TallenorLoad.SetParent(_baseRenderer, this.transform, TallenorLoad.TransStayOption.Non);
			// The 0.99 factor keeps the base plane just inside the far clip plane so it is not
			// clipped away.
			_baseRenderer.transform.localPosition += new Vector3(0, 0, _cameraClipping * 0.99f);
			_baseRenderer.transform.localScale = new Vector3(_canvasSize, _canvasSize, 1);
			// The base plane stays hidden until it has a texture.
			_baseRenderer.gameObject.SetActive(_baseRenderer.material.mainTexture != null);
		}

		private void CleanCanvas()
		{
			if (_targetTexture != null)
			{
				Destroy(_targetTexture);
				_targetTexture = null;
			}
		}
		
		public void SetBaseTexture(Texture texture)
		{
			_baseRenderer.material.mainTexture = texture;
			if (texture != null)
			{
				// A null texture leaves the base plane's active state as it was.
				_baseRenderer.gameObject.SetActive(true);
			}
		}
		
		public Texture2D GenerateTexture()
		{
			if (_targetTexture == null)
			{
				return null;
			}
			
			// store
			var storedActiveTexture = RenderTexture.active;
			// ReadPixels reads from the active render texture, so the target is made active here
			// and the previous one restored afterwards. The returned Texture2D is a new object
			// that the caller owns.
			RenderTexture.active = _targetTexture;

			// create
			var texture = new Texture2D(_targetTexture.width, _targetTexture.height, TextureFormat.ARGB32, false);
			texture.ReadPixels(new Rect(0, 0, _targetTexture.width, _targetTexture.height), 0, 0, false);
			texture.Apply();
			
			// restore
			RenderTexture.active = storedActiveTexture;

			return texture;
		}
		#endregion
		
		
		#region Container
		public Transform ItemContainer
		{
			get { return _itemContainer; }
		}
		
		public float ItemSpacing
		{
			get { return _itemSpacing; }
		}

		private void InitContainer()
		{
			TallenorLoad.SetParent(_itemContainer, this.transform, TallenorLoad.TransStayOption.Non);
			// The container sits 1% of the way from the base plane toward the camera, just in
			// front of the base.
			_itemContainer.localPosition = Vector3.Lerp(
				_baseRenderer.transform.localPosition, 
				_camera.transform.localPosition, 0.01f
			);
			// The stacking limit is the camera's z in the base renderer's local frame, shortened
			// by 1% so items stop before reaching it.
			_itemPosLimitZ = _baseRenderer.transform.InverseTransformPoint(_camera.transform.position).z * 0.99f;
			_itemNextPosZ = 0;
		}
		public void CleanContainer() 
		{
			_itemContainer.RemoveAllChildren();
		}
		
		private bool IsFull
		{
			get
			{
				// Slots descend from zero by _itemSpacing, and the canvas counts as full once the
				// next slot is below the limit. For example, a spacing of 0.01 and a limit of -0.5
				// accept about 51 items (z from 0 down to -0.50).
				return _itemNextPosZ < _itemPosLimitZ;
			}
		}
		public bool PutInItem(GameObject item, Vector2 uv)
		{
			if (this.IsFull)
			{
				return false;
			}
			item.transform.parent = _itemContainer;
			item.transform.SetSelfAndChildLayer(_itemContainer.gameObject.layer);
			// UV 0..1 maps to -size/2..size/2 around the canvas centre; uv (0.75, 0.5) at size 256
			// gives (64, 0).
			var pos = new Vector3((uv.x - 0.5f) * _canvasSize, (uv.y - 0.5f) * _canvasSize, _itemNextPosZ);
			item.transform.localPosition = pos;
			_itemNextPosZ -= _itemSpacing;
			
			return true;
		}
		#endregion
	}
}
