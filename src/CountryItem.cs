/*
 * A list entry for one country that shows its uppercased name and flag, stores its name, icon path
 * and index, and turns Unity pointer events into strange signals for whoever owns it. Clicks go
 * out on onClickSignal with this GameObject, and the three drag callbacks forward their
 * PointerEventData unchanged. A click that follows a drag is swallowed through the haveDraged
 * flag, so dragging across an item does not also select it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using strange.extensions.signal.impl;
using UnityEngine.EventSystems;

public class CountryItem : TabTale.GameView,
	IPointerClickHandler,
	IBeginDragHandler, IDragHandler, IEndDragHandler {
	[SerializeField]
	Text m_CountryText;

    [SerializeField]
    public Image m_FlagImage;

	[SerializeField]
	private bool enableClick = true;

	public bool enableSelect = true;

	[HideInInspector]
	public string CountryName = string.Empty;

	[HideInInspector]
	public string CountryIconName = string.Empty;


	int curCountryIndex = 0;
	public int CurCountryIndex
	{
		get{
			return curCountryIndex;
		}
	}

	public Signal<GameObject> onClickSignal = new Signal<GameObject>();
	public Signal<PointerEventData> onBeginDragSignal = new Signal<PointerEventData>();
	public Signal<PointerEventData> onDragSignal = new Signal<PointerEventData>();
	public Signal<PointerEventData> onEndDragSignal = new Signal<PointerEventData>();

    public void Init(string countryName, string countryIconPath,int countryIndex)
    {
        // A null countryName throws here; a null icon path skips the sprite but is still stored in
        // CountryIconName.
        m_CountryText.text = countryName.ToUpper();
        if (countryIconPath != null) {
            ZenmeNia.TallenorSprite.SetSprite(m_FlagImage, countryIconPath);
        }
        CountryName = countryName;
        CountryIconName = countryIconPath;
		curCountryIndex = countryIndex;
    }

	/// <summary>
	/// Sets enableSelect and shows or hides the flag; click dispatch is gated by enableClick, which
	/// this leaves as it is.
	/// </summary>
	public void SetClickEnable( bool enable){
		enableSelect = enable;
		m_FlagImage.gameObject.SetActive (enable);
	}


    protected override void OnUnRegister() {
        onClickSignal.RemoveAllListeners();
		onBeginDragSignal.RemoveAllListeners();
		onDragSignal.RemoveAllListeners();
		onEndDragSignal.RemoveAllListeners();
        base.OnUnRegister();
    }


	/// <summary>
	/// Set by OnBeginDrag and cleared by the next click, which it cancels.
	/// </summary>
	bool haveDraged = false;
	public void OnPointerClick (PointerEventData eventData) {
		if(haveDraged){
			haveDraged = false;
			return;
		}
		if(!enableClick) {
			return;
		}
		onClickSignal.Dispatch( gameObject);			
	}
	public void OnBeginDrag (PointerEventData eventData) {
		haveDraged = true;
		onBeginDragSignal.Dispatch(eventData);
	}

	public void OnDrag (PointerEventData eventData) {
		onDragSignal.Dispatch(eventData);
	}

	public void OnEndDrag (PointerEventData eventData) {
		onEndDragSignal.Dispatch(eventData);
	}
}
