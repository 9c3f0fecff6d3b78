/*
 * Drives the game through a test harness from startup to the cover, the map, the intro scene, the
 * contest and the rate popup. It checks scene changes, popup state, saved records and that no
 * exception was collected. Each test builds a TestGame in a using block and brings it up with
 * StartTo or StartToMap. It then steps frames or polls with bounded waits before asserting. A
 * record saved before start, or a Restart, sets what the next launch sees. Popups are driven by
 * pressing named buttons and by dispatching the popup-closed signal, which the contest test uses
 * in place of closing the rank popup.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    /// <summary>
    /// Blocks until the active scene has this name, polling with a bound of 900, so a test can move
    /// on only once a scene change has landed.
    /// </summary>
    static void ToScene(string name)
    {
        TestGame.Until(() => SceneManager.GetActiveScene().name == name, 900);
    }

    /// <summary>
    /// Startup alone must leave a GameRoot in the scene, the localization table loaded (a known key
    /// resolves to its text) and the global role names filled.
    /// </summary>
    [Fact]
    public void StartupLoadsLanguageAndRootThenCover()
    {
        using (var game = new TestGame())
        {
            game.StartTo("Cover");
            Assert.NotNull(Object.FindObjectOfType<GameRoot>());
            Assert.Equal("Uploading", ZenmeNia.Localization.TallenorLocalization.Get("txt_uploading"));
            Assert.NotEmpty(TallenorRoot.GetInstance<GameGlobalData>().MainRoleNames);
            // Exceptions gathered over the whole run must stay empty, so a failure anywhere in
            // startup fails the test even if every object looks right.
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
            // On a fresh save the intro button is hidden; the intro-button test writes a
            // finished-intro record first and expects it shown.
            Assert.False(cover.transform.Find("m_IntroButton").gameObject.activeSelf);
            Assert.Null(Object.FindObjectOfType<TallenorAgeGatePopup>());

            // The age gate does not appear on the first frame, so the test polls for up to 60
            // before checking what it hides.
            TestGame.Until(() => Object.FindObjectOfType<TallenorAgeGatePopup>() != null, 60);
            // On a new save the logo and Start wait for the age gate.
            Assert.False(cover.transform.Find("m_Logo").gameObject.activeSelf);
            Assert.False(cover.transform.Find("Start").gameObject.activeSelf);
            var gate = Object.FindObjectOfType<TallenorAgeGatePopup>();
            StubInput.Tap(gate.transform.Find("m_BtnAgeConfirm").gameObject);
            TestGame.Until(() => Object.FindObjectOfType<TallenorAgeGatePopup>() == null, 30);
            // Two frames let the cover react to the gate closing before its logo and Start are
            // checked.
            StubEngine.Frames(2);
            Transform start = cover.transform.Find("Start/m_BtnStart");
            Assert.True(start.gameObject.activeInHierarchy && cover.transform.Find("m_Logo").gameObject.activeSelf);
            // The Start button appears at zero scale and must reach full scale within the next 60
            // frames.
            Assert.Equal(Vector3.zero, start.localScale);
            StubEngine.Frames(60);
            Assert.Equal(Vector3.one, start.localScale);
            // Confirming the gate is what records that an age was selected on the service.
            Assert.True(TallenorGcGpgsService.Instance.AgeGateAgeSelected);

            // The main store lists the store's products, each with its buy button; the store answers unpaid.
            TestGame.Press("Map_Btn_Store", 2);
            Assert.Equal("MainStore", Object.FindObjectOfType<TallenorGenericPopupBase>().PopupKey);
            // Assert.Equal compares the arrays element by element, so the store buttons must come
            // back in exactly this order, not just as this set.
            Assert.Equal(new[] { TallenorStoreID.FullVersion, TallenorStoreID.NoAds, TallenorStoreID.AllItems, TallenorStoreID.HairSalon, TallenorStoreID.DressDIY },
                Object.FindObjectsOfType<TallenorStoreItemButton>().Select(b => b.StoreID).ToArray());
            TestGame.Press("BuyNoAds");
            Assert.False(TallenorRoot.GetInstance<TallenorStoreControl>().IsPurchased(TallenorStoreID.NoAds));
            TestGame.Press("Popup_Close", 30);
            Assert.Null(Object.FindObjectOfType<TallenorGenericPopupBase>());

            // Pressing the cover's Start with the tutorial unfinished leads to the Map.
            TestGame.Press("btnCoverPageStart");
            ToScene("Map");
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void MapFirstLaunchPlaysIntroThenGuidesToDiyTop()
    {
        using (var game = new TestGame())
        {
            game.StartTo("Cover");
            TestGame.PressStart();
            ToScene("Map");
            StubEngine.Frames(2);
            // Touch stays off while the intro runs on the Map, and it is checked again once the
            // intro is gone.
            Assert.False(TallenorMainController.Instance.TouchEnable);
            Assert.NotNull(Object.FindObjectOfType<IntroManager>());
            // The intro's idea bubble grows in under the story root, then destroys itself.
            TestGame.Until(() => Object.FindObjectOfType<IntroIdeaPopup>() != null, 900);
            Assert.Equal("m_StoryRoot", Object.FindObjectOfType<IntroIdeaPopup>().transform.parent.name);

            var map = Object.FindObjectOfType<GameMapSceneManager>();
            // The first tutorial step puts the focus on the DIY Top entry.
            TestGame.Until(() => map.focusUIParent.transform.localScale == Vector3.one * 1.4f, 900);
            Assert.Null(Object.FindObjectOfType<IntroManager>());
            Assert.Null(Object.FindObjectOfType<IntroTransitionView>());
            Assert.Null(Object.FindObjectOfType<IntroIdeaPopup>());
            Assert.True(TallenorMainController.Instance.TouchEnable);
            // A fresh record model reads the saved state: the intro objects are gone, yet the
            // intro is not yet recorded as finished.
            Assert.False(new GameRecordStateModel().IsIntroFinished);
            Assert.Empty(game.Exceptions);

            // The first Button under the focus parent is the tutorial's target, and tapping it
            // must open the DIY scene on its Top type.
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
            // The record is written before the game starts, so the cover reads a finished intro
            // and shows its intro button.
            File.WriteAllText(Path.Combine(game.DataPath, "gameRecordState.json"), "{\"isIntroFinished\":true}");
            game.StartTo("Cover");
            StubEngine.Frame();
            Assert.True(Object.FindObjectOfType<GameCoverSceneManage>().transform.Find("m_IntroButton").gameObject.activeSelf);

            TestGame.Press("Intro");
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
            // A finished tutorial is saved first, so no tutorial step takes the Map's focus before
            // the rate popup is checked.
            game.SaveTutorialFinished();
            game.StartToMap();
            Assert.Null(Object.FindObjectOfType<GameRateUsPopup>());

            var closed = new List<string>();
            // Each popup key passed to the closed signal is collected, so the test can check that
            // closing the popup reports exactly one key.
            TallenorRoot.GetInstance<TallenorPopupClosedSignal>().AddListener(closed.Add);
            // Completing the CompleteRequest flag is the first order; re-entering the Map is what
            // gives the popup its chance to open.
            TallenorRoot.GetInstance<GLDControl>().StatisticsUnit.CompleteFlag(GLDStatisticsFlagType.CompleteRequest);
            TallenorMainController.EnterScene(TallenorSceneID.Map);
            TestGame.Until(() => Object.FindObjectOfType<GameRateUsPopup>() != null, 60);
            // The record notes that the popup was shown, which is what keeps it from opening again
            // after the restart below.
            Assert.True(new GameRecordStateModel().IsGameShowedRateUs);
            StubEngine.Frames(20);

            TestGame.Press("Later", 20);
            Assert.Null(Object.FindObjectOfType<GameRateUsPopup>());
            Assert.Equal(new[] { "RateUSPanel" }, closed);

            // Restart and a second StartToMap start a new run from the same saved data, and the
            // saved flag must keep the popup closed.
            game.Restart();
            game.StartToMap();
            Assert.Null(Object.FindObjectOfType<GameRateUsPopup>());
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void ContestRateUsAfterFirstPlaceThenOncePerRun()
    {
        using (var game = new TestGame())
        {
            game.SaveTutorialFinished();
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

            // A third close after the popup was already shown must not reopen it.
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
    public void RateUsButtonsAnswerTheService(string button, bool stillOpen, bool neverShow)
    {
        using (var game = new TestGame())
        {
            game.StartTo("Cover");
            // The popup is opened directly by its key, without a mask, so each button can be
            // tested on its own.
            TallenorMainController.ShowPopup("Panel_RateUSPop", IModalMaskType.NonMasked);
            StubEngine.Frames(20);
            var popup = Object.FindObjectOfType<GameRateUsPopup>();
            // The m_AskTrue child starts hidden; only AskMe should reveal it while the popup stays
            // open.
            Assert.False(popup.transform.Find("m_AskTrue").gameObject.activeSelf);

            TestGame.Press(button, 20);
            // A destroyed Unity object compares equal to null, so popup != null tells whether the
            // popup is still alive after the press.
            Assert.Equal(stillOpen, popup != null);
            if (stillOpen)
            {
                Assert.Equal(button == "AskMe", popup.transform.Find("m_AskTrue").gameObject.activeSelf);
            }
            // The service interface is cast to its concrete RateUsService to read NeverShow; with
            // the data above, RateNow and AskMe set it, while Later and Popup_Close leave it
            // false.
            Assert.Equal(neverShow, ((RateUsService)TallenorRoot.GetInstance<IRateUsService>()).NeverShow);
            Assert.Empty(game.Exceptions);
        }
    }
}
