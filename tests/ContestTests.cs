using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Game;
using Game.GLD;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;
using Object = UnityEngine.Object;

public class ContestTests
{
    // A save whose tutorial is done, then the program's start up to the cover.
    static void StartFinished(TestGame game)
    {
        game.SaveTutorialFinished();
        game.StartTo("Cover");
    }

    static GLDControl Gld { get { return TallenorRoot.GetInstance<GLDControl>(); } }

    // Authored content a prefab holds in a serialized field.
    static void Author(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    // The VIP card's tap opens the bonus panel; its Ready (its OK) starts the catwalk and closes the panel, which gives the role back to the runway.
    [Fact]
    public void BonusReadyStartsCatwalkAndClosesPanel()
    {
        using (var game = new TestGame())
        {
            StartFinished(game);
            TallenorMainController.EnterScene(TallenorSceneID.Contest);
            StubEngine.Frames(60);
            // The VIP card is on the stage select, and its tap selects its stage.
            Assert.True(Object.FindObjectsOfType<ContestStageItemView>().Single(s => s.type == ContestStageType.VIP).gameObject.activeInHierarchy);
            TestGame.Press("StageVIP", 30);
            Assert.Equal(ContestStageID.DiyStudio_3, ContestData.Instance.currentSelectStageInfo.stageID);
            Assert.Equal(new Vector3(-20, 0, 0), TallenorRoot.GetInstance<TallenorRoleControl>().CurRole.transform.position);
            TestGame.Press("btnBounsReady", 60);
            Assert.Equal(ContestStep.Catwalk, ContestData.Instance.currentStep);
            Assert.Null(Object.FindObjectOfType<ContestBonusPanel>());
            Assert.Equal(Vector3.zero, TallenorRoot.GetInstance<TallenorRoleControl>().CurRole.transform.position);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void FinishedNormalContestSavesNewNormalStage()
    {
        using (var game = new TestGame())
        {
            StartFinished(game);
            var data = ContestData.Instance;
            int vip = (int)data.contestSaveData.vipStageID;
            ShootAndPick("btnSelectPhoto1", "StageNormal");
            Assert.Equal(ContestStageID.DiyStudio_2, data.currentSelectStageInfo.stageID);
            TestGame.Press("btnFilterNext", 30);
            TestGame.Press("btnStickerNext");
            Vote(data);
            var saved = LitJson.JsonMapper.ToObject<ContestSaveData>(new GameRecordStateModel().GetString(ContestData.KEY_CONTEST_STAGE_SAVE_INFO), false);
            Assert.Equal(ContestStageType.Normal, data.getStageInfoByID(saved.normalStageID).type);
            Assert.Equal(vip, (int)saved.vipStageID);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void CommitCountsContestOnceAndWinsOnlyForFirst()
    {
        using (var game = new TestGame())
        {
            StartFinished(game);
            var vote = Gld.VoteUnit;
            Gld.StatisticsUnit.CompleteFlag(GLDStatisticsFlagType.DressUp);
            Gld.StatisticsUnit.CompleteFlag(GLDStatisticsFlagType.UseRV);
            var first = vote.CurrResultData;
            Assert.Same(first, vote.CurrResultData);
            vote.CommitContestResult();
            vote.CommitContestResult();
            Assert.Equal(1, Gld.StatisticsUnit.GetCount(GLDStatisticsCountType.FinishContest));
            Assert.Equal(0, Gld.StatisticsUnit.GetCount(GLDStatisticsCountType.WinContest));
            Assert.False(Gld.StatisticsUnit.IsFlagTouched(GLDStatisticsFlagType.AllStyling | GLDStatisticsFlagType.AllVoteCondition));
            Assert.Equal(first.Likes, Gld.LeaderboardUnit.MainRoleRankData.Likes);

            // Later contests draw their place; a first place counts a win and raises the base likes.
            GLDVoteResultData win = null;
            for (int i = 0; i < 200 && win == null; i++)
            {
                var r = vote.CurrResultData;
                if (r.Place == GLDVotePlace.First) win = r;
                vote.CommitContestResult();
            }
            Assert.NotNull(win);
            Assert.True(Gld.StatisticsUnit.GetCount(GLDStatisticsCountType.WinContest) >= 1);
            Assert.Equal(100 + 10 * Gld.StatisticsUnit.GetCount(GLDStatisticsCountType.WinContest), Gld.LikeUnit.GenerateContestBaseLikes(GLDVotePlace.First));
        }
    }

    [Fact]
    public void LeaderboardMovesMainRoleByLikesAndAIGainAfterTimeAway()
    {
        using (var game = new TestGame())
        {
            StartFinished(game);
            var board = Gld.LeaderboardUnit;
            Assert.Equal(7, board.MainRoleRankData.Ranking);
            board.CommitMainRoleLikes(540, true);
            // A tie passes the role above: 540 equals ai_03, so the main role is third.
            Assert.Equal(3, board.MainRoleRankData.Ranking);
            Assert.Equal(7, board.MainRoleRankData.LastRanking);
            Assert.True(board.ShouldShowRanking);
            Assert.Equal(Enumerable.Range(1, 7), board.RoleRankDatas.Select(r => r.Ranking));
            Assert.Equal(board.RoleRankDatas.Select(r => r.Likes).OrderByDescending(l => l), board.RoleRankDatas.Select(r => r.Likes));

            // Two days away: the AI rivals gain likes at the next start, and the ranking stays sorted.
            int aiBefore = board.RoleRankDatas.Where(r => r.RoleId != board.MainRoleId).Sum(r => r.Likes);
            TallenorRoot.GetInstance<GLDStateModel>().LastActiveTime = DateTime.Now.AddDays(-2);
            TallenorRoot.GetInstance<GLDStateModel>().SaveState();
            game.Restart();
            StartFinished(game);
            board = Gld.LeaderboardUnit;
            Assert.True(board.RoleRankDatas.Where(r => r.RoleId != board.MainRoleId).Sum(r => r.Likes) > aiBefore);
            Assert.Equal(540, board.MainRoleRankData.Likes);
            Assert.Equal(board.RoleRankDatas.Select(r => r.Likes).OrderByDescending(l => l), board.RoleRankDatas.Select(r => r.Likes));
            Assert.Equal(Enumerable.Range(1, 7), board.RoleRankDatas.Select(r => r.Ranking));
        }
    }

    [Fact]
    public void RenameFromRankPopupSavesNameAndRowShowsIt()
    {
        using (var game = new TestGame())
        {
            StartFinished(game);
            TestGame.PressStart(300);
            Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            var rankText = Object.FindObjectsOfType<Text>().Single(t => t.name == "m_rankingText");
            Assert.Equal("7/7", rankText.text);
            // Likes come in on the Map: the popup opened from the Map's Rank button shows the move to third.
            Gld.LeaderboardUnit.CommitMainRoleLikes(540, true);
            TestGame.Press("Rank", 90);
            var main = Object.FindObjectsOfType<RankItemControl>().Single(r => r.isMainData);
            Assert.Equal("YOU", main.transform.Find("rolename").GetComponent<Text>().text);
            Assert.Equal("540", main.transform.Find("fansNum").GetComponent<Text>().text);
            // The row slid from seventh to third and was relabelled with the third place's mark.
            Assert.False(main.transform.Find("ItemText").gameObject.activeSelf);

            TestGame.Press("rank_set_name", 30);
            Program.Run(new[] { "type", "ShapingNamePopup/m_InputField", "Nia" });
            TestGame.Press("Popup_Save", 30);

            var global = TallenorRoot.GetInstance<GameGlobalData>();
            Assert.Equal("Nia", global.curRoleInfos.name);
            Assert.True(global.roleMode.IsNameSet);
            Assert.Equal("Nia", main.transform.Find("rolename").GetComponent<Text>().text);
            Assert.Null(Object.FindObjectOfType<ShapingNamePopup>());

            // Closing the rank popup refreshes the Map's rank text.
            TestGame.Press("popup_close_rank", 30);
            Assert.Null(Object.FindObjectOfType<RankPopupControl>());
            Assert.Equal("3/7", rankText.text);
            Assert.Empty(game.Exceptions);
        }
    }

    // The step the scene manager shows now (the one before it goes at the end of the frame).
    static T Step<T>(ContestSceneManager contest) where T : Component
    {
        var ui = contest.transform.Find("m_SceneUIPreant");
        return ui.GetChild(ui.childCount - 1).GetComponent<T>();
    }

    [Fact]
    public void VoteRoundsGiveLikesForEachWonPickAndEndAfterFive()
    {
        using (var game = new TestGame())
        {
            StartFinished(game);
            TallenorMainController.EnterScene(TallenorSceneID.Contest);
            StubEngine.Frames(60);
            var contest = Object.FindObjectOfType<ContestSceneManager>();
            var data = ContestData.Instance;
            data.currentSelectStageInfo = data.getStageInfoByID(ContestStageID.DiyStudio);
            for (int i = 0; i < 10; i++) data.votePhotoTextureList.Add(new Texture2D(4, 4));
            data.playerPhotoDict[0] = new Texture2D(4, 4);
            // The preview popup's close leads to the vote.
            TallenorRoot.GetInstance<TallenorPopupClosedSignal>().Dispatch("PanelPreview");
            var vote = Step<ContestVoteView>(contest);
            Sprite full = Sprite.Create(null, new Rect(), Vector2.zero), empty = Sprite.Create(null, new Rect(), Vector2.zero);
            Author(vote, "m_SpriteHeartFull", full);
            Author(vote, "m_SpriteHeartEmpty", empty);
            var hearts = (Image[])typeof(ContestVoteView).GetField("m_ProgressImages", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vote);

            int wins = 0;
            for (int round = 0; round < 6; round++)
            {
                StubEngine.Frames(90);
                int likes = Gld.LeaderboardUnit.MainRoleRankData.Likes;
                string pick = round % 2 == 0 ? "btnVoteLeft" : "btnVoteRight";
                TestGame.Press(pick);
                var score = vote.transform.Find(pick == "btnVoteLeft" ? "LeftScore/txtLeftScore" : "RightScore/txtRightScore").GetComponent<Text>();
                StubEngine.Frames(40);
                if (round == 5)
                {
                    // A sixth pick counts no more.
                    Assert.Equal(likes, Gld.LeaderboardUnit.MainRoleRankData.Likes);
                    break;
                }
                bool won = hearts[round].sprite == full;
                Assert.True(won || hearts[round].sprite == empty);
                // A won pick has the larger share of the votes and gives likes to the main role.
                Assert.Equal(won, int.Parse(score.text.TrimEnd('%')) > 50);
                Assert.Equal(won, Gld.LeaderboardUnit.MainRoleRankData.Likes > likes);
                if (won) wins++;
            }
            // Each round but the last uses up its two photos.
            Assert.Equal(2, data.votePhotoTextureList.Count);
            Assert.Equal(wins > 0, Gld.LeaderboardUnit.MainRoleRankData.Likes > 0);
            Assert.Equal(ContestStep.Result, data.currentStep);
            Assert.Empty(game.Exceptions);
        }
    }

    // A rising positive runway item, tapped once it is above the height given (or never), reports its timing.
    static ContestCatwalkEffectType TapItem(Transform parent, float tapAboveY, bool positive = true)
    {
        var item = TallenorLoad.Instantiate<ContestCatwalkItemView>("UIPrefabs/ContestCatwalkItem", parent);
        Author(item, "PositiveImages", new Sprite[1]);
        Author(item, "PassiveImages", new Sprite[1]);
        Author(item, "EffectImages", new Sprite[4]);
        item.SetData(Vector3.zero, positive, parent.gameObject, false, false);
        var effect = ContestCatwalkEffectType.None;
        System.Action<ContestCatwalkEffectType> listen = e => effect = e;
        ContestData.Instance.signalCatwalkEffect.AddListener(listen);
        StubEngine.Frames(2);
        for (int i = 0; i < 90 && item != null && effect == ContestCatwalkEffectType.None; i++)
        {
            if (item.transform.localPosition.y > tapAboveY)
            {
                StubInput.Tap(item.gameObject);
                tapAboveY = float.MaxValue;
            }
            StubEngine.Frame();
        }
        ContestData.Instance.signalCatwalkEffect.RemoveListener(listen);
        return effect;
    }

    [Fact]
    public void CatwalkTapTimingRatesByHeightBelowPeakAndLetPassIsMiss()
    {
        using (var game = new TestGame())
        {
            StartFinished(game);
            TallenorMainController.EnterScene(TallenorSceneID.Contest);
            StubEngine.Frames(60);
            var parent = Object.FindObjectOfType<ContestSceneManager>().transform.Find("SceneParent");
            // The item rises from -450 to its peak at 0: within 100 of the peak is Perfect, within 200 Cool, lower Good.
            Assert.Equal(ContestCatwalkEffectType.Good, TapItem(parent, -440));
            Assert.Equal(ContestCatwalkEffectType.Cool, TapItem(parent, -200));
            Assert.Equal(ContestCatwalkEffectType.Perfect, TapItem(parent, -100));
            Assert.Equal(ContestCatwalkEffectType.Miss, TapItem(parent, float.MaxValue));

            // A negative item tapped makes the role play the loser pose and rates nothing.
            bool loser = false;
            ContestData.Instance.signalRolePlayLoser.AddListener(() => loser = true);
            Assert.Equal(ContestCatwalkEffectType.None, TapItem(parent, -440, false));
            Assert.True(loser);
            Assert.Empty(game.Exceptions);
        }
    }

    static void Tap(Component c)
    {
        StubInput.Tap(c.gameObject);
        StubEngine.Frame();
    }

    // From the cover to the Map's Contest, a free contest (or the stage given): the bonus panel's Ready, the catwalk's three shots, the photo picked and Next; the filter step shown.
    static ContestFilterStickerView ShootAndPick(string pick, string stage = "StageFree")
    {
        TestGame.PressStart(300);
        TestGame.Press("Contest", 60);
        TestGame.Press(stage, 30);
        TestGame.Press("btnBounsReady", 60);
        for (int i = 0; i < 3; i++) TestGame.Press("TakePhoto", 30);
        StubEngine.Frames(150);
        TestGame.Press(pick, 10);
        TestGame.Press("btnSelectPhotoNext", 60);
        return Object.FindObjectOfType<ContestFilterStickerView>();
    }

    // Upload makes the ten rival photos, then the preview closes itself and the vote follows: five picks as the cards come in (a won
    // pick's likes fly to the counter), and after the fifth the vote goes on by itself to the result.
    static void Vote(ContestData data)
    {
        TestGame.Until(() => data.currentStep == ContestStep.Vote);
        Assert.Equal(10, data.votePhotoTextureList.Count);
        for (int i = 0; i < 5; i++)
        {
            StubEngine.Frames(i == 0 ? 60 : 120);
            TestGame.Press(i % 2 == 0 ? "btnVoteLeft" : "btnVoteRight");
        }
        TestGame.Until(() => data.currentStep == ContestStep.Result, 300);
    }

    [Fact]
    public void FreeContestRunsThroughPhotoFilterStickersAndVotesToResultAndMap()
    {
        using (var game = new TestGame())
        {
            StartFinished(game);
            var data = ContestData.Instance;
            var view = ShootAndPick("btnSelectPhoto3");
            // The third shot is the picked photo; the other shots are let go.
            Assert.Equal(ContestStep.ApplyFilter, data.currentStep);
            Assert.Same(data.playerPhotoDict[3], data.playerPhotoDict[0]);
            Assert.True(data.playerPhotoDict[1] == null && data.playerPhotoDict[2] == null);

            Tap(view.GetComponentsInChildren<ContestFilterItemView>()[2]);
            TestGame.Press("btnFilterNext", 30);
            Assert.Equal(ContestStep.Sticker, data.currentStep);
            Tap(view.GetComponentsInChildren<ContestStickerItemView>()[0]);
            TestGame.Press("btnDownload", 5);
            Assert.True(File.Exists(Path.Combine(game.DataPath, "contest_preview.png")));

            TestGame.Press("btnStickerNext");
            Vote(data);
            int voteLikes = Gld.LeaderboardUnit.MainRoleRankData.Likes;

            // The result's likes fly to its counter too, then the rank popup shows.
            TestGame.Until(() => Object.FindObjectOfType<RankPopupControl>() != null, 900);
            StubEngine.Frames(150);
            // A first contest is always second place; its likes go to the main role and the state is saved.
            var contest = Object.FindObjectOfType<ContestSceneManager>();
            Assert.Equal(GLDVotePlace.Second, contest.m_ResultData_manager.Place);
            Assert.InRange(contest.m_ResultData_manager.Likes, 54, 66);
            int likes = voteLikes + contest.m_ResultData_manager.Likes;
            Assert.Equal(likes, Gld.LeaderboardUnit.MainRoleRankData.Likes);
            Assert.Equal(string.Format("{0:N0}", likes), Object.FindObjectOfType<ContestResultView>().transform.Find("goldControl/m_Count").GetComponent<Text>().text);
            Assert.Equal(1, Gld.StatisticsUnit.GetCount(GLDStatisticsCountType.FinishContest));
            Assert.False(new GameRecordStateModel().GetGuideEnable("guide_map_contest"));
            Assert.Equal(likes, new GLDStateModel().LeaderboardStateData.RankDatas.Single(r => r.RoleId == "player").Likes);
            // The photo's filter and sticker are saved with the contest.
            var saved = LitJson.JsonMapper.ToObject<ContestSaveData>(new GameRecordStateModel().GetString(ContestData.KEY_CONTEST_STAGE_SAVE_INFO), false);
            Assert.Equal((int)GameInstaFilterType.IF_Hudson, saved.VIPFilterType);
            Assert.Equal("icon_000", saved.VIPStickerInfos.Single().fileName);

            // The rank popup's close, then the special offer's, lead back to the Map.
            TestGame.Press("popup_close_rank", 30);
            Assert.Null(Object.FindObjectOfType<RankPopupControl>());
            TestGame.Press("Popup_Close");
            TestGame.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Map");
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void FilterTapChoosesByIndexTapAgainClearsLockedNeedsVideoAndChoiceIsSaved()
    {
        using (var game = new TestGame())
        {
            StartFinished(game);
            var data = ContestData.Instance;
            var view = ShootAndPick("btnSelectPhoto1");
            var filters = view.GetComponentsInChildren<ContestFilterItemView>();
            var content = view.transform.Find("m_ContentImage").GetComponent<Image>();
            Assert.Equal(data.FilterDataDic.Count, filters.Length);

            Tap(filters[4]);
            Assert.Equal((int)GameInstaFilterType.IF_Sierra, data.playerFilterType);
            Assert.Same(data.FilterDataDic[GameInstaFilterType.IF_Sierra].GenerateFilterMaterial(), content.material);
            // Another filter takes the selection; the same one again clears it.
            Tap(filters[6]);
            Assert.Equal((int)GameInstaFilterType.IF_Earlybird, data.playerFilterType);
            Assert.False(filters[4].IsSelected);
            Assert.True(filters[6].IsSelected);
            Tap(filters[6]);
            Assert.Equal(-1, data.playerFilterType);
            Assert.NotSame(data.FilterDataDic[GameInstaFilterType.IF_Earlybird].GenerateFilterMaterial(), content.material);
            // An odd filter is locked behind a video, and none is ready.
            Tap(filters[3]);
            Assert.Equal(-1, data.playerFilterType);
            Assert.False(filters[3].IsSelected);

            Tap(filters[8]);
            TestGame.Press("btnFilterNext", 30);
            TestGame.Press("btnStickerNext", 5);
            Assert.Equal((int)GameInstaFilterType.IF_Toaster, data.contestSaveData.VIPFilterType);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void StickersAddOneSelectedAtATimeCloseRemovesAndOnlyKeptOnesAreSaved()
    {
        using (var game = new TestGame())
        {
            StartFinished(game);
            var data = ContestData.Instance;
            var view = ShootAndPick("btnSelectPhoto2");
            TestGame.Press("btnFilterNext", 30);
            var stickers = view.GetComponentsInChildren<ContestStickerItemView>();
            Assert.Equal(data.stickerFileNames.Count, stickers.Length);

            Tap(stickers[0]);
            Tap(stickers[2]);
            Assert.Equal(2, data.Stickers.Count);
            Assert.False(data.Stickers[0].isSelected);
            Assert.True(data.Stickers[1].isSelected);
            // An odd sticker is locked behind a video.
            Tap(stickers[1]);
            Assert.Equal(2, data.Stickers.Count);

            // Close removes the selected sticker only; with none selected it removes nothing.
            TestGame.Press("btnOperateClose", 1);
            Assert.Single(data.Stickers);
            TestGame.Press("btnOperateClose", 1);
            Assert.Single(data.Stickers);

            // A sticker dragged onto the photo lands where it is dropped; one dropped off the photo is not added.
            data.signalAddSticker.Dispatch(4, view.transform.TransformPoint(new Vector3(200, 0, 0)));
            Assert.Single(data.Stickers);
            data.signalAddSticker.Dispatch(4, view.transform.TransformPoint(new Vector3(100, 50, 0)));
            Assert.Equal(2, data.Stickers.Count);

            TestGame.Press("btnStickerNext", 5);
            var infos = data.contestSaveData.VIPStickerInfos;
            Assert.Equal(new[] { "icon_000", "icon_004" }, infos.Select(i => i.fileName));
            Assert.Equal(new Vector3(100, 50, 0), infos[1].postion);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void DownloadSavesPhotoToGalleryAndItsAnswerAllowsTheNextSave()
    {
        using (var game = new TestGame())
        {
            StartFinished(game);
            ShootAndPick("btnSelectPhoto1");
            TestGame.Press("btnFilterNext", 30);
            EtceteraAndroid.GallerySaves.Clear();
            TestGame.Press("btnDownload", 5);
            string file = Path.Combine(game.DataPath, "contest_preview.png");
            Assert.True(File.Exists(file));
            Assert.Equal(file, EtceteraAndroid.GallerySaves.Single().Key);
            // The gallery's answer ends the save, so a second tap saves again.
            TestGame.Press("btnDownload", 5);
            Assert.Equal(2, EtceteraAndroid.GallerySaves.Count);
            Assert.Empty(game.Exceptions);
        }
    }
}
