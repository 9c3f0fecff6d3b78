/*
 * Shows a pre-contest popup that renders the current role into a RawImage through its own
 * off-screen camera and render texture, and lets the player spin the role by dragging. Buttons can
 * also jump to a styling scene. Start builds the preview and then either pulses the OK button or
 * starts the timed aside sequence. Every path that hides the aside goes through OnHideAside, whose
 * latch dispatches the hide signal at most once. Clean destroys the camera and texture and
 * restores the role's rotation, position and shadow size.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;
using TabTale;

namespace Game
{
	public class ContestBonusPanel : TallenorGenericPopupBase
	{
		[SerializeField]
		private Text txtTitle;

		//player
		[SerializeField]
		private RawImage m_RawIamge;
		private Camera m_RawCamera;
		private RenderTexture m_RenderTexture;
		//player--
		[SerializeField]
		private TallenorUITweenScaleButton btnOK;
		[SerializeField]
		private Image m_DragRect;
		private bool m_isBuyed = false;
		/// <summary>
		/// Set true 1.5 s into ShowAside; until then btnEmptyClickHide ignores taps.
		/// </summary>
		private bool m_btnEmptyCanHideAside = false;

		/// <summary>
		/// Latch that lets asideHideSignal fire at most once per panel, whether the hide comes from
		/// the timer, an empty tap or closing.
		/// </summary>
		private bool isHidedAside = false;

		private CCGuideManager guideManager;

		/// <summary>
		/// The role's original shadow size, saved in InitRawImage before it is enlarged and put
		/// back in Clean.
		/// </summary>
		private Vector3 shadowSize;

		/// <summary>
		/// Decided when a gesture starts, so only drags that begin inside m_DragRect rotate the
		/// role.
		/// </summary>
		private bool isCanDrag = false;

		[Inject]
		public ContestData contestData { get; set; }

		[Inject]
		public GameGlobalData GlobalData { get; set; }

		[Inject]
		public TallenorRoleControl m_RoleControl { get; set; }

		[Inject]
		public DragGestureSignal dragSignal { get; set; }

		[Inject]
		public AsideShowSignal asideShowSignal { get; set; }
		
		[Inject]
		public AsideHideSignal asideHideSignal { get; set; }

		[Inject]
		public GLD.GLDControl gldControl { get; set; }

		protected override void Start ()
		{
			base.Start ();
			string title = contestData.currentSelectStageInfo.titleName;


			InitRawImage ();
			// Once the AllStyling flag has been touched, only the OK button is pulsed and no aside
			// is shown. During the first guide neither happens.
			if (gldControl.StatisticsUnit.IsFlagTouched (GLD.GLDStatisticsFlagType.AllStyling)) {
				btnOK.PlayTweenScale ();
			} else if (!contestData.InFirstGuide) {
				StartCoroutine (ShowAside ());
			}
		}
		/// <summary>
		/// Timeline: the aside shows at 0 s, empty taps may hide it from 1.5 s, and it hides itself
		/// at 4 s.
		/// </summary>
		IEnumerator ShowAside(){
			asideShowSignal.Dispatch (AsideType.Contest_Ready);
			yield return new WaitForSeconds (1.5f);
			m_btnEmptyCanHideAside =true;

			yield return new WaitForSeconds (2.5f);
			OnHideAside ();
		}

		protected override void OnShowFinished ()
		{
			base.OnShowFinished ();
			// In the first guide a hand pointer is placed on OK after the show animation ends;
			// OnBtnOKClick removes it.
			if (contestData.InFirstGuide) {
				guideManager = CCGuideManager.Create (btnOK.transform.parent);
				guideManager.ShowHandClick (btnOK.transform.position);
			}
		}

		public void OnBtnOKClick(){
			CloseBtnClick ();
			if (guideManager != null) {
				guideManager.HideHandClick ();
				guideManager = null;
			}
		}
		public void btnEmptyClickHide()
		{
			if (m_btnEmptyCanHideAside) {
				OnHideAside ();
			}
		}
		private void OnHideAside()
		{
			// During the first guide the aside is never hidden from here, and the latch stays
			// unset.
			if (contestData.InFirstGuide) {
				return;
			}
			if (isHidedAside == false) {
				isHidedAside = true;
				asideHideSignal.Dispatch (false);
			}
		}

		private void InitRawImage()
		{
			// The camera sits at x = -20 facing back (yaw -180) toward the role, which is moved to
			// (-20, 0, 0). The preview is therefore shot away from the origin, where Clean returns
			// the role.
			var m_CameraHolder = new GameObject("Raw_Camera");
			m_CameraHolder.transform.position = new Vector3(-20, 1.44f, 3.07f);
			m_CameraHolder.transform.localEulerAngles = new Vector3(10.94f, -180,0f);
			m_RawCamera = m_CameraHolder.AddComponent<Camera>();
			m_RawCamera.farClipPlane = 5f;
			m_RawCamera.fieldOfView = 30f;
			m_RawCamera.backgroundColor = CCTool.Color255To1 (254, 245, 235, 0);

			m_RoleControl.CurRole.gameObject.SetActive (true);
			m_RoleControl.CurRole.transform.position = new Vector3 (-20, 0, 0);
			m_RoleControl.CurRole.Animation.SwitchAnimation();
			shadowSize = m_RoleControl.CurRole.Shadow.ShadowSize;
			m_RoleControl.CurRole.Shadow.ShadowSize = new Vector3 (7,1,6.5f);

			// The texture is 600x1024 with a 24-bit depth buffer. Anti-aliasing is set before
			// Create because Unity does not allow changing it on a texture that is already
			// created.
			m_RenderTexture = new RenderTexture(600,1024,24,RenderTextureFormat.ARGB32);
			m_RenderTexture.antiAliasing = 2;
			m_RenderTexture.Create ();

			m_RawCamera.targetTexture = m_RenderTexture;
			m_RawIamge.texture = m_RenderTexture;
			m_RawIamge.gameObject.SetActive (true);
		}

		/// <summary>
		/// Reached from OK, from the scene buttons and from the base close button. It stops the
		/// pulse, closes the panel and hides the aside.
		/// </summary>
		protected override void CloseBtnClick ()
		{
			btnOK.StopTweenScale ();

			base.CloseBtnClick ();
			OnHideAside ();
		}

		/// <summary>
		/// For example, "btnBonusMU" gives Makeup: the panel closes, ContestData.InReady is set,
		/// the return scene is set to Contest and Makeup is entered. Unknown names leave None and
		/// only the base handler runs, and the base handler runs in every case.
		/// </summary>
		protected override void OnButtonClickWithButtonName (string buttonName)
		{
			TallenorSceneID goToScene = TallenorSceneID.None;
			switch (buttonName) {
				case "btnBonusDU":
					goToScene = TallenorSceneID.DressupDesigner;
					break;
				case "btnBonusMU" :
					goToScene = TallenorSceneID.Makeup;
					break;
				case "btnBonusHair":
					goToScene = TallenorSceneID.Hairsalon;
					break;
			}

			if (goToScene != TallenorSceneID.None) {
				CloseBtnClick ();
				ContestData.InReady = true;
				GlobalData.BackToSceneID = TallenorSceneID.Contest;
				TallenorMainController.EnterScene (goToScene);
			}
			base.OnButtonClickWithButtonName (buttonName);
		}

		protected override void AddListeners ()
		{
			base.AddListeners ();
			// Finger input is force-enabled only while listening; RemoveListeners turns it off
			// again.
			TallenorMainController.FingerControl.ForceEnable = true;
			dragSignal.AddListener (OnDragHandler);
		}

		protected override void RemoveListeners ()
		{
			base.RemoveListeners ();
			TallenorMainController.FingerControl.ForceEnable = false;
			dragSignal.RemoveListener (OnDragHandler);
		}

		void OnDragHandler(DragGesture pGesture)
		{
			switch (pGesture.Phase)
			{
				case ContinuousGesturePhase.Started:
					#region Dragger
					// The screen point is converted to world space through the canvas camera, then
					// into the parent's local space so it can be compared with m_DragRect's
					// localPosition.
					Vector3 uiRect2Pos = m_DragRect.canvas.worldCamera.ScreenToWorldPoint(pGesture.Position);
					uiRect2Pos = m_DragRect.transform.parent.InverseTransformPoint(uiRect2Pos);

					Vector2 s = m_DragRect.GetComponent<RectTransform> ().GetSize();
					// The rect assumes a centred pivot. For example, localPosition (0, 100) and
					// size 200x400 give x from -100 to 100 and y from -100 to 300.
					Rect r = new Rect (m_DragRect.transform.localPosition.x - s.x / 2, m_DragRect.transform.localPosition.y - s.y / 2,  s.x, s.y);
					isCanDrag = r.Contains(uiRect2Pos);
					#endregion
					break;
				case ContinuousGesturePhase.Updated:
					if (isCanDrag) {
						// Horizontal drag in pixels becomes degrees about world up, so dragging 10
						// px right turns the role -10°.
						m_RoleControl.CurRole.transform.Rotate (Vector3.up, -pGesture.DeltaMove.x,Space.World);
					}
					break;
			}
		}

		protected override void Clean ()
		{
			base.Clean ();
			// The RawImage's reference is cleared before the texture it shows is destroyed.
			m_RawIamge.texture = null;
			if (m_RenderTexture != null) {
				DestroyObject (m_RenderTexture);
			}
			if (m_RawCamera != null) {
				DestroyObject (m_RawCamera.gameObject);
			}

			m_RoleControl.CurRole.transform.localEulerAngles = Vector3.zero;
			m_RoleControl.CurRole.transform.position = Vector3.zero;
			m_RoleControl.CurRole.Shadow.ShadowSize = shadowSize;

		}
	}
}
