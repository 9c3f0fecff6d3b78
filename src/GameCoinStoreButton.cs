/*
 * A button that runs the base click handling and then opens the mini store for the all-items
 * product, unless global data reports that product as already purchased, in which case nothing
 * opens.
 */
using UnityEngine;
using ZenmeNia;
using Game;

public class GameCoinStoreButton : TallenorUINormalButton {
    
    [Inject]
    public GameGlobalData globalData { get; set; }

    [Inject]
    public TallenorGlobalRecordModel globalRecordModel { get; set; }
    
    protected override void OnClick()
    {
        base.OnClick();
        OpenStore();
    }

    private void OpenStore()
    {
        bool isBuy = false;

        isBuy = globalData.IsPurchased(TallenorStoreID.AllItems);
        
        if (isBuy)
            return;

        TallenorMainController.Instance.ShowMiniStorePopup(TallenorStoreID.AllItems, TallenorMiniStoreOpenType.ItemClickMiniStore);
    }


}
