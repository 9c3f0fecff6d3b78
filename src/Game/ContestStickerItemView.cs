/*
 * Shows one sticker in the contest sticker list and lets the player add it to the photo by
 * clicking it or by dragging it out. SetData assigns the index, which loads the sprite from
 * Resources/Stickers and builds the lock state: odd indices get an RV lock and even ones none. A
 * click adds the sticker at Vector3.zero unless a drag moved it or the sticker is still locked. A
 * drag end adds it at the drag copy's position. Index 0 also runs a repeating hand guide until it
 * is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game
{
	public class ContestStickerItemView : TallenorScrollDragButton
	{
		[UnityEngine.SerializeField]
		private Image m_ContentImage;

		[UnityEngine.SerializeField]
		private Image m_DragImage;

		[Inject]
		public ContestData contestData { get; set; }
		/// <summary>
		/// -1 means no data yet; UpdateImage does nothing until SetData supplies an index.
		/// </summary>
		private int m_Index = -1;

		/// <summary>
		/// Makes loading happen once, so Start and SetData together load the sprite and the store
		/// state only once, whichever of them runs after the index is set.
		/// </summary>
		private bool isLoad = false;
		
		protected GameButtonStateControl m_StateControl;

		/// <summary>
		/// Set by any drag movement and cleared on each press, so a release that ends a drag is not
		/// also treated as a click.
		/// </summary>
		private bool isMoved = false;
		
		private Coroutine guideCoroutine;
		
		protected override void Start()
		{
			base.Start();
			
			// The drag copy stays hidden until a drag begins.
			m_DragTrans.gameObject.SetActive(false);
			
			UpdateImage();
		}

		public void SetData(int index)
		{
			m_Index = index;
			UpdateImage();

			if (m_Index == 0)
			{
				guideCoroutine = StartCoroutine(ShowHandGuide());
			}
		}

		CCGuideManager guideManager = null;

		private void UpdateImage()
		{
			if (m_Index != -1 && !isLoad)
			{
				isLoad = true;

				InitStore();
				
				string filePath = "Stickers/" + contestData.stickerFileNames[m_Index];
				m_ContentImage.sprite = Resources.Load<Sprite>(filePath);
				m_DragImage.sprite =  m_ContentImage.sprite;
			}
		}

		protected override void OnClick()
		{
			if (m_Index == 0)
			{
				HideHandGuide();
			}
			
			if (isMoved)
			{
				return;
			}

			// A locked sticker starts its state control's flow instead of being added. InitStore
			// sets that control's OnReleased callback back to OnClick.
			if (m_StateControl != null)
			{
				if (!m_StateControl.IsPurchased)
				{
					m_StateControl.Work();
					return;
				}
			}
			
			base.OnClick();
			contestData.signalAddSticker.Dispatch(m_Index, Vector3.zero);
		}

		protected override void OnButtonPress(bool press)
		{
			base.OnButtonPress(press);

			if (press)
			{
				isMoved = false;
			}
		}

		protected override void OnCCDragStart(PointerEventData eventData)
		{
			base.OnCCDragStart(eventData);
			m_DragTrans.gameObject.SetActive(true);
		}

		protected override void OnCCDragMove(PointerEventData eventData)
		{
			base.OnCCDragMove(eventData);
			
			isMoved = true;
		}

		protected override void OnCCDragEnd(PointerEventData eventData)
		{
			m_DragTrans.gameObject.SetActive(false);
			// Dispatches the sticker with the drag copy's world position as the drop point, before
			// the base class ends the drag.
			contestData.signalAddSticker.Dispatch(m_Index, m_DragTrans.position);
			base.OnCCDragEnd(eventData);
		}

		bool isHideGuide = false;

		[Inject] public TallenorGlobalRecordModel globalRecordModel  { get; set; }
		[Inject] public TallenorDressStateModel dressStateModel { get; set; }

		/// <summary>
		/// Outside the first guide, the hand waits 3 s first. It then loops, showing the hand for
		/// 2.5 s and hiding it for 5 s, until isHideGuide is set.
		/// </summary>
		private IEnumerator ShowHandGuide()
		{
			if (!contestData.InFirstGuide)
			{
				yield return new WaitForSeconds(3f);
			}
			if (isHideGuide)
			{
				yield break;
			}
			
			guideManager = CCGuideManager.Create(transform);

			while (true)
			{
				if (!isHideGuide)
				{
					
					guideManager.ShowHandClick(transform.position);
				}
				else
				{
					yield break;
				}

				yield return new WaitForSeconds(2.5f);
				
				guideManager.HideHandClick();

				yield return new WaitForSeconds(5);
			}
		}

		public void HideHandGuide()
		{
			// The flag also covers a guide coroutine that has not created its manager yet, because
			// the coroutine checks the flag before creating it and on each loop.
			isHideGuide = true;
			if (guideCoroutine != null)
			{
				StopCoroutine(guideCoroutine);
			}
			if (guideManager != null)
			{
				guideManager.HideHandClick();
			}
		}
		
		private void InitStore()
		{
			TallenorLockableItemData data = new TallenorLockableItemData();
			data.itemId = $"Contest_Stickers_{m_Index.ToString()}";
			data.storeProductId = TallenorStoreID.AllItems;
			data.price = 0;
			
			// Example: index 3 gives 3 % 2 = 1, so an RV lock; index 4 gives 0, so no lock.
			int m_order = m_Index % 2;
			if (m_order == 0)
			{
				data.lockType = TallenorLockType.Non;
			}
			else if(m_order == 1)
			{
				data.lockType = TallenorLockType.RV;
			}
			m_StateControl = GetComponentInChildren<GameButtonStateControl>();
			m_StateControl.InitState(data, dressStateModel);
			m_StateControl.OnReleased = () => OnClick();
		}
	}
}
