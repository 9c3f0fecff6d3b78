/*
 * A role button that shows its background and name highlights only on the item that was clicked. A
 * click marks this item and then dispatches the shared click signal. Each listening item then
 * shows its highlights if it is marked, hides them otherwise, and clears the mark.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
public class RoleSelectItem : GameUINormalButton {

    [SerializeField]
    private Image m_BgSelect;

    [SerializeField]
    private Image m_nameSelect;

    [SerializeField]
    private Text roleNameText;
    [SerializeField]
    private bool m_isSelect;

    [Inject]
    public RoleSelectItemClickSignal m_roleItemClick {get;set;}

    protected override void AddListeners()
    {
        base.AddListeners();
        m_roleItemClick.AddListener(OnItemClick);
    }
    protected override void RemoveListeners()
    {
        m_roleItemClick.RemoveListener(OnItemClick);
        base.RemoveListeners();
    }

    protected override void Start()
    {
        base.Start();
        m_BgSelect.gameObject.SetActive(false);
        m_nameSelect.gameObject.SetActive(false);
    }
    protected override void OnClick()
    {
        base.OnClick();
        // This must be set before Dispatch, because this item's own OnItemClick runs from the
        // signal and reads it.
        m_isSelect = true;
        m_roleItemClick.Dispatch();
    }

    private void OnItemClick()
    {
        if (m_isSelect)
        {
            m_BgSelect.gameObject.SetActive(true);
            m_nameSelect.gameObject.SetActive(true);
        }else
        {
            m_BgSelect.gameObject.SetActive(false);
            m_nameSelect.gameObject.SetActive(false);
        }
        m_isSelect=false;
    }
}
}
