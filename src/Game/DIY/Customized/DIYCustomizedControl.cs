/*
 * Turns a dress object the player has edited into a stored record with texture and icon files, and
 * registers each saved record as a copy of its linked item in the asset config so it can be worn
 * straight away. It also keeps decoration meshes and textures on a role in step with what the role
 * wears. All records and counters live in DIYCustomizedData.Instance, and the oldest records and
 * their files are trimmed before each new one is added. Every role change follows the same order:
 * take a snapshot of the customized content already on the role, apply the dress change, collect
 * the customized model sets now worn, then compare the two by dress id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using LitJson;
using ZenmeNia;

namespace Game.DIY.Customized {
	/// <summary>
	/// Apart from AssetConfigHolder it holds no state, so every record, id counter and list is read
	/// from and written to DIYCustomizedData.Instance.
	/// </summary>
	public class DIYCustomizedControl {
		// 换装数量的上限
		private const int DRESS_MAX_COUNT = 10;
		// 换装图标的大小
		private const int DRESS_ICON_SIZE = 140;

		// 每块图案的大小
		public const int PATTERN_TILE_SIZE = 256;
		// 图案块的数量就是图案跨越的范围大小
		public const int PATTERN_TILE_COUNT = 3;
		// 每个图案贴图的尺寸大小
		public const int PATTERN_TILE_TEXTURE_SIZE = 512;
		// 显示图案的最大数量
		public const int PATTERN_DISPLAY_MAX_COUNT = 1;

		// 制作并保存图案的上限
		private const int PATTERN_MAX_COUNT = 20;
		// 图案框的大小
		private const float PATTERN_FRAME_SIZE = 192f;

		// 折叠的时候，图案动画停止数量的上限
		public const int PATTERN_COLLAPSE_MAX_COUNT = 10;

		// 角色的装扮动态数据
		private class CustomizedContent {
			// 装扮 id
			public readonly string Id;
			// 自定义图像的数据
			public HashSet<Texture> Textures;
			// 自定义装饰的数据
			public DIYCustomizedMeshData MeshData;

			/// <summary>
			/// Callers use object initializers that replace Textures and MeshData right after this
			/// runs, and MeshData stays null when no decoration child is found on the role.
			/// </summary>
			public CustomizedContent(string id) {
				Id = id;
				Textures = new HashSet<Texture>();
				MeshData = null;
			}
		}

		#region Singleton

		private static DIYCustomizedControl _instance;

		public static DIYCustomizedControl Instance {
			get {
				return _instance ?? (_instance = new DIYCustomizedControl());
			}
		}

		public DIYCustomizedControl() {
		}

		#endregion

		// deletes file with a given path
		private void DeleteFile(string path) {
			// Records keep string.Empty for paths they never set, so these are skipped instead of
			// being combined into the directory path.
			if (string.IsNullOrEmpty(path)) {
				return;
			}
			// Stored paths are relative to the diy storage directory, so they are resolved here
			// before any file check.
			path = DIYCustomizedData.GetAssetFullPath(path);
			if (File.Exists(path)) {
				File.Delete(path);
			}
		}

		// 给 dress sceneUI 使用
		public TallenorAssetConfigHolder AssetConfigHolder { private get; set; }

		// 将所有换装数据添加到配置文件中
		public void AddAllDressDatasInAssetConfig() {
			// AssetConfigHolder must be assigned before this runs and before any dress is
			// committed, because both paths pass it straight to AddDressDataInAssetConfig.
			foreach (DIYCustomizedDressData dressData in DIYCustomizedData.Instance.DressDatas) {
				AddDressDataInAssetConfig(dressData, AssetConfigHolder);
			}
		}

		private void AddDressDataInAssetConfig(DIYCustomizedDressData dressData, TallenorAssetConfigHolder assetConfigHolder) {
			// If the linked item is not in the config, the record is skipped without error, so it
			// stays in storage but gets no config entry.
			TallenorDressItemHolder originalItemHolder = assetConfigHolder.GetItemHolder(dressData.LinkedDressItemId);
			if (originalItemHolder == null) {
				return;
			}

			// The copy keeps every setting of the linked item and only takes the new id, so it
			// falls under the same category.
			TallenorDressItemHolder customizedItemHolder = CloneDressItemHolder(originalItemHolder, dressData.Id);
			TallenorDressCategoryHolder originalCategoryHolder =
				assetConfigHolder.GetCategoryHolder(customizedItemHolder.ParentHolder.id);
			// The ContainsKey checks make repeated registration harmless, for example when
			// AddAllDressDatasInAssetConfig runs more than once. The category dictionary and list
			// are updated together so they stay parallel.
			if (originalCategoryHolder != null && 
			    !originalCategoryHolder.ItemHolderDic.ContainsKey(customizedItemHolder.id)) {
				originalCategoryHolder.ItemHolderDic.Add(customizedItemHolder.id, customizedItemHolder);
				originalCategoryHolder.itemHolders.Add(customizedItemHolder);
			}

			if (!assetConfigHolder.ItemHolderDic.ContainsKey(customizedItemHolder.id)) {
				assetConfigHolder.ItemHolderDic.Add(customizedItemHolder.id, customizedItemHolder);
			}
		}

		// 复制原始装扮数据，各项数据与原始装扮数据参数相同，仅更换 id
		private TallenorDressItemHolder CloneDressItemHolder(TallenorDressItemHolder originalItemHolder, string id) {
			// Writing to JSON and reading it back gives a separate holder, so changing its id
			// leaves the original untouched, and the parent link is set explicitly afterwards.
			string originalItemJson = JsonMapper.ToJson(originalItemHolder, false);
			TallenorDressItemHolder customizedItemHolder = JsonMapper.ToObject<TallenorDressItemHolder>(originalItemJson, false);
			customizedItemHolder.id = id;
			customizedItemHolder.LinkParent(originalItemHolder.ParentHolder);
			return customizedItemHolder;
		}

		// 所有自定义装扮的 id：用于即时换装更新自定义的装扮
		public List<string> AllCustomizedDressIds {
			// A new list is built from the keys on each call, so callers can iterate it while
			// dresses are being added or trimmed.
			get { return new List<string>(DIYCustomizedData.Instance.DressDataDic.Keys); }
		}

		// 提交并保存装扮数据
		public string CommitDressData(string dressItemId, GameObject dressGo) {
			// An empty string is the failure result for every early exit, so callers check it
			// instead of catching exceptions.
			if (dressGo == null) {
				return string.Empty;
			}

			// (1) 整理装扮相关的数据
			DIYCustomizedDressData dressData = GenerateDressData(dressItemId, dressGo);
			// A dress object without a SkinnedMeshRenderer yields no record, and NextDressId is
			// not bumped in that case.
			if (dressData == null) {
				return string.Empty;
			}

			// （2）裁剪旧的装扮数据，确保装扮数量不超过上限：10
			CleanOldDressDatas();

			// (3) 存储装扮数据
			return AddDressData(dressData) ? dressData.Id : string.Empty;
		}
		
		private bool AddDressData(DIYCustomizedDressData dressData) {
			// A duplicate id is rejected here after the trim has already run, and the data layer
			// saves the JSON file only when the add succeeds.
			if (!DIYCustomizedData.Instance.AddDressData(dressData)) {
				return false;
			}
			
			// Reports the total number of saved dresses, not a delta, under the achievement key.
			GameCenterData.Instance.AddUserData("achievement_craftexper", DIYCustomizedData.Instance.DressDatas.Count);
			// 将装扮添加到装扮配置文件中：用于即时换装
			AddDressDataInAssetConfig(dressData, AssetConfigHolder);
			
			return true;
		}
		
		private DIYCustomizedDressData GenerateDressData(string dressItemId, GameObject dressGo) {
			SkinnedMeshRenderer dressSmr = dressGo.GetComponentInChildren<SkinnedMeshRenderer>();
			if (dressSmr == null) {
				return null;
			}

			// D3 pads the counter to three digits, so NextDressId 7 gives "diy_customized_007",
			// and 1234 gives "diy_customized_1234".
			string id = string.Format("diy_customized_{0:D3}", DIYCustomizedData.Instance.NextDressId);
			// The bumped counter reaches disk only with the next SaveData, which AddDressData
			// triggers.
			DIYCustomizedData.Instance.NextDressId++;
			// Texture and icon files are written under the new id before the record exists.
			// Gathering the decoration data also destroys the decoration children of the renderer.
			List<string> textureAssetPaths = DIYCustomizedTextureHelper.GenerateTextureDatas(dressSmr, id);
			string iconAssetPath = DIYCustomizedTextureHelper.GenerateIconData(dressGo, DRESS_ICON_SIZE, id);
			List<DIYCustomizedDecorationData> decorationDatas =
				DIYCustomizedDecorationHelper.GenerateDecorationDatas(dressSmr.transform);

			return new DIYCustomizedDressData {
				Id = id,
				LinkedDressItemId = dressItemId,
				TextureAssetPaths = textureAssetPaths,
				IconAssetPath = iconAssetPath,
				DecorationDatas = decorationDatas
			};
		}

		private void CleanOldDressDatas() {
			List<DIYCustomizedDressData> dressDatas = DIYCustomizedData.Instance.DressDatas;
			// With the limit of 10, ten stored dresses give count 1, so the oldest one goes and
			// the new one brings the total back to 10. Five stored dresses give -4, so the loop
			// does nothing and the removal call returns early.
			int count = dressDatas.Count - DRESS_MAX_COUNT + 1;
			
			for (int i = 0; i < count; i++) {
				DIYCustomizedDressData dressData = dressDatas[i];
				List<string> textureAssetPaths = dressData.TextureAssetPaths;
				foreach (string textureAssetPath in textureAssetPaths) {
					DeleteFile(textureAssetPath);
				}

				DeleteFile(dressData.IconAssetPath);
			}

			// Entries are removed from the front, because DressDatas is ordered oldest first. The
			// removal is written to disk by the SaveData inside the following add.
			DIYCustomizedData.Instance.RemoveOldDressDatas(count);
		}

		// 角色更换部位
		public void InitDressToRole(TallenorRoleEntity role) {
			// With no earlier snapshot, every customized item the role wears now is treated as new
			// and gets freshly built textures and decorations.
			Dictionary<string, CustomizedContent> originalContents =
				new Dictionary<string, CustomizedContent>(0);
			Dictionary<string, TallenorDressItemModelSet> currModelSets = CollectCustomizedModelSetsFromRole(role);
			ProcessCustomizedContents(originalContents, currModelSets);
		}

		// 角色穿上自定义的服装
		public void AddDressToRole(string dressId, TallenorRoleEntity role) {
			// Wearing an item that is already worn is a no-op, so its content is not built twice.
			if (role.Dress.ItemIsDressed(dressId)) {
				return;
			}
			
			// The snapshot must be taken before the dress change so that content belonging to
			// items about to be replaced can still be found and cleaned.
			Dictionary<string, CustomizedContent> originalContents = CollectCustomizedContentsFromRole(role);
			role.Dress.AddDressItem(dressId, null);
			Dictionary<string, TallenorDressItemModelSet> currModelSets = CollectCustomizedModelSetsFromRole(role);
			ProcessCustomizedContents(originalContents, currModelSets);
		}

		// 角色脱下自定义的服装
		public void RemoveDressFromRole(string dressId, TallenorRoleEntity role) {
			if (!role.Dress.ItemIsDressed(dressId)) {
				return;
			}
			
			Dictionary<string, CustomizedContent> originalContents = CollectCustomizedContentsFromRole(role);
			role.Dress.RemoveDressItem(dressId, null);
			Dictionary<string, TallenorDressItemModelSet> currModelSets = CollectCustomizedModelSetsFromRole(role);
			ProcessCustomizedContents(originalContents, currModelSets);
		}

		// 角色穿上自定义的服装
		public void AddDressToRole(List<string> dressIds, TallenorRoleEntity role) {
			// A null or empty list changes nothing and skips the snapshot work.
			if (dressIds == null || dressIds.Count <= 0) {
				return;
			}
			
			Dictionary<string, CustomizedContent> originalContents = CollectCustomizedContentsFromRole(role);
			role.Dress.AddDressItem(dressIds, null);
			Dictionary<string, TallenorDressItemModelSet> currModelSets = CollectCustomizedModelSetsFromRole(role);
			ProcessCustomizedContents(originalContents, currModelSets);
		}

		// 角色脱下自定义的服装
		public void RemoveDressFromRole(List<string> dressIds, TallenorRoleEntity role) {
			if (dressIds == null || dressIds.Count <= 0) {
				return;
			}

			Dictionary<string, CustomizedContent> originalContents = CollectCustomizedContentsFromRole(role);
			role.Dress.RemoveDressItem(dressIds, null);
			Dictionary<string, TallenorDressItemModelSet> currModelSets = CollectCustomizedModelSetsFromRole(role);
			ProcessCustomizedContents(originalContents, currModelSets);
		}

		// 加载装扮的图标
		public void LoadIconImage(TallenorDressItemHolder itemHolder, Image iconImage, bool nativeSize = false) {
			// No record means a built-in item, whose holder loads its own icon.
			DIYCustomizedDressData dressData = DIYCustomizedData.Instance.GetDressData(itemHolder.id);
			if (dressData == null) { // 非自定义装扮
				itemHolder.LoadIconImage(iconImage, nativeSize);
				return;
			}

			// 自定义装扮
			Sprite customizeSprite = DIYCustomizedHelper.LoadSprite(dressData.IconAssetPath, true);
			iconImage.sprite = customizeSprite;
			if (nativeSize) {
				iconImage.SetNativeSize();
			}
		}

		// 卸载装扮的图标
		public void UnloadIconImage(TallenorDressItemHolder itemHolder, Image iconImage) {
			// Only sprites of customized dresses are unloaded here, and built-in icons are left to
			// their holder.
			if (iconImage.sprite == null) {
				return;
			}
			if (!DIYCustomizedData.Instance.DressDataDic.ContainsKey(itemHolder.id)) { // 非自定义装扮
				return;
			}

			DIYCustomizedHelper.UnloadSprite(iconImage.sprite);
		}

		// 处理自定义的装扮
		private void ProcessCustomizedContents(
			Dictionary<string, CustomizedContent> originalContents,
			Dictionary<string, TallenorDressItemModelSet> currModelSets) {
			// 时时检查差异以便显示当前装扮状态
			// 剔除以前的装扮
			foreach (KeyValuePair<string, CustomizedContent> pair in originalContents) {
				// Ids still worn are kept, and only content of ids that disappeared has its
				// textures and mesh cleaned.
				if (currModelSets.ContainsKey(pair.Key)) {
					continue;
				}

				RemoveCustomizedContent(pair.Value);
			}

			// 生成并添加新的装扮
			foreach (KeyValuePair<string, TallenorDressItemModelSet> pair in currModelSets) {
				// Content for ids present both before and after the change is left as it is, so
				// nothing is rebuilt for unchanged items.
				if (originalContents.ContainsKey(pair.Key)) { // 装扮与以前相同
					continue;
				}

				DIYCustomizedDressData dressData = DIYCustomizedData.Instance.GetDressData(pair.Key);
				if (dressData == null) { // 非自定义装扮
					continue;
				}

				// Built from the saved record, not from the role, because this item was not worn
				// before the change.
				CustomizedContent content = GenerateCustomizedContent(dressData, pair.Value);
				AddCustomizedContent(content, pair.Value);
			}
		}

		// 生成自定义的装扮内容：纹理，模型
		private CustomizedContent GenerateCustomizedContent(
			DIYCustomizedDressData dressData,
			TallenorDressItemModelSet modelSet) {
			// The decoration mesh is built against the first item renderer, so the model set must
			// have at least one renderer.
			CustomizedContent content = new CustomizedContent(dressData.Id) {
				Textures = DIYCustomizedTextureHelper.GenerateTextureContent(dressData.TextureAssetPaths),
				MeshData = DIYCustomizedDecorationHelper.GenerateDecorationContent(dressData.DecorationDatas,
					modelSet.ItemRenderers[0])
			};
			return content;
		}

		// 收集自定义的装扮内容：纹理，模型
		private Dictionary<string, CustomizedContent> CollectCustomizedContentsFromRole(TallenorRoleEntity role) {
			Dictionary<string, CustomizedContent> contents = new Dictionary<string, CustomizedContent>();
			List<TallenorDressItemModelSet> allModelSets = role.Dress.GetAllDressItems();
			Dictionary<string, DIYCustomizedDressData> customizedDressItemDic =
				DIYCustomizedData.Instance.DressDataDic;
			foreach (TallenorDressItemModelSet modelSet in allModelSets) {
				string dressId = modelSet.ItemHolder.id;
				if (!customizedDressItemDic.ContainsKey(dressId)) {
					continue;
				}

				// Reads back what AddCustomizedContent put on the renderers, including the
				// decoration child under the first renderer.
				CustomizedContent content = new CustomizedContent(dressId) {
					Textures = DIYCustomizedTextureHelper.CollectTextureContent(modelSet.ItemRenderers),
					MeshData = DIYCustomizedDecorationHelper.CollectDecorationContent(modelSet.ItemRenderers[0].transform)
				};
				contents.Add(content.Id, content);
			}
			return contents;
		}

		// 只收集自定义的装扮模型集
		private Dictionary<string, TallenorDressItemModelSet> CollectCustomizedModelSetsFromRole(TallenorRoleEntity role) {
			Dictionary<string, TallenorDressItemModelSet> result = new Dictionary<string, TallenorDressItemModelSet>();
			List<TallenorDressItemModelSet> allModelSets = role.Dress.GetAllDressItems();
			Dictionary<string, DIYCustomizedDressData> customizedDressItemDic =
				DIYCustomizedData.Instance.DressDataDic;
			foreach (TallenorDressItemModelSet modelSet in allModelSets) {
				string dressId = modelSet.ItemHolder.id;
				if (!customizedDressItemDic.ContainsKey(dressId)) {
					continue;
				}

				// Built-in items are filtered out, so later comparisons only ever see customized
				// ids.
				result.Add(dressId, modelSet);
			}
			return result;
		}

		// 角色装备自定义的装扮
		private void AddCustomizedContent(CustomizedContent content, TallenorDressItemModelSet modelSet) {
			// 装备纹理
			DIYCustomizedTextureHelper.AddTextures(content.Textures, modelSet.ItemRenderers);
			// 添加装饰品
			Transform roleTransform = modelSet.ItemRenderers[0].transform;
			// Decorations are attached under the first renderer, which is where
			// CollectCustomizedContentsFromRole looks for them.
			DIYCustomizedDecorationHelper.AddDecorations(content.MeshData, roleTransform);
		}

		// 角色移除自定义的装扮
		private void RemoveCustomizedContent(CustomizedContent content) {
			// 去除纹理
			DIYCustomizedTextureHelper.CleanTextures(content.Textures);
			// 删除装饰品
			DIYCustomizedDecorationHelper.CleanDecorations(content.MeshData);
		}

		// 自定义图案

		// 所有自定义图案的列表
		public List<DIYPatternData> AllCustomizedPatternDatas {
			// Returns the stored list itself, so patterns committed or trimmed later show up
			// through the same reference.
			get { return DIYCustomizedData.Instance.PatternDatas; }
		}

		// 加载图案
		public Sprite LoadPatternSprite(DIYPatternData patternData) {
			// The IsCustomized flag picks between player-made storage and built-in assets.
			return DIYCustomizedHelper.LoadSprite(patternData.SpriteAssetPath, patternData.IsCustomized);
		}

		// 卸载图案
		public void UnloadPatternSprite(Sprite sprite) {
			DIYCustomizedHelper.UnloadSprite(sprite);
		}
		
		// 加载图案图标
		public Sprite LoadPatternIcon(DIYPatternData patternData) {
			return DIYCustomizedHelper.LoadSprite(patternData.IconAssetPath, patternData.IsCustomized);
		}

		// 卸载图案图标
		public void UnloadPatternIcon(Sprite sprite) {
			DIYCustomizedHelper.UnloadSprite(sprite);
		}
		
		// 提交图案贴图，制作图案，并存储贴图数据
		public string CommitPatternTexture(Texture2D texture) {
			// （2）裁剪旧的图案数据，确保图案数量不超过上限：20
			CleanOldPatterns();

			// （3）根据当前图案的尺寸，缩放贴图框的大小
			float mapScale = texture.width > texture.height ? PATTERN_FRAME_SIZE / texture.height : PATTERN_FRAME_SIZE / texture.width;

			// (4) 产生贴图数据，并存储图案相关数据
			string patternId = "diy_pattern_" + DIYCustomizedData.Instance.NextPatternId++;
			// mapScale makes the shorter side of the texture fit the 192 frame: a 384x256 texture
			// gives 192/256 = 0.75. The id uses NextPatternId before its post-increment, so 3
			// gives "diy_pattern_3" and leaves 4.
			DIYPatternData patternData =
				DIYCustomizedPatternHelper.GeneratePatternData(texture, patternId, mapScale, PATTERN_DISPLAY_MAX_COUNT);

			// Adding the pattern saves the JSON file, which also records the trim and the bumped
			// counter.
			DIYCustomizedData.Instance.AddPatternData(patternData);

			// 返回图案 id
			return patternData.Id;
		}

		private void CleanOldPatterns() {
			List<DIYPatternData> patternDatas = DIYCustomizedData.Instance.PatternDatas;
			// With the limit of 20, twenty stored patterns give count 1 and nineteen give 0, so
			// the new pattern keeps the total at 20 at most.
			int count = patternDatas.Count - PATTERN_MAX_COUNT + 1;
			
			for (int i = 0; i < count; i++) {
				DIYPatternData patternData = patternDatas[i];
				// The sprite file of each trimmed record is deleted before the records themselves
				// are dropped.
				DeleteFile(patternData.SpriteAssetPath);
			}

			DIYCustomizedData.Instance.RemoveOldPatternDatas(count);
		}

		// 添加对资源的引用
		public void ReferenceAsset(Object asset) {
			// Reference counting is handled entirely by DIYCustomizedHelper, and this method only
			// forwards the call.
			DIYCustomizedHelper.ReferenceAsset(asset);
		}

		// 移除对资源的引用
		public void UnReferenceAsset(Object asset) {
			DIYCustomizedHelper.UnReferenceAsset(asset);
		}

		// 图案加载
		public Sprite LoadSprite(string path, bool isCustomized) {
			return DIYCustomizedHelper.LoadSprite(path, isCustomized);
		}

		public void UnloadSprite(Sprite sprite) {
			DIYCustomizedHelper.UnloadSprite(sprite);
		}
	}
}
