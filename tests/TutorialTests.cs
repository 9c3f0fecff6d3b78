using System.Linq;
using Game;
using Game.DIY;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;
using Object = UnityEngine.Object;

public class TutorialTests
{
    static void Press(string key, int frames = 200)
    {
        TestGame.Press(key, frames);
    }

    // The map guide's focus button, which the guide waits on.
    static void TapMapGuide()
    {
        Button focus = Object.FindObjectOfType<GameMapSceneManager>().focusUIParent.GetComponentInChildren<Button>();
        StubInput.Tap(focus.gameObject);
        StubEngine.Frames(200);
    }

    static bool MapGuideShown
    {
        get { return Object.FindObjectOfType<GameMapSceneManager>().focusUIParent.activeInHierarchy; }
    }

    static string Scene { get { return SceneManager.GetActiveScene().name; } }

    static GameRecordStateModel Record { get { return TallenorRoot.GetInstance<GameRecordStateModel>(); } }

    [Fact]
    public void TutorialWalksFromANewSaveToFinished()
    {
        using (var game = new TestGame())
        {
            game.StartTo("Cover");
            TestGame.PressStart(200);
            // Step 0: the intro plays on the Map, then its guide sends the player to the DIY top.
            TestGame.Until(() => Scene == "Map" && MapGuideShown, 3000);
            TapMapGuide();
            TestGame.Until(() => Scene == "DIY");
            Assert.Equal(DIYSceneType.Top, DIYConfigData.Instance.CurrSceneType);
            // The DIY is left as the player leaves it: a style, then Next through every step, its first hint masking all but Next.
            StubEngine.Frames(200);
            Assert.True(Shown(Object.FindObjectOfType<FTUEGuideControl>(), "m_ftueMask"));
            StubInput.Tap(Object.FindObjectsOfType<DIYStyleUIItem>().First().gameObject);
            for (int i = 0; i < 10 && Scene == "DIY"; i++)
            {
                TestGame.NextStep();
            }
            TestGame.Until(() => Scene == "Map");
            Assert.True(Record.IsIntroFinished);
            Assert.Equal(1, Record.GameFlowStep);

            // Step 1 becomes 2 once the request system has started and the new video's popup is closed (by its post,
            // as its close button shows only for a posted video); the dress-up guide waits on its button.
            StubEngine.Frames(200);
            Press("DIY_VideoPost");
            Assert.Equal(2, Record.GameFlowStep);
            Assert.True(MapGuideShown);
            TapMapGuide();
            Assert.Equal("Dressup", Scene);
            // Dress-up points at the diy slot and offers no way back.
            var dressup = Object.FindObjectOfType<GameDressupSceneManage>();
            Assert.True(dressup.transform.Find("diyDressPos").gameObject.activeSelf);
            Assert.False(dressup.transform.Find("m_BackButton").gameObject.activeSelf);
            Press("Common_Complete", 0);
            Assert.Equal(3, Record.GameFlowStep);
            TestGame.Until(() => Scene == "Map");

            // Step 3: the photo guide leads to the contest, run from stage choice to the rank popup.
            StubEngine.Frames(200);
            Assert.True(MapGuideShown);
            TapMapGuide();
            Assert.Equal("Contest", Scene);
            Assert.True(ContestData.Instance.InFirstGuide);
            Assert.NotNull(Object.FindObjectOfType<ContestStageItemView>().transform.parent.GetComponentInChildren<CCGuideManager>());
            Press("StageFree", 30);
            Press("btnBounsReady", 60);
            for (int i = 0; i < 3; i++)
            {
                Press("TakePhoto", 30);
            }
            Press("btnSelectPhoto1", 150);
            Press("btnSelectPhotoNext", 60);
            Press("btnFilterNext", 30);
            Press("btnStickerNext", 0);
            TestGame.Until(() => ContestData.Instance.currentStep == ContestStep.Vote);
            Press("btnVoteNext", 0);
            TestGame.Until(() => Object.FindObjectOfType<RankPopupControl>() != null, 900);
            Press("popup_close_rank");
            Assert.Equal(4, Record.GameFlowStep);
            // The special offer follows the rank; closing it goes back to the Map.
            Press("Popup_Close", 0);
            TestGame.Until(() => Scene == "Map");

            // Step 4: the order guide opens the one request made at once; its Go enters the DIY, which finishes the tutorial.
            StubEngine.Frames(200);
            Assert.Single(Game.DIY.Request.DIYRequestData.Instance.ContentDatas);
            TapMapGuide();
            // The order opens and the hand moves on to its start button.
            Assert.NotNull(Object.FindObjectOfType<DIYRequestContentPanel>());
            Assert.True(Object.FindObjectOfType<GameMapSceneManager>().handTipParent.activeSelf);
            Press("DIY_Request_Content_Go");
            TestGame.Until(() => Scene == "DIY");
            Assert.Equal(5, Record.GameFlowStep);
            Assert.True(Record.IsFTUEFinished);

            game.Restart();
            var saved = new GameRecordStateModel();
            Assert.True(saved.IsFTUEFinished && saved.IsIntroFinished);
            Assert.Empty(game.Exceptions);
        }
    }

    // The DIY's first-time hints, on a new save, as the DIY callers dispatch the guide signal.
    static FTUEGuideControl EnterFirstDIY(TestGame game)
    {
        game.StartTo("Cover");
        DIYConfigData.Instance.CurrSceneType = DIYSceneType.Top;
        TallenorMainController.EnterScene(TallenorSceneID.DIY);
        TestGame.Until(() => Scene == "DIY");
        StubEngine.Frames(60);
        return Object.FindObjectOfType<FTUEGuideControl>();
    }

    static bool Shown(FTUEGuideControl guide, string path)
    {
        return guide.transform.Find(path).gameObject.activeSelf;
    }

    [Fact]
    public void GuideSignalIdsShowAndHideTheHintsTheirCallersMean()
    {
        using (var game = new TestGame())
        {
            FTUEGuideControl guide = EnterFirstDIY(game);
            var signal = TallenorRoot.GetInstance<FTUEGuideSignal>();
            // The style step masks all but Next; Next appearing shows the hand on it, pressing Next hides it (DIYSceneManager).
            Assert.True(Shown(guide, "m_ftueMask"));
            signal.Dispatch(FTUEGuideType.ClickNext, true);
            Assert.True(Shown(guide, "m_HandClick"));
            Assert.Equal(guide.transform.Find("m_NextButton").position, guide.transform.Find("m_HandClick").position);
            signal.Dispatch(FTUEGuideType.ClickHand, false);
            Assert.False(Shown(guide, "m_HandClick"));

            // The cut hint loops every 8 s until the first cut (DIYMeshCutter.DecideCut).
            guide.ShowGuide(DIYStepType.Cut);
            StubEngine.Frame();
            Assert.True(Shown(guide, "m_CutGuide/m_MoveHand"));
            signal.Dispatch((int)eFIGUE.DIY_First_Cut, false);
            Assert.False(Shown(guide, "m_CutGuide/m_MoveHand"));
            StubEngine.Frames(300);
            Assert.False(Shown(guide, "m_CutGuide/m_MoveHand"));

            // Dragging a pattern or decoration item off the list ends the list hint (DIYPatternUIItem, DIYDecorationUIItem).
            guide.ShowGuide(DIYStepType.Pattern);
            Assert.True(Shown(guide, "m_scrollItemMask"));
            signal.Dispatch(Game.DIY.FTUE.FTUEID.SelectItem, false);
            Assert.False(Shown(guide, "m_scrollItemMask"));

            // Paint: the finger waves over the dress; a brush move stops it and the stroke's end points at Next
            // (DIYCanvasMeshLinePainter).
            guide.ShowGuide(DIYStepType.Paint);
            StubEngine.Frames(40);
            Assert.True(Shown(guide, "m_GuideDrag"));
            signal.Dispatch((int)Logic.Popups.DIYPopupModel.FtueType.PaintFingerDrag, false);
            Assert.False(Shown(guide, "m_GuideDrag"));
            signal.Dispatch((int)Logic.Popups.DIYPopupModel.FtueType.PaintFingerTap, true);
            Assert.True(Shown(guide, "m_HandClick"));

            // Once the tutorial is finished no hint shows.
            signal.Dispatch(FTUEGuideType.ClickHand, false);
            Record.IsFTUEFinished = true;
            signal.Dispatch(FTUEGuideType.ClickNext, true);
            Assert.False(Shown(guide, "m_HandClick"));
            Assert.Empty(game.Exceptions);
        }
    }
}
