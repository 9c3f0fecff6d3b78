/*
 * A scrollable list button for one hair item. Create instantiates the prefab, and InitInfo loads
 * the icon, builds the item's lock data and points the state control's release callback back at
 * OnClick. OnClick reads m_ButtonStateControl, which InitInfo assigns, so InitInfo must run first.
 * An unpurchased click goes to the state control; a purchased one fires onHairItemClick. When
 * Bubble is set, drag events stop here instead of reaching the scroll-drag base.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using ZenmeNia;
using System;
using TabTale;
using Game;
using Game.GLD;

public class HairSalonItemButton : TallenorScrollDragButton
{
    public int texture_index;

    [Inject]
    public GameGlobalData GlobalData { get; set; }

    [Inject]
    public TallenorDressStateModel dressStateModel { get; set; }

    [Inject]
    public GLDControl gldControl { get; set; }

    public System.Action<HairSalonItemButton> onHairItemClick = (HairSalonItemButton t) => { };

    public bool Bubble;

    public GameObject m_Selected;
    [SerializeField]
    private Image iconImage;

    public GameButtonStateControl m_ButtonStateControl;

    public HairsalonCategory Category;
    public string ItemID;

    public bool PlayFreeEffect = false;

    public static HairSalonItemButton Create(Transform parent)
    {
        // The prefab name always comes from HairsalonCategory.HairDress, whatever category
        // InitInfo is later given.
        var o = TallenorLoad.Instantiate<HairSalonItemButton>(HairsalonCategory.HairDress.GetPrefabsName(), parent); ;

        return o;
    }

    protected override void OnClick()
    {
        // For an unpurchased item the state control's Work handles the click, and onHairItemClick
        // is not raised.
        if (m_ButtonStateControl.IsPurchased == false)
        {
            m_ButtonStateControl.Work();
            justOne = false;
            return;
        }

        // Ordinary clicks arrive with noAudio true and play the sound; Click clears it first, so
        // its call is silent, and it is reset so the next click sounds again.
        if (noAudio)
        {
            TallenorAudio.PlaySound(TallenorAudioID.Button_Click_03);
        }
        noAudio = true;
        
        onHairItemClick(this);
        justOne = true;
    }
    bool justOne = true;
    bool noAudio = true;
    /// <summary>
    /// Triggers the same path as a tap, but without the click sound.
    /// </summary>
    public void Click()
    {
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

    [Inject]
    public TallenorGlobalRecordModel globalRecordModel { get; set; }
    public void InitInfo(HairsalonCategory category, int pIconIndex)
    {
        this.Category = category;
        this.texture_index = pIconIndex;
        // D3 pads the index to three digits: index 7 gives "item/hair_007", while 1234 gives
        // "item/hair_1234".
        string resourcesPath = string.Format("item/hair_{0:D3}", texture_index);
        iconImage.SetSprite(resourcesPath);//from cocosprites
        iconImage.SetNativeSize();

        TallenorLockableItemData itemData = new TallenorLockableItemData();

        // Uses the same padding, so index 7 gives "hairsalon_shape_007"; this ID is stored on the
        // button and in the lock data.
        ItemID = string.Format("hairsalon_shape_{0:D3}", pIconIndex);
        itemData.itemId = ItemID;

        itemData.storeProductId = TallenorStoreID.AllItems;
        itemData.price = 0;
        if (pIconIndex % 3 == 0)
        {
            itemData.lockType = TallenorLockType.Non;
        }
        else if (pIconIndex % 3 == 1)
        {
            itemData.lockType = TallenorLockType.Non;
        }
        else
        {
            itemData.lockType = TallenorLockType.Non;
        }

        // Looked up from the children on every InitInfo, replacing any reference assigned in the
        // inspector.
        m_ButtonStateControl = GetComponentInChildren<GameButtonStateControl>();
        m_ButtonStateControl.InitState(itemData, dressStateModel);

        // Releasing the state control goes through OnClick, so purchase checks and item selection
        // share one path.
        m_ButtonStateControl.OnReleased = OnClick;
    }

    private int GetPrice(int index)
    {
        if (index == 1)
        {
            return 0;
        }

        // For index 4, (4 - 1) % 3 is 0, giving 60; for index 2 the result is 1, giving 40. An
        // index below 1 leaves a negative remainder in C#, which falls through to 60.
        int type = (index - 1) % 3;

        if (type == 1)
            return 40;
        else if (type == 2)
            return 50;
        else
            return 60;


    }


    protected override void OnCCDragStart(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // All three drag overrides return early while Bubble is true.
        if (Bubble)
        { return; }
        base.OnCCDragStart(eventData);
    }

    protected override void OnCCDragMove(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (Bubble)
        { return; }
        base.OnCCDragMove(eventData);
    }

    protected override void OnCCDragEnd(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (Bubble)
        { return; }
        base.OnCCDragEnd(eventData);
    }

    public System.Action<HairSalonItemButton> bubbleAction = (HairSalonItemButton obj) => { };
}
