using System.Collections.Generic;
using ZenmeNia;

namespace Game.DIY.Customized {
	// 存储自定义的装扮数据
	public class DIYCustomizedDressData {
		// 装扮 id
		public string Id = string.Empty;
		// 所关联的装扮 id
		public string LinkedDressItemId = string.Empty;
		// 自定义的贴图的资源路径
		public List<string> TextureAssetPaths = new List<string>();
		// 自定义装扮的头像的资源路径
		public string IconAssetPath = string.Empty;
		// 自定义的装饰品数据
		public List<DIYCustomizedDecorationData> DecorationDatas = new List<DIYCustomizedDecorationData>();
	}
}
