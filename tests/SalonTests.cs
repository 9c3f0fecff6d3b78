using System.IO;
using System.Linq;
using Game;
using Game.GLD;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using ZenmeNia;

public class SalonTests
{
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
        TestGame.PressStart(120);
        TestGame.Press("Hairsalon", 30);
        Assert.Equal("Hairsalon", SceneManager.GetActiveScene().name);
    }

    // The salon's step machine as the scene holds it, settled on its first step.
    static HairSalonAllItemView Steps()
    {
        StubEngine.Frames(60);
        return Object.FindObjectOfType<HairSalonAllItemView>();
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
            // Bought by the test's own call: the salon opens without its lock.
            EnterSalon(game);
            Assert.Null(GameObject.Find("SceneLock"));
            HairSalonAllItemView steps = Steps();
            Assert.True(Role.gameObject.activeSelf);
            Assert.NotNull(Panel(steps, HairsalonCategory.Scissors).GetComponentInChildren<HairSalonScissorsView>());
            Assert.True(Panel(steps, HairsalonCategory.Scissors).activeSelf);

            TestGame.Press("Skip", 60);
            ChooseStyle(3);
            Assert.Equal(new[] { "girl_hair_003" }, Role.Dress.GetDressIdsByCategory("hair"));

            TestGame.Press("Common_Complete", 30);
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
            Assert.True(HairFlag);
            Assert.Empty(game.Exceptions);
        }
    }

    // A finger from the step's tool to a point of the screen.
    static void DragTool(HairsalonCategory step, Vector2 to)
    {
        string tool = step + "/HairSalon" + step + "View";
        Vector2 move = to - StubInput.ScreenPositionOf(Object.FindObjectOfType<HairSalonAllItemView>().transform.Find(tool).gameObject);
        Program.Run(new[] { "drag", "HairSalonRoleControl/HairSalonAllItemView/" + tool, move.x.ToString(), move.y.ToString() });
    }

    // Where a point of the plane the scissors and curler move on, just before the face, is on the screen.
    static Vector2 OnHead(float x, float y)
    {
        return Camera.main.WorldToScreenPoint(new Vector3(x, y, -0.23f));
    }

    // The tool rubbed over a lather patch, a drag at a time, until the patch shows it done.
    static void Rub(HairsalonCategory step, HairsalonWaterItem patch, System.Func<bool> done)
    {
        for (int i = 0; i < 40 && !done(); i++)
        {
            DragTool(step, CCTool.GetUIToScreenPos(patch.transform.position));
        }
        Assert.True(done());
    }

    [Fact]
    public void EachStepIsDoneByDragsInTurnThenDyeAndStyleAreSavedAndLoadedAgain()
    {
        using (var game = new TestGame())
        {
            EnterSalon(game);
            HairSalonAllItemView steps = Steps();
            HairSalonRoleControl salon = Object.FindObjectOfType<HairSalonRoleControl>();
            // Each drag of the scissors to a lock's place cuts that lock; the fourth ends the step.
            Vector2[] locks = { OnHead(-0.05f, 1.44f), OnHead(-0.013f, 1.316f), OnHead(0.125f, 1.425f), OnHead(0.16f, 1.27f) };
            for (int i = 0; i < locks.Length; i++)
            {
                Assert.True(Panel(steps, HairsalonCategory.Scissors).activeSelf);
                DragTool(HairsalonCategory.Scissors, locks[i]);
                Assert.Equal(i + 1, salon.cutHairList.Count);
            }
            StubEngine.Frames(40);
            Assert.False(Panel(steps, HairsalonCategory.Scissors).activeSelf);
            Assert.Equal(new[] { HairsalonCategory.Scissors }, HairSalonData.Instance.completeStepList);

            // Shampoo lathers each patch of the role, the shower rinses it, the dryer dries it; the last patch ends each step.
            HairsalonWaterItem[] patches = Object.FindObjectsOfType<HairsalonWaterItem>();
            Assert.Equal(2, patches.Length);
            foreach (HairsalonWaterItem patch in patches)
            {
                Assert.True(Panel(steps, HairsalonCategory.Shampoo).activeSelf);
                Rub(HairsalonCategory.Shampoo, patch, () => patch.hasShowPao);
            }
            StubEngine.Frames(70);
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("moveDropWater"));
            foreach (HairsalonWaterItem patch in patches)
            {
                Assert.True(Panel(steps, HairsalonCategory.Shower).activeSelf);
                Rub(HairsalonCategory.Shower, patch, () => !patch.m_pao.gameObject.activeSelf);
            }
            StubEngine.Frames(40);
            Assert.All(patches, patch => Assert.Equal(1f, patch.m_water.color.a));
            foreach (HairsalonWaterItem patch in patches)
            {
                Assert.True(Panel(steps, HairsalonCategory.Direr).activeSelf);
                Rub(HairsalonCategory.Direr, patch, () => !patch.m_water.gameObject.activeSelf);
            }
            StubEngine.Frames(60);
            // Each drag of the curler onto one of the three locks (the nearest first, as the finger crosses the nearer ones) curls it;
            // after the third the oil goes on and styling takes over.
            foreach (Vector2 curl in new[] { OnHead(0.07f, 1.2f), OnHead(-0.03f, 1.2f), OnHead(-0.1f, 1.2f) })
            {
                Assert.True(Panel(steps, HairsalonCategory.Curler).activeSelf);
                DragTool(HairsalonCategory.Curler, curl);
            }
            Assert.Equal(3, salon.curlyAnimList.Count);
            StubEngine.Frames(200);
            Assert.False(steps.transform.Find("m_Mask").gameObject.activeSelf);
            Assert.Equal(new[] { HairsalonCategory.Scissors, HairsalonCategory.Shampoo, HairsalonCategory.Shower, HairsalonCategory.Direr, HairsalonCategory.Curler },
                HairSalonData.Instance.completeStepList);
            Assert.Equal(new[] { "girl_hair_000" }, Role.Dress.GetDressIdsByCategory("hair"));
            Assert.NotEmpty(Object.FindObjectsOfType<HairSalonItemButton>());

            // Hand dye: a stroke on the hair paints it in the colour picked and keeps that colour; a drag off the role turns her.
            StubInput.Tap(Object.FindObjectsOfType<HairSalonCategoryButton>().First(b => b.category == HairsalonCategory.HairColor).gameObject);
            StubEngine.Frames(60);
            StubInput.Tap(Object.FindObjectsOfType<HairSalonColorButton>().First(b => b.color_index == 11 && !b.Bubble).gameObject);
            StubEngine.Frames(30);
            Texture2D hair = (Texture2D)salon.HairRenderer.material.GetTexture("_MainTex");
            Color[] before = hair.GetPixels();
            Program.Run(new[] { "drag", "TallenorMainRoles/tallenor_main/model/girl_hair_000", "20", "10" });
            Assert.NotEqual(before, hair.GetPixels());
            Assert.Equal(0f, Role.transform.eulerAngles.y);
            Assert.Equal(11, TallenorRoot.GetInstance<GameGlobalData>().curRoleInfos.hairColorIndex);
            Program.Run(new[] { "drag", "100,900", "40", "0" });
            Assert.InRange(Role.transform.eulerAngles.y, 330f, 350f);

            // A style, then the auto dye over it, are saved on Complete and loaded on the next visit.
            StubInput.Tap(Object.FindObjectsOfType<HairSalonCategoryButton>().First(b => b.category == HairsalonCategory.HairDress).gameObject);
            StubEngine.Frames(60);
            ChooseStyle(5);
            StubInput.Tap(Object.FindObjectsOfType<HairSalonCategoryButton>().First(b => b.category == HairsalonCategory.HairColorAuto).gameObject);
            StubEngine.Frames(60);
            HairSalonColorAutoButton dye = Object.FindObjectsOfType<HairSalonColorAutoButton>().First(b => b.texture_index == 7);
            Program.Run(new[] { "tap", TestGame.PathOf(dye.transform) });
            StubEngine.Frames(60);
            Texture2D dyed = (Texture2D)Role.Dress.GetDressItem("girl_hair_005").ItemRenderers[0].material.GetTexture("_MainTex");
            TestGame.Press("Common_Complete", 30);
            Assert.True(HairFlag);
            Assert.Equal("girl_hair_005", PlayerPrefs.GetString("hairsalon_hair_id"));
            Assert.True(File.Exists(CCShot.GetTexturePersistentDataPath("hairsalon_hair")));
            Assert.Empty(game.Exceptions);

            TestGame.Press("Hairsalon", 30);
            Assert.Equal(7, TallenorRoot.GetInstance<GameGlobalData>().curRoleInfos.hairColorIndex);
            Texture2D loaded = (Texture2D)Role.Dress.GetDressItem("girl_hair_005").ItemRenderers[0].material.GetTexture("_MainTex");
            Assert.Equal(dyed.GetPixels(), loaded.GetPixels());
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
            // Closed unbought, the lock leaves the salon for the Map, and the salon stays locked.
            TestGame.Press("Popup_Close", 30);
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
            Assert.True(TallenorRoot.GetInstance<GameGlobalData>().IsSceneLock(TallenorSceneID.Hairsalon, Game.DIY.DIYSceneType.None));
            TallenorRoot.GetInstance<TallenorStoreControl>().OnPurchaseSucceeded(TallenorStoreID.HairSalon);
            TestGame.Press("Hairsalon", 30);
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
            TestGame.Press("Common_Complete", 30);
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
            Assert.False(HairFlag);
            Assert.False(PlayerPrefs.HasKey("hairsalon_hair_id"));

            ContestData.InReady = true;
            try
            {
                TestGame.Press("Hairsalon", 30);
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
