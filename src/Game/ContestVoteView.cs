/*
 * Runs a five-round photo voting screen. ShowImage slides two photos from contestData in.
 * OnUIButtonClick takes a left or right vote, shows random percentages and starts PlayResult,
 * which flies a heart into the progress row. HideImage then slides the pair out, destroys those
 * two textures and calls ShowImage for the next pair. The shared isMoveing flag blocks votes while
 * cards move. After the fifth vote, EndCollectionGold gathers pending gold and dispatches a
 * "btnVoteNext" trigger, and the hand guide on the vote buttons loops until the first vote.
 */
namespace Game {
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	using TabTale;
	using ZenmeNia;

	public class ContestVoteView : GameView
	{
		[SerializeField]
		private Image m_LeftImage;
		[SerializeField]
		private Image m_RightImage;
		[SerializeField]
		private Transform btnNext;
		[SerializeField]
		private Transform btnLeft;
		[SerializeField]
		private Transform btnRight;

		[SerializeField]
		private Transform m_Left;
		[SerializeField]
		private Transform m_Right;

		[SerializeField]
		private Transform m_VSImage;

		[SerializeField]
		private Transform m_tempGoldRoot;

		[SerializeField]
		private Text txtLeftScore;
		[SerializeField]
		private Text txtRightScore;
		[SerializeField]
		private GameGoldPlayControl goldControl;

		[SerializeField]
		private Image[] m_ProgressImages;
		[SerializeField]
		private Sprite m_SpriteHeartFull;
		[SerializeField]
		private Sprite m_SpriteHeartEmpty;
		[SerializeField]
		private Sprite m_SpriteBigHeatFull;
		[SerializeField]
		private Sprite m_SpriteBigHeatEmpty;
		[SerializeField]
		private GameObject m_ContentPanel;

		[Inject]
		public ContestData contestData { get; set; }

		[Inject]
		public TallenorStoreUpdateStateSignal m_UpdateStateSingal { set; get; }

		[Inject]
		public TallenorUIButtonTriggerClickSignal uiButtonTriggerClickSignal { set; get; }

		[Inject]
		public GoldCreateAddStarSignal goldAddSignal { set; get; }

		[Inject]
		public Game.GLD.GLDControl gldControl { set; get; }

		[Inject]
		public GoldUpdateSignal goldSignal { set; get; }

		[Inject]
		public TallenorStoreControl storeControl { set; get; }

		[Inject]
		public AsideShowSignal asideShowSignal { set; get; }

		[Inject]
		public AsideHideSignal asideHideSignal { set; get; }

		[Inject]
		public GameCollectStarSignal collectSingal { set; get; }

		[Inject]
		public TallenorStoreControl StoreControl { set; get; }

		/// <summary>
		/// Number of rounds per session; voteCount indexes m_ProgressImages from 0 up to this value
		/// minus one, so the array needs at least this many slots.
		/// </summary>
		private readonly int MAX_VOTE_COUNT = 5;
		/// <summary>
		/// Completed votes, from 0 up to MAX_VOTE_COUNT; incremented only in OnUIButtonClick.
		/// </summary>
		private int voteCount;
		/// <summary>
		/// True while ShowImage or HideImage animates the cards; vote clicks are ignored while it
		/// is set.
		/// </summary>
		private bool isMoveing;
		private bool m_isBuyed;

		private CCGuideManager leftGuideManager;
		private CCGuideManager rightGuideManager;
		/// <summary>
		/// Set once by HideHandGuide and never cleared, so the guide loop ends for the rest of this
		/// view's life.
		/// </summary>
		private bool isHideGuide;

		/// <summary>
		/// Cards, vote buttons and the next button start hidden so that ShowImage can animate them
		/// in; the next button appears only after the first vote.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			m_Left.gameObject.SetActive(false);
			m_Right.gameObject.SetActive(false);
			ChangeBtnLeftRightVisible(false);

			StartCoroutine(ShowImage());
			btnNext.gameObject.SetActive(false);

			StartCoroutine(ShowHandGuide());
		}

		protected override void AddListeners()
		{
			base.AddListeners();
			uiButtonClickSignal.AddListener (OnUIButtonClick);
		}

		protected override void RemoveListeners()
		{
			base.RemoveListeners();
			uiButtonClickSignal.RemoveListener (OnUIButtonClick);
		}

		[Inject]
		public TallenorGlobalRecordModel globalRecordModel {get;set;}

		[Inject]
		public TallenorUIButtonClickSignal uiButtonClickSignal { set; get; }

		/// <summary>
		/// "btnVoteAside" is handled before the isMoveing check, so it ends the session even
		/// mid-animation; it marks the click as handled and goes through EndCollectionGold.
		/// </summary>
		protected void OnUIButtonClick(TallenorUINormalButton button)
		{
			bool isStillBuy = false;
			if (button.ButtonKey == "btnVoteAside") {
				button.handleClick = false;
				isStillBuy = StoreControl.IsPurchased (TallenorStoreID.Contest);
				StartCoroutine(EndCollectionGold());
			}

			if (isMoveing) {
				return;
			}
			// Once five votes are counted, left and right clicks do nothing more.
			if (voteCount < MAX_VOTE_COUNT) {
				bool isLeftRightBtn = (button.ButtonKey == "btnVoteLeft" || button.ButtonKey == "btnVoteRight");
				if (isLeftRightBtn) {
					ChangeBtnLeftRightVisible (false);
					txtLeftScore.transform.parent.gameObject.SetActive(true);
					txtRightScore.transform.parent.gameObject.SetActive(true);
					txtLeftScore.transform.parent.localScale = Vector3.one * 2f;
					txtRightScore.transform.parent.localScale = Vector3.one * 2f;
					LeanTween.scale (txtLeftScore.transform.parent.gameObject, Vector3.one, 0.3f).setEase (LeanTweenType.easeOutBack);
					LeanTween.scale (txtRightScore.transform.parent.gameObject, Vector3.one, 0.3f).setEase (LeanTweenType.easeOutBack);

					// One win roll per vote, true for about 70% of values of Random.value.
					bool isLeftWin = UnityEngine.Random.value > 0.3f;
					bool isLeftSel = button.ButtonKey == "btnVoteLeft";

					// The integer range gives 35 to 49. Example: with 40 and a left vote, a win
					// shows 60% left and 40% right, a loss 40% left; the chosen side gets the
					// larger share only on a win.
					int rdnScore = UnityEngine.Random.Range (35, 50);
					if (isLeftSel) {
						rdnScore = isLeftWin ? 100 - rdnScore : rdnScore;
					} else {
						rdnScore = isLeftWin ? rdnScore : 100 - rdnScore;
					}

					txtLeftScore.text = string.Format ("{0}%" , rdnScore);
					txtRightScore.text = string.Format ("{0}%" , 100 - rdnScore);
					// Started before voteCount++, and PlayResult reads voteCount for its target
					// slot before its first yield, so the heart flies to this vote's slot.
					StartCoroutine (PlayResult (isLeftWin, isLeftSel, voteCount));

					// The first vote ends the hand guide and reveals the next button; later votes
					// find the button active and skip this.
					if (!btnNext.gameObject.activeSelf) {
						HideHandGuide ();
						btnNext.gameObject.SetActive (true);
					}

					if (isLeftWin) {
						AddGold ();
					}

					voteCount++;

					// Earlier rounds swap in the next pair. After the last round the buttons stay
					// hidden, and PlayResult ends the session.
					if (voteCount < MAX_VOTE_COUNT) {
						StartCoroutine (HideImage (true));
					} else {
						btnLeft.gameObject.SetActive(false);
						btnRight.gameObject.SetActive(false);
					}

					Debug.LogError("votePhotoTextureList : " + contestData.votePhotoTextureList.Count);
				}
			}
		}

		/// <summary>
		/// Generates a like amount, commits it to the leaderboard, then dispatches the gold
		/// animation with a callback that updates gold with the value it receives and plays the
		/// arrival effect.
		/// </summary>
		private void AddGold()
		{
			int value = gldControl.LikeUnit.GenerateVoteLikes();
			gldControl.LeaderboardUnit.CommitMainRoleLikes(value, false, true);

			Action<int> addGoldComplete = (v)=>{
				goldSignal.Dispatch( v , false);
				goldControl.PlayGoldArrive();
			};
			goldAddSignal.Dispatch(3 , value ,addGoldComplete );
		}

		private IEnumerator ShowVIPAside()
		{
			yield return new WaitForSeconds(1);
			uiButtonTriggerClickSignal.Dispatch (new TallenorUIButtonIDProperty ("btnVoteNext"));
		}

		/// <summary>
		/// When gold pieces are still under m_tempGoldRoot, the collection signal goes out and a
		/// 0.5s wait lets them finish before the next trigger.
		/// </summary>
		private IEnumerator EndCollectionGold(float time = 0f)
		{
			yield return new WaitForSeconds (time);
			if (m_tempGoldRoot.transform.childCount > 0) {
				collectSingal.Dispatch();
				yield return new WaitForSeconds(0.5f);
			}
			uiButtonTriggerClickSignal.Dispatch (new TallenorUIButtonIDProperty ("btnVoteNext"));
		}

		/// <summary>
		/// A temporary big heart appears over the chosen card, grows to 2x over 0.5s, then flies to
		/// the progress slot while shrinking to 0.5x. It is destroyed there and the slot's sprite
		/// shows full or empty.
		/// </summary>
		private IEnumerator PlayResult(bool isWin, bool isLeft, int index)
		{
			Image img = TallenorLoad.InstantiateOrCreate<Image>(string.Empty, m_ContentPanel.transform, TallenorLoad.TransStayOption.Non);
			img.sprite = isWin ? m_SpriteBigHeatFull : m_SpriteBigHeatEmpty;
			img.SetNativeSize();
			img.transform.localPosition = isLeft ? m_Left.localPosition : m_Right.localPosition;

			// Converted into the content panel's local space because the heart moves with
			// moveLocal under that panel.
			Vector3 toPos = m_ContentPanel.transform.InverseTransformPoint(m_ProgressImages[voteCount].transform.position);

			if (isWin) {
				Transform selected = isLeft ? m_Left.transform : m_Right.transform;
				TallenorAudio.PlayOnTarget (this.gameObject, TallenorAudioID.Contest_Cheering);
				selected.GetComponentsInChildren<ParticleSystem>().ForEach(ps => ps.Play());
			} else {
				TallenorAudio.PlayOnTarget (this.gameObject, TallenorAudioID.Contest_Not_Winning);
			}

			float time = 0.5f;
			img.transform.localScale = Vector3.zero;
			LeanTween.scale (img.gameObject, Vector3.one*2, time).setEase (LeanTweenType.easeOutBack);
			yield return new WaitForSeconds (time);

			time = 0.5f;
			LeanTween.moveLocal (img.gameObject, toPos, time);
			LeanTween.scale (img.gameObject, Vector3.one * 0.5f, time);
			yield return new WaitForSeconds (time);
			Destroy (img.gameObject);
			m_ProgressImages [index].sprite = isWin ? m_SpriteHeartFull : m_SpriteHeartEmpty;

			// By now voteCount has been incremented, so this holds only after the fifth vote. The
			// end waits 1.5s on a win and 1s on a loss.
			if (voteCount >= MAX_VOTE_COUNT) {
				StartCoroutine(EndCollectionGold(isWin? 1.5f : 1f));
			}
		}

		/// <summary>
		/// When shown, both buttons grow from zero over 0.5s with raycasts off so taps cannot land
		/// mid-tween, and earlier tweens are cancelled first. On completion only buttons still
		/// active get their pulse and raycasts back, because a vote may have hidden them meanwhile.
		/// </summary>
		private void ChangeBtnLeftRightVisible(bool isShow)
		{
			if (isShow) {
				btnLeft.gameObject.SetActive(isShow);
				btnRight.gameObject.SetActive(isShow);
				btnLeft.localScale = Vector3.zero;
				btnRight.localScale = Vector3.zero;
				btnLeft.GetComponent<Image>().raycastTarget = false;
				btnRight.GetComponent<Image>().raycastTarget = false;
				LeanTween.cancel(btnLeft.gameObject);
				LeanTween.cancel(btnRight.gameObject);
				LeanTween.scale (btnLeft.gameObject, Vector3.one, 0.5f);
				LeanTween.scale (btnRight.gameObject, Vector3.one, 0.5f).setOnComplete(()=>{
					if(btnLeft.gameObject.activeSelf) {
						btnLeft.GetComponent<TallenorUITweenScaleButton>().PlayTweenScale();
						btnLeft.GetComponent<Image>().raycastTarget = true;
					}
					if(btnRight.gameObject.activeSelf) {
						btnRight.GetComponent<TallenorUITweenScaleButton>().PlayTweenScale();
						btnRight.GetComponent<Image>().raycastTarget = true;
					}
				});
			} else {
				btnLeft.GetComponent<TallenorUITweenScaleButton>().StopTweenScale();
				btnRight.GetComponent<TallenorUITweenScaleButton>().StopTweenScale();
				btnLeft.GetComponent<Image>().raycastTarget = false;
				btnRight.GetComponent<Image>().raycastTarget = false;
				btnLeft.gameObject.SetActive(isShow);
				btnRight.gameObject.SetActive(isShow);
			}
		}

		/// <summary>
		/// Always shows list entries 0 and 1, so it needs at least two textures and relies on
		/// HideImage removing the previous pair.
		/// </summary>
		private IEnumerator ShowImage()
		{
			isMoveing = true;

			// Resets the Y that the ping-pong bob left behind, since HideImage cancels that tween
			// at an arbitrary point.
			m_Left.transform.SetLocal_Y(90);
			m_Right.transform.SetLocal_Y(90);
			m_VSImage.gameObject.SetActive(true);
			m_VSImage.localScale = Vector3.zero;
			TallenorAudio.PlayOnTarget (this.gameObject, TallenorAudioID.Contest_VS_In);
			LeanTween.scale (m_VSImage.gameObject, Vector3.one, 0.6f).setEase (LeanTweenType.easeOutBack);
			yield return new WaitForSeconds (0.3f);

			m_LeftImage.sprite = contestData.votePhotoTextureList[0].TextureToSprite();
			m_RightImage.sprite = contestData.votePhotoTextureList[1].TextureToSprite();

			m_LeftImage.transform.RemoveAllChildren();
			contestData.CreateStickers(m_LeftImage.transform , null);
			// Each photo gets its own random filter, so the two cards can differ.
			GameInstaFilterData filterData = contestData.FilterDataDic[contestData.getRandomFilterType()];
			m_LeftImage.material = filterData.GenerateFilterMaterial();
			m_LeftImage.SetMaterialDirty();

			m_RightImage.transform.RemoveAllChildren();
			contestData.CreateStickers(m_RightImage.transform , null);
			filterData = contestData.FilterDataDic[contestData.getRandomFilterType()];
			m_RightImage.material = filterData.GenerateFilterMaterial();
			m_RightImage.SetMaterialDirty();

			m_Left.gameObject.SetActive(true);

			m_Right.gameObject.SetActive(true);

			// Cards start at ±1100 off screen and slide to ±250.
			m_Left.transform.SetLocal_X(-1100);
			m_Right.transform.SetLocal_X(1100);
			txtLeftScore.transform.parent.gameObject.SetActive(false);
			txtRightScore.transform.parent.gameObject.SetActive(false);
			yield return TallenorWait.WaitForFrame (5);
			TallenorAudio.PlaySound (TallenorAudioID.Contest_Cards_In);

			float time = 0.4f;
			LeanTween.moveLocalX (m_Left.gameObject, -250, time);
			LeanTween.moveLocalX (m_Right.gameObject, 250, time);
			yield return new WaitForSeconds (time*0.5f);
			// The vote buttons start growing halfway through the slide, but votes stay blocked
			// until isMoveing is cleared at the end.
			ChangeBtnLeftRightVisible (true);
			yield return new WaitForSeconds (time*0.5f);
			isMoveing = false;
			// Cards bob between their reset Y of 90 and 110, one second each way, until HideImage
			// cancels it.
			LeanTween.moveLocalY (m_Left.gameObject, 110, 1f).setLoopPingPong ();
			LeanTween.moveLocalY (m_Right.gameObject, 110, 1f).setLoopPingPong ();
		}

		/// <summary>
		/// The 1.5s wait leaves the scores and the heart flight visible before the cards slide out.
		/// </summary>
		private IEnumerator HideImage(bool needShow)
		{
			isMoveing = true;
			yield return new WaitForSeconds (1.5f);
			txtLeftScore.transform.parent.gameObject.SetActive(false);
			txtRightScore.transform.parent.gameObject.SetActive(false);

			LeanTween.cancel (m_Left.gameObject);
			LeanTween.cancel (m_Right.gameObject);
			float time = 0.4f;
			LeanTween.moveLocalX (m_Left.gameObject, -1100, time).setEase(LeanTweenType.easeInQuad);
			LeanTween.moveLocalX (m_Right.gameObject, 1100, time).setEase(LeanTweenType.easeInQuad);
			TallenorAudio.PlaySound (TallenorAudioID.Contest_Cards_In);

			m_VSImage.gameObject.SetActive(false);
			yield return new WaitForSeconds (time);
			// Index 1 is removed before index 0 so that index 0 still names the first texture, and
			// the next pair moves to the front. With fewer than two entries nothing is removed.
			if (contestData.votePhotoTextureList.Count >= 2) {
				Texture2D photo = contestData.votePhotoTextureList [1];
				contestData.votePhotoTextureList.RemoveAt (1);
				Destroy (photo);

				photo = contestData.votePhotoTextureList [0];
				contestData.votePhotoTextureList.RemoveAt (0);
				Destroy (photo);
			}
			// Cleared here, then ShowImage sets it again at once when it runs.
			isMoveing = false;
			if (needShow) {
				StartCoroutine (ShowImage ());
			}
		}

		/// <summary>
		/// Waits 1.5s during the first guide or 3s otherwise, then repeats cycles of showing the
		/// hand for 2.5s and hiding it for 5s. isHideGuide is checked only at the start and at the
		/// top of each cycle.
		/// </summary>
		private IEnumerator ShowHandGuide()
		{
			if (isHideGuide)
			{
				yield break;
			}

			if ( contestData.InFirstGuide )
				yield return new WaitForSeconds(1.5f);
			else
				yield return new WaitForSeconds(3);

			leftGuideManager = CCGuideManager.Create(btnLeft.transform.parent);
			rightGuideManager = CCGuideManager.Create(btnRight.transform.parent);

			while ( true )
			{
				if (! isHideGuide)
				{
					leftGuideManager.ShowHandClick(btnLeft.transform.position);
					rightGuideManager.ShowHandClick(btnRight.transform.position);
				}
				else
				{
					break;
				}

				yield return new WaitForSeconds(2.5f);
				leftGuideManager.HideHandClick();
				rightGuideManager.HideHandClick();
				yield return new WaitForSeconds(5f);
			}
		}

		private void HideHandGuide()
		{
			// The loop breaks at its next check of this flag.
			isHideGuide = true;
			StopCoroutine(ShowHandGuide());

			// The managers are still null if the guide is in its opening wait.
			if (leftGuideManager != null)
			{
				leftGuideManager.HideHandClick();
			}

			if (rightGuideManager != null)
			{
				rightGuideManager.HideHandClick();
			}
		}
	}
}
