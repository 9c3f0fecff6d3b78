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

    [Fact]
    public void StyleAndAutoDyeAreSavedAndLoadedAgain()
    {
        using (var game = new TestGame())
        {
            EnterSalon(game);
            Steps();
            TestGame.Press("Skip", 60);
            ChooseStyle(5);
            StubInput.Tap(Object.FindObjectsOfType<HairSalonCategoryButton>().First(b => b.category == HairsalonCategory.HairColorAuto).gameObject);
            StubEngine.Frames(60);
            HairSalonColorAutoButton dye = Object.FindObjectsOfType<HairSalonColorAutoButton>().First(b => b.texture_index == 7);
            StubInput.Tap(dye.gameObject);
            StubEngine.Frames(60);
            Texture2D dyed = (Texture2D)Role.Dress.GetDressItem("girl_hair_005").ItemRenderers[0].material.GetTexture("_MainTex");
            TestGame.Press("Common_Complete", 30);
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
            HairSalonAllItemView steps = Steps();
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
