/*
 * Handles the popup's two buttons by name. "gocontest" enters the contest scene and then closes
 * through CloseBtnClick. "gostore" closes the popup before opening the all-items mini store, and
 * any other name does nothing.
 */
using UnityEngine;
using ZenmeNia;
using Game;

public class NeedBuyGoldPopupView : TallenorGenericPopupBase
{
    [Inject]
    public TallenorGlobalRecordModel GlobalRecordModel { get; set; }

    [Inject]
    public GameGlobalData GlobalData { get; set; }

    protected override void OnButtonClickWithButtonName(string buttonName)
    {
        switch (buttonName)
        {
            case "gocontest":
                TallenorMainController.EnterScene(TallenorSceneID.Contest);
                CloseBtnClick();
                break;
            case "gostore":
                ClosePopup();
                TallenorMainController.Instance.ShowMiniStorePopup(TallenorStoreID.AllItems, TallenorMiniStoreOpenType.ItemClickMiniStore);
                break;
        }
    }
}
