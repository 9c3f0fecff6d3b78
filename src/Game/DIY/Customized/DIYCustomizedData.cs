/*
 * Stores the player's dress and pattern records as one JSON file under the app's persistent data
 * directory. The file is loaded on first access to Instance and rewritten whole after each add.
 * DressDatas and PatternDatas are ordered oldest first, which the trim methods rely on.
 * DressDataDic is an id index rebuilt from DressDatas and kept in step by the add and remove
 * methods, which do not save on their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using ZenmeNia;

namespace Game.DIY.Customized {
	public class DIYCustomizedData {
		private const string RECORD_FILE_NAME = "diy_customized_data.json";

		#region Singleton
		private static DIYCustomizedData _instance;

		[JsonIgnore]
		public static DIYCustomizedData Instance {
			get {
				// A missing or unreadable file yields an empty data set, not a null instance.
				return _instance ?? (_instance = LoadData());
			}
		}
		#endregion

		#region Data

		#region File

		private static DIYCustomizedData LoadData() {
			string filePath = GetAssetFullPath(RECORD_FILE_NAME);
			DIYCustomizedData data = TallenorData.LoadFromJsonFile<DIYCustomizedData>(filePath);
			return data ?? new DIYCustomizedData();
		}
		
		private static void SaveData() {
			// The JsonIgnore attributes keep the instance, the directory and the cached index out
			// of this output.
			string dataJson = JsonMapper.ToJson(Instance, false);
			if (string.IsNullOrEmpty(dataJson)) {
				return;
			}
			
			string filePath = GetAssetFullPath(RECORD_FILE_NAME);
			// The old file is removed first, and then the full JSON text is written again.
			if (File.Exists(filePath)) {
				File.Delete(filePath);
			}
			File.WriteAllText(filePath, dataJson);
		}

		#endregion

		#region Path

		// 存储目录
		[JsonIgnore]
		public static string AssetDirectory {
			get {
				// The directory is created on demand, so every path lookup also ensures it exists.
				string directory = Path.Combine(Application.persistentDataPath, "diy");
				if (!Directory.Exists(directory)) {
					Directory.CreateDirectory(directory);
				}
				return directory;
			}
		}

		public static string GetAssetFullPath(string path) {
			// Path.Combine returns a rooted path unchanged, so stored relative paths resolve under
			// the diy directory.
			return Path.Combine(AssetDirectory, path);
		}
		#endregion

		#region 换装数据

		// 有序的换装数据
		public List<DIYCustomizedDressData> DressDatas = new List<DIYCustomizedDressData>();

		// 下一个换装的 id
		public int NextDressId { get; set; }
		#endregion

		#region 换装缓存
		// 存储数据的 id 字典
		[JsonIgnore]
		public Dictionary<string, DIYCustomizedDressData> DressDataDic {
			get {
				if (_dressDataDic == null) {
					// When ids are duplicated, the first entry in list order wins the index slot.
					_dressDataDic = new Dictionary<string, DIYCustomizedDressData>(DressDatas.Count);
					foreach (DIYCustomizedDressData dressData in DressDatas) {
						if (_dressDataDic.ContainsKey(dressData.Id)) {
							continue;
						}
						_dressDataDic.Add(dressData.Id, dressData);
					}
				}
				return _dressDataDic;
			}
		}

		private Dictionary<string, DIYCustomizedDressData> _dressDataDic;
		#endregion

		// 获取自定义换装的数据
		public DIYCustomizedDressData GetDressData(string dressId) {
			return DressDataDic.GetValue(dressId);
		}
		
		// 添加换装的信息
		public bool AddDressData(DIYCustomizedDressData dressData) {
			// Duplicates are rejected before the list is changed, so the list and the index stay
			// matched.
			if (DressDataDic.ContainsKey(dressData.Id)) {
				return false;
			}
			DressDataDic.Add(dressData.Id, dressData);
			
			DressDatas.Add(dressData);
			
			SaveData();
			return true;
		}

		// 删除旧的的换装数据
		public void RemoveOldDressDatas(int count) {
			if (count < 0) {
				return;
			}
			if (count > DressDatas.Count) {
				count = DressDatas.Count;
			}

			for (int i = 0; i < count; i++) {
				// The ids are read from the entries about to be cut, so the index removal has to
				// happen before RemoveRange.
				DressDataDic.Remove(DressDatas[i].Id);
			}
			
			DressDatas.RemoveRange(0, count);
		}
		#endregion

		#region 图案

		// 有序的自定义图案
		public List<DIYPatternData> PatternDatas = new List<DIYPatternData>();
		// 下一个图案的后缀
		public int NextPatternId { get; set; }

		// 添加图案
		public void AddPatternData(DIYPatternData patternData) {
			PatternDatas.Add(patternData);
			SaveData();
		}
		
		// 删除旧的的图案数据
		public void RemoveOldPatternDatas(int count) {
			if (count < 0) {
				return;
			}
			if (count > PatternDatas.Count) {
				count = PatternDatas.Count;
			}

			PatternDatas.RemoveRange(0, count);
		}
		#endregion
	}
}
