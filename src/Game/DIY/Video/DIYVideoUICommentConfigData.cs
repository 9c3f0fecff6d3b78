/*
 * Loads comment texts and emojis once from a JSON resource, then serves lookups by id and random
 * picks by comment level. The static Instance loads the data on first access and caches it. On
 * first use, each serialized list is turned into two lazily built caches: an id dictionary and
 * lists grouped by level. Text entries also carry emoji ids and a random count range for callers
 * to read.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using ZenmeNia;

namespace Game.DIY.Video
{
    public class DIYVideoUICommentConfigData
    {
    	#region Static
		private const string CONFIG_ASSET_PATH = "video/config/diy_video_config_data_comment";
	
		private static DIYVideoUICommentConfigData _instance;
	
		[JsonIgnore]
		public static DIYVideoUICommentConfigData Instance
		{
			get
			{
				// If LoadData returns null, nothing is cached and the next access tries loading
				// again.
				return _instance ?? (_instance = LoadData());
			}
		}
		
		private static DIYVideoUICommentConfigData LoadData()
		{
			return TallenorData.LoadFromJsonResource<DIYVideoUICommentConfigData >(CONFIG_ASSET_PATH);
		}
		#endregion
		
		#region Serializable Fields
		public List<DIYVideoUICommentTextData> TextDatas = new List<DIYVideoUICommentTextData>();
		public List<DIYVideoUICommentEmojiData> EmojiDatas = new List<DIYVideoUICommentEmojiData>();
		#endregion
		
		/// <summary>
		/// Keeps the first entry for each id and skips later duplicates. For example, entries with
		/// ids a, b, a map a to the first entry and b to the second. Capacity is the list size,
		/// which is an upper bound on the number of distinct ids.
		/// </summary>
		private Dictionary<string, T> InitContentDatas <T>(List<T> contentDatas) where T: DIYVideoUICommentContentData
		{
			Dictionary<string, T> idDataDic = new Dictionary<string, T>(contentDatas.Count);
			
			foreach (T contentData in contentDatas)
			{
				if (idDataDic.ContainsKey(contentData.Id))
				{
					continue;
				}
				idDataDic.Add(contentData.Id, contentData);
			}
			
			return idDataDic;
		}
		
		/// <summary>
		/// Groups entries by Level and keeps list order within each group, so a random pick per
		/// level draws only from that level's entries.
		/// </summary>
		private Dictionary<DIYVideoUICommentLevel, List<T>> InitLevelDatas <T>(List<T> contentDatas) where T: DIYVideoUICommentContentData
		{
			Dictionary<DIYVideoUICommentLevel, List<T>> levelDataDic = new Dictionary<DIYVideoUICommentLevel, List<T>>(contentDatas.Count);
			
			foreach (T contentData in contentDatas)
			{
				if (levelDataDic.ContainsKey(contentData.Level))
				{
					levelDataDic[contentData.Level].Add(contentData);
				}
				else
				{
					levelDataDic.Add(contentData.Level, new List<T>(){contentData});
				}
			}
			
			return levelDataDic;
		}
		
		#region Texts
		private Dictionary<string, DIYVideoUICommentTextData> _textDataDic;
		private Dictionary<string, DIYVideoUICommentTextData> TextDataDic
		{
			get
			{
				// The dictionary is built on first access and then cached, so entries added to
				// TextDatas afterwards are not reachable by id.
				return _textDataDic ?? (_textDataDic = InitContentDatas<DIYVideoUICommentTextData>(TextDatas));
			}
		}
		
		private Dictionary<DIYVideoUICommentLevel, List<DIYVideoUICommentTextData>> _levelTextDataDic;
		private Dictionary<DIYVideoUICommentLevel, List<DIYVideoUICommentTextData>> LevelTextDataDic
		{
			get
			{
				return _levelTextDataDic ?? (_levelTextDataDic = InitLevelDatas<DIYVideoUICommentTextData>(TextDatas));
			}
		}
		
		public DIYVideoUICommentTextData GetTextData(string textId)
		{
			return TextDataDic.GetValue<string, DIYVideoUICommentTextData>(textId);
		}
		
		/// <summary>
		/// The level's list is looked up with GetValue and handed to GetRandomItem. A level with no
		/// entries passes along whatever GetValue returns for a missing key.
		/// </summary>
		public DIYVideoUICommentTextData GetRandomTextData(DIYVideoUICommentLevel level)
		{
			List<DIYVideoUICommentTextData> textDatas = LevelTextDataDic.GetValue<DIYVideoUICommentLevel, List<DIYVideoUICommentTextData>>(level);
			return TallenorData.GetRandomItem<DIYVideoUICommentTextData>(textDatas);
		}
		#endregion
		
		#region Emojis
		private Dictionary<string, DIYVideoUICommentEmojiData> _emojiDataDic;
		private Dictionary<string, DIYVideoUICommentEmojiData> EmojiDataDic
		{
			get
			{
				// Cached on first access like the text dictionary, so later changes to EmojiDatas
				// do not show up here.
				return _emojiDataDic ?? (_emojiDataDic = InitContentDatas<DIYVideoUICommentEmojiData>(EmojiDatas));
			}
		}
		
		private Dictionary<DIYVideoUICommentLevel, List<DIYVideoUICommentEmojiData>> _levelEmojiDataDic;
		private Dictionary<DIYVideoUICommentLevel, List<DIYVideoUICommentEmojiData>> LevelEmojiDataDic
		{
			get
			{
				return _levelEmojiDataDic ?? (_levelEmojiDataDic = InitLevelDatas<DIYVideoUICommentEmojiData>(EmojiDatas));
			}
		}
		
		public DIYVideoUICommentEmojiData GetEmojiData(string emojiId)
		{
			return EmojiDataDic.GetValue<string, DIYVideoUICommentEmojiData>(emojiId);
		}
		
		public DIYVideoUICommentEmojiData GetRandomEmojiData(DIYVideoUICommentLevel level)
		{
			List<DIYVideoUICommentEmojiData> emojiDatas = LevelEmojiDataDic.GetValue<DIYVideoUICommentLevel, List<DIYVideoUICommentEmojiData>>(level);
			return TallenorData.GetRandomItem<DIYVideoUICommentEmojiData>(emojiDatas);
		}
		#endregion
    }

	/// <summary>
	/// Shared base for both kinds of content: Id keys the id dictionaries and Level keys the
	/// per-level groups.
	/// </summary>
	public abstract class DIYVideoUICommentContentData
	{
		public string Id = string.Empty;
		
		public DIYVideoUICommentLevel Level;
	}
	
	public class DIYVideoUICommentTextData : DIYVideoUICommentContentData
	{
		public string Text = string.Empty;
		
		public List<string> EmojiSpecifiedIds = new List<string>();
		
		public int EmojiRandomMin;
		public int EmojiRandomMax;
	}
	
	public class DIYVideoUICommentEmojiData : DIYVideoUICommentContentData
	{
		public string IconAssetPath = string.Empty;
	}
}
