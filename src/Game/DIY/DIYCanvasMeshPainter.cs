/*
 * Lets one renderer's mesh be painted through one DIYCanvas per material. Start first finds the
 * mesh behind TargetRenderer, gives it a MeshCollider and maps each triangle index to its submesh.
 * It then makes a canvas for each material and swaps that material's main texture for the canvas's
 * target texture, so TargetRenderer and TargetCamera must be set before Start runs. HitMesh
 * raycasts a screen point against the collider and uses the triangle map to return the canvas hit
 * and its texture coordinate. ApplyCanvasTextures bakes canvas contents into the materials, and
 * CollapseCanvasTextures bakes them into each canvas's base.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ZenmeNia;
using System.Linq;
using TabTale;

namespace Game.DIY
{
	public class DIYCanvasMeshPainter : TabTale.GameView {

		//temp data
		private MeshCollider _meshCollider;
		/// <summary>
		/// Key is a triangle's index in the full triangle list and value is its submesh index.
		/// Submesh i lines up with material i and so with canvas Id i.
		/// </summary>
		private Dictionary<int, int> _triangleMeshMaps;

		[Header("Canvas")]
		[SerializeField]
		private DIYCanvas _canvasPrefab;
		private DIYCanvas[] _canvases;

		/// <summary>
		/// Local size of a canvas. It spaces the canvases apart and turns a UV into canvas-local
		/// units.
		/// </summary>
		public float CanvasSize = 256;
		/// <summary>
		/// CanvasSize divided by _canvasScreenRatio, the share of viewport height the mesh bounds
		/// span. Example: CanvasSize 256 with a ratio of 0.5 gives 512.
		/// </summary>
		private float _canvasScreenSize;
		private float _canvasScreenRatio;

		[SerializeField]
		private Color _paintColor = Color.white;

		public Action<string> OnItemAdded;
        public Action<string> OnItemRemoved;

        //unity methods
        protected override void Start() {
			base.Start();
			InitMesh();
			InitCanvases();
		}

		protected override void OnDestroy() {
			CleanCanvas();
			base.OnDestroy();
		}

        //init mesh
        public Renderer TargetRenderer { get; set; }
		public Camera TargetCamera { get; set; }
		public Transform RotateTargetTrans { get; set; }
		/// <summary>
		/// A skinned renderer gives its shared mesh and a MeshRenderer gives its MeshFilter's mesh.
		/// Any other renderer type leaves mesh null.
		/// </summary>
		private void InitMesh() {
			Mesh mesh = null;
			{
				SkinnedMeshRenderer meshRenderer = TargetRenderer as SkinnedMeshRenderer;
				if (meshRenderer != null) {
					mesh = meshRenderer.sharedMesh;
				} else {
					MeshRenderer meshRenderer1 = TargetRenderer as MeshRenderer;
					if (meshRenderer1 != null) {
						MeshFilter meshFilter = TargetRenderer.GetComponent<MeshFilter>();
						mesh = meshFilter.sharedMesh;
					}
				}
			}
			// The collider uses the same shared mesh, so the triangleIndex from a raycast indexes
			// the same list that InitMeshMaps scans.
			_meshCollider = TargetRenderer.GetOrAddComponent<MeshCollider>();
			_meshCollider.sharedMesh = mesh;
			InitMeshMaps(mesh);
		}

		/// <summary>
		/// For each triangle of each submesh, scans the whole triangle list for the triangle with
		/// the same three vertex indices and stores its index k/3 against the submesh. Example: a
		/// submesh 1 triangle matching at k = 30 stores 10 → 1.
		/// </summary>
		private void InitMeshMaps(Mesh mesh) {
			_triangleMeshMaps = new Dictionary<int, int>();
			int[] triangles = mesh.triangles;
			for (int i = 0; i < mesh.subMeshCount; i++) {
				int[] subMeshTriangles = mesh.GetTriangles(i);
				for (int j = 0; j < subMeshTriangles.Length; j += 3) {
					for (int k = 0; k < triangles.Length; k += 3) {
						if (subMeshTriangles[j] == triangles[k] && subMeshTriangles[j + 1] == triangles[k + 1] && subMeshTriangles[j + 2] == triangles[k + 2]) {
							_triangleMeshMaps.Add(k / 3, i);
						}
					}
				}
			}
		}

		//hit mesh
		protected Pair<DIYCanvas, Vector2> HitMesh(Vector2 screenPos) {
			Ray ray = TargetCamera.ScreenPointToRay(screenPos);
			RaycastHit targetFaceHit;
			// The ray reaches only as far as the camera's far clip plane and only hits layers in
			// its culling mask; a miss gives null.
			if (!Physics.Raycast(ray, out targetFaceHit, TargetCamera.farClipPlane, TargetCamera.cullingMask)) {
				return null;
			}

			// A hit on any collider other than this mesh's collider is ignored.
			if (targetFaceHit.collider != _meshCollider) {
				return null;
			}

			DIYCanvas canvas = GetCanvasByTriangleIndex(targetFaceHit.triangleIndex);
			if (canvas == null) {
				return null;
			}
			// Unity reports a meaningful textureCoord only for MeshCollider hits, which the check
			// above guarantees.
			return new Pair<DIYCanvas, Vector2>(canvas, targetFaceHit.textureCoord);
		}

		public Color PaintColor {
			get {
				return _paintColor;
			}
			set {
				_paintColor = value;
			}
		}

		public float CanvasScreenSize {
			get {
				return _canvasScreenSize;
			}
		}

		protected virtual void InitCanvases() {
			// Reading Renderer.materials gives this renderer its own material instances, so
			// swapping textures does not touch shared materials.
			Material[] materials = TargetRenderer.materials;
			_canvases = new DIYCanvas[materials.Length];
			for (int i = 0; i < materials.Length; i++) {
				DIYCanvas canvas = _canvasPrefab.gameObject.Instantiate<DIYCanvas>(transform);
				canvas.Id = i;
				// Canvases are laid out 2 × CanvasSize apart on x. With 256 they sit at 0, 512,
				// 1024 and so on.
				canvas.transform.localPosition = new Vector3(i * CanvasSize * 2, 0, 0);
				canvas.CanvasSize = CanvasSize;
				canvas.SetBaseTexture(materials[i].mainTexture);
				materials[i].mainTexture = canvas.TargetTexture;
				_canvases[i] = canvas;
			}

			Bounds meshBounds = TargetRenderer.bounds;
			// Only the viewport y distance between the bounds' max and min corners is used for the
			// ratio.
			Vector3 viewMaxPoint = TargetCamera.WorldToViewportPoint(meshBounds.max);
			Vector3 viewMinPoint = TargetCamera.WorldToViewportPoint(meshBounds.min);
			_canvasScreenRatio = Mathf.Abs(viewMaxPoint.y - viewMinPoint.y);
			_canvasScreenSize = CanvasSize / _canvasScreenRatio;
		}

		/// <summary>
		/// Setting _canvases to null makes a second call return at once.
		/// </summary>
		protected virtual void CleanCanvas() {
			if (_canvases == null) {
				return;
			}
			foreach (var canvas in _canvases) {
				Destroy(canvas.gameObject);
			}
			_canvases = null;
		}

		public virtual void CleanCanvasContents() {
			foreach (var canvas in _canvases) {
				canvas.CleanContainer();
			}
		}

		/// <summary>
		/// Index i pairs canvas i with material i, the same pairing InitCanvases set up.
		/// </summary>
		public void ApplyCanvasTextures() {
			Material[] materials = TargetRenderer.materials;
			for (int i = 0; i < _canvases.Length; i++) {
				Texture2D renderTexture = _canvases[i].GenerateTexture();
				materials[i].mainTexture = renderTexture;
			}
		}

		/// <summary>
		/// Each canvas's generated texture becomes its new base, folding its contents into the
		/// background.
		/// </summary>
		public void CollapseCanvasTextures() {
			Debug.LogError("----- CollapseCanvasTextures -----");
			foreach (var canvas in _canvases) {
				canvas.SetBaseTexture(canvas.GenerateTexture());
			}
		}

		/// <summary>
		/// Returns null for a triangle with no mapping, or for a submesh index with no canvas, such
		/// as when there are more submeshes than materials.
		/// </summary>
		private DIYCanvas GetCanvasByTriangleIndex(int triangleIndex) {
			if (!_triangleMeshMaps.ContainsKey(triangleIndex)) {
				return null;
			}
			int canvasId = _triangleMeshMaps[triangleIndex];
			if (canvasId < 0 || canvasId >= _canvases.Length) {
				return null;
			}
			return _canvases[canvasId];
		}

		/// <summary>
		/// Looks up by Id instead of array position and returns null if no canvas matches.
		/// </summary>
		protected DIYCanvas GetCanvas(int canvasId) {
			return _canvases.FirstOrDefault(canvas => canvas.Id == canvasId);
		}
	}

}
