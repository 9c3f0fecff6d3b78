/*
 * A popup for renaming the role: it fills its text and input from the stored name, and on save
 * writes a changed name, marks it set, saves the role data and dispatches RoleNameSetSignal, which
 * ProfilePopup and the leaderboard row listen to. Update moves the panel up 70 units while the
 * input is focused and shows the gray confirm image while the input is empty.
 */
using UnityEngine;
using ZenmeNia;
using Game;
using UnityEngine.UI;
using TabTale;
using strange.extensions.signal.impl;

public class ShapingNamePopup : DIYPopupBase {

	[SerializeField]
	private Text m_Text;
	[SerializeField]
	private InputField m_InputField;

	[SerializeField]
	private Image conformButton;
	[SerializeField]
	private Image conformButton_gray;
	
	[Inject]
	public GameGlobalData globalData { set; get; }

	[Inject]
	public RoleNameSetSignal m_NameSingal{set;get;}
	

	public static void Create()
	{
		TallenorMainController.Instance.popManager.Add(new AppModalHandle ("ShapingNamePopup", IModalMaskType.NonMasked), true, true);
	}
	protected override void Start ()
	{
		base.Start();

		m_Text.text = globalData.curRoleInfos.name;
		m_InputField.text = globalData.curRoleInfos.name;
	}
	
	protected override void OnButtonClickWithButtonId (TallenorUIButtonID buttonID)
	{
		if(buttonID == TallenorUIButtonID.Popup_Save)
        {
      
			string newname = m_InputField.text;
			
			// An unchanged name skips the save and signal but still closes the popup.
			if(newname != globalData.curRoleInfos.name){
				globalData.curRoleInfos.name = newname;
				                
				globalData.roleMode.IsNameSet = true;
				
				globalData.SaveRoleInfos();
				
				m_NameSingal.Dispatch(newname);
			}
			
			CloseBtnClick();
        }else{
			base.OnButtonClickWithButtonId(buttonID);
		}
	}

	void Update(){

		if (m_InputField.isFocused) {
			m_ScaleParent.transform.localPosition = new Vector3(0,70,0);
		} else {
			m_ScaleParent.transform.localPosition = Vector3.zero;
		}

		if (m_InputField.text.Length.Equals(0)) {
			conformButton_gray.gameObject.SetActive (true);
		} else {
			conformButton_gray.gameObject.SetActive (false);
		}
	}


}
