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
        var game = new TestGame();
        typeof(DIYCustomizedData).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        if (tutorialDone)
        {
            File.WriteAllText(Path.Combine(game.DataPath, "gameRecordState.json"), "{\"isIntroFinished\":true,\"isFTUEFinished\":true,\"gameFlowStep\":5}");
        }
        game.StartTo("Cover");
        Press("btnCoverPageStart");
        for (int i = 0; i < 300 && SceneManager.GetActiveScene().name != "Map"; i++)
        {
            StubEngine.Frame();
        }
        StubEngine.Frames(300);
        return game;
    }

    // A scene button of this key or id, clicked through the framework's button as the player's press does.
    static void Press(string key)
    {
        var button = new GameObject(key).AddComponent<TallenorUINormalButton>();
        TallenorUIButtonID id;
        if (System.Enum.TryParse(key, out id))
        {
            button.ButtonID = id;
        }
        StubInput.Tap(button.gameObject);
        Object.Destroy(button.gameObject);
        StubEngine.Frame();
    }

    static void Tap(string name)
    {
        StubInput.Tap(Object.FindObjectsOfType<TallenorUINormalButton>().First(b => b.name == name && b.gameObject.activeInHierarchy).gameObject);
        StubEngine.Frames(40);
    }

    static T Find<T>(string name) where T : Component
    {
        return Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    static TallenorRoleEntity Role
    {
        get { return TallenorRoot.GetInstance<TallenorRoleControl>().CurRole; }
    }

    static GLDStatisticsUnit Statistics
    {
        get { return TallenorRoot.GetInstance<GLDControl>().StatisticsUnit; }
    }

    static void OpenScene(string mapButton)
    {
        Press(mapButton);
        StubEngine.Frames(120);
    }

    [Fact]
    public void WardrobeWearsAndRemovesAFreeItemAndKeepsLockedItemsLocked()
    {
        using (var game = StartToMap())
        {
            OpenScene("Dressup");
            Assert.True(SceneManager.GetActiveScene().name == "Dressup", string.Join("\n", StubEngine.Errors));
            Assert.Equal(new[] { "diy", "dress", "top", "bottom", "shoes", "accessories" },
                Object.FindObjectOfType<TallenorDressupUIControl>().GetCategoryButtons().Select(b => b.name).ToArray());
            Tap("top");

            Tap("top_001");
            Assert.True(Role.Dress.ItemIsDressed("top_001"));
            Tap("top_001");
            Assert.False(Role.Dress.ItemIsDressed("top_001"));

            // top_002 asks for a video, top_003 for a purchase: neither is worn, the purchase opens the mini store.
            Tap("top_002");
            Tap("top_003");
            Assert.False(Role.Dress.ItemIsDressed("top_002"));
            Assert.False(Role.Dress.ItemIsDressed("top_003"));
            Assert.False(Find<TallenorDressupItemButton>("top_003").ButtonState.IsPurchased);
            Assert.NotNull(GameObject.Find("MiniStore"));
            Assert.False(Statistics.IsFlagCompleted(GLDStatisticsFlagType.UseRV));

            // During the tutorial Complete leads back to the Map.
            Press("Common_Complete");
            StubEngine.Frames(60);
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
            string id = TallenorRoot.GetInstance<DIYCustomizedControl>().CommitDressData("top_001", dress);
            Object.Destroy(dress);

            OpenScene("Dressup");
            // The diy category opens first and lists the saved dress.
            Tap(id);
            Assert.True(Role.Dress.ItemIsDressed(id));
            Texture2D worn = (Texture2D)Role.Dress.GetDressItem(id).ItemRenderers[0].material.mainTexture;
            Assert.Equal(Color.red, worn.GetPixel(1, 1));

            Tap(id);
            Assert.False(Role.Dress.ItemIsDressed(id));
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void MakeupShowsTheFaceCategoriesPaintsClearsAndCompleteMarksMakeUp()
    {
        using (var game = StartToMap(true))
        {
            OpenScene("Makeup");
            var ui = Object.FindObjectOfType<GameMakeupUIControl>();
            Assert.Equal(new[] { "Eyeshadow", "Eyeline", "Eyelash", "Cheek", "Lipgloss", "Lipstick", "Painting" },
                ui.CategoryButtonList.Select(b => b.name).ToArray());
            Tap("Painting");
            Assert.Equal("Painting_001", ui.ButtonList[0].name);

            // The item applied at once, as a click applies it.
            var control = Object.FindObjectOfType<MakeupNewControl>();
            TallenorRoot.GetInstance<MakeupItemClickSignal>().Dispatch(ui.ButtonList[0]);
            Assert.True(control.IsRoleMakeuped());
            Press("MakeupClear");

            Press("Common_Complete");
            StubEngine.Frames(60);
            Assert.Equal("Hairsalon", SceneManager.GetActiveScene().name);
            Assert.True(Statistics.IsFlagCompleted(GLDStatisticsFlagType.MakeUp));
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void StylingScenesGoOnWithoutMarkingTheirFlagWhenNothingChanged()
    {
        using (var game = StartToMap(true))
        {
            OpenScene("Dressup");
            Press("Common_Complete");
            StubEngine.Frames(120);
            Assert.Equal("Makeup", SceneManager.GetActiveScene().name);
            Assert.False(Statistics.IsFlagCompleted(GLDStatisticsFlagType.DressUp));

            Press("Common_Complete");
            StubEngine.Frames(60);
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
            ContestData.InReady = true;
            try
            {
                Press("Common_Complete");
                StubEngine.Frames(5);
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

            TallenorRoot.GetInstance<TallenorStoreControl>().OnPurchaseSucceeded(TallenorStoreID.AllItems);
            StubInput.Back();
            StubEngine.Frames(30);
            Assert.Null(GameObject.Find("MiniStore"));
            var button = Find<TallenorDressupItemButton>("top_003");
            Assert.Equal(TallenorLockableStateControl.LabelState.Unlocked, button.ButtonState.m_LabelState);

            Tap("top_003");
            Assert.True(Role.Dress.ItemIsDressed("top_003"));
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
            var sceneLock = typeof(GameGenericSceneBase).GetField("m_SceneLock", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var salon = Object.FindObjectOfType<GameGenericSceneBase>();
            Assert.NotNull(GameObject.Find("SceneLock"));

            // Closed unpaid: the scene stays locked.
            StubInput.Back();
            StubEngine.Frames(30);
            Assert.Null(GameObject.Find("SceneLock"));
            Assert.True((bool)sceneLock.GetValue(salon));

            // Bought while the main store is open: closing it lifts the lock.
            TallenorMainController.Instance.ShowMainStorePopup(Vector3.zero);
            StubEngine.Frames(30);
            TallenorRoot.GetInstance<TallenorStoreControl>().OnPurchaseSucceeded(TallenorStoreID.HairSalon);
            StubInput.Back();
            StubEngine.Frames(30);
            Assert.False((bool)sceneLock.GetValue(salon));
            Assert.False(TallenorRoot.GetInstance<GameGlobalData>().IsSceneLock(TallenorSceneID.Hairsalon, Game.DIY.DIYSceneType.None));
            Assert.Empty(game.Exceptions);
        }
    }
}
