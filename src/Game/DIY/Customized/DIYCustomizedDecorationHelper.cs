/*
 * When a dress is committed, GenerateDecorationDatas records each decoration child's transform,
 * asset path and attached triangle, then destroys the child. When the dress is worn,
 * GenerateDecorationContent instantiates each asset again and makes it rigidly skinned to the
 * bones of its attached vertex. It then merges all of them into one mesh. AddDecorations puts that
 * mesh on a renderer named "combined_decoration", which CollectDecorationContent later finds by
 * name so CleanDecorations can destroy the mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;

namespace Game.DIY.Customized {
	public static class DIYCustomizedDecorationHelper {
		private static string CombineName {
			get {
				return "combined_decoration";
			}
		}
		
		#region 角色 API
		
		// 给角色添加装饰品
		public static void AddDecorations(DIYCustomizedMeshData meshData, Transform parent) {
			// Any children copied along with the object are stripped, and a MeshCollider is
			// destroyed so the decoration renderer has no collider.
			SkinnedMeshRenderer smr = TallenorLoad.Instantiate<SkinnedMeshRenderer>(parent.gameObject);
			smr.transform.RemoveAllChildren();
			TallenorLoad.SetParent(smr, parent);
			MeshCollider meshCollider = smr.GetComponent<MeshCollider>();
			if (meshCollider != null) {
				Object.Destroy(meshCollider);
			}
			
			// This name is the only marker that CollectDecorationContent uses to find the
			// decoration renderer again.
			smr.name = CombineName;
			smr.sharedMesh = meshData.Mesh;
			smr.bones = meshData.Bones;
			smr.sharedMaterials = meshData.Materials;
		}

		// 给角色去除装饰品
		public static void CleanDecorations(DIYCustomizedMeshData meshData) {
			// Null means no decoration child was found on the role, so there is nothing to
			// destroy.
			if (meshData == null) {
				return;
			}
			Object.Destroy(meshData.Mesh);
			meshData.Mesh = null;
		}
		#endregion // 角色 API

		// 销毁物体及其父关系
		private static void DestoryGo(GameObject go) {
			// Detaching first takes the object out of its parent's children at once, while
			// Object.Destroy only acts at the end of the frame, so later child scans no longer see
			// it.
			go.transform.parent = null;
			Object.Destroy(go);
		}

		#region 生成数据

		// 用于存储结果数据：装饰件的位置，和粘合的三角面
		public static List<DIYCustomizedDecorationData> GenerateDecorationDatas(Transform parent) {
			// 收集需要的装饰件
			Dictionary<GameObject, DIYDecorationItem> itemDic = new Dictionary<GameObject, DIYDecorationItem>(parent.childCount);
			// Items are gathered first and destroyed in a second pass, so the child list does not
			// change while foreach walks it.
			foreach (Transform item in parent) {
				DIYDecorationItem decorationItem = item.GetComponentInChildren<DIYDecorationItem>();
				if (decorationItem != null) {
					itemDic.Add(item.gameObject, decorationItem);
				}
			}

			// 生成数据
			List<DIYCustomizedDecorationData> result =
				new List<DIYCustomizedDecorationData>(itemDic.Count);
			foreach (KeyValuePair<GameObject, DIYDecorationItem> pair in itemDic) {
				DIYCustomizedDecorationData data = new DIYCustomizedDecorationData {
					TransformInfo = new TallenorTransformInfo(pair.Key.transform, true),
					ItemAssetPath = pair.Value.Data.ItemAssetPath,
					TriangeIndex = pair.Value.AttachedTriangeIndex
				};
				result.Add(data);
				// 移除装饰件
				DestoryGo(pair.Key);
			}
			return result;
		}

		// 收集装饰品信息
		public static DIYCustomizedMeshData CollectDecorationContent(Transform parent) {
			// Returns the first direct child named "combined_decoration" that has a
			// SkinnedMeshRenderer, or null if there is none.
			foreach (Transform child in parent) {
				if (child.name != CombineName) {
					continue;
				}

				SkinnedMeshRenderer smr = child.GetComponent<SkinnedMeshRenderer>();
				if (smr == null) {
					continue;
				}

				return new DIYCustomizedMeshData {
					Mesh = smr.sharedMesh,
					Bones = smr.bones,
					Materials = smr.sharedMaterials
				};
			}
			return null;
		}
		#endregion

		#region 创建并添加装饰品
		
		// 生成装饰品的合并模型
		public static DIYCustomizedMeshData GenerateDecorationContent(
			List<DIYCustomizedDecorationData> itemDatas,
			SkinnedMeshRenderer targetSmr) {
			DIYCustomizedMeshData result = new DIYCustomizedMeshData();
			List<CombineInstance> combines = new List<CombineInstance>(itemDatas.Count);
			List<Transform> bones = new List<Transform>();
			List<Material> materials = new List<Material>();
			foreach (DIYCustomizedDecorationData itemData in itemDatas) {
				GameObject itemGo = TallenorLoad.Instantiate(itemData.ItemAssetPath, targetSmr.transform);
				// The saved transform places the new instance exactly where the player left the
				// decoration.
				itemData.TransformInfo.ApplyToTransform(itemGo.transform);
				// 收集装饰品数据
				DIYCustomizedMeshData itemMeshData = CollectItemMeshData(itemGo, itemData, targetSmr);
				CombineInstance combine = new CombineInstance {
					mesh = itemMeshData.Mesh,
					subMeshIndex = 0,
					transform = itemGo.transform.localToWorldMatrix
				};
				combines.Add(combine);
				
				bones.AddRange(itemMeshData.Bones);
				materials.AddRange(itemMeshData.Materials);

				DestoryGo(itemGo);
			}

			Mesh mesh = new Mesh();
			// mergeSubMeshes false keeps each item as its own submesh. useMatrices false ignores
			// the transform field, because the vertices are already in the target's local space.
			mesh.CombineMeshes(combines.ToArray(), false, false);
			mesh.RecalculateBounds();
			mesh.RecalculateNormals();
			result.Mesh = mesh;
			result.Bones = bones.ToArray();
			result.Materials = materials.ToArray();
			return result;
		}

		// 收集装饰品的模型数据
		private static DIYCustomizedMeshData CollectItemMeshData(
			GameObject itemGo,
			DIYCustomizedDecorationData itemData,
			SkinnedMeshRenderer targetSmr) {
			MeshFilter mf = itemGo.GetComponentInChildren<MeshFilter>();
			MeshRenderer mr = mf.GetComponent<MeshRenderer>();
			Mesh itemMesh = mf.sharedMesh;
			Transform itemTransform = mf.transform;
			Mesh targetMesh = targetSmr.sharedMesh;
			Transform targetTransform = targetSmr.transform;
			
			// 所依附的三角面的三个点
			int index1 = targetMesh.triangles[itemData.TriangeIndex * 3];
			// Each triangle takes three entries in the triangles array, so TriangeIndex 4 reads
			// entry 12, its first vertex, whose weights the whole decoration copies.
			BoneWeight boneWeight = targetMesh.boneWeights[index1];
			Dictionary<int, int> boneIndexDic = new Dictionary<int, int>(4);
			// Up to four distinct bones get compact indices in the order first seen: indices 12,
			// 12, 5, 0 give {12:0, 5:1, 0:2}, weights 0, 0, 1, 2, and bones and bind poses b12,
			// b5, b0.
			boneIndexDic.Add(boneWeight.boneIndex0, boneIndexDic.Count);
			if (!boneIndexDic.ContainsKey(boneWeight.boneIndex1)) {
				boneIndexDic.Add(boneWeight.boneIndex1, boneIndexDic.Count);
			}
			if (!boneIndexDic.ContainsKey(boneWeight.boneIndex2)) {
				boneIndexDic.Add(boneWeight.boneIndex2, boneIndexDic.Count);
			}
			if (!boneIndexDic.ContainsKey(boneWeight.boneIndex3)) {
				boneIndexDic.Add(boneWeight.boneIndex3, boneIndexDic.Count);
			}
			
			Mesh resultMesh = new Mesh();

			// 顶点：位置
			Vector3[] vertices = itemMesh.vertices;
			for (int i = 0; i < vertices.Length; i++) {
				// Each vertex goes from the item's local space to world space, then into the
				// target renderer's local space, where the target's bind poses apply.
				Vector3 vertex = itemTransform.TransformPoint(vertices[i]);
				vertices[i] = targetTransform.InverseTransformPoint(vertex);
			}
			// Unity requires the vertices to be set before the triangles, or the triangle indices
			// are rejected as out of range.
			resultMesh.vertices = vertices;
			
			// 顶点：三角面
			resultMesh.triangles = itemMesh.triangles;
			
			// 顶点：uv
			resultMesh.uv = itemMesh.uv;
			
			// 顶点：bones
			boneWeight.boneIndex0 = boneIndexDic[boneWeight.boneIndex0];
			boneWeight.boneIndex1 = boneIndexDic[boneWeight.boneIndex1];
			boneWeight.boneIndex2 = boneIndexDic[boneWeight.boneIndex2];
			boneWeight.boneIndex3 = boneIndexDic[boneWeight.boneIndex3];
			
			// Every vertex gets the same weight, so the decoration moves rigidly with its attached
			// vertex. Unity needs one weight per vertex, hence vertices.Length.
			BoneWeight[] boneWeights = TallenorData.CreateArray(vertices.Length, boneWeight);
			resultMesh.boneWeights = boneWeights;

			// 骨骼：bind pose
			Matrix4x4[] bindPoses = targetMesh.bindposes;
			Matrix4x4[] matrix4X4s = new Matrix4x4[boneIndexDic.Count];
			foreach (KeyValuePair<int, int> pair in boneIndexDic) {
				// The target's bind poses are copied into the compact order, so the remapped
				// weight indices point at the matching matrices.
				matrix4X4s[pair.Value] = bindPoses[pair.Key];
			}
				
			resultMesh.bindposes = matrix4X4s;

			// transform
			Transform[] bones = targetSmr.bones;
			Transform[] transforms = new Transform[boneIndexDic.Count];
			foreach (KeyValuePair<int, int> pair in boneIndexDic) {
				transforms[pair.Value] = bones[pair.Key];
			}

			// material
			Material[] materials = mr.sharedMaterials;

			return new DIYCustomizedMeshData {
				Mesh = resultMesh,
				Bones = transforms,
				Materials = materials
			};
		}
		#endregion
	}
}
