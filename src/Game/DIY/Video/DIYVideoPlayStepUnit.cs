/*
 * Plays a video's DIY steps in the order given by the content data's StepSequence. Init sets the
 * scene type and dress on the target group, points the camera control at the scene camera, and
 * registers the child DIYVideoStepPlayers by step type. For each step, Prepare moves the scene
 * camera under the step's viewpoint and switches the background. It then prepares the player with
 * that step's run count and realigns the camera. Play starts the player two frames later. The
 * player reports back through OnStepVideoEnd, which advances that step's count and calls the base
 * end callbacks.
 */
using ZenmeNia;
using System.Collections.Generic;
using UnityEngine;

namespace Game.DIY.Video
{
	/// <summary>
	/// 按步骤的播放单元
	/// </summary>
	public class DIYVideoPlayStepUnit : DIYVideoPlayBaseUnit<DIYStepType>
	{
		#region Attribute

		private List<DIYStepType> _unitDatas;
		protected override List<DIYStepType> UnitDatas
		{
			// Read from the content data once and then cached.
			get { return _unitDatas ?? (_unitDatas = ContentData.StepSequence); }
		}

		[SerializeField]
		private DIYSceneTargetGroup _targetGroup;

		#region Target

		/// <summary>
		/// 步骤视频使用的服装数据
		/// </summary>
		private DIYItemData _dressItemData;

		#endregion

		#region Play

		/// <summary>
		/// 记录各个步骤已播放的视频数
		/// </summary>
		private Dictionary<DIYStepType, int> _stepIndexes;
		/// <summary>
		/// 所有步骤播放者的字典
		/// </summary>
		private Dictionary<DIYStepType, DIYVideoStepPlayer> _stepPlayers;
		/// <summary>
		/// 当前的步骤播放者
		/// </summary>
		private DIYVideoStepPlayer _stepPlayer;
		
		#endregion

		#region Camera

		[SerializeField]
		private DIYCameraControl _cameraControl;

		/// <summary>
		/// 母体摄像机可查看范围的初始留白安全百分比
		/// </summary>
		[SerializeField]
		private Vector2 _cameraEdgeXBaseRatio = new Vector2(0.05f, 0.05f);

		#endregion

		#endregion

		public DIYVideoPlayStepUnit() : base(DIYVideoUnitType.DIYStep) { }

		public override void Init(DIYVideoPlayer owner)
		{
			base.Init(owner);
			InitTarget();
			InitCamera();
			InitSteps();
		}

		/// <summary>
		/// 从视频素材数据获取服装等内容来准备视频和给服装
		/// </summary>
		protected override void Prepare(DIYStepType unitData)
		{
			PrepareStepVideo(unitData);
		}

		protected override void Play(DIYStepType unitData)
		{
			PlayStepVideo();
		}

		#region 参考
		[Inject]
		public DIYConfigData DIYConfigData { get; set; }
		#endregion

		#region 适应目标

		public DIYSceneTargetGroup TargetGroup { get { return _targetGroup; } }

		/// <summary>
		/// 步骤视频使用的服装数据
		/// </summary>
		public DIYItemData DressItemData
		{
			get { return _dressItemData; }
			set
			{
				// Setting the same item data again skips the target group update.
				if (_dressItemData == value)
					return;
				_dressItemData = value;
				_targetGroup.UpdateDressIdByData(_dressItemData);
			}
		}

		/// <summary>
		/// 初始化目标
		/// </summary>
		private void InitTarget()
		{
			var sceneData = DIYConfigData.CurrSceneConfigData;
			_targetGroup.CurrSceneType = sceneData.SceneType;
			// Goes through the DressItemData setter so the target group also receives the dress.
			DressItemData = sceneData.GetItemData(Owner.ContentData.ItemId);
		}

		/// <summary>
		/// 在目标组加载指定类型的物体并将该物体在加载完毕后回调返回
		/// </summary>
		public void LoadTargetItemGo(DIYTargetItemType itemType, System.Action<GameObject> endAction)
		{
			_targetGroup.LoadTargetItemGo(itemType, endAction);
		}

		/// <summary>
		/// 卸载目标组内指定类型的物体
		/// </summary>
		public void UnloadTargetItemGo(DIYTargetItemType itemType)
		{
			_targetGroup.UnloadTargetItemGo(itemType);
		}

		/// <summary>
		/// 获取目标组内指定类型物品的父节点
		/// </summary>
		public Transform GetTargetItemParent(DIYTargetItemType itemType)
		{
			return _targetGroup.GetTargetItemParent(itemType);
		}

		/// <summary>
		/// 激活或关闭指定类型的目标娃娃
		/// </summary>
		public void ActivateTargetLocation(DIYTargetItemType itemType, bool active)
		{
			_targetGroup.ActivateTargetLocation(itemType, active);
		}
		#endregion

		#region Step

		/// <summary>
		/// 初始化所有步骤
		/// </summary>
		private void InitSteps()
		{
			var stepPlayers = GetComponentsInChildren<DIYVideoStepPlayer>();
			_stepPlayers = new Dictionary<DIYStepType, DIYVideoStepPlayer>(stepPlayers.Length);
			_stepIndexes = new Dictionary<DIYStepType, int>(stepPlayers.Length);
			foreach (var player in stepPlayers)
			{
				// Only the first player of each step type is used; a later child with the same
				// StepType is ignored. Every registered step starts at index 0, so the first run
				// of a step prepares data index 0.
				if (_stepPlayers.ContainsKey(player.StepType))
					continue;
				_stepPlayers.Add(player.StepType, player);
				_stepIndexes.Add(player.StepType, 0);
				player.Owner = this;
			}
		}

		/// <summary>
		/// 准备对应的步骤视频
		/// </summary>
		private void PrepareStepVideo(DIYStepType stepType)
		{
			// A step with no player clears _stepPlayer. PlayStepVideo then ends that step at once.
			if (!_stepPlayers.ContainsKey(stepType))
			{
				_stepPlayer = null;
				return;
			}
			_stepPlayer = _stepPlayers[stepType];
			// The number of finished runs of this step is its data index. For example, the second
			// Pattern entry in the sequence plays PatternDatas[1].
			var stepIndex = _stepIndexes[stepType];
			// 设置摄像机的相对视角点
			var point = _targetGroup.GetPointTrans(_stepPlayer.CameraPoint);
			if (point != null)
			{
				ZenmeNia.TallenorLoad.SetParent(Owner.SceneCamera, point, ZenmeNia.TallenorLoad.TransStayOption.Non);
			}
			// 设置背景
			var bgData = DIYConfigData.GetBackgroundData(_stepPlayer.StepType);
			if (bgData != null)
				_targetGroup.SwitchBackground(bgData.BgAssetPath);
			// 准备视频
			_stepPlayer.Prepare(stepIndex);
			// 调整摄像机位置
			ResetCameraPosition(_stepPlayer);
		}

		private void PlayStepVideo()
		{
			if (_stepPlayer == null)
			{
				OnUnitPlayWillEnd();
				OnUnitPlayEnd();
				return;
			}
			// Play runs two frames after this call rather than immediately.
			StartCoroutine(TallenorWait.WaitForFrame(2, _stepPlayer.Play));
		}

		/// <summary>
		/// Called from the step player's OnPlayEnd. A step type that was never registered still
		/// ends the unit without counting.
		/// </summary>
		public void OnStepVideoEnd(DIYStepType stepType)
		{
			if (_stepIndexes.ContainsKey(stepType))
			{
				_stepIndexes[stepType]++;
			}
			OnUnitPlayWillEnd();
			OnUnitPlayEnd();
		}

		#endregion

		#region Camera

		/// <summary>
		/// 初始化摄像机控制
		/// </summary>
		private void InitCamera()
		{
			_cameraControl.Camera = _targetGroup.SceneCamera;
		}

		/// <summary>
		/// 将摄像机移至起始视角
		/// </summary>
		private void ResetCameraPosition(DIYVideoStepPlayer stepPlayer)
		{
			// The base edge ratio is reset each time, then the player supplies the renderers and
			// per-dress edge ratios.
			_cameraControl.EdgeXRatio = _cameraEdgeXBaseRatio;
			_cameraControl.AlignTargetRenderers = stepPlayer.AlignTargetRenderers;
			_cameraControl.AlignTargetEdgeXRatio = stepPlayer.AilgnTargetEdgeXRatio;
			_cameraControl.AlignTargetEdgeYRatio = stepPlayer.AilgnTargetEdgeYRatio;
			_cameraControl.Align();
		}

		#endregion

	}
}
