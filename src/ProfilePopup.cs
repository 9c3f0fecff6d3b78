/*
 * A profile popup that shows the current role's name, country, leaderboard rank, like count and
 * big avatar, and opens other popups from its buttons. It opens by flying m_ScaleParent out of
 * m_Origin while scaling it up from zero, and closes by the reverse tween before ClosePopup runs.
 * Name text follows RoleNameSetSignal, which ShapingNamePopup dispatches on save, and country text
 * is reread whenever the popup-closed signal fires.
 */
using UnityEngine;
using TabTale;
using Game;
using UnityEngine.UI;
using Game.GLD;
using ZenmeNia;

public class ProfilePopup : DIYPopupBase
{
		[SerializeField]
		private Transform		m_Origin;
		[SerializeField]
		private float m_AnimDuration = 0.8f;

		[SerializeField]
		private Text m_NameText;

		[SerializeField]
		private Text m_RankingText;

		[SerializeField]
		private Text m_LikeNumText;

		[SerializeField]
		private Image m_HeadIcon;

		[SerializeField]
		private Text countName;

		[Inject]
		public GameGlobalData globalData { set; get; }

		[Inject]
		public TallenorPopupClosedSignal closeSignal { get; set; }
		
		[Inject]
		public GLDControl m_GLDControl {set;get;}

		[Inject]
		public RoleNameSetSignal m_NameSingal{set;get;}

		Vector3 recordPos;
		protected override void Start () 
		{
			base.Start();
			InitPopup();
		}
		
		protected override void AddListeners ()
		{
			base.AddListeners();
			closeSignal.AddListener( OnPopupClose );
			m_NameSingal.AddListener(ChangeName);
		}
		
		protected override void RemoveListeners ()
		{
			closeSignal.RemoveListener( OnPopupClose );
			m_NameSingal.RemoveListener(ChangeName);
			base.RemoveListeners ();
		}

		protected override void ShowPopup()
		{
			// The laid-out position is recorded first so the panel can be snapped to m_Origin at
			// zero scale and tweened back to it; move and scale share m_AnimDuration, 0.8 s by
			// default, so both end together.
			recordPos = m_ScaleParent.transform.position;

			m_ScaleParent.transform.position = m_Origin.position;
			m_ScaleParent.transform.localScale = Vector3.zero;

			LeanTween.move(m_ScaleParent, recordPos, m_AnimDuration).setEase(LeanTweenType.easeInOutSine);
						
			LeanTween.scale(m_ScaleParent,Vector3.one,m_AnimDuration).setEase(LeanTweenType.easeInOutSine);
		}
		
		protected override void CloseBtnClick ()
		{
			LeanTween.move(m_ScaleParent, m_Origin.position, m_AnimDuration).setEase(LeanTweenType.easeInOutSine);
		
			LeanTween.scale(m_ScaleParent,Vector3.zero,m_AnimDuration).setEase(LeanTweenType.easeInOutSine)
			.setOnComplete(()=>{
				ClosePopup();
			});
		}
		
		protected override void OnButtonClickWithButtonName (string buttonName)
		{
			base.OnButtonClickWithButtonName (buttonName);
			// Each name is tested on its own; other names only reach the base handler.
			if( buttonName == "EnterRoleSelect"){
				TallenorMainController.ShowPopup("RoleSelectPopup", TabTale.IModalMaskType.NonMasked);
			}

			if (buttonName == "changename") {
                ShapingNamePopup.Create();
			}

			if (buttonName == "changecountry") {
				TallenorMainController.ShowPopup("SelectCountryPopup", TabTale.IModalMaskType.NonMasked);
			}

		}
	
	
		protected override void OnButtonClickWithButtonId (TallenorUIButtonID buttonID)
		{
			base.OnButtonClickWithButtonId (buttonID);
			if (buttonID == TallenorUIButtonID.Popup_Close) {
				CloseBtnClick();
			}
		}

		private void InitPopup(){



			
			ChangeName(globalData.curRoleInfos.name);
			countName.text = globalData.roleMode.Country;

			GLDLeaderboardRoleRankData mainRankData = m_GLDControl.LeaderboardUnit.MainRoleRankData;

			
			m_RankingText.text = string.Format ("{0}",mainRankData.Ranking);
			
			m_LikeNumText.text = string.Format ("{0}",mainRankData.Likes);
						
			SetHeadIcon();
				
		}

		private void ChangeName(string name){
			m_NameText.text = name;
		}

		private void SetHeadIcon(){
			// Searches the scene for a GameMapSceneManager; without one the head icon keeps its
			// current sprite.
			GameMapSceneManager map = FindObjectOfType(typeof(GameMapSceneManager)) as GameMapSceneManager;
			if(map == null)
			{
				return;
			}
			map.SetBigAvatarImage(m_HeadIcon);
		}
		
		private void OnPopupClose(string name)
		{
			// The popup name is not checked, so any popup closing rereads the country.
			countName.text = globalData.roleMode.Country;
		}

		private void OnEnable(){
			// globalData comes from injection and is checked here because it can be unset when
			// OnEnable runs.
			if (globalData != null) {
				ChangeName(globalData.curRoleInfos.name);
			}
			SetHeadIcon ();
		}
		
}
