using Game;
using ZenmeNia;

/// <summary>
/// Debug store mode: the tester's purchase of one product, asked of the store directly instead of
/// through the item button.
/// </summary>
public class StoreSkipPopup : TallenorGenericPopupBase
{
    private const string PrefabPath = "StoreSkipPopup";

    [Inject]
    public TallenorStoreControl storeControl { get; set; }

    private TallenorStoreID m_StoreID;

    public static void Create(TallenorStoreID storeId)
    {
        StoreSkipPopup popup = TallenorMainController.ShowPopup<StoreSkipPopup>(PrefabPath);
        popup.m_StoreID = storeId;
    }

    protected override void OnButtonClickWithButtonName(string buttonName)
    {
        if (buttonName == "Skip")
        {
            storeControl.Purchase(m_StoreID);
        }
        CloseBtnClick();
    }

    protected override void OnButtonClickWithButtonId(TallenorUIButtonID buttonID)
    {
        if (buttonID == TallenorUIButtonID.Popup_Close)
        {
            CloseBtnClick();
        }
    }
}
