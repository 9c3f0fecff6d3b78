/*
 * A drag-capable button for one hair colour within a salon category. InitInfo sets the icon and
 * brush sprites, the paint data, an ItemID built from the sort index and the lock state from a
 * child GameButtonStateControl. OnClick sends unpurchased items to the state control; purchased
 * ones fire onHairColorClick. The click sound is played on ordinary taps but not when Click is
 * called from code. Starting a drag dispatches the stop-guide signal, and the Bubble flag blocks
 * the drag handlers.
 */
using UnityEngine;

using ZenmeNia;
using TabTale;
using UnityEngine.UI;

using System;
using Game;
using UnityEngine.EventSystems;
using Game.GLD;

public class HairSalonColorButton : TallenorScrollDragButton
{

	[SerializeField]
	private Image iconImage;
	[SerializeField]
	Image m_ToolImage;

	[SerializeField]
	GameObject m_Selected;
    public int color_index;

	private HairPaintingData m_PaintData;

	public Action<HairSalonColorButton> onHairColorClick = t => { } ;

	/// <summary>
	/// When true, drag start, move and end skip the base handling; the stop-guide signal is still
	/// sent on drag start.
	/// </summary>
	public bool Bubble;

	public Action<HairSalonColorButton> bubbleAction = (HairSalonColorButton obj) => { } ;

    [Inject]
    public HairSalonStopGuideSignal m_HairSalonStopGuideSignal { get; set; }

	GameButtonStateControl m_ButtonStateControl;

	[Inject]
	public GameGlobalData GlobalData { get; set; }

	[Inject]
	public TallenorDressStateModel dressStateModel { get; set; }

    [Inject]
    public GLDControl gldControl { get; set; }

	public HairPaintingData PaintData
	{
		get
		{
			return m_PaintData;
		}
	}

	public HairsalonCategory Category;

	private int m_sort_index;

	public static HairSalonColorButton Create(Transform parent)
	{
		HairSalonColorButton go = TallenorLoad.Instantiate<HairSalonColorButton>("hair_button_color", parent);

		return go;
	}

    [Inject]
    public TallenorGlobalRecordModel globalRecordModel { get; set; }
	/// <summary>
	/// Needs a child GameButtonStateControl, since InitState is called on it without a null check.
	/// Example: colour 5 with sort index 12 gives icon "item/hair_color_005", brush
	/// "item/hair_brush_05", ItemID "hairsalon_color_012" and object name "hair_button_color_005".
	/// </summary>
	public void InitInfo(HairPaintColorControl paint , int _color_index , int sort_index, HairsalonCategory category)
	{
        Category = category;

		this.color_index = _color_index;
        TallenorSprite.SetSprite(iconImage, string.Format("item/hair_color_{0:D3}", _color_index));
        iconImage.SetNativeSize();
        TallenorSprite.SetSprite(m_ToolImage, string.Format("item/hair_brush_{0:D2}", _color_index));
		m_PaintData = HairColorData.Instance.GetPaintData(_color_index);
        m_ButtonStateControl = GetComponentInChildren<GameButtonStateControl>();

        TallenorLockableItemData lockData = new TallenorLockableItemData();
        ItemID = string.Format("hairsalon_color_{0:D3}",sort_index);
        lockData.itemId = ItemID;
        lockData.storeProductId = TallenorStoreID.AllItems;
		m_sort_index = sort_index;
		lockData.price = 0;
		// Every branch sets TallenorLockType.Non, so the sort index does not change the lock type.
		if (sort_index% 3 ==1)
		{
            lockData.lockType = TallenorLockType.Non;
		}
		else if(sort_index % 3 ==2)
		{
            lockData.lockType = TallenorLockType.Non;
		}
		else
		{
            lockData.lockType = TallenorLockType.Non;
		}
        m_ButtonStateControl = GetComponentInChildren<GameButtonStateControl>();
        m_ButtonStateControl.InitState(lockData, dressStateModel);
        m_ButtonStateControl.OnReleased = OnClick;

        gameObject.name = string.Format("hair_button_color_{0:D3}", _color_index);
	}

	public bool PlayFreeEffect;

    public string ItemID;

    protected override void OnClick()
    {
        base.OnClick();

        // An unpurchased item only triggers the state control's Work, and the colour callback is
        // not fired.
        if (!m_ButtonStateControl.IsPurchased)
        {
            m_ButtonStateControl.Work();
            justOne = false; 
            return;
        }

        // noAudio set to true means the sound plays; Click sets it to false for one call, and it
        // is reset right after so later taps sound again.
        if(noAudio)
        	TallenorAudio.PlaySound(TallenorAudioID.Button_Click_03);
        noAudio = true;

		onHairColorClick(this);

        justOne = true;
    }

    bool justOne=true;
    bool noAudio = true;

    /// <summary>
    /// Selects the colour from code without the click sound.
    /// </summary>
    public void Click(){
    	noAudio = false;
        OnClick();
    }

    public void SetSelected()
	{
		m_Selected.SetActive(true);
	}

	public void SetUnSelected()
	{
		m_Selected.SetActive(false);
	}

	/// <summary>
	/// Cycles through three prices from a 1-based index: 1 gives 40, 2 gives 50, 3 gives 60 and 4
	/// gives 40 again. For index 0, C#'s remainder of -1 makes this return 60.
	/// </summary>
	private int GetPrice(int index)
	{
		int i = (index - 1) % 3;
		if (i == 0)
		{
			return 40;
		}
		else if(i==1)
		{
			return 50;
		}

		return 60;
	}

	protected override void OnCCDragStart(PointerEventData eventData)
	{
        // Dispatched before the Bubble check, so the guide stops even when the drag itself is
        // blocked.
        m_HairSalonStopGuideSignal.Dispatch();

		if(Bubble)
			return;
		
		base.OnCCDragStart(eventData);
	}
	protected override void OnCCDragMove(PointerEventData eventData)
	{
		if(Bubble)
			return;
		
		base.OnCCDragMove(eventData);
	}

	protected override void OnCCDragEnd(PointerEventData eventData)
	{
		if(Bubble)
			return;
		
		base.OnCCDragEnd(eventData);
	}
}
