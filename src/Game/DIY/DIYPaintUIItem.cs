/*
 * A selectable paint button that loads its icon from Resources, but only if PaintData was set
 * before Start. IconSprite returns whatever sprite MainImage currently shows.
 */
using UnityEngine;
using ZenmeNia;

namespace Game.DIY
{
	public class DIYPaintUIItem : TallenorUISelectableButton
	{
		public DIYPaintData PaintData { get; set; }

		protected override void Start()
		{
			base.Start();
			Init();
		}

		void Init()
		{
			if (PaintData == null) { return; }

			ButtonID = TallenorUIButtonID.DIY_PaintItem;
			MainImage.sprite = Resources.Load<Sprite>(PaintData.IconAssetPath);
		}

		/// <summary>
		/// MainImage is used
		/// </summary>
		public Sprite IconSprite { get { return MainImage.sprite; } }
	}
}
