/*
 * Checks DIYCustomizedControl's saved dresses and patterns, the step sequence the mission unit
 * builds, and the flow from the Map into the DIY scene and back. Saved dresses and patterns are
 * capped, with the oldest dropped first along with its files, and their ids count up from zero.
 * Each test starts from the Map inside a using block so that the game, and what it wrote, is
 * disposed afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game;
using Game.DIY;
using Game.DIY.Customized;
using Game.DIY.Request;
using Game.GLD;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using ZenmeNia;

public class DIYTests
{
    // The game from its start to the Map, as the player does it: the cover's Start button.
    static TestGame StartToMap()
    {
        var game = new TestGame();
        game.StartToMap();
        return game;
    }

    static GameObject DressGo()
    {
        // The root keeps the source item's id as its name; the mesh sits one level below it.
        var go = new GameObject("top_001");
        var smr = new GameObject("mesh").AddComponent<SkinnedMeshRenderer>();
        smr.transform.SetParent(go.transform);
        var texture = new Texture2D(4, 4);
        // A mesh renderer whose material has a texture is what a commit needs;
        // DressWithoutMeshIsNotCommitted shows that an object without one yields an empty id.
        smr.material = new Material(Shader.Find("Standard")) { mainTexture = texture };
        return go;
    }

    static string DiyFile(string name)
    {
        return DIYCustomizedData.GetAssetFullPath(name);
    }

    [Fact]
    public void CommittedDressIsSavedAndBackInTheWardrobeAfterRestart()
    {
        using (var game = StartToMap())
        {
            string id = TallenorRoot.GetInstance<DIYCustomizedControl>().CommitDressData("top_001", DressGo());
            // The first dress id is numbered from zero with three digits.
            Assert.Equal("diy_customized_000", id);
            Assert.True(File.Exists(DiyFile("diy_customized_data.json")));
            // A saved dress gets its data file, a texture file ending in _0 and an icon.
            Assert.True(File.Exists(DiyFile("diy_customized_000_0.png")));
            Assert.True(File.Exists(DiyFile("diy_customized_000_icon.png")));

            game.Restart();
            // After the restart the saved data is loaded again, and the dress is registered under
            // the same parent as its source item, here "top".
            game.StartTo("Cover");
            var holder = TallenorRoot.GetInstance<TallenorAssetControl>().ConfigHolder;
            Assert.NotNull(holder.GetItemHolder("diy_customized_000"));
            Assert.Equal("top", holder.GetItemHolder("diy_customized_000").ParentHolder.id);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void EleventhDressDropsTheOldestWithItsFiles()
    {
        using (var game = StartToMap())
        {
            var control = TallenorRoot.GetInstance<DIYCustomizedControl>();
            // Eleven commits give ids 000 to 010; the store keeps 10, so 000 is removed and its
            // image files are deleted.
            for (int i = 0; i < 11; i++)
            {
                control.CommitDressData("top_001", DressGo());
            }
            List<string> ids = control.AllCustomizedDressIds;
            Assert.Equal(10, ids.Count);
            Assert.DoesNotContain("diy_customized_000", ids);
            Assert.Contains("diy_customized_010", ids);
            Assert.False(File.Exists(DiyFile("diy_customized_000_0.png")));
            Assert.False(File.Exists(DiyFile("diy_customized_000_icon.png")));
        }
    }

    [Fact]
    public void DressWithoutMeshIsNotCommitted()
    {
        using (var game = StartToMap())
        {
            var control = TallenorRoot.GetInstance<DIYCustomizedControl>();
            // Both a root without a mesh and null give an empty id and store nothing.
            Assert.Equal(string.Empty, control.CommitDressData("top_001", new GameObject("empty")));
            Assert.Equal(string.Empty, control.CommitDressData("top_001", null));
            Assert.Empty(control.AllCustomizedDressIds);
        }
    }

    [Fact]
    public void TwentyFirstPatternDropsTheOldestSprite()
    {
        using (var game = StartToMap())
        {
            var control = TallenorRoot.GetInstance<DIYCustomizedControl>();
            // Twenty-one commits give ids diy_pattern_0 to diy_pattern_20, with no zero padding;
            // 20 are kept, oldest first, so index 0 is diy_pattern_1 and index 19 is
            // diy_pattern_20.
            for (int i = 0; i < 21; i++)
            {
                control.CommitPatternTexture(new Texture2D(64, 32));
            }
            List<DIYPatternData> patterns = control.AllCustomizedPatternDatas;
            Assert.Equal(20, patterns.Count);
            Assert.Equal("diy_pattern_1", patterns[0].Id);
            Assert.Equal("diy_pattern_20", patterns[19].Id);
            Assert.True(patterns[19].IsCustomized);
            Assert.False(File.Exists(DiyFile("diy_pattern_0.png")));
        }
    }

    [Fact]
    public void StepSequenceKeepsStyleAndCutAndFollowsTheConfigOrder()
    {
        using (var game = StartToMap())
        {
            var mission = TallenorRoot.GetInstance<GLDControl>().MissionUnit;
            var request = new DIYRequestContentData();
            // The request lists Decoration before Paint; the result puts Paint first, so the order
            // comes from the config, not from the request.
            request.StepDatas.Add(new DIYRequestContentStepData { StepType = DIYStepType.Decoration });
            request.StepDatas.Add(new DIYRequestContentStepData { StepType = DIYStepType.Paint });
            Assert.Equal(new[] { DIYStepType.Style, DIYStepType.Cut, DIYStepType.Paint, DIYStepType.Decoration },
                mission.GenerateSceneStepSequence(request));

            // A first free session tries Sticker, then prefers Custom.
            Assert.Equal(new[] { DIYStepType.Style, DIYStepType.Cut, DIYStepType.Custom, DIYStepType.Sticker },
                mission.GenerateSceneStepSequence(null));
        }
    }

    // The Map's DIY button, then frames until the scene's first step has entered.
    static DIYSceneManager EnterDIY()
    {
        TestGame.Press("DIY", 60);
        return UnityEngine.Object.FindObjectOfType<DIYSceneManager>();
    }

    // The step's Next button as the player presses it (the cut in the Cut step), then frames for the camera transition.
    static void Next()
    {
        TestGame.NextStep();
    }

    [Fact]
    public void DIYStartsWithTheStyleStepListingTheSceneItems()
    {
        using (var game = StartToMap())
        {
            Assert.NotNull(EnterDIY());
            Assert.Equal(TallenorMainController.GetSceneName(TallenorSceneID.DIY), SceneManager.GetActiveScene().name);
            DIYStyleUIItem[] items = UnityEngine.Object.FindObjectsOfType<DIYStyleUIItem>();
            // Sorted before comparing because FindObjectsOfType gives no guaranteed order.
            Assert.Equal(new[] { "top_001", "top_002" }, items.Select(i => i.ItemData.Id).OrderBy(i => i).ToArray());
            // The cutter already exists while the Style step is showing.
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<DIYMeshCutter>());
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void DIYFromStyleToTheLastStepSavesTheDressAndItsVideo()
    {
        using (var game = StartToMap())
        {
            EnterDIY();
            var gld = TallenorRoot.GetInstance<GLDControl>();
            int completed = gld.StatisticsUnit.GetCount(GLDStatisticsCountType.CompleteDIY);
            StubInput.Tap(UnityEngine.Object.FindObjectsOfType<DIYStyleUIItem>().First(i => i.ItemData.Id == "top_001").gameObject);
            StubEngine.Frame();
            // At most ten Next presses, stopping as soon as the scene is no longer "DIY", so a
            // stuck step fails the Map assertion instead of looping forever.
            for (int i = 0; i < 10 && SceneManager.GetActiveScene().name == "DIY"; i++)
            {
                Next();
            }
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
            Assert.Equal(new List<string> { "diy_customized_000" }, TallenorRoot.GetInstance<DIYCustomizedControl>().AllCustomizedDressIds);
            Assert.True(File.Exists(DiyFile("diy_customized_000_0.png")));
            // The video file shares the dress's number, 000.
            Assert.True(File.Exists(DiyFile("diy_video_000.json")));
            // Finishing the scene adds exactly one to the CompleteDIY count.
            Assert.Equal(completed + 1, gld.StatisticsUnit.GetCount(GLDStatisticsCountType.CompleteDIY));
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void BackOnTheFirstStepReturnsToTheMapWithoutADress()
    {
        using (var game = StartToMap())
        {
            EnterDIY();
            StubInput.Back();
            // Runs frames until the Map is active, giving up after 120 so that the assertion below
            // reports the failure.
            for (int i = 0; i < 120 && SceneManager.GetActiveScene().name != "Map"; i++)
            {
                StubEngine.Frame();
            }
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
            Assert.Empty(TallenorRoot.GetInstance<DIYCustomizedControl>().AllCustomizedDressIds);
            Assert.Empty(game.Exceptions);
        }
    }
}
