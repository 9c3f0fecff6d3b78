/*
 * Shows a popup for choosing one of the catwalk photos. playerPhotoDict keys 1 to n hold the
 * shots, and key 0 holds the chosen one. Start fills each image from key i+1 and preselects the
 * second photo.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
	public class ContestCatwalkSelectPhotoView : TallenorGenericPopupBase
	{

		[SerializeField]
		Image[] contentImages;

		[SerializeField]
		TallenorUISelectableButton[] selectBtns;

		[Inject]
		public ContestData contestData { get; set; }

		protected override void Start ()
		{
			base.Start ();

			for (int i = 0; i < contentImages.Length; i++) {
				contentImages [i].sprite = CCTool.TextureToSprite (contestData.playerPhotoDict [i + 1]);
			}
			OnButtonClickWithButtonName ("btnSelectPhoto2");
		}

		protected override void OnButtonClickWithButtonName (string buttonName)
		{
			int index = -1;
			switch (buttonName) {
				case "btnSelectPhoto1":
					index = 0;
					break;
				case "btnSelectPhoto2":
					index = 1;
					break;
				case "btnSelectPhoto3":
					index = 2;
					break;
				default:
					// Other names go to the base handler with index left at -1, so selection is
					// untouched.
					base.OnButtonClickWithButtonName (buttonName);
					break;
			}

			if (index != -1) {
				for (int i = 0; i < selectBtns.Length; i++) {
					selectBtns[i].IsSelected = (index == i);
				}
				// For example, btnSelectPhoto3 gives index 2, and key 3's texture is copied into
				// key 0.
				contestData.playerPhotoDict [0] = contestData.playerPhotoDict [index + 1];
			}
		}
	}
}
