/*
 * A country button for a selection list that shows name and flag and swaps its background between
 * the normal and focus sprites as it is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using strange.extensions.signal.impl;
using ZenmeNia;

public class SelectCountryItemButton : TallenorUINormalButton
{

    public Action<SelectCountryItemButton> onButtonClick;
    [SerializeField]
    Image m_BgImage;

    [SerializeField]
    Text m_CountryText;

    [SerializeField]
    Image m_FlagImage;

    [SerializeField]
    Sprite m_Normal;
    
    [SerializeField]
    Sprite m_Focus;



    [HideInInspector]
    public bool isSelect = false;



    [HideInInspector]
	public string CountryName = string.Empty;

	[HideInInspector]
	public string CountryIconName = string.Empty;

    protected override void OnClick()
    {
       base.OnClick();
       // onButtonClick must be assigned before the first click, as it is invoked without a null
       // check.
       onButtonClick(this);
    }

    public void Init(string countryName, string countryIconPath)
    {
        m_CountryText.text = countryName;
        ZenmeNia.TallenorSprite.SetSprite(m_FlagImage, countryIconPath);  
        CountryName = countryName;
        CountryIconName = countryIconPath;
    }


    public void SetSelect(bool select){
        // Setting the state it already has does nothing.
        if (select == isSelect) {
            return;
        }
        isSelect = select;

        if(isSelect){
             m_BgImage.sprite = m_Focus;
        }else{
            m_BgImage.sprite = m_Normal;
        }
    }
}
