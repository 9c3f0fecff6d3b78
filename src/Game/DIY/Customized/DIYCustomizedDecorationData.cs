/*
 * Holds the saved placement of a single decoration, and the runtime skinned mesh, bones and
 * materials combined from all decorations of a dress.
 */
using UnityEngine;
using ZenmeNia;

namespace Game.DIY.Customized {
	public class DIYCustomizedDecorationData {
		public string ItemAssetPath;
		public TallenorTransformInfo TransformInfo;
		public int TriangeIndex; // 面的 index
	}

	// 存储自定义的装饰品数据
	public class DIYCustomizedMeshData {
		public Mesh Mesh;
		public Transform[] Bones;
		public Material[] Materials;

		public override string ToString() {
			return string.Format("Mesh: {0}, Bones: {1}, Materials: {2}", Mesh.vertexCount, Bones.Length, Materials.Length);
		}
	}
}
