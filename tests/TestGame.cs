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
        // ...in no scene yet...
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
        Press("btnCoverPageStart");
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
