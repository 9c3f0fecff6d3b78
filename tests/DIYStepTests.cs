/*
 * Drives the DIY scene step by step through stub input and frames, and checks what each step
 * leaves in the scene and in the recorder signals. Every test enters the scene with StartToDIY or
 * StartToDIYWithOrder inside a using block, so the game is disposed even when an assertion fails.
 * The helpers then advance in order: PickStyleAndNext leaves Style, each Next leaves one more
 * step, and the reflection helper reads the scene manager's current step. Listeners are attached
 * to TallenorRoot signals just before the action under test, so only the ticks that action raises
 * are collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game;
using Game.DIY;
using Game.DIY.Video;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using ZenmeNia;

public class DIYStepTests
{
    // The game from its start into the DIY scene, as the player goes: the cover's Start, the Map's DIY button.
    static TestGame StartToDIY()
    {
        var game = new TestGame();
        game.StartToMap();
        TestGame.Press("DIY", 60);
        return game;
    }

    static void Next()
    {
        TestGame.NextStep();
    }

    /// <summary>
    /// FindObjectOfType returns null when no live object of the type exists, so the tests also use
    /// this to check that objects are gone.
    /// </summary>
    static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// Reads a private instance field by reflection; a wrong name makes GetField return null, so
    /// GetValue throws. Private fields declared in a base class are not found this way.
    /// </summary>
    static object Field(object owner, string name)
    {
        return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    // The Style step's item tapped, then Next into the step after it.
    static void PickStyleAndNext(string itemId = "top_001")
    {
        // First throws if no listed item has the id, so a renamed item fails here rather than at a
        // later assertion.
        StubInput.Tap(UnityEngine.Object.FindObjectsOfType<DIYStyleUIItem>().First(i => i.ItemData.Id == itemId).gameObject);
        StubEngine.Frame();
        Next();
    }

    [Fact]
    public void CutAlongTheLineMovesThePartOutRecordsTheTickAndGoesOn()
    {
        using (var game = StartToDIY())
        {
            PickStyleAndNext();
            var ticks = new List<DIYVideoCutTickData>();
            // Subscribed after the Style step, so the list holds only ticks raised by the cut.
            TallenorRoot.GetInstance<DIYVideoRecordCutTickSignal>().AddListener(ticks.Add);

            // The finger along the cut line.
            DIYMeshCutter cutter = Find<DIYMeshCutter>();
            TestGame.Cut();
            Assert.True(cutter.IsCutOver);
            Assert.Single(ticks);
            Assert.True(ticks[0].IsForward);
            // The tick's length must be at least 0.81 (0.9 × 0.9).
            Assert.True(ticks[0].Length >= 0.9f * 0.9f);

            // The part slides out by its offset, leaves, and the step goes on by itself.
            Transform part = cutter.transform;
            StubEngine.Frames(30);
            // After 30 frames the part has moved below its starting height.
            Assert.True(part.localPosition.y < 0f);
            StubEngine.Frames(150);
            // Within the next 150 frames both the cutter and the scissor are destroyed and the
            // manager has moved on without another Next.
            Assert.Null(Find<DIYMeshCutter>());
            Assert.Null(Find<DIYCutUIScissor>());
            Assert.IsType<DIYStepPatternCustom>(Field(Find<DIYSceneManager>(), "_currStep"));
            // The message joins every exception the game caught, so a failure shows them.
            Assert.True(game.Exceptions.Length == 0, string.Join("\n", game.Exceptions));
        }
    }

    // Style, Cut, then the first free session's Custom and Sticker steps.
    static DIYCanvasMeshSpritePutter EnterStickerStep()
    {
        // PickStyleAndNext lands on Cut; the first Next does the cut into Custom, the second moves
        // on to Sticker.
        PickStyleAndNext();
        Next();
        Next();
        Assert.IsType<DIYStepSticker>(Field(Find<DIYSceneManager>(), "_currStep"));
        return Find<DIYCanvasMeshSpritePutter>();
    }

    static DIYPatternUIItem StickerItem(string id)
    {
        return UnityEngine.Object.FindObjectsOfType<DIYPatternUIItem>().First(i => i.PatternData.Id == id);
    }

    // The list item dragged by the finger onto the dress; the item the putter placed, if any.
    static DIYCanvasMeshSpriteItem DragOntoDress(DIYCanvasMeshSpritePutter putter, DIYPatternUIItem item)
    {
        TestGame.DropOnDress(item);
        // Inactive children are included, so an item that was placed but hidden is still returned;
        // null means nothing was placed.
        return putter.GetComponentsInChildren<DIYCanvasMeshSpriteItem>(true).FirstOrDefault();
    }

    [Fact]
    public void StickerDroppedOnTheDressStaysOnItsCanvasAndIsRecorded()
    {
        using (var game = StartToDIY())
        {
            DIYCanvasMeshSpritePutter putter = EnterStickerStep();
            var ticks = new List<DIYVideoPatternTickData>();
            TallenorRoot.GetInstance<DIYVideoRecordPatternTickSignal>().AddListener(ticks.Add);
            var used = new List<string>();
            // Only the content id is kept; the step argument is ignored.
            TallenorRoot.GetInstance<Game.DIY.Request.DIYRequestUseContentStepSignal>().AddListener((step, id) => used.Add(id));

            DIYCanvasMeshSpriteItem placed = DragOntoDress(putter, StickerItem("sticker_001"));
            Assert.NotNull(placed);
            // Checks activeSelf because the lookup above also returns inactive items.
            Assert.True(placed != null && placed.gameObject.activeSelf);
            // The placed item must sit under the canvas's item container, not directly under the
            // putter.
            Assert.Equal(putter.GetComponentInChildren<DIYCanvas>().ItemContainer, placed.transform.parent);
            Assert.Equal("sticker_001", Assert.Single(ticks).PatternId);
            Assert.Equal(DIYVideoTickType.None, ticks[0].TickType);
            Assert.Equal(0, ticks[0].CanvasId);
            // The id reported as used is the content id, which differs from the pattern id the
            // tick carries.
            Assert.Equal(new[] { "sticker_heart" }, used);
            Assert.True(game.Exceptions.Length == 0, string.Join("\n", game.Exceptions));
        }
    }

    [Fact]
    public void LockedStickerIsNotPlaced()
    {
        using (var game = StartToDIY())
        {
            DIYCanvasMeshSpritePutter putter = EnterStickerStep();
            var ticks = new List<DIYVideoPatternTickData>();
            TallenorRoot.GetInstance<DIYVideoRecordPatternTickSignal>().AddListener(ticks.Add);

            // For this id the putter creates no item and the recorder gets no tick.
            Assert.Null(DragOntoDress(putter, StickerItem("sticker_002")));
            Assert.Empty(ticks);
            Assert.True(game.Exceptions.Length == 0, string.Join("\n", game.Exceptions));
        }
    }

    [Fact]
    public void EditBoxScalesAndRotatesThePlacedStickerAndItsCloseButtonDeletesIt()
    {
        using (var game = StartToDIY())
        {
            DIYCanvasMeshSpritePutter putter = EnterStickerStep();
            DIYCanvasMeshSpriteItem placed = DragOntoDress(putter, StickerItem("sticker_001"));
            var removed = new List<string>();
            // Both listeners are attached after placing, so the placement tick is not in the list.
            putter.OnItemRemoved += removed.Add;
            var ticks = new List<DIYVideoPatternTickData>();
            TallenorRoot.GetInstance<DIYVideoRecordPatternTickSignal>().AddListener(ticks.Add);
            DIYStepElementUIEditBox box = Find<DIYStepElementUIEditBox>();
            Assert.NotNull(box);

            float scale = placed.Scale;
            // One drag of the scale handle both changes the scale and rotates the item about z.
            StubInput.Drag(box._scaleButton, new Vector2(60, 40));
            Assert.NotEqual(scale, placed.Scale);
            Assert.NotEqual(0f, placed.transform.localEulerAngles.z);
            Assert.True(placed.gameObject.activeSelf);
            // An edit records exactly one tick of type None, the same type as a placement.
            Assert.Equal(DIYVideoTickType.None, Assert.Single(ticks).TickType);

            StubInput.Tap(box._closeButton);
            // A frame runs before the check so that the deletion has completed.
            StubEngine.Frame();
            // Uses Unity's overloaded ==, which is true for a destroyed object; Assert.Null would
            // compare the raw reference and fail.
            Assert.True(placed == null);
            Assert.Equal(new[] { "sticker_001" }, removed);
            // Last is used because the close may follow other ticks; the final one must be a
            // Delete.
            Assert.Equal(DIYVideoTickType.Delete, ticks.Last().TickType);
            Assert.True(game.Exceptions.Length == 0, string.Join("\n", game.Exceptions));
        }
    }

    // An order asking for paint and a decoration in progress, as its Go button leaves it, then the Map's DIY button: Style, Cut, Paint, Decoration.
    static TestGame StartToDIYWithOrder()
    {
        var game = new TestGame();
        game.StartToMap();
        // The order lists Paint before Decoration; the scene adds Style and Cut in front of them.
        var order = new Game.DIY.Request.DIYRequestContentData { Id = 50, FollowerId = "follower_01" };
        order.StepDatas.Add(new Game.DIY.Request.DIYRequestContentStepData { StepType = DIYStepType.Paint, ContentId = "paint_001" });
        order.StepDatas.Add(new Game.DIY.Request.DIYRequestContentStepData { StepType = DIYStepType.Decoration, ContentId = "decoration_001" });
        Game.DIY.Request.DIYRequestData.Instance.AddContentData(order);
        // Set before the DIY button is pressed, so the scene builds its step sequence from this
        // order.
        Game.DIY.Request.DIYRequestData.Instance.ProcessingContentId = 50;
        TestGame.Press("DIY", 60);
        PickStyleAndNext();
        // This Next performs the cut, which leads into Paint because the order asks for it.
        Next();
        Assert.IsType<DIYStepPaint>(Field(Find<DIYSceneManager>(), "_currStep"));
        return game;
    }

    [Fact]
    public void PaintColourIsPickedAStrokeOnTheDressPaintsAndADragOffItTurnsIt()
    {
        using (var game = StartToDIYWithOrder())
        {
            var ticks = new List<DIYVideoPaintTickData>();
            TallenorRoot.GetInstance<DIYVideoRecordPaintTickSignal>().AddListener(ticks.Add);
            DIYCanvasMeshLinePainter painter = Find<DIYCanvasMeshLinePainter>();
            DIYPaintUIItem blue = UnityEngine.Object.FindObjectsOfType<DIYPaintUIItem>().First(i => i.PaintData.Id == "paint_002");
            StubInput.Tap(blue.gameObject);
            StubEngine.Frame();
            // One tap on the item, followed by a frame, sets the painter's colour to that item's
            // brush colour.
            Assert.Equal(blue.PaintData.BrushColor, painter.PaintColor);

            // A finger drawn across the dress paints a stroke in the picked colour on the dress's canvas.
            Transform turned = Find<DIYSceneManager>().GetTargetItemParent(DIYTargetItemType.Final);
            // The drag starts on the dress object found by its hierarchy path; the last two
            // arguments are the movement.
            Program.Run(new[] { "drag", "DIYSceneManager/_targetGroup/_location/top_001/top_001", "100", "30" });
            StubEngine.Frame();
            Assert.Equal(blue.PaintData.BrushColor, Assert.Single(ticks).LineColor);
            Assert.Equal(0, ticks[0].CanvasId);
            // A stroke needs a start and an end, so at least two points.
            Assert.True(ticks[0].Points.Count >= 2);
            // Compared to two decimal places: painting on the dress leaves it unturned.
            Assert.Equal(0f, turned.localEulerAngles.y, 2);

            // A drag begun off the dress turns it the other way (0.2 degrees a pixel of the 50 moved after it started) and paints nothing.
            Program.Run(new[] { "drag", "100,100", "50", "0" });
            StubEngine.Frame();
            // localEulerAngles reports angles in 0–360, so this range means a turn of 5 to 10
            // degrees in the negative direction.
            Assert.InRange(turned.localEulerAngles.y, 350f, 355f);
            // Still one tick: the turning drag recorded no paint.
            Assert.Single(ticks);
            Assert.True(game.Exceptions.Length == 0, string.Join("\n", game.Exceptions));
        }
    }

    [Fact]
    public void DecorationDroppedOffTheDressIsDeletedAndNotCounted()
    {
        using (var game = StartToDIYWithOrder())
        {
            // From Paint, one Next reaches Decoration, the second step the order asks for.
            Next();
            Assert.IsType<DIYStepDecoration>(Field(Find<DIYSceneManager>(), "_currStep"));
            DIYDecorationPutter putter = Find<DIYDecorationPutter>();
            var added = new List<string>();
            putter.OnItemAdded += added.Add;
            var ticks = new List<DIYVideoDecorationTickData>();
            TallenorRoot.GetInstance<DIYVideoRecordDecorationTickSignal>().AddListener(ticks.Add);

            DIYDecorationUIItem bow = UnityEngine.Object.FindObjectsOfType<DIYDecorationUIItem>().First(i => i.Data.Id == "decoration_001");
            // Dragging 200 to the left moves the item off the dress before it is released.
            StubInput.Drag(bow.gameObject, new Vector2(-200, 0));
            StubEngine.Frame();
            Assert.Empty(added);
            Assert.Null(Find<DIYDecorationItem>());
            // Although nothing stays, the recorder gets exactly one tick, and it is a Delete.
            Assert.Equal(DIYVideoTickType.Delete, Assert.Single(ticks).TickType);
            Assert.True(game.Exceptions.Length == 0, string.Join("\n", game.Exceptions));
        }
    }
}
