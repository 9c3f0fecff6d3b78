/*
 * Tests the DIY Custom step's three ways of adding a pattern by driving the running game through
 * stubbed input and frames. Each test starts a fresh game and walks it to the Custom step. It then
 * presses a step button, acts on the board, album or camera, and checks the scene objects, the
 * saved PNG and the customized pattern list. The helpers look up board parts by path under the
 * open DrawingManager, so they only work while the board is shown. Every test ends by checking
 * that the game logged no exceptions.
 */
using System;
using System.IO;
using System.Linq;
using DrawingBoard;
using Game;
using Game.DIY;
using Game.DIY.Customized;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using ZenmeNia;

// The DIY Custom step's own patterns: the drawing board, the photo album and the camera.
public class PatternTests
{
    // From the start to the DIY scene's Custom step, as the player does it: Start, DIY, then Next past Style and Cut.
    static TestGame StartToCustomStep()
    {
        var game = new TestGame();
        game.StartToMap();
        // The second argument is passed as 60 here and elsewhere, while the drawing test presses
        // without it and then runs StubEngine.Frames(3), so it appears to give the press time to
        // settle.
        TestGame.Press("DIY", 60);
        for (int i = 0; i < 2; i++)
        {
            TestGame.NextStep();
        }
        return game;
    }

    static GameObject Board(string path)
    {
        // Transform.Find returns null for a wrong path, and .gameObject then throws
        // NullReferenceException. It throws the same way when no board is open.
        return UnityEngine.Object.FindObjectOfType<DrawingManager>().transform.Find(path).gameObject;
    }

    static void Tap(string boardPath)
    {
        StubInput.Tap(Board(boardPath));
        // The two frames let the button's handler run before the caller asserts.
        StubEngine.Frames(2);
    }

    // A finger stroke over the board's picture, then frames for the queued touches.
    static void Stroke(float dx, float dy)
    {
        StubInput.Drag(Board("_contentArea/_contentImage"), new Vector2(dx, dy));
        StubEngine.Frames(10);
    }

    static DrawingLine[] Lines()
    {
        return UnityEngine.Object.FindObjectsOfType<DrawingLine>();
    }

    static string[] ListedPatterns()
    {
        // List items without pattern data are skipped, so only the ids of saved patterns are
        // compared.
        return UnityEngine.Object.FindObjectsOfType<DIYPatternUIItem>().Where(i => i.PatternData != null).Select(i => i.PatternData.Id).ToArray();
    }

    [Fact]
    public void DrawnPatternIsSavedAndListedInTheCustomStep()
    {
        using (var game = StartToCustomStep())
        {
            // The board exists only between the drawing button and Ok, as the Null check after
            // saving confirms.
            Assert.Null(UnityEngine.Object.FindObjectOfType<DrawingManager>());
            TestGame.Press("DIY_PatternDrawing");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<DrawingManager>());
            StubEngine.Frames(3);
            Stroke(120, 60);
            // A single stroke gives nine lines, one per tile of the 3x3 grid that the stamp test
            // also counts.
            Assert.Equal(9, Lines().Length);
            Assert.All(Lines(), l => Assert.True(l.GetPointsCount() > 2));

            Tap("_buttonParent/Ok");
            StubEngine.Frames(30);
            Assert.Null(UnityEngine.Object.FindObjectOfType<DrawingManager>());
            // The index is 0 because a fresh game has no earlier patterns.
            Assert.True(File.Exists(DIYCustomizedData.GetAssetFullPath("diy_pattern_0.png")));
            // Single throws unless exactly one pattern was committed.
            Assert.Equal("diy_pattern_0", TallenorRoot.GetInstance<DIYCustomizedControl>().AllCustomizedPatternDatas.Single().Id);
            Assert.Equal(new[] { "diy_pattern_0" }, ListedPatterns());
            Assert.Empty(game.Exceptions);
        }
    }

    static GameObject[] Strokes()
    {
        // The strokes are taken in child order, so strokes[0] is the first stroke.
        return UnityEngine.Object.FindObjectOfType<DrawingCanvas>().ItemContainer.Cast<Transform>().Select(t => t.gameObject).ToArray();
    }

    static bool Enabled(string button)
    {
        return Board("_buttonParent/" + button).GetComponent<DrawingButton>().IsEnabled;
    }

    [Fact]
    public void UndoHidesTheLastStrokeRedoShowsItAndANewStrokeDropsTheRedo()
    {
        using (var game = StartToCustomStep())
        {
            TestGame.Press("DIY_PatternDrawing", 3);
            Assert.False(Enabled("Ok"));
            Assert.False(Enabled("Undo"));
            Stroke(120, 0);
            Stroke(0, 120);
            // The array keeps references, so the checks below see undo deactivating strokes rather
            // than destroying them.
            GameObject[] strokes = Strokes();
            Assert.Equal(2, strokes.Length);

            Tap("_buttonParent/Undo");
            Assert.True(strokes[0].activeSelf);
            Assert.False(strokes[1].activeSelf);
            Assert.True(Enabled("Redo"));
            Tap("_buttonParent/Redo");
            Assert.True(strokes[1].activeSelf);
            Assert.False(Enabled("Redo"));

            // Both undone: nothing to save, so Ok is off and pressing it keeps the board open.
            Tap("_buttonParent/Undo");
            Tap("_buttonParent/Undo");
            Assert.False(Enabled("Ok"));
            // Clean stays enabled even when every stroke is hidden.
            Assert.True(Enabled("Clean"));
            Tap("_buttonParent/Ok");
            StubEngine.Frames(30);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<DrawingManager>());

            // A new stroke after undoing forgets the undone ones.
            Stroke(60, 60);
            Assert.False(Enabled("Redo"));
            Tap("_buttonParent/Redo");
            // Redo no longer brings back the first undone stroke once a new stroke has been drawn.
            Assert.False(strokes[0].activeSelf);
            // Nothing was committed, because Ok was pressed with no visible stroke.
            Assert.Empty(TallenorRoot.GetInstance<DIYCustomizedControl>().AllCustomizedPatternDatas);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void ThicknessColourAndStampToolsShapeTheStrokes()
    {
        using (var game = StartToCustomStep())
        {
            TestGame.Press("DIY_PatternDrawing", 3);
            // The line width is the size times the line tool's factor.
            Tap("_sizeParent/Size3");
            Stroke(80, 0);
            // Size 3 times the line factor 0.5 gives a width of 1.5.
            Assert.All(Lines(), l => Assert.Equal(3 * 0.5f, l.startWidth));

            // The colour tool fills the background with the chosen paint colour; undo puts the former colour back.
            var area = Board("_contentArea").GetComponent<DrawingContentArea>();
            Color before = area.CanvasColor;
            Tap("_toolGrid/Color");
            DrawingToolContent[] colours = Board("_toolContentGrid").GetComponentsInChildren<DrawingToolContent>();
            Color[] paints = TallenorRoot.GetInstance<DIYConfigData>().PaintConfigData.ItemDatas.Select(d => d.BrushColor).ToArray();
            // The colour swatches come in the same order as the paint config items.
            Assert.Equal(paints, colours.Select(c => c.Color).ToArray());
            StubInput.Tap(colours[1].gameObject);
            // Picking a colour alone is not checked; the stroke on the board is what the
            // background change follows.
            Stroke(10, 10);
            Assert.Equal(paints[1], area.CanvasColor);
            Tap("_buttonParent/Undo");
            Assert.Equal(before, area.CanvasColor);

            // A stamp is one sprite in each of the 3x3 tiles, scaled by the size and the stamp factor.
            Tap("_toolGrid/Stamp");
            Stroke(40, 40);
            SpriteRenderer[] stamps = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name.StartsWith("_stampPrefab")).ToArray();
            Assert.Equal(9, stamps.Length);
            // Size 3, chosen at the start of the test, is still selected, so every stamp shares
            // the scale derived from it.
            Assert.All(stamps, r => Assert.Equal(new Vector3(300, 300, 1), r.transform.localScale));
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void CancelledAlbumPickLeavesTheStepAsItWas()
    {
        using (var game = StartToCustomStep())
        {
            // One pattern is committed first, so a saved album pick would have taken index 1.
            TallenorRoot.GetInstance<DIYCustomizedControl>().CommitPatternTexture(new Texture2D(8, 8));
            TestGame.Press("DIY_PatternAlbum", 60);
            // A second pick is taken too: the first one let go of the album.
            TestGame.Press("DIY_PatternAlbum", 60);
            Assert.Single(TallenorRoot.GetInstance<DIYCustomizedControl>().AllCustomizedPatternDatas);
            // A cancelled pick writes no file under the next index.
            Assert.False(File.Exists(DIYCustomizedData.GetAssetFullPath("diy_pattern_1.png")));
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void CameraShotIsCommittedAsAPatternAndClosesTheCamera()
    {
        using (var game = StartToCustomStep())
        {
            TestGame.Press("DIY_PatternShoot", 10);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<DIYCameraPopup>());
            // InShow is static, so it is checked alongside the popup object and must be false
            // again after the shot.
            Assert.True(DIYCameraPopup.InShow);

            TestGame.Press("camera_switch", 10);
            TestGame.Press("camera_shot", 60);
            Assert.Null(UnityEngine.Object.FindObjectOfType<DIYCameraPopup>());
            Assert.False(DIYCameraPopup.InShow);
            // The shot is saved under the same first name a drawn pattern takes in a fresh game.
            Assert.True(File.Exists(DIYCustomizedData.GetAssetFullPath("diy_pattern_0.png")));
            Assert.Equal(new[] { "diy_pattern_0" }, ListedPatterns());
            Assert.Empty(game.Exceptions);
        }
    }
}
