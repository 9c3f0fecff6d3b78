/*
 * Base for panels laid side by side by DIYVideoUIContentSizeFitter: subclasses give a width ratio
 * of the canvas, build and tear down their UI in Init and Clean, and may raise OnSizeChanged.
 */
using strange.extensions.signal.impl;
using System;
using TabTale;
using UnityEngine;

namespace Game.DIY.Video
{
	public abstract class DIYVideoUIBaseContent : GameView
	{
		private RectTransform _rectTrans;

		public Action OnSizeChanged;

        public abstract float SizeRatio { get; }

		[Inject]
        public DIYVideoRecordData RecordData { get; set; }

		public abstract void Init();

		public abstract void Clean();

		public RectTransform RectTrans
		{
			get
			{
				if (_rectTrans == null)
				{
					_rectTrans = transform as RectTransform;
				}

				return _rectTrans;
			}
		}
    }
}
