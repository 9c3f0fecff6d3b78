/*
 * One contestant card on the result screen, placed by its serialized m_Index. Awake parks the card
 * at Y 1000 and Start slides it to 236. Start also fills the card with the player's photo,
 * stickers and filter, or with a stored vote photo, random stickers and a random filter. SetData
 * and AddBonus set the score and run StartAnimation, which counts the number and progress bar up.
 * SetFinialRank later reveals the rank badge with a delay that depends on rank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class ContestResultItemView : TabTale.GameView
    {
        [SerializeField]
        private Image m_ContentImage;

        [SerializeField]
        private Image m_PillarImage;

        [SerializeField]
        private Image m_PhoneLight;

        [SerializeField]
        private Text txtName;
        [SerializeField]
        private Text txtCount;

        [SerializeField]
        private Sprite[] m_PillarSprites;
        [SerializeField]
        private GameObject[] imgRanks;
        // 这个是该玩家的成绩。这个成绩并不是按照玩家的排名的，而是按照按前面设定写死的
        [SerializeField]
        private GameObject m_Content;
        /// <summary>
        /// 1 marks the player's card; other values select a vote photo.
        /// </summary>
        [SerializeField]
        private int m_Index;
        [SerializeField]
        private Image processsBar;

        private int m_Rank;
        private int m_Score;

        [Inject]
        public ContestData contestData { get; set; }
        [Inject]
        public Game.GLD.GLDControl gldControl { get; set; }

        public int Rank
        {
            get { return m_Rank; }
        }

		protected override void Awake()
		{
			 base.Awake();

            this.gameObject.transform.SetLocal_Y(1000);
		}

        protected override void Start()
        {
            base.Start();
            foreach (var item in imgRanks)
            {
                item.SetActive(false);
            }
            m_PhoneLight.gameObject.SetActive(false);
            txtCount.text = "0";

            // 随机一个 filter

			int filterType = -1;
			if (m_Index == 1)
			{
				// 玩家的
				m_ContentImage.sprite = CCTool.TextureToSprite(contestData.playerPhotoDict[0]);
                contestData.CreateStickers(m_ContentImage.transform.parent, contestData.playerStickerSaveInfos);
                filterType = contestData.playerFilterType;
			}
			else
			{
                // Card 2 maps to vote photo 1; other indices use themselves. A missing photo
                // leaves the sprite as set in the scene with no filter.
                int index = m_Index == 2 ? 1 : m_Index;
                // 是下标
                if (contestData.votePhotoTextureList.Count > index)
                {
                    var tx = contestData.votePhotoTextureList[index];
                    m_ContentImage.sprite = CCTool.TextureToSprite(tx); ;

                    contestData.CreateStickers(m_ContentImage.transform.parent);

                    filterType = (int)contestData.getRandomFilterType();
                }
			}

            if (filterType != -1)
            {
                var filterConfig = contestData.FilterDataDic[(GameInstaFilterType)filterType];
                m_ContentImage.material = filterConfig.GenerateFilterMaterial();
                m_ContentImage.SetMaterialDirty();
            }

            // The player's card drops in at once; the others follow after 1 s.
            float delay = m_Index == 1 ? 0 : 1;
            LeanTween.moveLocalY(this.gameObject, 236, 0.5f).setEase(LeanTweenType.easeInQuad).setDelay(delay).setOnComplete(() => {
                TallenorAudio.PlaySound(TallenorAudioID.Contest_Cards_In, false);  
            });
        }

        public void SetPlayerName(string playerName)
        {
            txtName.text = playerName;
        }

        /// <summary>
        /// 一开始初始化的顺序
        /// </summary>
        public void SetData(int rank, int score)
        {
            m_Rank = rank;
            m_Score = score;

            StartCoroutine(StartAnimation());
        }

        /// <summary>
        /// 当比赛后加了角色加成后给排行榜增加名额
        /// </summary>
        public void AddBonus(float bonus)
        {
            // Raises the score by the bonus fraction with rounding up and counts up from the old
            // value over 0.5 s. Example: 75 with bonus 0.5 becomes 113.
            float initScore = m_Score;
            m_Score = Mathf.CeilToInt(m_Score * (1 + bonus));

            float time = 0f;
            time = .5f;

            StartCoroutine(StartAnimation(time, initScore));
        }

        /// <summary>
        /// 解决并列排行榜重置
        /// </summary>
        public IEnumerator SetFinialRank(int rank)
        {
            m_Rank = rank;

            float waitime = 0f;
            switch (m_Rank)
            {
                case 0:
                    waitime = 1.0f;
                    break;
                case 1:
                    waitime = 0.3f;
                    break;
                case 2:
                    waitime = 0f;
                    break;
                default: waitime = 0f; break;
            }

            yield return new WaitForSeconds(waitime);

            TallenorAudio.PlaySound(TallenorAudioID.Contest_Cards_In);

            Debug.LogError(this.name + "的当前排名是：" + m_Rank);
            imgRanks[m_Rank].SetActive(true);
            imgRanks[m_Rank].transform.localScale = Vector3.one * 4;
            LeanTween.scale(imgRanks[m_Rank].transform.gameObject, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutExpo);
        }

        IEnumerator StartAnimation(float time = 0.0f, float initScore = 0.0f)
        {
            // 随机时间

            yield return new WaitForEndOfFrame();

            float timeBasic = contestData.GetBasicTimeSpan(m_Score);
            // Equals 1 over a random 1.2–1.5 factor, so it lies between about 0.67 and 0.83
            // whatever the score.
            float progress = m_Score / (m_Score * UnityEngine.Random.Range(1.2f, 1.5f));
            // A separate random draw, so the bar ends at score over this value. Example: score 300
            // with factor 1.5 gives 450, and the bar ends at 0.667.
            float _fullScore = m_Score * UnityEngine.Random.Range(1.2f, 1.5f);
            // A time of 0, from SetData, means derive the duration from the score's basic time
            // span plus the progress term.
            if (time == 0)
            {
                time = timeBasic + progress * 2;
            }
            LeanTween.value(gameObject, (float value) => {
                txtCount.text = Mathf.CeilToInt(value).ToString();

                if (processsBar != null)
                {
                    processsBar.fillAmount = value / _fullScore;
                }
            }, initScore, m_Score, time).setOnComplete(() =>
            {
                txtCount.text = m_Score.ToString();
            });

            float targetY = progress * (RANK_TOP - RANK_BTM) + RANK_BTM;
            targetY = Mathf.Clamp(targetY, 0, RANK_TOP);

            // 0号是玩家上去的时候播放特殊效果
            // 或者是刷新的时候
            if (((m_Rank == 0) && (time == 0)) || time > 0)
            {
                TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Contest_Score_Raising , true);
                yield return new WaitForSeconds(time);
                TallenorAudio.StopOnTarget(gameObject);
            }


        }

        private readonly int RANK_BTM = 100;
        private readonly int RANK_TOP = 280;

        static Action bui;

    }
}
