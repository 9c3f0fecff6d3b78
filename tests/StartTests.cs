using System;
using System.Collections.Generic;
using System.IO;
using Game;
using Game.DIY;
using Game.GLD;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using ZenmeNia;
using Object = UnityEngine.Object;

// The start (GameStartup, the root, the cover), the scene and popup lifecycles, the intro and the rate popup.
public class StartTests
{
    // A finger on the scene's button with this id or key, placed in the newest popup while one is open (as the player does).
    static void Press(string key)
    {
        TestGame.Press(key);
    }

    static bool FramesUntil(Func<bool> done, int maxFrames = 900)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            StubEngine.Frame();
        }
        return done();
    }

    static void ToScene(string name)
    {
        Assert.True(FramesUntil(() => SceneManager.GetActiveScene().name == name), "scene " + name + " not reached");
    }

    static void Save(TestGame game, string recordJson)
    {
        File.WriteAllText(Path.Combine(game.DataPath, "gameRecordState.json"), recordJson);
    }

    [Fact]
    public void StartupLoadsLanguageAndRootThenCover()
    {
        using (var game = new TestGame())
        {
            game.StartTo("Cover");
            Assert.NotNull(Object.FindObjectOfType<GameRoot>());
            Assert.Equal("Uploading", ZenmeNia.Localization.TallenorLocalization.Get("txt_uploading"));
            Assert.NotEmpty(TallenorRoot.GetInstance<GameGlobalData>().MainRoleNames);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void CoverAgeGateThenStoreAndStartEnterMap()
    {
        using (var game = new TestGame())
        {
            game.StartTo("Cover");
            StubEngine.Frame();
            var cover = Object.FindObjectOfType<GameCoverSceneManage>();
            Assert.False(cover.transform.Find("m_IntroButton").gameObject.activeSelf);
            Assert.Null(Object.FindObjectOfType<TallenorAgeGatePopup>());

            Assert.True(FramesUntil(() => Object.FindObjectOfType<TallenorAgeGatePopup>() != null, 60));
            // On a new save the logo and Start wait for the age gate.
            Assert.False(cover.transform.Find("m_Logo").gameObject.activeSelf);
            Assert.False(cover.transform.Find("Start").gameObject.activeSelf);
            var gate = Object.FindObjectOfType<TallenorAgeGatePopup>();
            StubInput.Tap(gate.transform.Find("m_BtnAgeConfirm").gameObject);
            Assert.True(FramesUntil(() => Object.FindObjectOfType<TallenorAgeGatePopup>() == null, 30));
            StubEngine.Frames(2);
            Transform start = cover.transform.Find("Start/m_BtnStart");
            Assert.True(start.gameObject.activeInHierarchy && cover.transform.Find("m_Logo").gameObject.activeSelf);
            Assert.Equal(Vector3.zero, start.localScale);
            StubEngine.Frames(60);
            Assert.Equal(Vector3.one, start.localScale);
            Assert.True(TallenorGcGpgsService.Instance.AgeGateAgeSelected);

            Press("Map_Btn_Store");
            StubEngine.Frames(2);
            Assert.Equal("MainStore", Object.FindObjectOfType<TallenorGenericPopupBase>().PopupKey);

            Press("btnCoverPageStart");
            ToScene("Map");
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void SceneEnteredRunsLifecycleWithModuleBindings()
    {
        using (var game = new TestGame())
        {
            Save(game, "{\"isIntroFinished\":true,\"isFTUEFinished\":true}");
            game.StartTo("Cover");
            TallenorMainController.EnterScene(TallenorSceneID.Map);
            ToScene("Map");
            Assert.True(FramesUntil(() => TallenorMainController.sceneSwitchControl == null, 60));

            var map = Object.FindObjectOfType<GameMapSceneManager>();
            Assert.Same(Object.FindObjectOfType<GameMapSceneModule>().GetComponent<TallenorTouchPriorityControl>(), map.TouchPriorityControl);
            Assert.Same(map.CurRole, map.roleControl.CurRole);
            Assert.True(File.Exists(Path.Combine(game.DataPath, "characterAvatarImage.png")));
            Assert.True(new GameRecordStateModel().IsRegisterNotifications);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void MapFirstLaunchPlaysIntroThenGuidesToDiyTop()
    {
        using (var game = new TestGame())
        {
            game.StartTo("Cover");
            Press("btnCoverPageStart");
            ToScene("Map");
            StubEngine.Frames(2);
            Assert.False(TallenorMainController.Instance.TouchEnable);
            Assert.NotNull(Object.FindObjectOfType<IntroManager>());
            // The intro's idea bubble grows in under the story root, then destroys itself.
            Assert.True(FramesUntil(() => Object.FindObjectOfType<IntroIdeaPopup>() != null));
            Assert.Equal("m_StoryRoot", Object.FindObjectOfType<IntroIdeaPopup>().transform.parent.name);

            var map = Object.FindObjectOfType<GameMapSceneManager>();
            // The first tutorial step puts the focus on the DIY Top entry.
            Assert.True(FramesUntil(() => map.focusUIParent.transform.localScale == Vector3.one * 1.4f));
            Assert.Null(Object.FindObjectOfType<IntroManager>());
            Assert.Null(Object.FindObjectOfType<IntroTransitionView>());
            Assert.Null(Object.FindObjectOfType<IntroIdeaPopup>());
            Assert.True(TallenorMainController.Instance.TouchEnable);
            Assert.False(new GameRecordStateModel().IsIntroFinished);
            Assert.Empty(game.Exceptions);

            StubInput.Tap(map.focusUIParent.GetComponentInChildren<UnityEngine.UI.Button>().gameObject);
            ToScene("DIY");
            Assert.Equal(DIYSceneType.Top, DIYConfigData.Instance.CurrSceneType);
        }
    }

    [Fact]
    public void CoverIntroButtonPlaysIntroSceneThenMap()
    {
        using (var game = new TestGame())
        {
            Save(game, "{\"isIntroFinished\":true}");
            game.StartTo("Cover");
            StubEngine.Frame();
            Assert.True(Object.FindObjectOfType<GameCoverSceneManage>().transform.Find("m_IntroButton").gameObject.activeSelf);

            Press("Intro");
            ToScene("Intro");
            Assert.NotNull(Object.FindObjectOfType<IntroManager>());
            ToScene("Map");
            Assert.Null(Object.FindObjectOfType<IntroManager>());
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void RateUsOpensOnMapOnlyAfterFirstOrderAndOnce()
    {
        using (var game = new TestGame())
        {
            Save(game, "{\"isIntroFinished\":true,\"isFTUEFinished\":true}");
            game.StartTo("Cover");
            Press("btnCoverPageStart");
            ToScene("Map");
            StubEngine.Frames(30);
            Assert.Null(Object.FindObjectOfType<GameRateUsPopup>());

            var closed = new List<string>();
            TallenorRoot.GetInstance<TallenorPopupClosedSignal>().AddListener(closed.Add);
            TallenorRoot.GetInstance<GLDControl>().StatisticsUnit.CompleteFlag(GLDStatisticsFlagType.CompleteRequest);
            TallenorMainController.EnterScene(TallenorSceneID.Map);
            Assert.True(FramesUntil(() => Object.FindObjectOfType<GameRateUsPopup>() != null, 60));
            Assert.True(new GameRecordStateModel().IsGameShowedRateUs);
            StubEngine.Frames(20);

            Press("Later");
            StubEngine.Frames(20);
            Assert.Null(Object.FindObjectOfType<GameRateUsPopup>());
            Assert.Equal(new[] { "RateUSPanel" }, closed);

            game.Restart();
            game.StartTo("Cover");
            Press("btnCoverPageStart");
            ToScene("Map");
            StubEngine.Frames(30);
            Assert.Null(Object.FindObjectOfType<GameRateUsPopup>());
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void ContestRateUsAfterFirstPlaceThenOncePerRun()
    {
        using (var game = new TestGame())
        {
            Save(game, "{\"isIntroFinished\":true,\"isFTUEFinished\":true}");
            game.StartTo("Cover");
            ContestData.Instance.isShowedRateUS = false; // the contest data lives as long as the process
            TallenorMainController.EnterScene(TallenorSceneID.Contest);
            ToScene("Contest");
            StubEngine.Frames(30);
            var contest = Object.FindObjectOfType<ContestSceneManager>();
            var closed = TallenorRoot.GetInstance<TallenorPopupClosedSignal>();

            // Not first place and never asked: no rate popup, the special store instead.
            contest.m_ResultData_manager = new GLDVoteResultData { Place = GLDVotePlace.Second };
            closed.Dispatch("RankPopup");
            StubEngine.Frames(20);
            Assert.Null(Object.FindObjectOfType<GameRateUsPopup>());
            Assert.False(new GameRecordStateModel().IsGameShowedRateUs);

            contest.m_ResultData_manager = new GLDVoteResultData { Place = GLDVotePlace.First };
            closed.Dispatch("RankPopup");
            StubEngine.Frames(20);
            Assert.NotNull(Object.FindObjectOfType<GameRateUsPopup>());
            Assert.True(new GameRecordStateModel().IsGameShowedRateUs);

            closed.Dispatch("RankPopup");
            StubEngine.Frames(20);
            Assert.Null(Object.FindObjectOfType<GameRateUsPopup>());
            Assert.Empty(game.Exceptions);
        }
    }

    [Theory]
    [InlineData("Later", false, false)]
    [InlineData("Popup_Close", false, false)]
    [InlineData("RateNow", false, true)]
    [InlineData("AskMe", true, true)]
    [InlineData("AskMe AskMe", true, false)]
    public void RateUsButtonsAnswerTheService(string presses, bool stillOpen, bool neverShow)
    {
        using (var game = new TestGame())
        {
            game.StartTo("Cover");
            TallenorMainController.ShowPopup("Panel_RateUSPop", IModalMaskType.NonMasked);
            StubEngine.Frames(20);
            var popup = Object.FindObjectOfType<GameRateUsPopup>();
            Assert.False(popup.transform.Find("m_AskTrue").gameObject.activeSelf);

            foreach (string key in presses.Split(' '))
            {
                Press(key);
            }
            StubEngine.Frames(20);
            Assert.Equal(stillOpen, popup != null);
            if (stillOpen)
            {
                Assert.Equal(presses == "AskMe", popup.transform.Find("m_AskTrue").gameObject.activeSelf);
            }
            Assert.Equal(neverShow, ((RateUsService)TallenorRoot.GetInstance<IRateUsService>()).NeverShow);
            Assert.Empty(game.Exceptions);
        }
    }
}
