// The start: plays Unity's part (the build's scene list, the frame loop, the screen and the finger) and nothing more.
using System;
using System.IO;
using System.Linq;
using Game;
using Game.DIY;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using ZenmeNia;

public static class Program
{
    public static int Main(string[] args)
    {
        int dataArg = Array.IndexOf(args, "--data");
        StubEngine.PersistentDataPath = Path.GetFullPath(dataArg >= 0 ? args[dataArg + 1] : "player-data");
        Directory.CreateDirectory(StubEngine.PersistentDataPath);
        RegisterScenes();
        SceneManager.LoadScene(0);
        StubEngine.Frame();

        string line;
        while (!StubEngine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            try
            {
                if (!Run(words))
                {
                    break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
        Console.WriteLine(StubEngine.Errors.Count + " errors logged");
        return 0;
    }

    // The build's scene list: 0 the start-up object, 1 the game's root, then one scene per scene name the game loads.
    public static void RegisterScenes()
    {
        StubEngine.AddScene("Startup", typeof(GameStartup));
        StubEngine.AddScene("Root", typeof(GameRoot));
        StubEngine.AddScene("Cover", typeof(GameCoverSceneManage));
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.Map), typeof(GameMapSceneModule), typeof(GameMapSceneManager));
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.Intro), typeof(IntroSceneModule), typeof(IntroSceneManager));
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.DIY), typeof(DIYSceneModule), typeof(DIYSceneManager));
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.DressupDesigner), typeof(GameDressUpSceneModule), typeof(GameDressupSceneManage));
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.Makeup), typeof(GameMakeupSceneFaceModule), typeof(GameMakeupFaceAndEyeSceneManage));
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.Hairsalon), typeof(HairsalonSceneModule), typeof(HairsalonSceneManager));
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.Contest), typeof(ContestSceneModule), typeof(ContestSceneManager));
    }

    static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "frames":
                StubEngine.Frames(words.Length > 1 ? int.Parse(words[1]) : 1);
                break;
            case "tree":
                foreach (GameObject root in Roots())
                {
                    Print(root.transform, 0);
                }
                break;
            case "press":
                TallenorUINormalButton button = UnityEngine.Object.FindObjectsOfType<TallenorUINormalButton>()
                    .FirstOrDefault(b => b.gameObject.activeInHierarchy && (b.ButtonID.ToString() == words[1] || b.ButtonKey == words[1]));
                bool placed = button == null;
                if (placed)
                {
                    // The scene's own button with this id or key, as the scene would hold it.
                    button = new GameObject(words[1]).AddComponent<TallenorUINormalButton>();
                    TallenorUIButtonID id;
                    if (Enum.TryParse(words[1], out id))
                    {
                        button.ButtonID = id;
                    }
                }
                StubInput.Tap(button.gameObject);
                if (placed)
                {
                    UnityEngine.Object.Destroy(button.gameObject);
                }
                StubEngine.Frame();
                break;
            case "tap":
                StubInput.Tap(Find(words[1]));
                StubEngine.Frame();
                break;
            case "drag":
                StubInput.Drag(Find(words[1]), new Vector2(float.Parse(words[2]), float.Parse(words[3])));
                StubEngine.Frame();
                break;
            case "back":
                StubInput.Back();
                StubEngine.Frame();
                break;
            case "quit":
                Application.Quit();
                StubEngine.Frame();
                return false;
            default:
                Console.WriteLine("! commands: frames N, tree, press KEY, tap PATH, drag PATH DX DY, back, quit");
                break;
        }
        return true;
    }

    static GameObject[] Roots()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToArray();
    }

    static GameObject Find(string path)
    {
        string[] parts = path.Split(new[] { '/' }, 2);
        GameObject root = Roots().FirstOrDefault(r => r.name == parts[0]);
        Transform target = root == null ? null : parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
        if (target == null)
        {
            throw new ArgumentException("no object at " + path);
        }
        return target.gameObject;
    }

    static void Print(Transform t, int depth)
    {
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        string components = string.Join(", ", t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name));
        UnityEngine.UI.Text text = t.GetComponent<UnityEngine.UI.Text>();
        Console.WriteLine(new string(' ', depth * 2) + t.name + (components.Length > 0 ? " [" + components + "]" : "")
            + (text != null && !string.IsNullOrEmpty(text.text) ? " \"" + text.text + "\"" : ""));
        foreach (Transform child in t)
        {
            Print(child, depth + 1);
        }
    }
}
