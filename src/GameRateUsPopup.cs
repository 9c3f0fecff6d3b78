/*
 * A rate-us dialog that reports the player's choice to the rate-us service and keeps a "don't ask"
 * toggle in step with its check-mark object. Start casts the injected service to the concrete
 * RateUsService, so the service must be that type. "Later" and "RateNow" report and then close the
 * popup. "AskMe" reports but leaves the popup open.
 */
using Game;
using ZenmeNia;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using TabTale;
using TabTale.Ads;
using UnityEngine;
using UnityEngine.UI;

public class GameRateUsPopup : TallenorGenericPopupBase
{
    [SerializeField]
    private GameObject m_AskTrue;
    [Inject]
    public IRateUsService rateUsService { get; set; }
    private RateUsService mRateUsService;
    private bool mAskStatus;
    protected override void Start()
    {
        askStatus = mAskStatus;
        mRateUsService = (RateUsService)rateUsService;
        base.Start();
    }
    protected override void OnButtonClickWithButtonId(TallenorUIButtonID buttonID)
    {
        base.OnButtonClickWithButtonId(buttonID);
        if (buttonID == TallenorUIButtonID.Popup_Close)
        {
            CloseBtnClick();
        }
    }
    protected override void OnButtonClickWithButtonName(string buttonName)
    {
        base.OnButtonClickWithButtonName(buttonName);
        switch (buttonName)
        {
            case "Later":
                mRateUsService.DialogResultEvent(RateUsDialogResult.Close, mAskStatus);
                CloseBtnClick();
                break;
            case "RateNow":

                mRateUsService.DialogResultEvent(RateUsDialogResult.Rate, true);
                CloseBtnClick();
                break;
            case "AskMe":
                // The toggle goes through the property so the check mark follows it. The service
                // is then switched off while the toggle is on: toggling to true gives
                // SetActive(false).
                askStatus = !mAskStatus;
                mRateUsService.DialogResultEvent(RateUsDialogResult.Close, mAskStatus);
                mRateUsService.SetActive(!mAskStatus);
                break;
        }
    }
    private bool askStatus
    {
        set
        {
            mAskStatus = value;
            m_AskTrue.SetActive(value);

        }
        get
        {
            return mAskStatus;
        }
    }



}
