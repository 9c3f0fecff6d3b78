/*
 * Exercises the styling scenes reached from the Map (wardrobe, makeup and hair salon) through
 * taps, drags, pinches and store callbacks. It checks what the role wears, the camera, painted
 * textures, locks and the statistics flags. Every test starts a game with StartToMap, optionally
 * with a saved finished tutorial, and opens a scene with a map button. It then acts through the
 * static helpers, which look objects up by name each time they are called. Purchases are simulated
 * by calling OnPurchaseSucceeded, and private state such as the scene lock and the makeup camera
 * state is read by reflection.
 */
using System.IO;
using System.Linq;
using Game;
using Game.DIY.Customized;
using Game.GLD;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using ZenmeNia;

public class StyleTests
{
    // The game from its start to the Map through the cover's Start button; a finished tutorial is a saved record.
    static TestGame StartToMap(bool tutorialDone = false)
    {
        // The caller owns the returned game and disposes of it through its using block.
        var game = new TestGame();
        if (tutorialDone)
        {
            game.SaveTutorialFinished();
        }
        game.StartToMap();
        return game;
    }

    static void Tap(string name)
    {
        // Only an active button with this name is tapped, so a hidden duplicate is skipped; First
        // throws if none matches. Forty frames follow so the tap's effects settle before the next
        // assertion.
        StubInput.Tap(Object.FindObjectsOfType<TallenorUINormalButton>().First(b => b.name == name && b.gameObject.activeInHierarchy).gameObject);
        StubEngine.Frames(40);
    }

    static T Find<T>(string name) where T : Component
    {
        // First throws when no component has the name, so a missing object fails the test at the
        // lookup.
        return Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    static TallenorRoleEntity Role
    {
        // Read anew on each use, so it follows whichever role the role control holds at that
        // moment.
        get { return TallenorRoot.GetInstance<TallenorRoleControl>().CurRole; }
    }

    static GLDStatisticsUnit Statistics
    {
        get { return TallenorRoot.GetInstance<GLDControl>().StatisticsUnit; }
    }

    static void OpenScene(string mapButton)
    {
        // A wait of 120 gives the scene change time to finish before the test looks at the new
        // scene.
        TestGame.Press(mapButton, 120);
    }

    [Fact]
    public void WardrobeWearsAndRemovesAFreeItemAndKeepsLockedItemsLocked()
    {
        using (var game = StartToMap())
        {
            OpenScene("Dressup");
            // If the scene did not open, the failure message lists the errors the stub engine
            // gathered.
            Assert.True(SceneManager.GetActiveScene().name == "Dressup", string.Join("\n", StubEngine.Errors));
            Assert.Equal(new[] { "diy", "dress", "top", "bottom", "shoes", "accessories" },
                Object.FindObjectOfType<TallenorDressupUIControl>().GetCategoryButtons().Select(b => b.name).ToArray());
            // Opening the top category lists top items, whose buttons are then tapped by name.
            Tap("top");

            Tap("top_001");
            Assert.True(Role.Dress.ItemIsDressed("top_001"));
            // A second tap on a worn item takes it off.
            Tap("top_001");
            Assert.False(Role.Dress.ItemIsDressed("top_001"));

            // top_002 asks for a video, top_003 for a purchase: neither is worn, the purchase opens the mini store.
            Tap("top_002");
            Tap("top_003");
            Assert.False(Role.Dress.ItemIsDressed("top_002"));
            Assert.False(Role.Dress.ItemIsDressed("top_003"));
            // The buy-locked item's button state still reports it unpaid after the tap.
            Assert.False(Find<TallenorDressupItemButton>("top_003").ButtonState.IsPurchased);
            Assert.NotNull(GameObject.Find("MiniStore"));
            TestGame.Press("Popup_Close", 30);
            Assert.Null(GameObject.Find("MiniStore"));
            // No video was watched, so the UseRV flag must still be unset.
            Assert.False(Statistics.IsFlagCompleted(GLDStatisticsFlagType.UseRV));

            // During the tutorial Complete leads back to the Map.
            TestGame.Press("Common_Complete", 60);
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void WardrobeListsASavedDIYDressAndWearsItWithItsOwnTexture()
    {
        using (var game = StartToMap())
        {
            // A top designed in the DIY workshop, red all over, saved as the workshop saves it.
            var dress = new GameObject("top_001");
            var mesh = new GameObject("mesh").AddComponent<SkinnedMeshRenderer>();
            mesh.transform.SetParent(dress.transform);
            var red = new Texture2D(4, 4);
            red.SetPixels(Enumerable.Repeat(Color.red, 16).ToArray());
            mesh.material = new Material(Shader.Find("Standard")) { mainTexture = red };
            // CommitDressData returns the id the saved dress is listed and worn under.
            string id = TallenorRoot.GetInstance<DIYCustomizedControl>().CommitDressData("top_001", dress);
            // The source object is destroyed before the wardrobe opens, so the red read below must
            // come from what CommitDressData kept, not from this object.
            Object.Destroy(dress);

            OpenScene("Dressup");
            // The diy category opens first and lists the saved dress.
            Tap(id);
            Assert.True(Role.Dress.ItemIsDressed(id));
            // The first renderer of the worn item holds the texture; pixel (1,1) lies inside the 4
            // by 4 design.
            Texture2D worn = (Texture2D)Role.Dress.GetDressItem(id).ItemRenderers[0].material.mainTexture;
            Assert.Equal(Color.red, worn.GetPixel(1, 1));

            Tap(id);
            Assert.False(Role.Dress.ItemIsDressed(id));
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void StylingScenesGoOnWithoutMarkingTheirFlagWhenNothingChanged()
    {
        using (var game = StartToMap(true))
        {
            OpenScene("Dressup");
            // A longer wait of 120 covers the move into the Makeup scene.
            TestGame.Press("Common_Complete", 120);
            Assert.Equal("Makeup", SceneManager.GetActiveScene().name);
            // Nothing was worn, so leaving the wardrobe must not set the DressUp flag, and
            // likewise leaving Makeup must not set MakeUp.
            Assert.False(Statistics.IsFlagCompleted(GLDStatisticsFlagType.DressUp));

            TestGame.Press("Common_Complete", 60);
            Assert.Equal("Hairsalon", SceneManager.GetActiveScene().name);
            Assert.False(Statistics.IsFlagCompleted(GLDStatisticsFlagType.MakeUp));
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void WardrobeCompleteMarksDressUpAndGoesToAWaitingContest()
    {
        using (var game = StartToMap(true))
        {
            OpenScene("Dressup");
            Tap("top");
            Tap("top_001");
            // InReady is static and outlives this test, so it is reset in finally even when an
            // assertion fails.
            ContestData.InReady = true;
            try
            {
                // A wait of only 5 is enough here for the scene to reach Contest.
                TestGame.Press("Common_Complete", 5);
                Assert.Equal("Contest", SceneManager.GetActiveScene().name);
                Assert.True(Statistics.IsFlagCompleted(GLDStatisticsFlagType.DressUp));
            }
            finally
            {
                ContestData.InReady = false;
            }
        }
    }

    [Fact]
    public void ItemBoughtInTheStoreIsUnlockedAndWornWithTheUseRVFlag()
    {
        using (var game = StartToMap())
        {
            OpenScene("Dressup");
            Tap("top");
            Tap("top_003");
            Assert.NotNull(GameObject.Find("MiniStore"));
            Assert.False(Role.Dress.ItemIsDressed("top_003"));

            // The AllItems purchase is simulated through the store control's success callback
            // while the mini store is still open.
            TallenorRoot.GetInstance<TallenorStoreControl>().OnPurchaseSucceeded(TallenorStoreID.AllItems);
            // Back closes the mini store, and 30 frames let the item buttons refresh their state.
            StubInput.Back();
            StubEngine.Frames(30);
            Assert.Null(GameObject.Find("MiniStore"));
            var button = Find<TallenorDressupItemButton>("top_003");
            // The label state must switch to Unlocked once the purchase is in.
            Assert.Equal(TallenorLockableStateControl.LabelState.Unlocked, button.ButtonState.m_LabelState);

            Tap("top_003");
            Assert.True(Role.Dress.ItemIsDressed("top_003"));
            // Wearing the unlocked item also completes the UseRV flag.
            Assert.True(Statistics.IsFlagCompleted(GLDStatisticsFlagType.UseRV));
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void LockedSalonShowsItsLockUntilBoughtAndThenRunsOnUnLock()
    {
        using (var game = StartToMap(true))
        {
            OpenScene("Hairsalon");
            // The lock state is private, so it is read through reflection on
            // GameGenericSceneBase's m_SceneLock field.
            var sceneLock = typeof(GameGenericSceneBase).GetField("m_SceneLock", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var salon = Object.FindObjectOfType<GameGenericSceneBase>();
            Assert.NotNull(GameObject.Find("SceneLock"));
            // On entry the salon is locked: the SceneLock object is shown and the field is true.
            Assert.True((bool)sceneLock.GetValue(salon));

            // Bought while the lock is open: closing it lifts the lock and the salon stays.
            TallenorRoot.GetInstance<TallenorStoreControl>().OnPurchaseSucceeded(TallenorStoreID.HairSalon);
            StubInput.Back();
            StubEngine.Frames(30);
            Assert.Null(GameObject.Find("SceneLock"));
            Assert.Equal("Hairsalon", SceneManager.GetActiveScene().name);
            Assert.False((bool)sceneLock.GetValue(salon));
            // The global data must also report the salon unlocked, not just this scene instance.
            Assert.False(TallenorRoot.GetInstance<GameGlobalData>().IsSceneLock(TallenorSceneID.Hairsalon, Game.DIY.DIYSceneType.None));
            Assert.Empty(game.Exceptions);
        }
    }

    // The main controller's one-finger drag: a start, moves of this size a frame, an end.
    static void DragScene(Vector2 move, int moves)
    {
        // Only the recognizer that needs exactly one finger is used; other drag recognizers on the
        // object are ignored.
        DragRecognizer drag = TallenorMainController.FingerControl.GetComponents<DragRecognizer>().First(r => r.RequiredFingerCount == 1);
        Vector2 at = new Vector2(400, 300);
        // The position is advanced before each raise, so from (400, 300) a move of (20, 2) starts
        // the drag at (420, 302).
        drag.RaiseDrag(at += move, move, ContinuousGesturePhase.Started);
        for (int i = 0; i < moves; i++)
        {
            drag.RaiseDrag(at += move, move, ContinuousGesturePhase.Updated);
            // A frame follows each update so the scene applies the move before the next one.
            StubEngine.Frame();
        }
        // The drag ends where the last move left it, with a zero delta.
        drag.RaiseDrag(at, Vector2.zero, ContinuousGesturePhase.Ended);
    }

    static void Pinch(float delta)
    {
        PinchRecognizer pinch = TallenorMainController.FingerControl.GetComponent<PinchRecognizer>();
        // A start and an end with zero delta bracket one update, so the whole zoom arrives as a
        // single delta.
        pinch.RaisePinch(new Vector2(400, 300), 0f, ContinuousGesturePhase.Started);
        pinch.RaisePinch(new Vector2(400, 300), delta, ContinuousGesturePhase.Updated);
        pinch.RaisePinch(new Vector2(400, 300), 0f, ContinuousGesturePhase.Ended);
        StubEngine.Frame();
    }

    [Fact]
    public void WardrobeTurnsTheModelOnAHorizontalDragAndAPinchZoomsInBeforeAVerticalDragMovesTheCamera()
    {
        using (var game = StartToMap(true))
        {
            OpenScene("Dressup");
            // Sixty frames let the wardrobe finish entering before the role's turn and the camera
            // position are recorded.
            StubEngine.Frames(60);
            Transform role = Role.transform;
            Transform camera = Camera.main.transform;
            float turn = role.eulerAngles.y;
            Vector3 far = camera.position;

            // Half a degree a unit of horizontal drag, against the finger.
            DragScene(new Vector2(20, 2), 2);
            // The difference is brought into the range -180 to 180; from 0 to 340 degrees, (340 +
            // 540) % 360 - 180 gives -20. Two updates of 20 units at half a degree each make 20
            // degrees, negative against the finger.
            Assert.Equal(-20f, (role.eulerAngles.y - turn + 540f) % 360f - 180f, 3);
            // At the far view a vertical drag has no room.
            DragScene(new Vector2(0, 30), 2);
            Assert.Equal(far, camera.position);

            // A wide pinch stops at the near view, where a vertical drag lowers the camera 0.08 a unit a second.
            Pinch(1000f);
            // A pinch delta of 1000 is well past the limit, so the camera stops at the near view's
            // z and y.
            Assert.Equal(2.5f, camera.position.z, 3);
            Assert.Equal(1.86f, camera.position.y, 3);
            DragScene(new Vector2(0, 30), 2);
            // Two moves of 30 units, each scaled by 0.08 and divided by 30, lower the camera by
            // 0.16, from 1.86 to 1.70.
            Assert.Equal(1.86f - 2 * 30 * 0.08f / 30, camera.position.y, 3);
            Assert.Empty(game.Exceptions);
        }
    }

    static void Paint(string art, Color color)
    {
        Texture2D texture = Resources.Load<Texture2D>(art);
        // The loaded texture is filled with one colour and Apply commits the pixels, so the art
        // later loaded from the same path carries this colour.
        texture.SetPixels(Enumerable.Repeat(color, texture.width * texture.height).ToArray());
        texture.Apply();
    }

    static MakeupEffectState CameraState
    {
        // The camera state is private, so it is read by reflection from the first
        // MakeupEffectControl in the scene.
        get { return (MakeupEffectState)typeof(MakeupEffectControl).GetField("m_CameraState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Object.FindObjectOfType<MakeupEffectControl>()); }
    }

    /// <summary>
    /// Hierarchy paths used by Program.Run: item names are appended to the list path as drag
    /// sources, and the head path is the drop target.
    /// </summary>
    const string MakeupItems = "GameMakeupFaceAndEyeSceneManage/m_ItemScroll/m_ScrollRect/m_Content/";
    const string Face = "TallenorMainRoles/tallenor_main/model/head";

    [Fact]
    public void MakeupStrokeOfADraggedBlushPaintsTheFaceWhereTheBrushIsWhichTheEraserAndClearRestoreAndCompleteMarksMakeUp()
    {
        using (var game = StartToMap(true))
        {
            OpenScene("Makeup");
            var ui = Object.FindObjectOfType<GameMakeupUIControl>();
            Assert.Equal(new[] { "Eyeshadow", "Eyeline", "Eyelash", "Cheek", "Lipgloss", "Lipstick", "Painting" },
                ui.CategoryButtonList.Select(b => b.name).ToArray());
            // The art the scene's brush, the cheek's mask and the first blush would carry: an opaque brush and mask, a red blush.
            Paint("brush/brush", Color.white);
            Paint("mask/cheek_mask", Color.white);
            Paint("texture/cheek/cheek_001", Color.red);
            // Program.Run takes a command and a hierarchy path; a tap on the Cheek category lists
            // the blush items.
            Program.Run(new[] { "tap", "GameMakeupFaceAndEyeSceneManage/m_CategoryScroll/m_ScrollRect/m_Content/Cheek" });
            StubEngine.Frames(40);
            Assert.Equal(MakeupEffectState.Far, CameraState);

            // The free first blush dragged from the list onto the face zooms in and paints the head's texture where the brush's tip
            // ends (the middle of the face), and nowhere it did not pass.
            Texture2D face = (Texture2D)Role.Body.GetRenderer(TallenorRoleRendererID.Head).material.mainTexture;
            // The middle pixel is recorded before painting so the eraser and MakeupClear can be
            // checked against it.
            Color bare = face.GetPixel(128, 128);
            Program.Run(new[] { "drag", MakeupItems + "Cheek_001", Face });
            StubEngine.Frames(30);
            Assert.Equal(MakeupEffectState.Near, CameraState);
            Assert.Equal(Color.red, face.GetPixel(128, 128));
            // Pixel (0, 255) is a spot the stroke does not pass, so it must keep its bare colour.
            Assert.Equal(bare, face.GetPixel(0, 255));

            // The eraser drawn over the face clears the blush...
            Program.Run(new[] { "drag", MakeupItems + "makeup_item_clear", Face });
            StubEngine.Frames(30);
            Assert.Equal(bare, face.GetPixel(128, 128));
            // ...and so does MakeupClear.
            Program.Run(new[] { "drag", MakeupItems + "Cheek_001", Face });
            StubEngine.Frames(30);
            Assert.Equal(Color.red, face.GetPixel(128, 128));
            TestGame.Press("MakeupClear");
            // MakeupClear is a button press, not a drag, and must restore the middle pixel just as
            // the eraser does.
            Assert.Equal(bare, face.GetPixel(128, 128));

            // Painted again, Complete goes on and marks the makeup done.
            Program.Run(new[] { "drag", MakeupItems + "Cheek_001", Face });
            StubEngine.Frames(30);
            TestGame.Press("Common_Complete", 60);
            Assert.Equal("Hairsalon", SceneManager.GetActiveScene().name);
            // After a stroke was painted, leaving Makeup sets the MakeUp flag that an unchanged
            // scene did not.
            Assert.True(Statistics.IsFlagCompleted(GLDStatisticsFlagType.MakeUp));
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void MakeupTapOnAFreeEyeColourChangesItsTextureWhileALockedOneStaysLockedAndClearRestoresIt()
    {
        using (var game = StartToMap(true))
        {
            OpenScene("Makeup");
            var ui = Object.FindObjectOfType<GameMakeupUIControl>();
            var control = Object.FindObjectOfType<MakeupNewControl>();
            // The eyes makeup's eye-colour category (no reachable scene lists it) on the scene's control, its items the scene's own.
            TallenorMakeupCategoryData eyecolor = new GameMakeupEyesData().GetCategoryData(TallenorMakeupCategory.Eyecolor);
            // The eye-colour category data is set on the scene's control, so item buttons built
            // from it act on this scene.
            control.SetCategoryData(eyecolor);
            // The role's own eye colour, from its pick, is recorded; a free item (every third from the first) and one behind a video.
            int own = MakeupRoleData.Instance.GetTextureIndex(TallenorMakeupCategory.Eyecolor);
            var items = ui.MakeupData.GetItemList(TallenorMakeupCategory.Eyecolor);
            MakeupItemButton free = MakeupItemButton.Create(eyecolor.m_ItemPrefabsPath, ui.transform);
            // The free item is the one at index 3, or 6 when the role already wears 3; for
            // example, own 3 gives items[6], so the tap is always a change.
            free.InitInfo(items[own == 3 ? 6 : 3]);
            MakeupItemButton video = MakeupItemButton.Create(eyecolor.m_ItemPrefabsPath, ui.transform);
            // The video item is the one at index 4, or 7 when the role already wears 4.
            video.InitInfo(items[own == 4 ? 7 : 4]);
            // One frame lets the new buttons initialise before they are tapped.
            StubEngine.Frame();
            Material eye = Role.Body.GetRenderer(TallenorRoleRendererID.EyeBall).material;
            Texture bare = eye.mainTexture;

            StubInput.Tap(video.gameObject);
            StubEngine.Frames(10);
            // Assert.Same checks reference identity: the locked tap must leave the very same
            // texture on the eyes.
            Assert.Same(bare, eye.mainTexture);
            Assert.Equal(own, MakeupRoleData.Instance.GetTextureIndex(TallenorMakeupCategory.Eyecolor));
            // The role's recorded eye colour is unchanged and the control still reports no makeup.
            Assert.False(control.IsRoleMakeuped());

            StubInput.Tap(free.gameObject);
            StubEngine.Frames(10);
            Assert.NotSame(bare, eye.mainTexture);
            // The free item's data is recorded on the role, and the control now reports makeup.
            Assert.True(MakeupRoleData.Instance.ContainsData(free.MakeupItemData));
            Assert.True(control.IsRoleMakeuped());

            TestGame.Press("MakeupClear");
            // MakeupClear must put back the original texture object, not only a texture that looks
            // the same.
            Assert.Same(bare, eye.mainTexture);
            Assert.Empty(game.Exceptions);
        }
    }
}
