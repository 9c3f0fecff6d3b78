/*
 * A category tab in the hair salon that passes clicks to onCategoryClick. It swaps its background
 * and icon sprites between the selected and unselected looks. While selected, it reports touch as
 * disabled; Click calls OnClick directly.
 */
using UnityEngine;

using ZenmeNia;
using TabTale;
using UnityEngine.UI;
using Game;
using Game.GLD;

using System;

public class HairSalonCategoryButton : TallenorUINormalButton
{

	[SerializeField]
	private Sprite m_UnSelected;
	[SerializeField]
	private Sprite m_Selected;

	/// <summary>
	/// Starts as a no-op so OnClick can invoke it without a null check.
	/// </summary>
	public Action<HairSalonCategoryButton> onCategoryClick = obj => { };

	public HairsalonCategory category;
	public bool InSelected = false;

	[SerializeField]
	Image m_icon;
	private Image m_Background;
	protected Image background
	{
		get
		{
			// The Image on the same GameObject is fetched once and cached.
			if (m_Background == null)
			{
				m_Background = GetComponent<Image>();
			}
			return m_Background;
		}
	}

	protected override bool IsTouchEnabled
	{
		get
		{
			if (InSelected)
				return false;

			return base.IsTouchEnabled;
		}
	}

	protected override void OnClick()
	{
		onCategoryClick(this);

	}

	public void SetSelected()
	{
		background.sprite = m_Selected;
		// The icon path comes from the category with true for the selected look; SetUnSeclected
		// passes false.
		TallenorSprite.SetSprite(m_icon, HairsalonCategoryExtensions.GetSpritePath(category, true));
        InSelected = true;
	}

	public void SetUnSeclected()
	{
		background.sprite = m_UnSelected;
		TallenorSprite.SetSprite(m_icon, HairsalonCategoryExtensions.GetSpritePath(category, false));
		InSelected = false;
	}

    public void Click(){
        OnClick();
    }
}
