/*
 * Base class for the per-step video players. Each subclass sets its step type, camera viewpoint
 * and target item type in its constructor. The owning DIYVideoPlayStepUnit sets Owner, calls
 * Prepare with a data index, and later calls Play. The subclass calls OnPlayEnd when it finishes,
 * which reports back to the owner. Prepare loads the dress through the owner, and the dress object
 * and item data supply the camera alignment values.
 */
using TabTale;
using UnityEngine;

namespace Game.DIY.Video
{
	/// <summary>
	/// 步骤视频的播放者基类
	/// </summary>
	public abstract class DIYVideoStepPlayer : GameView
	{
		#region Attribute

		/// <summary>
		/// 步骤类型
		/// </summary>
		public DIYStepType StepType { get; private set; }
		/// <summary>
		/// 摄像机视角点类型
		/// </summary>
		public CameraCutscene.CameraPoint CameraPoint { get; private set; }
		/// <summary>
		/// 目标物品类型
		/// </summary>
		public DIYTargetItemType TargetItemType { get; private set; }
		/// <summary>
		/// 所属的播放阶段
		/// </summary>
		public DIYVideoPlayStepUnit Owner { get; set; }
		/// <summary>
		/// 需要旋转的目标的父级，例如试图旋转服装使用的是服装父级对象
		/// </summary>
		private Transform _rotateTargetTrans;
		protected Transform RotateTargetTrans
		{
			get
			{
				if (_rotateTargetTrans == null)
				{
					// Looked up through Owner on first access and cached, so Owner must be set
					// before a subclass rotates the target.
					_rotateTargetTrans = Owner.GetTargetItemParent(TargetItemType);
				}
				return _rotateTargetTrans;
			}
		}
		/// <summary>
		/// 播放服装使用的物品数据
		/// </summary>
		protected DIYItemData ItemData;
		/// <summary>
		/// 目标物品的游戏对象
		/// </summary>
		protected GameObject DressGo;

		#endregion

		protected DIYVideoStepPlayer(DIYStepType stepType, CameraCutscene.CameraPoint cameraPoint, DIYTargetItemType targetItemType)
		{
			StepType = stepType;
			CameraPoint = cameraPoint;
			TargetItemType = targetItemType;
		}

		public abstract void Play();

		#region Load
		/// <summary>
		/// 加载服装
		/// </summary>
		private void LoadDress()
		{
			ItemData = Owner.DressItemData;
			Owner.ActivateTargetLocation(TargetItemType, true);
			// DressGo is assigned only when the owner's load callback fires.
			Owner.LoadTargetItemGo(TargetItemType, (go) => { DressGo = go; });
		}
		#endregion

		#region 需要适应视图的目标

		/// <summary>
		/// 将摄像机视图适应之后的目标
		/// </summary>
		public virtual Renderer[] AlignTargetRenderers
		{
			get { return DressGo.GetComponentsInChildren<Renderer>(); }
		}

		/// <summary>
		/// 横向的留白比例，例如 {0, 0.25f} 表示左边留白 0 比例，有边留白 0.25 比例
		/// </summary>
		public Vector2 AilgnTargetEdgeXRatio
		{
			get
			{
				var dressData = ItemData.GetDressData(TargetItemType);
				// Falls back to (0, 1) when the item has no dress data for this target type; the
				// same fallback applies to the vertical ratio.
				return dressData != null ? dressData.EdgeXRatio : new Vector2(0f, 1f);
			}
		}
		/// <summary>
		/// 纵向的留白比例，例如 {0, 0.1f} 表示下边留白 0 比例，上边留白 0.1 比例
		/// </summary>
		public Vector2 AilgnTargetEdgeYRatio
		{
			get
			{
				var dressData = ItemData.GetDressData(TargetItemType);
				return dressData != null ? dressData.EdgeYRatio : new Vector2(0f, 1f);
			}
		}
		#endregion

		#region 播放速度

		/// <summary>
		/// 播放速度的倍数，默认为1，2表示播放速度是正常速度的2倍
		/// </summary>
		public float PlaySpeedMultiple
		{
			get { return _playSpeedMultiple; }
			set { _playSpeedMultiple = value; }
		}

		[SerializeField]
		private float _playSpeedMultiple = 1f;

		#endregion

		/// <summary>
		/// 准备视频
		/// </summary>
		public virtual void Prepare(int dataIndex)
		{
			LoadDress();
		}

		protected virtual void OnPlayEnd()
		{
			// Passes this step's type so the owner advances that step's run count.
			Owner.OnStepVideoEnd(StepType);
		}
	}
}
