/*
 * A popup for editing the player's leaderboard nickname. Start loads the current nickname into the
 * input field and keeps it as the original. Save with non-empty text writes a changed name to the
 * leaderboard unit, dispatches it on RoleNameSetSignal and closes; an unchanged name only closes.
 * Update raises the panel while the field has focus.
 */
using Game;
using ZenmeNia;
using Game.GLD;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class RoleNameSetPopupView : TallenorGenericPopupBase {
    [Inject]
    public RoleNameSetSignal m_NameSingal { get; set; }
    [Inject]
    public GLDControl m_GLDControl {set; get;}
    [SerializeField]
    private InputField m_TextName;

    private bool isFocused=false;

    private string m_CharacterName;
    private string m_OriginName;
    
    public static void Create()
    {
        // Queues the popup through the popup manager by prefab name, with no mask behind it.
        TallenorMainController.Instance.popManager.Add(new AppModalHandle("RoleNameSetPopupView", IModalMaskType.NonMasked));
    }

    protected override void Start()
    {
        base.Start();

        m_CharacterName = m_GLDControl.LeaderboardUnit.MainRoleNickName ;
        m_TextName.text = m_CharacterName;
        m_OriginName = m_CharacterName;
    }

    protected override void OnUIButtonClick(TallenorUINormalButton button)
    {
        base.OnUIButtonClick(button);

        if (button.ButtonID == TallenorUIButtonID.Popup_Save && !string.IsNullOrEmpty(m_TextName.text))
        {
            button.handleClick = false;
            m_CharacterName = m_TextName.text;

            if(m_CharacterName!=m_OriginName)
            {
                m_GLDControl.LeaderboardUnit.MainRoleNickName = m_CharacterName;
                m_NameSingal.Dispatch(m_CharacterName);
            }
            
            CloseBtnClick();
        }else if (button.ButtonKey == "popup_close_rankname")
        {
            CloseBtnClick();
        }
    }

    /// <summary>
    /// isFocused remembers the last state, so each tween starts once per focus change: y 280 when
    /// the field gains focus and y 130 when it loses it.
    /// </summary>
    void Update()
    {
        if(!isFocused)
        {
            if(m_TextName.isFocused)
            {
                LeanTween.moveLocalY(m_ScaleParent.gameObject,280f,0.2f);
                isFocused=true;
            }
        }else
        {
            if(!m_TextName.isFocused)
            {
                LeanTween.moveLocalY(m_ScaleParent.gameObject,130f,0.2f);
                isFocused = false;
            }
        }
    }

}
