/*
 * A leaderboard popup that, after a rank change, first shows the old order and then animates the
 * player's row to its new place. Init reads the scroll geometry and the pending change, and Start
 * fills the rows with the old layout. ShowPopup scales the panel in, OnShow scrolls to the old
 * rank, and the ShowRankAndGift coroutine runs the row animation before it restores touch. Init
 * clears ShouldShowRanking, so the change is animated on one opening only.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TabTale;
using ZenmeNia;
using Game;
using Game.GLD;
using System.Collections;

/// <summary> 冠军对战，排名界面 </summary>
public class RankPopupControl : DIYPopupBase {

    [Inject]
    public GLDControl gldControl {set;get;}

    [Inject]
    public RoleNameSetSignal m_NameSingal {set;get;}
    
    [Inject]
    public GameGlobalData GlobalData {set;get;}

    [SerializeField]
    private GameObject startPos;

    [SerializeField]
    private GameObject Shield;

    private Vector3 startPostion;

    [SerializeField]
    private Transform grid;

    [SerializeField]
    private ScrollRect mRankScroll;

    [SerializeField]
    private ParticleSystem[] rankUpEffect;

    /// <summary>
    /// True only when the rank number got smaller, meaning the player moved up. It picks the
    /// direction that neighbour rows shift and turns on the fireworks.
    /// </summary>
    private bool needShowEffect = false;
    private bool rankIsChange = false;
    private int curRank = 0;
    private int lastRank = 0;

    private Vector2 showItemPanelSize;

    private Vector2 mScrollContentSize;
    
    private GameObject mContent;
    private Vector2 cellSize;
    [SerializeField]
    private bool StartFromOther=false;

    private float minY;
    private float maxY;
    /// <summary>
    /// A static flag that is set on register and cleared on unregister, so other code can check
    /// whether this popup is live.
    /// </summary>
    public static bool isShowing=false;
    private RankItemControl m_MainRankItem;
    private bool m_FromMapClick;

    private GLDLeaderboardRoleRankData _mainRoleRankData;

    public void SetFromMapClick()
    {
        m_FromMapClick = true;
    }

    public static RankPopupControl Create()
    {
        return TallenorMainController.ShowPopup<RankPopupControl>("RankPopup");
    }

    protected override void Init()
    {
        base.Init();
      
        startPostion = m_ScaleParent.transform.localPosition;

        showItemPanelSize = mRankScroll.GetComponent<RectTransform>().GetSize();

        mContent = mRankScroll.content.gameObject;

        mScrollContentSize = mContent.GetComponent<RectTransform>().GetSize();

        minY = 0;
        // The largest scroll offset is content height minus viewport height, e.g. 2000 - 500 =
        // 1500. Scroll targets are clamped to [minY, maxY] so the list does not scroll past its
        // end.
        maxY = mScrollContentSize.y - showItemPanelSize.y;

        cellSize = mContent.GetComponent<GridLayoutGroup>().cellSize;

        // Places the content at its top, the same origin the scroll targets use, so the first row
        // sits at the window top.
        mContent.transform.SetLocal_Y(minY);

        mRankScroll.enabled = false;


        _mainRoleRankData = gldControl.LeaderboardUnit.MainRoleRankData;
        if (gldControl.LeaderboardUnit.ShouldShowRanking)
        {
            needShowEffect = _mainRoleRankData.Ranking < _mainRoleRankData.LastRanking;
            rankIsChange = true;
            curRank = _mainRoleRankData.Ranking;
            lastRank = _mainRoleRankData.LastRanking;
            gldControl.LeaderboardUnit.ShouldShowRanking = false;
        }
    }

    protected override void ShowPopup()
    {
        // Input stays blocked for the whole opening sequence until ShowRankAndGift turns it back
        // on.
        m_MainController.TouchEnable = false;

        m_ScaleParent.transform.localScale = Vector3.zero;

        gameObject.SetActive(true);

        Shield.SetActive(true);

        if(StartFromOther)
        {
            m_ScaleParent.transform.position = startPos.transform.position;
            LeanTween.moveLocal(m_ScaleParent, startPostion, mNormalAniTime).setIgnoreTimeScale(true);
        }

        if(GlobalData.CurSceneID == TallenorSceneID.Contest)
        {
            // In the Contest scene, a 0.5 s tween from 0 to 0 acts only as a delay before the
            // scale-in.
            LeanTween.value(gameObject, 0, 0, 0.5f).setOnComplete(() => {
            LeanTween.scale(m_ScaleParent, Vector3.one, mNormalAniTime).setIgnoreTimeScale(true).setOnComplete(() =>
            {
                OnShowFinished();
                OnShow();
            });
        });
        }else
        {
            LeanTween.scale(m_ScaleParent, Vector3.one, mNormalAniTime).setIgnoreTimeScale(true).setOnComplete(() =>
        {
            OnShowFinished();
            OnShow();
        });
        }
        
    }

    void OnShow()
    {
        // When a change is pending, the list first centres on the old rank, because
        // InitRankItemList put the player's row there.
        int needRanking = rankIsChange ? lastRank : _mainRoleRankData.Ranking;
        // This offset centres the row. For example, a cell of 100, a viewport of 500 and rank 10
        // give 100*9 + 50 - 250 = 700, which is then clamped.
        float moveY = cellSize.y * (needRanking - 1) + cellSize.y / 2f - showItemPanelSize.y / 2f;
        moveY = Mathf.Clamp(moveY, minY, maxY);

        // The duration scales with distance as a fraction of content height, e.g. 700 / 2000 =
        // 0.35 s. A zero offset still gets 0.1 s.
        float duration = moveY <= 0 ? 0.1f : moveY / mScrollContentSize.y;
        LeanTween.moveLocalY(mContent, moveY, duration).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
        {
            mRankScroll.enabled = true;
            StartCoroutine(ShowRankAndGift());        
        });
    }

    IEnumerator ShowRankAndGift() {
       
        yield return ShowRankAnim();

        // 仅处理排行榜
        yield return new WaitForSeconds(0.5f);

        //露出覆盖排行榜的描述文字界面
        Shield.SetActive(false);
        m_MainController.TouchEnable = true;
    }

    protected override void OnUIButtonClick(TallenorUINormalButton button)
    {
        base.OnUIButtonClick(button);
        var key = button.ButtonKey;
        if (key == "rank_set_name")
        {
             ShapingNamePopup.Create();
        }
        else if (key == "popup_close_rank")
        {
            CloseBtnClick();
        }
    }



    protected override void CloseBtnClick()
    {
        m_MainController.TouchEnable = false;
        if (StartFromOther)
        {
            LeanTween.move(m_ScaleParent, startPos.transform.position, mNormalAniTime).setEase(LeanTweenType.easeInOutSine);
        }

        LeanTween.scale(m_ScaleParent, Vector3.zero, mNormalAniTime).setEase(LeanTweenType.easeInOutSine).setIgnoreTimeScale(true).setOnComplete(() =>
        {
            ClosePopup();
            m_MainController.TouchEnable = true;
        });
        

    }

    protected override void Start()
    {
        base.Start();

        // Depends on Init having already set rankIsChange, lastRank and curRank, because the row
        // contents depend on them.
        InitRankItemList();
    }

    private void InitRankItemList()
    {
        // Row i shows rank i + 1 and reads datas[i], so datas needs at least as many entries as
        // the grid has rows.
        var datas = gldControl.LeaderboardUnit.RoleRankDatas;
        int childCount = grid.childCount;
        if (!rankIsChange)
        {

            for (int i = 0; i < childCount; i++)
            {

                RankItemControl rankItemCtrl = grid.GetChild(i).GetComponent<RankItemControl>();

                rankItemCtrl.SetData(datas[i], i + 1);


                if (rankItemCtrl.isMainData)
                {
                    m_MainRankItem = rankItemCtrl;
                }
            }

        }
        else
        {

            // Rebuilds the order before the change. The player's data goes on row lastRank, and
            // rows between the two ranks show a neighbour. For example, moving up from 6 to 3,
            // rows 3, 4 and 5 get datas[3], datas[4] and datas[5], who held those ranks before.
            for (int i = 0; i < childCount; i++)
            {
                RankItemControl rankItemCtrl = grid.GetChild(i).GetComponent<RankItemControl>();
                int index = i + 1;
                if (index == lastRank)
                {
                    rankItemCtrl.SetData(gldControl.LeaderboardUnit.MainRoleRankData, index);
                }
                else if (RankInRange(index))
                {
                    // The offset is +1 when the player moved up and -1 when down. For example,
                    // moving down from 3 to 6, rows 4, 5 and 6 read datas[2], datas[3] and
                    // datas[4].
                    int lastIndex = needShowEffect ? 1 : -1;
                    rankItemCtrl.SetData(datas[i + lastIndex], index);
                }
                else
                {
                    rankItemCtrl.SetData(datas[i], index);
                }

                if (rankItemCtrl.isMainData)
                {
                    m_MainRankItem = rankItemCtrl;
                }
            }
        }

    }

    private bool RankInRange(int rank)
    {
        // An inclusive range between the two ranks that excludes lastRank. Cur 3 and last 6 give
        // 3, 4, 5. Cur 6 and last 3 give 4, 5, 6.
        int max = Mathf.Max(curRank, lastRank);
        int min = Mathf.Min(curRank, lastRank);
        return rank != lastRank && rank <= max && rank >= min;
    }

    protected override void OnShowFinished()
    {
        base.OnShowFinished();
        if (needShowEffect)
        {
            TallenorAudio.PlaySound(TallenorAudioID.Fireworks);
            rankUpEffect.ForEach(pT => pT.Play());
        }

    }

    IEnumerator ShowRankAnim()
    {
        if (!rankIsChange)
        {
            yield break;
        }

        yield return new WaitForSeconds(0.2f);
        // A larger number means a drop, which plays the negative sound.
        if (_mainRoleRankData.Ranking > _mainRoleRankData.LastRanking)
        {
            TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Contest_Negative_Sound);
        }

        int childenCount = grid.childCount;

        var needUpdateIndexItems = new Dictionary<int, RankItemControl>();

        // After InitRankItemList, row lastRank holds the player's data, so this is the row that
        // travels.
        var myRank = grid.GetChild(lastRank-1).GetComponent<RankItemControl>();

        // Shifts the row by (lastRank - curRank) cells. For example, last 6, cur 3 and a cell of
        // 100 give +300.
        float mposy = myRank.transform.localPosition.y + (lastRank - curRank) * cellSize.y;
        needUpdateIndexItems.Add(curRank, myRank);

        // Allows 0.1 s per place moved, so 3 places take 0.3 s. The rows and the content scroll
        // share this duration.
        float animtime = Mathf.Abs(curRank - lastRank) * 0.1f;

        // The row grows to 1.05 over 0.3 s, then slides, and shrinks back once it lands.
        LeanTween.scale(myRank.gameObject, Vector3.one * 1.05f, 0.3f);
        yield return new WaitForSeconds(0.3f);
        LeanTween.moveLocalY(myRank.gameObject, mposy, animtime).setEase(LeanTweenType.easeInOutQuart).setOnComplete(() =>
        {
            LeanTween.scale(myRank.gameObject, Vector3.one, 0.06f);
        });

        for (int i = 0; i < childenCount; i++)
        {
            int index = i + 1;
            if (RankInRange(index))
            {
                RankItemControl RankItem = grid.GetChild(i).GetComponent<RankItemControl>();

                int lastIndex = needShowEffect ? 1 : -1;
                // Neighbours shift one cell the opposite way from the player: down when the player
                // moved up, and up when the player moved down.
                float posy = RankItem.transform.localPosition.y - lastIndex * cellSize.y;


                int newIndex = index + lastIndex;
                // Add throws on a duplicate key. Here the keys stay distinct: moving up from 6 to
                // 3 gives 4, 5 and 6, plus 3 for the player.
                needUpdateIndexItems.Add(newIndex, RankItem);

                LeanTween.moveLocalY(RankItem.gameObject, posy, animtime);
            }

        }

        // Scrolls in step with the row animation to centre the new rank, using the same clamped
        // formula as OnShow.
        float needMoveY = cellSize.y * (_mainRoleRankData.Ranking - 1) + cellSize.y / 2f - showItemPanelSize.y / 2f;
        needMoveY = Mathf.Clamp(needMoveY, minY, maxY);
        LeanTween.moveLocalY(mContent, needMoveY, animtime).setEase(LeanTweenType.easeInOutQuart);

        yield return new WaitForSeconds(animtime);

        // Rank labels are updated only after waiting animtime, once the moves are done.
        foreach (var indexitem in needUpdateIndexItems.Keys)
        {
            needUpdateIndexItems[indexitem].UpdateIndex(indexitem);
        }
    }
    protected override void OnRegister()
    {
        base.OnRegister();
        isShowing=true;
    }
    protected override void OnUnRegister()
    {
        base.OnUnRegister();
        isShowing=false;
    }


}
