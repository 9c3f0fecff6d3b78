using System.IO;
using System.Linq;
using System.Reflection;
using Game;
using Game.GLD;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using ZenmeNia;

public class SalonTests
{
    static object Get(object o, string field)
    {
        return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
    }

    static void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
    }

    static void Press(string key)
    {
        TallenorUINormalButton button = new GameObject(key).AddComponent<TallenorUINormalButton>();
        TallenorUIButtonID id;
        if (System.Enum.TryParse(key, out id))
        {
            button.ButtonID = id;
        }
        StubInput.Tap(button.gameObject);
        Object.Destroy(button.gameObject);
        StubEngine.Frame();
    }

    // From the start to the salon through the Map's own button; the hair salon bought first when asked.
    static void EnterSalon(TestGame game, bool bought = true)
    {
        new GameRecordStateModel().IsIntroFinished = true;
        game.Restart();
        game.StartTo("Cover");
        if (bought)
        {
            TallenorRoot.GetInstance<TallenorStoreControl>().OnPurchaseSucceeded(TallenorStoreID.HairSalon);
        }
        Press("btnCoverPageStart");
        StubEngine.Frames(120);
        Press("Hairsalon");
        StubEngine.Frames(30);
        Assert.Equal("Hairsalon", SceneManager.GetActiveScene().name);
    }

    // The salon panel as the scene holds it: the step machine and the styling panel under the salon role,
    // all sharing that role, with a panel per step and the three styling tabs.
    static HairSalonAllItemView AddSalonPanel()
    {
        HairSalonRoleControl role = Object.FindObjectOfType<HairSalonRoleControl>();
        HairSalonAllItemView steps = Object.Instantiate(Resources.Load<HairSalonAllItemView>("HairSalonPanel"), role.transform);
        HairSalonUIControl ui = steps.m_RightUIControl;
        HairSalonRotateControl rotate = (HairSalonRotateControl)Get(ui, "m_RotateControl");
        Set(steps, "m_RoleControl", role);
        Set(ui, "m_RoleControl", role);
        Set(rotate, "m_RoleControl", role);
        Set(rotate, "m_UIControl", ui);
        Set(rotate, "m_PaintControl", Get(ui, "m_PaintColorControl"));
        foreach (HairsalonCategory step in new[] { HairsalonCategory.Scissors, HairsalonCategory.Shampoo, HairsalonCategory.Shower, HairsalonCategory.Direr, HairsalonCategory.Curler })
        {
            GameObject panel = new GameObject(step.ToString());
            panel.transform.SetParent(steps.transform, false);
            panel.AddComponent<HairsalonCategoryTag>().category = step;
            panel.SetActive(false);
        }
        foreach (HairsalonCategory tab in new[] { HairsalonCategory.HairDress, HairsalonCategory.HairColor, HairsalonCategory.HairColorAuto })
        {
            Object.Instantiate(Resources.Load<HairSalonCategoryButton>("hair_tab_" + tab), ui.transform).category = tab;
        }
        StubEngine.Frames(60);
        return steps;
    }

    static GameObject Panel(HairSalonAllItemView steps, HairsalonCategory step)
    {
        return steps.transform.Find(step.ToString()).gameObject;
    }

    static void ChooseStyle(int index)
    {
        StubInput.Tap(Object.FindObjectsOfType<HairSalonItemButton>().First(b => b.texture_index == index && !b.Bubble).gameObject);
        StubEngine.Frames(30);
    }

    static TallenorRoleEntity Role
    {
        get { return TallenorRoot.GetInstance<TallenorRoleControl>().CurRole; }
    }

    static bool HairFlag
    {
        get { return Object.FindObjectOfType<GLDControl>().StatisticsUnit.IsFlagCompleted(GLDStatisticsFlagType.Hair); }
    }

    [Fact]
    public void SalonFromTheMapSkipsToStylingChangesTheHairAndCompleteGoesOn()
    {
        using (var game = new TestGame())
        {
            EnterSalon(game);
            Assert.True(Role.gameObject.activeSelf);
            HairSalonAllItemView steps = AddSalonPanel();
            Assert.True(Panel(steps, HairsalonCategory.Scissors).activeSelf);

            Press("Skip");
            StubEngine.Frames(60);
            ChooseStyle(3);
            Assert.Equal(new[] { "girl_hair_003" }, Role.Dress.GetDressIdsByCategory("hair"));

            Press("Common_Complete");
            StubEngine.Frames(30);
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
            Assert.True(HairFlag);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void StyleAndAutoDyeAreSavedAndLoadedAgain()
    {
        using (var game = new TestGame())
        {
            EnterSalon(game);
            AddSalonPanel();
            Press("Skip");
            StubEngine.Frames(60);
            ChooseStyle(5);
            StubInput.Tap(Object.FindObjectsOfType<HairSalonCategoryButton>().First(b => b.category == HairsalonCategory.HairColorAuto).gameObject);
            StubEngine.Frames(60);
            HairSalonColorAutoButton dye = Object.FindObjectsOfType<HairSalonColorAutoButton>().First(b => b.texture_index == 7);
            StubInput.Tap(dye.gameObject);
            StubEngine.Frames(60);
            Texture2D dyed = (Texture2D)Role.Dress.GetDressItem("girl_hair_005").ItemRenderers[0].material.GetTexture("_MainTex");
            Press("Common_Complete");
            StubEngine.Frames(30);
            Assert.Equal("girl_hair_001", PlayerPrefs.GetString("hairsalon_hair_id"));
            Assert.True(File.Exists(CCShot.GetTexturePersistentDataPath("hairsalon_hair")));

            EnterSalon(game);
            Assert.Equal(7, TallenorRoot.GetInstance<GameGlobalData>().curRoleInfos.hairColorIndex);
            Texture2D loaded = (Texture2D)Role.Dress.GetDressItem("girl_hair_001").ItemRenderers[0].material.GetTexture("_MainTex");
            Assert.Equal(dyed.GetPixels(), loaded.GetPixels());
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void StepsRunInOrderOnceEachAndAreRecorded()
    {
        using (var game = new TestGame())
        {
            EnterSalon(game);
            HairSalonAllItemView steps = AddSalonPanel();
            HairSalonToNextStepSignal next = TallenorRoot.GetInstance<HairSalonToNextStepSignal>();
            TallenorRoot.GetInstance<HairSalonPlayCompletePSSignal>().Dispatch(HairsalonCategory.Scissors);
            next.Dispatch(HairsalonCategory.Scissors);
            next.Dispatch(HairsalonCategory.Scissors);
            StubEngine.Frames(40);
            Assert.False(Panel(steps, HairsalonCategory.Scissors).activeSelf);
            Assert.True(Panel(steps, HairsalonCategory.Shampoo).activeSelf);
            Assert.Equal(new[] { HairsalonCategory.Scissors }, HairSalonData.Instance.completeStepList);

            next.Dispatch(HairsalonCategory.Shampoo);
            next.Dispatch(HairsalonCategory.Shampoo);
            StubEngine.Frames(40);
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("moveDropWater"));
            foreach (HairsalonCategory step in new[] { HairsalonCategory.Shower, HairsalonCategory.Direr, HairsalonCategory.Curler })
            {
                Assert.True(Panel(steps, step).activeSelf);
                next.Dispatch(step);
                StubEngine.Frames(40);
            }
            Assert.False(Panel(steps, HairsalonCategory.Direr).activeSelf);
            // After the curler the styling panel takes over with the first style on.
            Assert.Equal(new[] { "girl_hair_000" }, Role.Dress.GetDressIdsByCategory("hair"));
            Assert.NotEmpty(Object.FindObjectsOfType<HairSalonItemButton>());
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void SalonShowsTheSceneLockUntilTheHairSalonIsBought()
    {
        using (var game = new TestGame())
        {
            EnterSalon(game, false);
            Assert.NotNull(GameObject.Find("SceneLock"));
            TallenorRoot.GetInstance<TallenorStoreControl>().OnPurchaseSucceeded(TallenorStoreID.HairSalon);
            Press("Common_Complete");
            StubEngine.Frames(30);
            Press("Hairsalon");
            StubEngine.Frames(30);
            Assert.Equal("Hairsalon", SceneManager.GetActiveScene().name);
            Assert.Null(GameObject.Find("SceneLock"));
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void LeavingUnstyledSavesNothingAndWhileTheContestWaitsGoesBackToIt()
    {
        using (var game = new TestGame())
        {
            EnterSalon(game);
            Press("Common_Complete");
            StubEngine.Frames(30);
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
            Assert.False(HairFlag);
            Assert.False(PlayerPrefs.HasKey("hairsalon_hair_id"));

            ContestData.InReady = true;
            try
            {
                Press("Hairsalon");
                StubEngine.Frames(30);
                StubInput.Back();
                StubEngine.Frames(30);
                Assert.Equal("Contest", SceneManager.GetActiveScene().name);
            }
            finally
            {
                ContestData.InReady = false;
            }
        }
    }
}
