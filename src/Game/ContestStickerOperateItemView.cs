/*
 * A sticker placed on the contest photo that can be selected, scaled, rotated and deleted.
 * Selecting it shows its scale handle, close button and frame, brings it to the front and
 * deselects the other stickers in contestData.Stickers. Each frame, Update derives the sticker's
 * size and rotation from the scale handle's local position and mirrors the close button opposite
 * it. Global UI button clicks deselect a selected sticker on a blank-area click or remove it on
 * the close click. CreateStickerSaveInfo captures the file name, position, size and rotation for
 * saving.
 */
using System.Collections.Generic;
using ZenmeNia;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
	public class ContestStickerOperateItemView : GameView
	{
		[UnityEngine.SerializeField]
		private Image m_ContentImage;
		
		[UnityEngine.SerializeField]
		private GameObject Content;
		
		[UnityEngine.SerializeField]
		private GameObject btnScale;
		
		[UnityEngine.SerializeField]
		private GameObject btnClose;
		
		[UnityEngine.SerializeField]
		private GameObject Frame;
		
		[Inject]
		public ContestData contestData { get; set; }
		
		[Inject] public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }
		private int m_Index = -1;

		private bool isLoad = false;

		private bool m_isSelected = false;

		/// <summary>
		/// The setter only reacts to real changes, which stops the deselect pass in
		/// UpdateSelectStatus from running again for stickers that are already unselected.
		/// </summary>
		public bool isSelected
		{
			get { return m_isSelected; }
			set
			{
				if (m_isSelected != value)
				{
					m_isSelected = value;
					UpdateSelectStatus();
				}
			}
		}
		
		protected override void AddListeners()
		{
			base.AddListeners();
			uiButtonClickSignal.AddListener(OnUIButtonClick);
		}

		protected override void RemoveListeners()
		{
			base.RemoveListeners();
			uiButtonClickSignal.RemoveListener(OnUIButtonClick);
		}
		
		protected override void Start()
		{
			base.Start();
			UpdateImage();
		}

		public void SetData(int index)
		{
			m_Index = index;
			UpdateImage();
		}

		public ContestStickerSaveInfo CreateStickerSaveInfo()
		{
			// Position comes from this object, while size and rotation come from Content, which
			// Update resizes and rotates.
			ContestStickerSaveInfo info = new ContestStickerSaveInfo()
			{
				fileName = contestData.stickerFileNames[m_Index],
				postion = transform.localPosition,
				size = Content.GetComponent<RectTransform>().GetSize(),
				rotation = Content.transform.localEulerAngles
			};
			return info;
		}

		private void UpdateImage()
		{
			if (m_Index != -1 && !isLoad)
			{
				isLoad = true;
				
				string filePath = "Stickers/" + contestData.stickerFileNames[m_Index];
				m_ContentImage.sprite = Resources.Load<Sprite>(filePath);
				
				// Applies the initial unselected state, so the handles stay hidden until the
				// sticker is selected.
				UpdateSelectStatus();
			}
		}

		protected void OnUIButtonClick(TallenorUINormalButton button)
		{
			if (!isSelected)
			{
				return;
			}
			
			// These checks only reach the selected sticker, so a close click deletes just that
			// one.
			if (button.ButtonKey == "btnFilterBlank")
			{
				isSelected = false;
			}
			else if (button.ButtonKey == "btnOperateClose")
			{
				// Removed from the shared list before it is destroyed, so later selection passes
				// don't visit it.
				contestData.Stickers.Remove(this);
				Destroy(gameObject);
			}
		}

		private void UpdateSelectStatus()
		{
			btnScale.SetActive(isSelected);
			btnClose.SetActive(isSelected);
			Frame.SetActive(isSelected);
			
			if (isSelected)
			{
				transform.SetAsLastSibling();
				// Deselecting the others goes through the property, so each of them hides its own
				// handles.
				contestData.Stickers.ForEach((item) =>
				{
					if (item.gameObject != null && item.gameObject != gameObject)
					{
						item.isSelected = false;
					}
				});
			}
		}

		private void Update()
		{
			Vector3 localPos = btnScale.transform.localPosition;
			// The handle sits on a corner of a square, so its distance divided by about √2 is half
			// the side. Example: a handle at (50, -50) has length 70.7, which gives a side of 100
			// and no rotation.
			float tWidth = ((localPos).magnitude / 1.414f) * 2f;
			Vector3 contentSize = new Vector2(tWidth, tWidth);
			Frame.GetComponent<RectTransform>().SetSize(contentSize);
			Content.GetComponent<RectTransform>().SetSize(contentSize);
			
			// Puts the close button on the opposite corner, mirrored through the centre.
			btnClose.transform.localPosition = new Vector3(-localPos.x, -localPos.y, 0);

			// The angle is measured from the resting corner direction (50, -50).
			float angle = VectorAngle(new Vector2(50, -50), new Vector2(localPos.x, localPos.y));
			Content.transform.localEulerAngles = new Vector3(0, 0, -angle);
			Frame.transform.localEulerAngles = new Vector3(0, 0, -angle);
			btnClose.transform.localEulerAngles = new Vector3(0, 0, -angle);
			btnScale.transform.localEulerAngles = new Vector3(0, 0, -angle);
		}
		
		/// <summary>
		/// Returns a signed angle. Vector2.Angle gives 0–180 degrees, and the sign of the cross
		/// product's z picks the direction: a counterclockwise turn returns a negative angle.
		/// Update negates it again, so the sticker turns the same way the handle moved.
		/// </summary>
		private float VectorAngle(Vector2 from, Vector2 to)
		{
			Vector3 cross = Vector3.Cross(from, to);
			float angle = Vector2.Angle(from, to); //计算夹角

			return cross.z > 0 ? -angle : angle;
		}
	}
}
