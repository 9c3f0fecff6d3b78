/*
 * Plays the paint step of a video. Prepare loads the dress and builds a DIYVideoPaintDrawer bound
 * to its skinned renderer. Play draws the recorded strokes in order, and each stroke's completion
 * callback starts the next. After the last stroke, the canvas textures are applied, the drawer is
 * destroyed, and the owning unit is told the step ended.
 */
using ZenmeNia;
using UnityEngine;

namespace Game.DIY.Video
{
	/// <summary>
	/// 视频涂鸦播放者
	/// </summary>
	public class DIYVideoPaintPlayer : DIYVideoStepPlayer
	{
		#region Attribute

		/// <summary>
		/// 当前绘制的线条索引
		/// </summary>
		private int _lineIndex;

		private DIYVideoPaintData _videoPaintData;

		[SerializeField]
		private DIYVideoPaintDrawer _paintDrawerPrefab;
		private DIYVideoPaintDrawer _paintDrawer;

		[SerializeField]
		private float _playInterval = 0.2f;

		#endregion
		
		public DIYVideoPaintPlayer() : base(DIYStepType.Paint, CameraCutscene.CameraPoint.Paint, DIYTargetItemType.Final) { }

		public override void Prepare(int dataIndex)
		{
			base.Prepare(dataIndex);
			InitData(dataIndex);
			InitPainter();
		}

		public override void Play()
		{
			// Starts at -1 because PaintNextLine increments before reading, so the first stroke is
			// index 0. With no strokes, the step ends at once.
			_lineIndex = -1;
			PaintNextLine();
		}

		protected override void OnPlayEnd()
		{
			// Textures are applied before CleanPainter destroys the drawer that holds them.
			ApplyDress();
			CleanPainter();
			base.OnPlayEnd();
		}

		#region Paint

		/// <summary>
		/// 绘制下一根线条
		/// </summary>
		private void PaintNextLine()
		{
			_lineIndex++;
			if (_lineIndex >= _videoPaintData.TickDatas.Count)
			{
				OnPlayEnd();
				return;
			}
			var tickData = _videoPaintData.TickDatas[_lineIndex];
			// The point interval shrinks with speed: 0.2 seconds at a multiple of 2 becomes 0.1.
			_paintDrawer.PaintTick(tickData, _playInterval / PlaySpeedMultiple, PaintNextLine);
		}

		#endregion

		#region Init

		/// <summary>
		/// 根据索引初始化视频数据
		/// </summary>
		private void InitData(int dataIndex)
		{
			_videoPaintData = Owner.ContentData.PaintDatas[dataIndex];
		}

		/// <summary>
		/// 初始化绘制器
		/// </summary>
		private void InitPainter()
		{
			// DressGo is set by the load callback that base.Prepare starts.
			var skinnedRenderer = DressGo.GetComponentInChildren<SkinnedMeshRenderer>();
			_paintDrawer = TallenorLoad.Instantiate<DIYVideoPaintDrawer>(_paintDrawerPrefab.gameObject, transform, TallenorLoad.TransStayOption.Local);
			_paintDrawer.TargetRenderer = skinnedRenderer;
			_paintDrawer.TargetCamera = Owner.SceneCamera;
			_paintDrawer.RotateTargetTrans = RotateTargetTrans;
		}

		/// <summary>
		/// 清理绘制器
		/// </summary>
		private void CleanPainter()
		{
			if (_paintDrawer == null)
				return;
			Destroy(_paintDrawer.gameObject);
			_paintDrawer = null;
		}

		/// <summary>
		/// 保存服装
		/// </summary>
		private void ApplyDress()
		{
			_paintDrawer.ApplyCanvasTextures();
		}

		#endregion
	}
}
