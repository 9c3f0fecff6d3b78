/*
 * In debug store mode, redirects a store item button's clicks to StoreSkipPopup for that button's
 * store ID, but only while that item is still unpurchased.
 */
using ZenmeNia;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using Game;

public class GameStoreItemButton : GameView , IPointerClickHandler
{
    [Inject]
    public TallenorStoreControl storeControl { get; set; }
    private TallenorStoreID m_StoreID;
    protected override void Start()
    {
        base.Start();
        TallenorStoreItemButton storeItemButton = GetComponent<TallenorStoreItemButton>();
        // In any other case the component removes itself and leaves the button's own click
        // handling untouched.
        if (!TallenorDebugSettingsData.Instance.IsDebugStoreMode || storeItemButton == null || storeControl.IsPurchased(storeItemButton.StoreID))
        {
            Destroy(this);
            return;
        }

        m_StoreID = storeItemButton.StoreID;
        storeItemButton.handleClick = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        StoreSkipPopup.Create(m_StoreID);
    }
}
