/*
 * A popup controller that dispatches a "Close" store-click signal before running the base close
 * behaviour. The popup close button goes through the same path, and other button IDs are ignored.
 */
using ZenmeNia;
using UnityEngine;
using Game;

public class SpecialOfferControl : TallenorGenericPopupBase
{
    [Inject]
    public StoreClickSignal storeClickSignal { get; set; }
    [Inject]
    public GameGlobalData gameGlobalData { get; set; }
    protected override void CloseBtnClick()
    {
        storeClickSignal.Dispatch("Close");
        base.CloseBtnClick();
    }

    protected override void OnButtonClickWithButtonId(TallenorUIButtonID buttonID)
    {
        switch (buttonID)
        {
            case TallenorUIButtonID.Popup_Close:
                CloseBtnClick();
                break;
        }
    }
}
