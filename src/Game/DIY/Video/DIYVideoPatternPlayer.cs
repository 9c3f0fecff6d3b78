/*
 * Shared playback for the pattern, sticker and custom-pattern steps. These differ only in where
 * their recorded tick list and pattern definitions come from. Prepare loads the dress, asks the
 * subclass for the tick data and an id-to-pattern dictionary, and builds a DIYVideoPatternPutter
 * with them. Play runs a coroutine that hands each tick to the putter at a fixed interval. When
 * the ticks run out, the putter's canvas textures are applied, the putter is destroyed, and the
 * owning unit is notified.
 */
using ZenmeNia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.DIY.Video
{
	/// <summary>
	/// 图案基础播放者
	/// </summary>
	public abstract class DIYVideoPatternBasePlayer : DIYVideoStepPlayer
	{
		#region Attribute

		private DIYVideoPatternData _videoPatternData;
		/// <summary>
		/// Maps a pattern id to its definition. The putter resolves each tick's PatternId against
		/// it.
		/// </summary>
		private Dictionary<string, DIYPatternData> _patternDataDic;

		[SerializeField]
		private DIYVideoPatternPutter _patternPutterPrefab;
		private DIYVideoPatternPutter _patternPutter;

		[SerializeField]
		private float _playInterval = 0.2f;

		#endregion

		protected DIYVideoPatternBasePlayer(DIYStepType stepType, CameraCutscene.CameraPoint cameraPoint)
			: base(stepType, cameraPoint, DIYTargetItemType.Final) { }

		public override void Prepare(int dataIndex)
		{
			base.Prepare(dataIndex);
			InitDatas(dataIndex);
			InitPutter();
		}

		public override void Play()
		{
			StartCoroutine(PatternProcess());
		}

		protected override void OnPlayEnd()
		{
			ApplyDress();
			CleanPutter();
			base.OnPlayEnd();
		}

		private IEnumerator PatternProcess()
		{
			// Computed once per Play, so a later speed change does not affect a running playback.
			// For example, 0.2 seconds at a multiple of 4 gives 0.05 seconds between ticks.
			var interval = _playInterval / PlaySpeedMultiple;
			foreach (var tickData in _videoPatternData.TickDatas)
			{
				_patternPutter.PatternTick(tickData);

				// The wait also follows the last tick, so OnPlayEnd comes one interval after it.
				yield return new WaitForSeconds(interval);
			}
			OnPlayEnd();
		}

		#region Update

		/// <summary>
		/// 根据索引初始化视频数据
		/// </summary>
		private void InitDatas(int dataIndex)
		{
			_videoPatternData = InitVideoData(dataIndex);
			_patternDataDic = InitPatternDatas();
		}

		/// <summary>
		/// Keeps the first entry for each id and skips later duplicates, so Add never throws on a
		/// repeated id.
		/// </summary>
		protected void CollectPatternDatas(List<DIYPatternData> patternDatas, Dictionary<string, DIYPatternData> patternDataDic)
		{
			foreach (var data in patternDatas)
			{
				if (patternDataDic.ContainsKey(data.Id))
					continue;
				patternDataDic.Add(data.Id, data);
			}
		}

		#endregion

		#region init
		/// <summary>
		/// Subclasses pick this step's recorded tick list by data index.
		/// </summary>
		protected abstract DIYVideoPatternData InitVideoData(int dataIndex);

		/// <summary>
		/// Subclasses build the id lookup that the putter resolves PatternId against.
		/// </summary>
		protected abstract Dictionary<string, DIYPatternData> InitPatternDatas();

		/// <summary>
		/// 初始化放置器
		/// </summary>
		private void InitPutter()
		{
			var skinnedRenderer = DressGo.GetComponentInChildren<SkinnedMeshRenderer>();
			_patternPutter = TallenorLoad.Instantiate<DIYVideoPatternPutter>(_patternPutterPrefab.gameObject, transform, TallenorLoad.TransStayOption.Local);
			_patternPutter.TargetRenderer = skinnedRenderer;
			_patternPutter.TargetCamera = Owner.SceneCamera;
			_patternPutter.RotateTargetTrans = RotateTargetTrans;
			// The putter's auto-property holds this same dictionary instance.
			_patternPutter.PatternDatas = _patternDataDic;
		}

		/// <summary>
		/// 清理放置器
		/// </summary>
		private void CleanPutter()
		{
			if (_patternPutter == null)
				return;
			Destroy(_patternPutter.gameObject);
			_patternPutter = null;
		}

		/// <summary>
		/// 保存服装
		/// </summary>
		private void ApplyDress()
		{
			_patternPutter.ApplyCanvasTextures();
		}
		#endregion
	}

	/// <summary>
	/// 视频图案播放者
	/// </summary>
	public class DIYVideoPatternPlayer : DIYVideoPatternBasePlayer
	{
		public DIYVideoPatternPlayer() : base(DIYStepType.Pattern, CameraCutscene.CameraPoint.Pattern) { }

		protected override DIYVideoPatternData InitVideoData(int dataIndex)
		{
			return Owner.ContentData.PatternDatas[dataIndex];
		}

		protected override Dictionary<string, DIYPatternData> InitPatternDatas()
		{
			var patternDatas = Owner.DIYConfigData.PatternConfigData.ItemDatas;
			// Capacity matches the source list. Duplicate ids only leave it partly unused.
			var dic = new Dictionary<string, DIYPatternData>(patternDatas.Count);
			CollectPatternDatas(patternDatas, dic);
			return dic;
		}
	}

	/// <summary>
	/// 视频贴纸播放者
	/// </summary>
	public class DIYVideoStickerPlayer : DIYVideoPatternBasePlayer
	{
		public DIYVideoStickerPlayer() : base(DIYStepType.Sticker, CameraCutscene.CameraPoint.Sticker) { }

		protected override DIYVideoPatternData InitVideoData(int dataIndex)
		{
			return Owner.ContentData.StickerDatas[dataIndex];
		}

		protected override Dictionary<string, DIYPatternData> InitPatternDatas()
		{
			var stickerDatas = Owner.DIYConfigData.StickerConfigData.ItemDatas;
			var dic = new Dictionary<string, DIYPatternData>(stickerDatas.Count);
			CollectPatternDatas(stickerDatas, dic);
			return dic;
		}
	}

	/// <summary>
	/// 视频自定义图案播放者
	/// </summary>
	public class DIYVideoPatternCustomPlayer : DIYVideoPatternBasePlayer
	{
		public DIYVideoPatternCustomPlayer() : base(DIYStepType.Custom, CameraCutscene.CameraPoint.Custom) { }

		protected override DIYVideoPatternData InitVideoData(int dataIndex)
		{
			return Owner.ContentData.PatternCustomDatas[dataIndex];
		}

		protected override Dictionary<string, DIYPatternData> InitPatternDatas()
		{
			// Custom patterns come from DIYCustomizedControl's customized pattern list rather than
			// from DIYConfigData.
			var allCustomizedPatternDatas = Customized.DIYCustomizedControl.Instance.AllCustomizedPatternDatas;
			var dic = new Dictionary<string, DIYPatternData>(allCustomizedPatternDatas.Count);
			CollectPatternDatas(allCustomizedPatternDatas, dic);
			return dic;
		}
	}
}
