/*
 * Drives one catwalk item that rises from POS_BTM_Y to its target height and falls back. While the
 * item is visible the player can tap it. Tapped positive items are graded by height, untapped
 * positive ones become Miss, and tapped passive ones trigger the loser effect. Photo items request
 * a photo whether tapped or not. OnShow reads the fields that SetData fills, so SetData must run
 * before Start. PlayEffect shows the grade, flies gold to the icon and destroys the item.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using ZenmeNia;
using System.Collections;
using UnityEngine.EventSystems;

namespace Game
{
	public class ContestCatwalkItemView : GameView ,IPointerDownHandler
	{
		Image m_MainImage;		

		[SerializeField]
		Sprite[] PositiveImages;
		[SerializeField]
		Sprite[] PassiveImages;
		[SerializeField]
		Sprite[] EffectImages;
		[SerializeField]
		Sprite m_PhotoImage;

		bool m_isPositive;

		Vector3 m_targetPos;

		Vector3 m_GoldTargetPos;

		GameObject m_Icon;

		ContestCatwalkEffectType effectType = ContestCatwalkEffectType.None;

		[SerializeField]
		public ParticleSystem m_Boom;

		[SerializeField]
		public ParticleSystem m_PhotoFly;

		[SerializeField]
		public ParticleSystem m_BadEffect;

		bool m_isPhoto;

		bool m_isFirst;

		CCGuideManager guideManager;

		readonly int POS_BTM_Y = -450;

		/// <summary>
		/// Distances below the target height. With a target y of 200, a tap above 100 is Perfect,
		/// above 0 is Cool, and anything lower is Good.
		/// </summary>
		readonly int EFFECT_POS_PREFECT = 100;
		readonly int EFFECT_POS_COOL = 200;

		string m_PlayerPhotoPose= string.Empty;


		[Inject]
		public GLD.GLDControl gldControl { get; set; }

		[Inject]
		public ContestData contestData { get; set; }
		[Inject]
		public GoldUpdateSignal goldSignal { get; set; }

		//isBlock
		bool isCanClick = true;

		void Start ()
		{
			m_MainImage = GetComponent<Image> ();
			StartCoroutine (OnShow ());
		}

		public void SetData(Vector3 targetPos, bool isPositive, GameObject pIcon,bool isPhoto,bool isFirst){
			m_targetPos = targetPos;
			m_isPositive = isPositive;
			m_Icon = pIcon;
			// The gold destination is captured in world space here.
			m_GoldTargetPos = m_Icon.transform.position;

			m_isPhoto = isPhoto;

			m_isFirst = isFirst;

			if (contestData.InFirstGuide) {
				if (m_isFirst) {
					isCanClick = false;
				}
			}

			if (isPhoto) {
				m_PlayerPhotoPose = contestData.roleUsedPoseName;
			}
		}

		IEnumerator OnShow(){

			Sprite[] sourceSprites = m_isPositive ? PositiveImages : PassiveImages;


			if (m_isPhoto) {
				m_MainImage.sprite = m_PhotoImage;

				//create effect
				m_PhotoFly.Play ();
			} else {
				int index = UnityEngine.Random.Range (0,sourceSprites.Length);
				m_MainImage.sprite = sourceSprites[index];
			}

			// The image stays hidden for one frame until the item is placed. This also blocks
			// taps, because OnPointerDown requires the image to be enabled.
			m_MainImage.enabled = false;
			yield return new WaitForEndOfFrame ();
			this.transform.SetLocal_X(m_targetPos.x);
			this.transform.SetLocal_Y(POS_BTM_Y);
			m_MainImage.enabled = true;


			float time = m_isPhoto ? 1.25f : 1.0f;
			LeanTween.moveLocalY (gameObject, m_targetPos.y, time).setEase(LeanTweenType.easeOutQuad);

			yield return new WaitForSeconds (time);
			// In the first guide the first item pauses the game at its peak and waits for a tap.
			if (contestData.InFirstGuide) {
				if (m_isFirst) {
					StartGuide ();
				}
			}
			LeanTween.moveLocalY (gameObject, POS_BTM_Y, time).setEase(LeanTweenType.easeInQuad);

			yield return new WaitForSeconds (time);

			// The image is still enabled only if the item was not tapped, so an untapped photo
			// item still requests its photo as it leaves.
			if (m_isPhoto && m_MainImage.enabled) {
				ContestAnimationData data = new ContestAnimationData(ContestAnimationData.AnimationType.Game);
				// If the pose is missing from the Game animation data, a generic take-photo signal
				// is sent; otherwise the factory builds one photo with that pose.
				int poseIndex = data.GetPhoneIndex (m_PlayerPhotoPose);
				if (poseIndex == -1) {
					contestData.signalTakePhoto.Dispatch ();
				} else {
					contestData.signalPhotoFactoryCreatePhoto.Dispatch (1, ContestPhotoFactoryType.MainRole, m_PlayerPhotoPose);
				}
				DestroyObject (gameObject);
			} else if (effectType == ContestCatwalkEffectType.None &&  m_MainImage.enabled && m_isPositive) {
				effectType = ContestCatwalkEffectType.Miss;
				StartCoroutine (PlayEffect ());
			} else if (m_MainImage.enabled) {
				DestroyObject (gameObject);
			}
		}

		void IPointerDownHandler.OnPointerDown (PointerEventData eventData)
		{
			if (!m_MainImage.enabled || !isCanClick) {
				return;
			}
			// Once the image is disabled, OnShow's final branches are all skipped when it resumes.
			m_MainImage.enabled = false;
			LeanTween.cancel (this.gameObject);
			StopCoroutine (OnShow ());
			if (guideManager != null) {
				guideManager.HideHandClick ();
				guideManager = null;
				// Undoes the pause made in StartGuide.
				TallenorMainController.Instance.ResumeGame ();
			}
			if (m_isPhoto) {
				m_PhotoFly.Stop ();
				m_Boom.Play ();
				DestroyObject (m_PhotoFly.gameObject);
                ContestAnimationData data = new ContestAnimationData(ContestAnimationData.AnimationType.Game);
                int poseIndex = data.GetPhoneIndex (m_PlayerPhotoPose);
                if (poseIndex == -1) {
                    contestData.signalTakePhoto.Dispatch ();
                } else {
                    contestData.signalPhotoFactoryCreatePhoto.Dispatch (1, ContestPhotoFactoryType.MainRole, m_PlayerPhotoPose);
                }
                // Destruction is delayed 1 s so the boom particles can play.
                DestroyObject (this.gameObject, 1);
			} else if (m_isPositive) {
				TallenorAudio.PlayOnTarget (this.gameObject, TallenorAudioID.Contest_Plosive, false);
				if (this.transform.localPosition.y > m_targetPos.y - EFFECT_POS_PREFECT) {
					effectType = ContestCatwalkEffectType.Perfect;
				} else if (this.transform.localPosition.y > m_targetPos.y - EFFECT_POS_COOL) {
					effectType = ContestCatwalkEffectType.Cool;
				} else {
					effectType = ContestCatwalkEffectType.Good;
				}
				StartCoroutine (PlayEffect ());
			} else {
				m_BadEffect.Play();
				contestData.signalRolePlayLoser.Dispatch ();
				TallenorAudio.PlayOnTarget (this.gameObject, TallenorAudioID.Contest_Miss, false);
			}
		}

		IEnumerator PlayEffect(){
			// The grade image starts as a child at local y 40 (Miss uses 100). It is then
			// reparented to the item's parent at the same spot, so it stays put when the item
			// goes.
			GameObject go = new GameObject ();
			go.SetParent (this.transform, TallenorLoad.TransStayOption.Non);
			go.transform.SetLocal_Y (40);
			Image effectImage = go.AddComponent<Image> ();
			effectImage.raycastTarget = false;


			switch (effectType) {
				case ContestCatwalkEffectType.Perfect:
					effectImage.sprite = EffectImages [0];
					break;
				case ContestCatwalkEffectType.Cool:
					effectImage.sprite = EffectImages [1];
					break;
				case ContestCatwalkEffectType.Good:
					effectImage.sprite = EffectImages [2];
					break;
				case ContestCatwalkEffectType.Miss:
					effectImage.sprite = EffectImages [3];
					go.transform.SetLocal_Y (100);
					break;
			}
			effectImage.SetNativeSize ();
			Vector3 localPos = this.transform.parent.InverseTransformPoint (go.transform.position);
			go.transform.parent = this.transform.parent;
			go.transform.localPosition = localPos;

			yield return new WaitForEndOfFrame ();
			LeanTween.moveLocalY (go, go.transform.localPosition.y + 100, 1.0f).setOnComplete (()=>{
				if(go != null){
					DestroyObject(go);
				}
			});

			// Listeners receive every grade, Miss included.
			contestData.signalCatwalkEffect.Dispatch (effectType);

			if (effectType != ContestCatwalkEffectType.Miss) {
				m_Boom.Play ();
				// The gold flight takes 0.5 s and the remaining 0.7 s is waited afterwards, so
				// graded and Miss items both last 1.2 s before destruction.
				float moveTime = 0.5f;
				var tGold = TallenorLoad.Instantiate ("Gold_Prefab", this.transform.parent);
				localPos = this.transform.parent.InverseTransformPoint (this.transform.position);
				tGold.transform.localPosition = localPos;
				LeanTween.move (tGold, m_GoldTargetPos, moveTime).setEase (LeanTweenType.easeInOutSine);
				LeanTween.scale (tGold, Vector3.one * 0.6f, moveTime).setEase (LeanTweenType.easeInOutSine).setOnComplete (() => {
					if(tGold != null){
						DestroyObject(tGold);
					}
				});
				yield return new WaitForSeconds (moveTime);
				//gold add
				TallenorAudio.PlayOnTarget (gameObject, TallenorAudioID.Coins_Drop, false);
				// Looks for GameGoldPlayControl from the icon's parent upward.
				m_Icon.transform.parent.GetComponentInParent<GameGoldPlayControl> ().PlayGoldArrive ();


				//wait other animation
				yield  return new WaitForSeconds((1.2f - moveTime));
			} else {

				yield  return new WaitForSeconds((1.2f));
			}


			m_Icon = null;
			DestroyObject (this.gameObject);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}

		/// <summary>
		/// Pauses the game, points a hand at this item and only then allows it to be tapped.
		/// </summary>
		void StartGuide(){
			ZenmeNia.TallenorMainController.Instance.PauseGame ();
			guideManager = CCGuideManager.Create (transform.parent);
			guideManager.ShowHandClick (transform.position);
			isCanClick = true;
		}
	}
}
