using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game in the engine stand-in, on a save folder of its own; Restart keeps the folder.
/// </summary>
public sealed class TestGame : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    public TestGame()
    {
        Directory.CreateDirectory(DataPath);
        Restart();
    }

    public void Restart()
    {
        StubEngine.Reset();
        StubEngine.PersistentDataPath = DataPath;
        strange.extensions.context.impl.Context.firstContext = null;
        // A new process starts without the game's singletons and reads their records from disk again.
        foreach (Type type in typeof(Game.GameRoot).Assembly.GetTypes())
        {
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral && !type.ContainsGenericParameters)
                {
                    field.SetValue(null, null);
                }
            }
        }
        // ...and in no scene yet.
        foreach (string scene in new[] { "CurSceneID", "FrontSceneID" })
        {
            typeof(ZenmeNia.TallenorMainController).GetProperty(scene).SetValue(null, default(Game.TallenorSceneID));
        }
        // ...and without the DIY asset pools, which cache loaded files by their names in the save folder.
        foreach (string pool in new[] { "_assetPools", "_assetPaths" })
        {
            ((System.Collections.IDictionary)typeof(Game.DIY.Customized.DIYCustomizedHelper)
                .GetField(pool, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        }
    }

    // The program's own start: scene 0, then frames until the scene named is loaded.
    public void StartTo(string sceneName, int maxFrames = 600)
    {
        Program.RegisterScenes();
        SceneManager.LoadScene(0);
        for (int i = 0; i < maxFrames && SceneManager.GetActiveScene().name != sceneName; i++)
        {
            StubEngine.Frame();
        }
        Xunit.Assert.Equal(sceneName, SceneManager.GetActiveScene().name);
    }

    // The Map as the player reaches it: the cover's Start button, then the Map settled.
    public void StartToMap()
    {
        StartTo("Cover");
        PressStart();
        for (int i = 0; i < 300 && SceneManager.GetActiveScene().name != "Map"; i++)
        {
            StubEngine.Frame();
        }
        StubEngine.Frames(300);
    }

    // A save whose intro and tutorial are done, as the record file the game reads when it starts.
    public void SaveTutorialFinished()
    {
        File.WriteAllText(Path.Combine(DataPath, "gameRecordState.json"), "{\"isIntroFinished\":true,\"isFTUEFinished\":true,\"gameFlowStep\":5}");
    }

    // The cover's Start as the player reaches it: the age gate's confirm where the gate opens, then Start once it shows.
    public static void PressStart(int frames = 0)
    {
        Func<bool> gate = () => UnityEngine.Object.FindObjectOfType<ZenmeNia.TallenorAgeGatePopup>() != null;
        Func<bool> start = () => UnityEngine.Object.FindObjectsOfType<ZenmeNia.TallenorUINormalButton>().Any(b => b.ButtonKey == "btnCoverPageStart");
        Until(() => gate() || start());
        if (gate())
        {
            Press("m_BtnAgeConfirm");
            Until(start);
        }
        Press("btnCoverPageStart", frames);
    }

    // The DIY's Cut as the player's finger does it: along each cut line, from its start dot to its end dot; the step goes on by itself
    // once the part has left.
    public static void Cut()
    {
        foreach (var line in UnityEngine.Object.FindObjectsOfType<Game.DIY.DIYCanvasLine>())
        {
            Program.Run(new[] { "drag", PathOf(line.transform.Find("dot_start")), PathOf(line.transform.Find("dot_end")) });
        }
    }

    // An item of the DIY step's list dragged by the player's finger onto the dress.
    public static void DropOnDress(Component item)
    {
        Transform dress = UnityEngine.Object.FindObjectOfType<Game.DIY.DIYSceneManager>().GetTargetItemParent(Game.DIY.DIYTargetItemType.Final);
        Program.Run(new[] { "drag", PathOf(item.transform), PathOf(dress.GetComponentInChildren<SkinnedMeshRenderer>().transform) });
    }

    // The player's path of an object: its shown ancestors' names, "#N" for the Nth of same-named siblings.
    public static string PathOf(Transform t)
    {
        Transform[] siblings = t.parent != null ? t.parent.Cast<Transform>().ToArray() : UnityEngine.Object.FindObjectsOfType<Transform>().Where(r => r.parent == null).ToArray();
        int nth = siblings.Where(s => s.gameObject.activeSelf && s.name == t.name).ToList().IndexOf(t) + 1;
        string name = nth > 1 ? t.name + "#" + nth : t.name;
        return t.parent != null ? PathOf(t.parent) + "/" + name : name;
    }

    // The DIY's next step as the player reaches it: the cut in the Cut step (whose Next stays hidden), else Next; then the frames given.
    public static void NextStep(int frames = 90)
    {
        var diy = UnityEngine.Object.FindObjectOfType<Game.DIY.DIYSceneManager>();
        Func<bool> cutting = () => typeof(Game.DIY.DIYSceneManager).GetField("_currStep", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(diy) is Game.DIY.DIYStepCut;
        if (cutting())
        {
            Cut();
            Until(() => !cutting());
        }
        else
        {
            Press("DIY_StepNext");
        }
        StubEngine.Frames(frames);
    }

    // Frames until the condition holds, at most the frames given.
    public static void Until(Func<bool> done, int maxFrames = 600)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            StubEngine.Frame();
        }
        Xunit.Assert.True(done(), SceneManager.GetActiveScene().name + " " + string.Join("\n", StubEngine.Errors.Where(e => e.Contains("Exception")).Take(5)));
    }

    // A scene button of this key, pressed as the player's `press` does, then the frames given.
    public static void Press(string key, int frames = 0)
    {
        Program.Run(new[] { "press", key });
        StubEngine.Frames(frames);
    }

    public string[] Exceptions
    {
        get { return StubEngine.Errors.Where(e => e.Contains("Exception")).ToArray(); }
    }

    public void Dispose()
    {
        StubEngine.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
