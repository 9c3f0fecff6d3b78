/*
 * The pattern step for stickers. It fills the panel from the sticker config items, plays the
 * decoration-placing sound when an item is put on, and uses no achievement id.
 */
using ZenmeNia;

namespace Game.DIY
{
	public class DIYStepSticker : DIYStepPatternOwner
	{
		public DIYStepSticker()
			: base(DIYStepType.Sticker, global::CameraCutscene.CameraPoint.Sticker)
		{
		}

		protected override string StepAchievementId { get { return string.Empty; } }
		protected override string PutItemAudioName { get { return GameAudioData.DIY_Decoration_Placing; } }

		protected override void InitUI()
		{
			base.InitUI();
			// This runs after base.InitUI, so UIControl and the grid exist when the items are
			// created.
			var itemDatas = DIYConfigData.Instance.StickerConfigData.ItemDatas;
			InitUIItems(itemDatas);
		}
	}
}
