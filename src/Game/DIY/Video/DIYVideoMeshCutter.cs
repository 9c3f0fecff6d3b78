/*
 * Replays a recorded cloth cut on a mesh. Init caches the target mesh's vertex and normal arrays
 * and hands the working vertex array to a DIYMeshCutLine. Each CutTick tweens a cut length, feeds
 * the per-frame change to that line, and pushes the edited vertices back into the mesh. A snapshot
 * of the original vertices lets OnDestroy restore the mesh. Init must run before CutTick, which
 * uses the cut line and mesh it sets up.
 */
using ZenmeNia;
using System;
using TabTale;
using UnityEngine;

namespace Game.DIY.Video
{
	/// <summary>
	/// 视频的布料剪刀，依赖于目标物体和视频剪切数据，与 <see cref="DIYMeshCutter" /> 类似
	/// </summary>
	public class DIYVideoMeshCutter : GameView
	{
		#region Attribute

		[SerializeField]
		private Mesh _targetMesh; // 剪切目标
		private Vector3[] _originalVertices;
		private Vector3[] _targetVertices;
		private Vector3[] _targetNormals;
		[SerializeField]
		private DIYMeshCutData _cutData;
		private Camera _targetCamera;
		private DIYMeshCutLine _cutLine;
		[SerializeField]
		private float _cutLineTileLength = 0.025f;

		#endregion

		#region Unity

		protected override void OnDestroy()
		{
			// The mesh may come from sharedMesh, so cut edits would otherwise remain on that mesh
			// after this component is gone.
			ResumeTarget();
			base.OnDestroy();
		}

		#endregion

		#region Init

		/// <summary>
		/// 初始化剪切目标
		/// </summary>
		private void InitTarget()
		{
			// A serialized mesh is used first. Otherwise the SkinnedMeshRenderer's mesh is tried,
			// then the MeshFilter's.
			if (_targetMesh == null)
			{
				var skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
				if (skinnedMeshRenderer != null)
				{
					_targetMesh = skinnedMeshRenderer.sharedMesh;
				}
				if (_targetMesh == null)
				{
					var meshFilter = GetComponent<MeshFilter>();
					if (meshFilter != null)
					{
						_targetMesh = meshFilter.sharedMesh;
					}
				}
			}
			if (_targetMesh == null)
				return;
			// Mesh.vertices returns a new copy on each call, so the snapshot and the working array
			// are separate. The cut line edits _targetVertices in place.
			_originalVertices = _targetMesh.vertices;
			_targetVertices = _targetMesh.vertices;
			_targetNormals = _targetMesh.normals;
		}

		private void ResumeTarget()
		{
			if (_targetMesh == null)
				return;
			_targetMesh.vertices = _originalVertices;
			_targetMesh.RecalculateNormals();
			// Clearing the reference turns a second call into a no-op.
			_targetMesh = null;
		}

		/// <summary>
		/// 剪切目标的摄像机
		/// </summary>
		public Camera TargetCamera { get { return _targetCamera; } }

		/// <summary>
		/// 初始化剪切线
		/// </summary>
		public void Init(DIYMeshCutData cutData, int lineId, DIYCanvasLine linePrefab, Camera targetCamera)
		{
			InitTarget();
			_cutData = cutData;
			_targetCamera = targetCamera;
			_cutLine = new DIYMeshCutLine()
			{
				Id = lineId,
				Vertices = _targetVertices,
				Normals = _targetNormals,
				CutData = _cutData,
				LineParent = transform,
				LinePrefab = linePrefab,
				LineTileLength = _cutLineTileLength,
				TargetCamera = _targetCamera
			};
			_cutLine.Init();
		}

		#endregion

		#region Update

		private void UpdateLineVertices()
		{
			_targetMesh.vertices = _targetVertices;
			_targetMesh.RecalculateNormals();
			_targetMesh.RecalculateBounds();
		}

		#endregion

		public void CutTick(DIYVideoCutTickData tickData, float speedMultiple, Action endAction)
		{
			// Stops any running cut or move-out tween on this object, so two ticks never feed
			// deltas into the cut line at the same time.
			LeanTween.cancel(gameObject);
			// The tween reports an absolute length, so only the change since the last frame is
			// passed on. For example, values 0.1 then 0.25 give deltas of 0.1 and 0.15.
			var cutLength = 0f;
			LeanTween.value(gameObject, (float length) =>
			{
				_cutLine.CutPartDelta(tickData.PartId, length - cutLength, tickData.IsForward);
				UpdateLineVertices();
				cutLength = length;
			}, 0f, tickData.Length, tickData.Duration / speedMultiple).setOnComplete(() =>
			{
				MoveOut(endAction);
			});
		}

		private void MoveOut(Action endAction)
		{
			// Only a finished cut slides the piece by MoveOutOffset over 0.3 seconds. Otherwise
			// endAction runs at once.
			if (!_cutLine.IsCutOver)
			{
				if (endAction != null)
				{
					endAction();
				}
				return;
			}
			LeanTween.moveLocal(gameObject, _cutData.MoveOutOffset, 0.3f).setOnComplete(endAction);
		}
	}
}
