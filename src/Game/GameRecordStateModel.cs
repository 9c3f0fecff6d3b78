/*
 * Holds the persistent game record on top of StateModel<GameRecordData>. Typed properties read
 * _data directly, and each setter writes its field and calls Save at once. A free-form key-value
 * store lives as a JSON string in _data.SaveStr: it is parsed lazily into JsData, changed through
 * the SetData overloads and serialized back by StateSave. Entered scenes are kept as one
 * ';'-separated string.
 */
using System;
using System.Collections.Generic;
using TabTale;
using ZenmeNia;

namespace Game
{
	public class GameRecordStateModel : StateModel<GameRecordData>
	{

		public GameRecordStateModel()
		{
		}

		/// <summary>
		/// Parsed from SaveStr only on first access and reused afterwards, so key-value changes
		/// must go through JsData and StateSave to reach the saved string.
		/// </summary>
		LitJson.JsonData m_JsData;
		public LitJson.JsonData JsData
		{
			get
			{
				if (m_JsData == null)
				{
					m_JsData = LitJson.JsonMapper.ToObject(_data.SaveStr);
				}
				return m_JsData;
			}
		}

		#region update info
		//是否为首次安装版本
		public bool AppIsNewInstalled
		{
			get
			{
				bool isFirst = false;
				return isFirst;
			}
		}
		public string AppVersion
		{
			get
			{
				return _data.appVersion;
			}
		}
		#endregion

		#region  每次进入游戏独立数据
		/// <summary>
		/// Each setter in this class saves right after assigning, so setting several properties in
		/// a row saves once per assignment.
		/// </summary>
		public int totalTime
		{
			get
			{
				return _data.totalTime;
			}
			set
			{
				_data.totalTime = value;
				Save();
			}
		}
		public int totalSessionNum
		{
			get
			{
				return _data.totalSessionNum;
			}
			set
			{
				_data.totalSessionNum = value;
				Save();
			}
		}
		public int totalPurchaseNum
		{
			get
			{
				return _data.totalPurchaseNum;
			}
			set
			{
				_data.totalPurchaseNum = value;
				Save();
			}
		}

		/// <summary>
		/// Example: stored ";Map;Makeup" becomes ";Map;Makeup;", so checking Makeup finds
		/// ";Makeup;" and returns false, meaning not the first entry.
		/// </summary>
		public bool firstEnterScene(Enum pSceneId)
		{
			// This matches a whole ';'-separated entry in the string of entered scenes.
			return !(_data.firstEnterScenes + ";").Contains(";" + pSceneId.ToString() + ";");
		}

		/// <summary>
		/// Passing true removes the scene so it counts as first again, and false appends it; if the
		/// scene is already in the requested state, nothing changes and nothing is saved. Removal
		/// example: ";Map;Makeup" plus ";" with ";Map;" replaced by ";" gives ";Makeup;", trimmed
		/// to ";Makeup".
		/// </summary>
		public void SetFirstEnteredScene(Enum pSceneId, bool pIsFirst = false)
		{
			if (pIsFirst && !firstEnterScene(pSceneId))
			{
				_data.firstEnterScenes = (_data.firstEnterScenes + ";").Replace(";" + pSceneId.ToString() + ";", ";").TrimEnd(';');
				Save();
				return;
			}
			if (!pIsFirst && firstEnterScene(pSceneId))
			{
				_data.firstEnterScenes += ";" + pSceneId.ToString();
				Save();
			}
		}

		public string EnteredScenesString
		{
			get
			{
				return _data.firstEnterScenes;
			}
		}

		public string GetFinishedPhotoGestureTips()
		{
			return _data.finishedPhotoGestureTips;
		}

		public void SetFinishedPhotoGestureTips(string pGestureTip)
		{
			// Appends with a leading ';' and does not check for duplicates.
			_data.finishedPhotoGestureTips += ";" + pGestureTip;
			Save();
		}

		public bool firstMainEndRateUsUsed
		{
			get
			{
				return _data.firstMainEndRateUsUsed;
			}
			set
			{
				_data.firstMainEndRateUsUsed = value;
				Save();
			}
		}

		public DateTime nextDailyTime
		{
			get
			{
				return _data.dailyTime;
			}
			set
			{
				_data.dailyTime = value;
				Save();
			}
		}

		public bool firstMsgShowed
		{
			get { return _data.firstMsgShowed; }
			set { _data.firstMsgShowed = value; Save(); }
		}

		public bool firstNextTowMsgShowed
		{
			get { return _data.firstMsgTwoNextShowed; }
			set { _data.firstMsgTwoNextShowed = value; Save(); }
		}

		public int IsGodOrReset
		{
			get { return _data.isGodOrReset; }
			set { _data.isGodOrReset = value; Save(); }
		}
		public int DurationTime
		{
			get { return _data.durationTime; }
			set { _data.durationTime = value; Save(); }
		}

		public int SceneEntryCount
		{
			get { return _data.scene_entry_count; }
			set
			{
				_data.scene_entry_count = value;
				Save();
			}
		}
		public int HomeGiftOpened
		{
			get { return _data.homeGiftOpened; }
			set
			{
				_data.homeGiftOpened = value;
				Save();
			}
		}

		public int HomeGiftUsed
		{
			get { return _data.homeGiftUsed; }
			set
			{
				_data.homeGiftUsed = value;
				Save();
			}
		}

		public int HomeGiftRemoved
		{
			get { return _data.homeGiftRemoved; }
			set
			{
				_data.homeGiftRemoved = value;
				Save();
			}
		}


		public List<string> dressupAchievementsList
		{
			get { return _data.dressupAchievementsList; }
			set
			{
				_data.dressupAchievementsList = value;
				Save();
			}
		}

		public List<string> makeupAchievementsList
		{
			get { return _data.makeupAchievementsList; }
			set
			{
				_data.makeupAchievementsList = value;
				Save();
			}
		}

		public List<int> danceMovesAchievementsList
		{
			get { return _data.danceMovesAchievementsList; }
			set
			{
				_data.danceMovesAchievementsList = value;
				Save();
			}
		}

		public List<string> nailAchievementsList
		{
			get { return _data.nailAchievementsList; }
			set
			{
				_data.nailAchievementsList = value;
				Save();
			}
		}

		public List<string> leagueAchievementsList
		{
			get { return _data.leagueAchievementsList; }
			set
			{
				_data.leagueAchievementsList = value;
				Save();
			}
		}

		#endregion

		#region 独立数据接口
		/// <summary>
		/// Each overload writes one key and then re-serializes the whole JSON object through
		/// StateSave.
		/// </summary>
		public void SetData(string key, bool value)
		{
			JsData[key] = value;

			StateSave();
		}
		public void SetData(string key, int value)
		{
			JsData[key] = value;

			StateSave();
		}
		public void SetData(string key, float value)
		{
			JsData[key] = value;

			StateSave();
		}
		public void SetData(string key, string value)
		{
			JsData[key] = value;

			StateSave();
		}

		public bool GetBool(string key)
		{
			// A missing key reads as false; otherwise the value's JSON text, such as "true", is
			// parsed.
			if (!CCTool.JSContainsKey(JsData, key))
				return false;

			string ls = JsData[key].ToJson();
			return Boolean.Parse(ls);
		}
		public int GetInt(string key)
		{
			// A missing key reads as 0.
			if (!CCTool.JSContainsKey(JsData, key))
				return 0;

			string ls = JsData[key].ToJson();
			return Int32.Parse(ls);
		}

		public float GetFloat(string key)
		{
			if (!CCTool.JSContainsKey(JsData, key))
				return 0;

			string ls = JsData[key].ToJson();
			// The invariant culture makes '.' read as the decimal point under any device locale.
			return float.Parse(ls, System.Globalization.CultureInfo.InvariantCulture);
		}
		public string GetString(string key)
		{
			if (!CCTool.JSContainsKey(JsData, key))
				return string.Empty;

			// Uses ToString rather than ToJson, unlike the bool, int and float getters.
			string ls = JsData[key].ToString();
			return ls;
		}

		public bool HasKey(string key)
		{
			if (!CCTool.JSContainsKey(JsData, key))
				return false;
			return true;
		}

		protected void StateSave()
		{
			// The cached JsData is written back to SaveStr before the record is saved.
			_data.SaveStr = JsData.ToJson();
			Save();
		}
		#endregion

		#region guild


		/// <summary>
		/// The guide stays enabled until SetGuideFinished stores true under its key; a key that was
		/// never set reads as false, so the guide is enabled.
		/// </summary>
		public bool GetGuideEnable(string key)
		{
			return !GetBool(key);
		}
		public void SetGuideFinished(string key)
		{
			this.SetData(key, true);
		}

		#endregion

		#region New Style
		public int PermissionRequestFlag
		{
			get
			{
				return _data.permissionRequestFlag;
			}
			set
			{
				_data.permissionRequestFlag = value;
				Save();
			}
		}
		public bool IsIntroFinished
		{
			get
			{
				return _data.isIntroFinished;
			}
			set
			{
				_data.isIntroFinished = value;
				Save();
			}
		}
		public bool IsFTUEFinished
		{
			get
			{
				return _data.isFTUEFinished;
			}
			set
			{
				_data.isFTUEFinished = value;
				Save();
			}
		}
		public bool IsRegisterNotifications
		{
			get
			{
				return _data.isRegisterNotifications;
			}
			set
			{
				_data.isRegisterNotifications = value;
				Save();
			}
		}

		public int GameFlowStep
		{
			get
			{
				return _data.gameFlowStep;
			}

			set
			{
				_data.gameFlowStep = value;
				Save();
			}
		}
		public bool IsGameShowedRateUs
		{
			get
			{
				return _data.isGameShowedRateUs;
			}
			set
			{
				_data.isGameShowedRateUs = value;
				Save();
			}
		}
		#endregion
	}




}
