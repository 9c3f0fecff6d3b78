/*
 * Fills one photo slot, matched by index, either by screenshotting when signalCatwalkShotPhoto
 * carries its index or by taking a stored texture when factory progress reports enough photos.
 * Whichever happens first unsubscribes the factory handler, so only one source fills the slot.
 * Both then play MovePhoto, which pops the photo at screen centre and flies it into the slot.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
	public class ContestCatwalkPhotoItemView : GameView
	{
		public Image m_Photo;

		Texture2D m_ShotTexture;

		public int index = 0;

		[Inject]
		public ContestData contestData { get; set; }
		[Inject]
		public TallenorRoleControl roleControl { get; set; }

		protected override void AddListeners ()
		{
			base.AddListeners ();
			contestData.signalCatwalkShotPhoto.AddListener (ShootPhotoHandler);
			contestData.signalCreateFactoryPhotoProgress.AddListener (AutoFactoryHandler);

		}

		protected override void RemoveListeners ()
		{
			base.RemoveListeners ();
			contestData.signalCatwalkShotPhoto.RemoveListener (ShootPhotoHandler);
			contestData.signalCreateFactoryPhotoProgress.RemoveListener (AutoFactoryHandler);
		}

		void ShootPhotoHandler(int index){
			if (this.index == index) {
				contestData.signalCreateFactoryPhotoProgress.RemoveListener (AutoFactoryHandler);
				TakeShoot ();
			}
		}
		void AutoFactoryHandler(float val){
			// Reads the entry whose key equals the dictionary's count. For example, slot 2 with
			// keys 1 and 2 takes key 2.
			int tCount = contestData.playerPhotoDict.Keys.Count;
			if (index == tCount) {
				contestData.signalCreateFactoryPhotoProgress.RemoveListener (AutoFactoryHandler);
				m_ShotTexture = contestData.playerPhotoDict [tCount];
				m_Photo.sprite = CCTool.TextureToSprite (m_ShotTexture);

				StartCoroutine (MovePhoto ());
			}
		}
		public void TakeShoot ()
		{
			GameObject m_EffectParent = GameObject.Find ("EffectParent");
			if (m_EffectParent != null) {
				TallenorLoad.InstantiateOrCreate ("Effect/contest_effect_photo", m_EffectParent.transform, TallenorLoad.TransStayOption.Non);
			}
			// The scene light camera is turned off only for the capture and then turned back on.
			if (contestData.SceneLightCamera != null) {
				contestData.SceneLightCamera.SetActive (false);
			}			
			m_ShotTexture = CCShot.GetScreenShotWithWidth (contestData.PHOTO_SHOOT_W);
			if (contestData.SceneLightCamera != null) {
				contestData.SceneLightCamera.SetActive (true);
			}
			m_Photo.sprite = CCTool.TextureToSprite (m_ShotTexture);
			// Only the first shot per index is stored; a later shot is shown but does not replace
			// the entry.
			if (!contestData.playerPhotoDict.ContainsKey (index)) {
				contestData.playerPhotoDict.Add (index, m_ShotTexture);
			}


			StartCoroutine (MovePhoto ());
		}

		IEnumerator MovePhoto(){
			TallenorAudio.PlayOnTarget (this.gameObject, TallenorAudioID.Button_Click_04, false);

			// The photo pops from scale 3 to 4 and back over 0.6 s, then flies to local origin
			// shrinking to 1 in 0.5 s while spinning a full turn in two 0.25 s halves.
			m_Photo.transform.position = TallenorMainController.UICamera.ScreenToWorldPoint (new Vector2 (Screen.width/2, Screen.height/2));
			m_Photo.transform.localScale = Vector3.one * 3;
			m_Photo.gameObject.SetActive (true);
			LeanTween.scale (m_Photo.gameObject, Vector3.one * 4, 0.3f);
			yield return new WaitForSeconds (0.3f);
			LeanTween.scale (m_Photo.gameObject, Vector3.one * 3, 0.3f);
			yield return new WaitForSeconds (0.3f);
			LeanTween.moveLocal (m_Photo.gameObject, new Vector3 (0 ,0 ,0), 0.5f);
			LeanTween.scale (m_Photo.gameObject, Vector3.one, 0.5f);
			LeanTween.rotateLocal (m_Photo.gameObject, Vector3.forward * 180 , 0.25f);
			yield return new WaitForSeconds (0.25f);
			LeanTween.rotateLocal (m_Photo.gameObject, Vector3.forward * 360 , 0.25f);
			yield return new WaitForSeconds (0.25f);

		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}

		protected override void OnDisable ()
		{
			base.OnDisable ();
			// Drops references only; the textures stay in playerPhotoDict.
			m_Photo.sprite = null;
			if (m_ShotTexture != null) {
				m_ShotTexture = null;
			}
		}
	}
}
