/*
 * Runs the contest result screen. It shows an aside and commits the vote result, then runs a
 * three-step countdown. It fills three result slots, with the player's likes in the middle and two
 * generated rival scores beside them, reveals the final ranks, pays out gold and opens a rank
 * popup. Control passes down a chain of coroutines, each starting the next after fixed waits:
 * Start, OnShowAside, OnTimeCountDown, GenerateScore, SetFinialRank, showGoldFans, ShowRank.
 * m_ResultData is read once in Start and supplies place and likes to every later step, and the
 * scores field is shared by score generation and the final rank reveal.
 */
using ZenmeNia;
using Game.GLD;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
	public class ContestResultView : TabTale.GameView
	{
		/// <summary>
		/// One view per slot; slot 1 is the player and slots 0 and 2 are rivals, so Start and
		/// GenerateScore need no more than three entries here.
		/// </summary>
		[UnityEngine.SerializeField]
		private ContestResultItemView[] items;

		[UnityEngine.SerializeField]
		private GameGoldPlayControl goldControl;

		[UnityEngine.SerializeField]
		private ContestResultRankButton rankControl;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Image _imageTime;

		/// <summary>
		/// Shown from index 2 down to 0 during the countdown, so at least three sprites are needed.
		/// </summary>
		[UnityEngine.SerializeField]
		private UnityEngine.Sprite[] _countDown;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.RawImage m_AvatarImage;

		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_HeartTarget;

		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_GoldTraget;

		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_FansTarget;

		private bool isMoveing;

		private GLDVoteResultData m_ResultData;

		/// <summary>
		/// Player score sits at index 1; written in GenerateScore and ranked again in
		/// SetFinialRank.
		/// </summary>
		private System.Collections.Generic.List<int> scores;

		/// <summary>
		/// Counts gold-arrival callbacks in showGoldFans; it starts at zero and is never reset.
		/// </summary>
		private int index;

		private readonly int MAX_VOTE_COUNT = 5;

		/// <summary>
		/// World position and angles set directly on the snapshot camera's transform, together with
		/// its background colour and field of view.
		/// </summary>
		private UnityEngine.Vector3 m_AvatarCameraPos = new UnityEngine.Vector3(0f, 1.48f, 0.6f);

		private UnityEngine.Vector3 m_AvatarCameraEulerAngles = new UnityEngine.Vector3(0f, 180f, -2f);

		private UnityEngine.Color m_AvatarCameraBackgroundColor = new UnityEngine.Color(1f, 0.9f, 0.98f);

		private float m_AvatarCameraFOV = 35f;

		[Inject]
		public ContestData contestData
		{
			get;
			set;
		}

		[Inject]
		public GoldCreateAddStarSignal goldAddSignal
		{
			get;
			set;
		}

		[Inject]
		public FansCreateAddStarSignal fansAddSignal
		{
			get;
			set;
		}

		[Inject]
		public AsideShowSignal asideShowSignal
		{
			get;
			set;
		}

		[Inject]
		public AsideHideSignal asideHideSignal
		{
			get;
			set;
		}

		[Inject]
		public GLDControl gldControl
		{
			get;
			set;
		}

		[Inject]
		public GoldUpdateSignal goldSignal
		{
			get;
			set;
		}

		[Inject]
		public ZenmeNia.TallenorRoleControl roleContorl
		{
			get;
			set;
		}

		[Inject]
		public GameCollectStarSignal collectSingal
		{
			get;
			set;
		}

		[Inject]
		public GameRecordStateModel gameRecordStateModel
		{
			get;
			set;
		}

		[Inject]
		public ZenmeNia.TallenorSceneModuleBase SceneModule
		{
			get;
			set;
		}

		protected override void Start()
		{
            
			base.Start();
            ContestSceneManager contestSceneManager = this.SceneModule.SceneManager as ContestSceneManager;
           
            // Read before the coroutine chain starts, since every later step uses its Place and
            // Likes.
            m_ResultData = gldControl.VoteUnit.CurrResultData;
			if (contestSceneManager != null) {
				contestSceneManager.m_ResultData_manager = m_ResultData;
			}
			base.StartCoroutine(this.OnShowAside());
			// Samples the current role's standby state at its halfway point (normalized time 0.5)
			// and shows the captured texture as the player avatar.
			m_AvatarImage.texture = SnapshotRoleAvatar(roleContorl.CurRole, "photo_standby2", 0.5f, true);
			string[] othersName = new string[]
			{
				string.Empty,
				"You",
				string.Empty
			};
			// Two random leaderboard roles give the rival names for slots 0 and 2, so the list
			// must hold at least two entries.
			List<GLDLeaderboardRoleConfigData> list = this.gldControl.LeaderboardUnit.GetRandomRoleConfigDatas(2);
			othersName[0] = list[0].NickName;
			othersName[2] = list[1].NickName;
			for (int i = 0; i < this.items.Length; i++)
			{
				this.items[i].SetPlayerName(othersName[i]);
			}
		}

		private System.Collections.IEnumerator OnShowAside()
		{
            asideShowSignal.Dispatch(AsideType.Contest_ResultAre);
			yield return new WaitForSeconds(0.5f);
			// The result is committed 0.5s after the aside appears; the aside is hidden 1.5s
			// later.
			this.gldControl.VoteUnit.CommitContestResult();
			yield return new WaitForSeconds(1.5f);
			this.asideHideSignal.Dispatch(true);
			base.StartCoroutine(this.OnTimeCountDown());
			yield break;
		}

		private System.Collections.IEnumerator OnTimeCountDown()
		{
			_imageTime.gameObject.SetActive(true);
			// Waits a frame after activating the timer image before the first sprite and sound.
			yield return new UnityEngine.WaitForEndOfFrame();
			// Counts 2, 1, 0 at one second each, so the countdown lasts three seconds.
			for (int num = 2; num >= 0; num--)
			{
				this._imageTime.sprite = this._countDown[num];
				TallenorAudio.PlayOnTarget(base.gameObject, TallenorAudioID.Contest_Counting_Down, false);
				yield return new UnityEngine.WaitForSeconds(1f);
			}
			_imageTime.gameObject.SetActive(false);
			base.StartCoroutine(this.GenerateScore());
			yield break;
		}

		private System.Collections.IEnumerator GenerateScore()
		{
			float totalBonus = 1f;
			scores = TallenorData.CreateList<int>(3, 0);
			List<GLDVotePlace> placeInfos = new List<GLDVotePlace>();
			placeInfos.Add(GLDVotePlace.First);
			placeInfos.Add(GLDVotePlace.Second);
			placeInfos.Add(GLDVotePlace.Third);
			// Leaves the two places the player did not get.
			placeInfos.Remove(this.m_ResultData.Place);
			// Player's place goes in the middle; a coin flip picks which of the other two goes
			// left or right.
			List<GLDVotePlace> places = TallenorData.CreateList<GLDVotePlace>(3, this.m_ResultData.Place);
			if (UnityEngine.Random.value > 0.5f)
			{
				places[0] = placeInfos[0];
				places[2] = placeInfos[1];
			}
			else
			{
				places[0] = placeInfos[1];
				places[2] = placeInfos[0];
			}
			// Rival scores scale the player's likes by relative place. With the player first on
			// 100 likes and the second-place rival in slot 0, slot 0 gets ceil(100×0.8–0.9) =
			// 80–90 and slot 2 gets 60–70. Rivals who placed above the player get multipliers
			// above 1.
			switch (this.m_ResultData.Place)
			{
			case GLDVotePlace.First:
			    {
			        switch (places[0])
			        {
			            case GLDVotePlace.Second:
			                scores[0] = Mathf.CeilToInt(m_ResultData.Likes * UnityEngine.Random.Range(0.8f, 0.9f));
			                scores[2] = Mathf.CeilToInt(m_ResultData.Likes * UnityEngine.Random.Range(0.6f, 0.7f));
			                break;
			            case GLDVotePlace.Third:
			                scores[2] = Mathf.CeilToInt(m_ResultData.Likes * UnityEngine.Random.Range(0.8f, 0.9f));
			                scores[0] = Mathf.CeilToInt(m_ResultData.Likes * UnityEngine.Random.Range(0.6f, 0.7f));
			                break;
			            case GLDVotePlace.First:
			                break;
			        }
			    }
			    break;
            case GLDVotePlace.Second:
				{
					switch (places[0])
					{
					case GLDVotePlace.First:
						scores[0] = Mathf.CeilToInt(m_ResultData.Likes * UnityEngine.Random.Range(1.1f, 1.2f));
						scores[2] = Mathf.CeilToInt(m_ResultData.Likes * UnityEngine.Random.Range(0.8f, 0.9f));
						break;
					case GLDVotePlace.Second:
						break;
					case GLDVotePlace.Third:
						scores[2] = Mathf.CeilToInt(m_ResultData.Likes * UnityEngine.Random.Range(1.1f, 1.2f));
						scores[0] = Mathf.CeilToInt(m_ResultData.Likes * UnityEngine.Random.Range(0.8f, 0.9f));
						break;
					}
					break;
				}
			case GLDVotePlace.Third:
				{
					switch (places[0])
					{
					case GLDVotePlace.First:
						scores[0] = Mathf.CeilToInt(m_ResultData.Likes * UnityEngine.Random.Range(1.4f, 1.3f));
						scores[2] = Mathf.CeilToInt(m_ResultData.Likes * UnityEngine.Random.Range(1.1f, 1.2f));
						break;
					case GLDVotePlace.Second:
						scores[2] = Mathf.CeilToInt(m_ResultData.Likes * UnityEngine.Random.Range(1.4f, 1.3f));
						scores[0] = Mathf.CeilToInt(m_ResultData.Likes * UnityEngine.Random.Range(1.1f, 1.2f));
						break;
					case GLDVotePlace.Third:
						break;
					}
					break;
				}
			}
			// The player's own slot shows the real likes.
			scores[1] = this.m_ResultData.Likes;
			List<int> ranks = this.getRankList(scores);
			for (int i = 0; i < scores.Count; i++)
			{
				int score = scores[i];
				int rank = ranks[i];
				this.items[i].SetData(rank, score);
			}
			// The wait before the final ranks grows by contestData's time span for the player's
			// score.
			float timeSpan = this.contestData.GetBasicTimeSpan(scores[1]);
			yield return new UnityEngine.WaitForSeconds(2f + timeSpan);
			this.SetFinialRank();
			yield break;
		}

		private void SetFinialRank()
		{
			List<int> ranks = this.getRankList(scores);
			for (int i = 0; i < ranks.Count; i++)
			{
				int rank = ranks[i];
				base.StartCoroutine(this.items[i].SetFinialRank(rank));
			}
			// Rewards start alongside the rank animations, not after they finish.
			base.StartCoroutine(this.showGoldFans());
		}

		private IEnumerator showGoldFans()
		{
			yield return new UnityEngine.WaitForSeconds(1f);
			// Fireworks effect and sound play only for first place.
			if (this.m_ResultData.Place == GLDVotePlace.First)
			{
				TallenorLoad.InstantiateOrCreate("Effect/particle_fireworks_01", base.transform, TallenorLoad.TransStayOption.Non);
				TallenorAudio.PlayOnTarget(base.gameObject, TallenorAudioID.Fireworks, false);
				int count = 0;
			}
			yield return new WaitForSeconds(0.5f);
			int count2 = 0;
			// The number of coin items depends on difficulty: Free gives 3, Normal 4 and VIP 5.
			if (contestData.currentSelectStageInfo.type == ContestStageType.Free)
				count2 = 3;
			else if (contestData.currentSelectStageInfo.type == ContestStageType.Normal)
				count2 = 4;
			else if (contestData.currentSelectStageInfo.type == ContestStageType.VIP)
				count2 = 5;
			// The callback runs per arriving gold item: it updates gold, plays the arrive effect
			// and starts ShowRank on the call that brings index to count2, and again on any later
			// call.
			goldAddSignal.Dispatch(count2, m_ResultData.Likes, delegate(int value)
			{
				goldSignal.Dispatch(value, false);
				goldControl.PlayGoldArrive();
				index++;
				if (index >= count2)
				{
					this.StartCoroutine(this.ShowRank());
				}
			});
			// The collect signal fires three seconds after dispatch, whether or not all gold
			// callbacks have arrived.
			yield return new WaitForSeconds(3f);
			collectSingal.Dispatch();
			yield break;
		}

		private System.Collections.IEnumerator ShowRank()
		{
			yield return new UnityEngine.WaitForSeconds(0.6f);

            // While sceneSwitchControl is set, no popup is created and the rank button is not
            // updated.
            if (TallenorMainController.sceneSwitchControl != null)
            {
                yield break;
            }
            RankPopupControl.Create();
			yield return new UnityEngine.WaitForSeconds(4f);
			// After the popup's four-second wait, the rank button is found among the fans target's
			// parents and refreshed.
			this.m_FansTarget.GetComponentInParent<ContestResultRankButton>().OnUpdateRank();
			yield break;
		}

		/// <summary>
		/// Turns scores into 0-based ranks, where 0 is the highest: each score's rank is its first
		/// index in a descending copy. Example: [90, 100, 65] sorts to [100, 90, 65], giving [1, 0,
		/// 2]; ties share the lower index, so [100, 100, 50] gives [0, 0, 2].
		/// </summary>
		private System.Collections.Generic.List<int> getRankList(System.Collections.Generic.List<int> scores)
		{
			List<int> asc = new List<int>(scores);
			asc.Sort();
			asc.Reverse();
			List<int> rankList = new List<int>();
			for (int i = 0; i < asc.Count; i++)
			{
				int index = asc.IndexOf(scores[i]);
				rankList.Add(index);
			}
			return rankList;
		}

		protected override void OnDestroy()
		{
			StopCoroutine(ShowRank());
            base.OnDestroy();
		}
		/// <summary>
		/// Renders a posed copy of the role with a temporary camera and returns the captured
		/// texture. Working on a copy means the live role is never re-layered or re-posed.
		/// </summary>
		public Texture2D SnapshotRoleAvatar(ZenmeNia.TallenorRoleEntity role, string animStateName, float animTime, bool normalized = false)
		{
			Camera camera = CreateAvatarCamera();

			Transform transformRole = ZenmeNia.TallenorLoad.Instantiate<Transform>(role.gameObject);
			transformRole.gameObject.SetActive(value: true);
			// Layer 9 matches the camera's culling mask, so only this copy is drawn in the
			// snapshot.
			transformRole.SetSelfAndChildLayer(9);

			Animator animator = transformRole.GetComponentInChildren<Animator>();
			animator.Sample(animTime, animStateName, normalized);

			Rect rect = new Rect(0f, 0f, 128f, 128f);

			// Captures a 128×128 RGB24 texture through the temporary camera.
			Texture2D result = CCShot.GetScreenShotWithRect(rect, camera, TextureFormat.RGB24);

			// Both temporary objects are destroyed right after capture; only the returned texture
			// is kept.
			GameObject.Destroy(transformRole.gameObject);
			GameObject.Destroy(camera.gameObject);
			Resources.UnloadUnusedAssets();

			return result;
		}

		private Camera CreateAvatarCamera()
		{
			Camera camera = ZenmeNia.TallenorLoad.InstantiateOrCreate<Camera>(string.Empty);
			camera.clearFlags = CameraClearFlags.SolidColor;
			camera.backgroundColor = m_AvatarCameraBackgroundColor;
			camera.fieldOfView = m_AvatarCameraFOV;
			// Renders only layer 9, the layer the role copy was moved to.
			camera.cullingMask = 1 << 9;

			camera.transform.position = m_AvatarCameraPos;
			camera.transform.eulerAngles = m_AvatarCameraEulerAngles;

			return camera;
		}
	}
}
