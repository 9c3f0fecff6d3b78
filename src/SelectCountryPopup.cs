using System.Collections.Generic;
using Game;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

/// <summary>
/// The country popup the profile opens: one CountryItem a country of the config in a scroll list;
/// clicking one stores it as the player's country and closes the popup, so the profile shows it.
/// </summary>
public class SelectCountryPopup : TallenorGenericPopupBase
{
    public class CountryData
    {
        public string name;
        public string icon;
    }

    const string CONFIG_ASSET_PATH = "config/country_config";

    [SerializeField]
    ScrollRect m_ScrollRect;

    [SerializeField]
    CountryItem m_ItemPrefab;

    [Inject]
    public GameGlobalData gameGlobalData { get; set; }

    protected override void Init()
    {
        base.Init();
        List<CountryData> countries = TallenorData.LoadFromJsonResource<List<CountryData>>(CONFIG_ASSET_PATH);
        for (int i = 0; i < countries.Count; i++)
        {
            CountryItem item = Instantiate(m_ItemPrefab, m_ScrollRect.content, false);
            item.name = countries[i].name;
            item.Init(countries[i].name, countries[i].icon, i);
            item.onClickSignal.AddListener(OnCountryClick);
            item.onBeginDragSignal.AddListener(m_ScrollRect.OnBeginDrag);
            item.onDragSignal.AddListener(m_ScrollRect.OnDrag);
            item.onEndDragSignal.AddListener(m_ScrollRect.OnEndDrag);
        }
    }

    void OnCountryClick(GameObject itemObject)
    {
        gameGlobalData.roleMode.Country = itemObject.GetComponent<CountryItem>().CountryName;
        CloseBtnClick();
    }
}
