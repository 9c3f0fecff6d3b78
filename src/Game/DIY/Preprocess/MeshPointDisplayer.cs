/*
 * Shows one clickable marker for each downward-facing vertex of this object's mesh, lets clicks
 * select points or toggle key points, and rebuilds the cut data's parts from that selection. On
 * Start the mesh comes from a SkinnedMeshRenderer or a MeshFilter, markers are spawned, and the
 * existing parts in CutData are loaded as selected points with their ends as key points.
 * UpdateData joins consecutive key points through the selected points, and Output prints the
 * selected vertex indices. CutData must be set before Start runs.
 */
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;

namespace Game.DIY.Preprocess
{
	public class MeshPointDisplayer : MonoBehaviour
	{

		Mesh _targetMesh;
		[SerializeField]
		MeshPoint _pointPrefab;

		/// <summary>
		/// Keyed by each marker's collider, so a hit collider leads straight to its point.
		/// </summary>
		Dictionary<Collider, MeshPoint> _pointDic;
		HashSet<MeshPoint> _selectedPoints;
		/// <summary>
		/// Key points are a subset of the selected points; deselecting a point removes it from both
		/// sets.
		/// </summary>
		HashSet<MeshPoint> _keyPoints;

		[SerializeField]
		bool _isKeyPointMode;

		void Start()
		{
			InitMesh();
			InitPoints();
		}

		void InitMesh()
		{
			SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
			if (skinnedMeshRenderer != null)
			{
				_targetMesh = skinnedMeshRenderer.sharedMesh;
			}

			if (_targetMesh == null)
			{
				MeshFilter meshFilter = GetComponent<MeshFilter>();
				if (meshFilter != null)
				{
					_targetMesh = meshFilter.sharedMesh;
				}
			}
		}

		public MeshPoint PointPrefab
		{
			get { return _pointPrefab; }
			set { _pointPrefab = value; }
		}

		public DIYMeshCutData CutData
		{
			get;
			set;
		}

		public bool IsKeyPointMode
		{
			get { return _isKeyPointMode; }
			set { _isKeyPointMode = value; }
		}

		void InitPoints()
		{
			Vector3[] vertices = _targetMesh.vertices;
			Vector3[] normals = _targetMesh.normals;
			_pointDic = new Dictionary<Collider, MeshPoint>(vertices.Length);
			for (int i = 0; i < vertices.Length; i++)
			{
				// Only vertices whose normal points downward get markers; part indices for any
				// other vertex are skipped by InitPointState.
				if (normals[i].y >= 0)
				{
					continue;
				}

				MeshPoint meshPoint = TallenorLoad.Instantiate<MeshPoint>(_pointPrefab.gameObject, transform, TallenorLoad.TransStayOption.World);
				meshPoint.Init(i, vertices[i]);
				_pointDic.Add(meshPoint.PointCollider, meshPoint);
			}

			_selectedPoints = new HashSet<MeshPoint>();
			_keyPoints = new HashSet<MeshPoint>();
			foreach (DIYMeshCutPartData partData in CutData.PartDatas)
			{
				InitPointState(partData.VertexIndexes);
			}
		}

		void InitPointState(List<int> vertexIndexes)
		{
			Dictionary<int, MeshPoint> idPointDic = new Dictionary<int, MeshPoint>(_pointDic.Count);
			foreach (MeshPoint point in _pointDic.Values)
			{
				idPointDic.Add(point.Id, point);
			}

			for (int i = 0; i < vertexIndexes.Count; i++)
			{
				int pointId = vertexIndexes[i];
				if (!idPointDic.ContainsKey(pointId))
				{
					continue;
				}

				MeshPoint point = idPointDic[pointId];
				point.IsSelected = true;
				_selectedPoints.Add(point);

				// The first and last index of each part become key points: [4, 9, 2] marks 4 and
				// 2.
				if (i == 0 || i == vertexIndexes.Count - 1)
				{
					point.IsKeyPoint = true;
					_keyPoints.Add(point);
				}
			}
		}

		public bool TouchPoint(Collider hitCollider)
		{
			if (_pointDic == null || !_pointDic.ContainsKey(hitCollider))
			{
				return false;
			}

			MeshPoint point = _pointDic[hitCollider];
			// In key-point mode only selected points toggle, and a click on an unselected point
			// returns false.
			if (_isKeyPointMode)
			{
				if (!point.IsSelected)
				{
					return false;
				}

				point.IsKeyPoint = !point.IsKeyPoint;
				if (point.IsKeyPoint)
				{
					_keyPoints.Add(point);
				}
				else
				{
					_keyPoints.Remove(point);
				}

				return true;
			}

			point.IsSelected = !point.IsSelected;
			if (point.IsSelected)
			{
				_selectedPoints.Add(point);
			}
			else
			{
				_selectedPoints.Remove(point);
				_keyPoints.Remove(point);
			}
			return true;
		}

		public void Reset()
		{
			foreach (MeshPoint point in _selectedPoints)
			{
				point.IsSelected = false;
			}

			_selectedPoints.Clear();
			_keyPoints.Clear();
		}

		/// <summary>
		/// Replaces all parts, one per key point. Each part starts at a key point and walks the
		/// selected list forward, wrapping, to the next key point (the last key wraps to the
		/// first), adding every point visited. Example: selected [A, B, C, D] and keys [A, C] give
		/// [A, B, C] and [C, D, A]. List order follows the sets' enumeration order.
		/// </summary>
		public void UpdateData()
		{
			if (_keyPoints.Count <= 0)
			{
				return;
			}

			CutData.PartDatas = new List<DIYMeshCutPartData>();

			List<MeshPoint> selectedPoints = new List<MeshPoint>(_selectedPoints);
			List<MeshPoint> keyPoints = new List<MeshPoint>(_keyPoints);

			int point1FindIndex = 0, point2FindIndex = 0;
			for (int i = 0; i < keyPoints.Count; i++)
			{
				MeshPoint point1 = keyPoints[i];
				point1FindIndex = FindPoint(selectedPoints, point1, point2FindIndex);
				if (point1FindIndex < 0)
				{
					// A key point missing from the selection stops the rebuild, leaving the parts
					// made so far.
					break;
				}

				List<int> vertexIndexes = new List<int>();
				vertexIndexes.Add(point1.Id);
				MeshPoint point2 = (i < keyPoints.Count - 1) ? keyPoints[i + 1] : keyPoints[0];
				point2FindIndex = FindPoint(selectedPoints, point2, point1FindIndex + 1, (point) => {
					vertexIndexes.Add(point.Id);
				});

				DIYMeshCutPartData partData = new DIYMeshCutPartData {
					VertexIndexes = vertexIndexes
				};
				CutData.PartDatas.Add(partData);
			}
		}

		/// <summary>
		/// The start index is wrapped into range, then each element is visited at most once in a
		/// cycle, with runAction called on every visited point including the match; -1 means not
		/// found.
		/// </summary>
		int FindPoint(List<MeshPoint> points, MeshPoint findPoint, int startIndex, System.Action<MeshPoint> runAction = null)
		{
			startIndex %= points.Count;
			int i = startIndex;
			do
			{
				MeshPoint point = points[i];
				if (runAction != null)
				{
					runAction.Invoke(point);
				}

				if (point == findPoint)
				{
					return i;
				}

				i = (i + 1) % points.Count;
			}
			while (i != startIndex);
			return -1;
		}

		/// <summary>
		/// Produces text such as "name: { 3, 7 }"; the trailing ", " is removed, and an empty
		/// selection gives "name: {  }".
		/// </summary>
		public string Output()
		{
			string result = name + ": { ";
			if (_selectedPoints.Count > 0)
			{
				foreach (MeshPoint point in _selectedPoints)
				{
					result += point.Id + ", ";
				}
				result = result.Remove(result.Length - 2);
			}
			result += " }";
			return result;
		}
	}
}
