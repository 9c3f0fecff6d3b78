/*
 * A scroll-list button for one hair colour texture. Create instantiates the
 * "hair_button_colorauto" prefab. InitInfo loads the icon and paint data for the texture, names
 * the GameObject, and sets up lock state through a child GameButtonStateControl under that name. A
 * click on an unpurchased item goes to the state control's Work; otherwise onHairColorClick is
 * notified. The state control's OnReleased is wired back to the same OnClick, so both paths go
 * through one purchase check.
 */
using UnityEngine;

using ZenmeNia;
using TabTale;
using UnityEngine.UI;
using Game;

using System;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class HairSalonColorAutoButton : TallenorScrollDragButton
{
	[SerializeField]
	private Image iconImage;
	[SerializeField]
	Image m_ToolImage;

	[SerializeField]
	GameObject m_Selected;

	public int texture_index;

	private HairPaintingData m_PaintData;

	public Action<HairSalonColorAutoButton> onHairColorClick = t => { } ;

	protected GameButtonStateControl m_ButtonState;
    private TallenorLockableStateControl m_StateControl;
    private TallenorLockableItemData lockData;

    [Inject]
    public TallenorDressStateModel dressStateModel { get; set; }

	public HairPaintingData PaintData
	{
		get
		{
			return m_PaintData;
		}
	}
	public static HairSalonColorAutoButton Create(Transform parent)
	{
		HairSalonColorAutoButton go = TallenorLoad.Instantiate<HairSalonColorAutoButton>("hair_button_colorauto", parent);

		return go;
	}

	/// <summary>
	/// Example: texture 12 with sort index 7 loads "item/hair_color_012" and names the object "Hair
	/// salon_color_auto_007"; that name then serves as the item ID and flurry key.
	/// </summary>
	public void InitInfo(int _texture_index , int sort_index)
	{
		texture_index = _texture_index;
        TallenorSprite.SetSprite(iconImage, string.Format("item/hair_color_{0:D3}", _texture_index));
        iconImage.SetNativeSize();
		m_PaintData = HairColorData.Instance.GetPaintData(_texture_index);
        gameObject.name = string.Format("Hair salon_color_auto_{0:D3}",sort_index);

		InitStateControl(sort_index,this.gameObject.name);
	}

	protected override void OnClick()
	{
		base.OnClick();
		
        // With no state control on the children, the item is handled as purchased.
        if (m_ButtonState != null && !m_ButtonState.IsPurchased)
        {
            m_ButtonState.Work();
            return;
        }

		onHairColorClick(this);

		onWork();
	}

	public void SetSelected()
	{
		m_Selected.SetActive(true);
	}

	public void SetUnSelected()
	{
		m_Selected.SetActive(false);
	}

    [Inject]
    public TallenorDressStateModel dressStateModela { get; set; }
    public void InitStateControl(int index, string keyname)
    {
        m_ButtonState = GetComponentInChildren<GameButtonStateControl>();
        // Without a child GameButtonStateControl the button stays without lock state.
        if (m_ButtonState == null)
			return;

        TallenorLockableItemData lockData = new TallenorLockableItemData();
        lockData.itemId = keyname;
        lockData.storeProductId = TallenorStoreID.AllItems;
		lockData.price = 0;
		// Each of the three index % 3 branches assigns TallenorLockType.Non, so the lock type is
		// Non for any index.
		if (index % 3 == 1)
		{
            lockData.lockType = TallenorLockType.Non;
		}
		else if (index % 3 == 2)
		{
            lockData.lockType = TallenorLockType.Non;
		}
		else
		{
            lockData.lockType = TallenorLockType.Non;
		}
		lockData.flurryKey = keyname;

        m_ButtonState.InitState(lockData, dressStateModela);
        // Releases on the state control go through the same purchase gate as a normal click.
        m_ButtonState.OnReleased = OnClick;

        this.lockData = lockData;
    }

	[Inject]
	public GameGlobalData globalData { get; set; }

	void onWork()
	{
		
	}
}
