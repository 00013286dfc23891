// The host example (a stand-in for Unity's editor, scenes and player input, not part of the game): the frame loop and typed input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HostOptions
{
    public string prefs;
    public bool onboarding;
    public bool dropdown;
    public int seed;
}

/// <summary>
/// The host: builds the assets and scenes, loads scene 0, runs fixed frames and turns typed lines
/// into input. Tests drive it with the same lines.
/// </summary>
public static class Host
{
    public static HostOptions options = new HostOptions();
    private static Vector2 _cursor;

    /// <summary>Resets the engine, makes the assets and prefabs, registers the scenes, loads scene 0 and runs its first frame.</summary>
    public static void Start(HostOptions host_options)
    {
        options = host_options ?? new HostOptions();
        EngineLoop.Reset();
        UnityEngine.Random.InitState(options.seed);
        PlayerPrefs.filePath = options.prefs;
        _cursor = new Vector2(Screen.width / 2f, Screen.height / 2f);
        HostAssets.Build();
        HostLevels.Build();
        HostScenes.Register();
        SceneManager.LoadScene(0);
        Frames(1);
    }

    /// <summary>Runs every line until the run is over; the end of input quits the application.</summary>
    public static void RunAll(TextReader reader)
    {
        for (string line; (line = reader.ReadLine()) != null;)
            if (!Run(line)) return;
        Application.Quit();
    }

    /// <summary>Runs one command line; false once the run is over (quit, or the game quit).</summary>
    public static bool Run(string line)
    {
        string text = line.Split('#')[0].Trim();
        if (text.Length == 0) return !EngineLoop.quitRequested;
        Console.WriteLine("> " + text);
        string[] words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = words.Length > 2 ? string.Join(' ', words.Skip(2)) : "";
        try
        {
            switch (words[0])
            {
                case "wait": Frames(Mathf.RoundToInt(Number(words[1]) / EngineLoop.FixedStep)); break;
                case "click": Click(Number(words[1]), Number(words[2])); break;
                case "press": Use<Button>(words[1], button => button.onClick.Invoke()); break;
                case "toggle": Use<Toggle>(words[1], toggle => toggle.isOn = rest == "on"); break;
                case "choose": Use<TMP_Dropdown>(words[1], dropdown => dropdown.value = int.Parse(rest)); break;
                case "type": Use<TMP_InputField>(words[1], field => field.text = rest); break;
                case "key": PressKeys(words[1].Split('+').Select(ParseKey).ToArray(), 1); break;
                case "hold": PressKeys(new[] { ParseKey(words[1]) }, Mathf.Max(1, Mathf.RoundToInt(Number(words[2]) / EngineLoop.FixedStep))); break;
                case "drag": Drag(new Vector2(Number(words[1]), Number(words[2]))); break;
                case "scroll": Action("Scroll", InputActionPhase.Performed, Number(words[1])); Frames(1); break;
                case "screen": HostScreen.Print(); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine($"unknown command '{words[0]}'"); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException or FormatException)
        {
            Console.WriteLine($"bad command '{text}': {e.Message}");
        }
        catch (Exception e)
        {
            Console.WriteLine($"error: {e}");
        }
        return !EngineLoop.quitRequested;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !EngineLoop.quitRequested; i++) EngineLoop.Step();
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    private static Key ParseKey(string name) => name.ToLowerInvariant() switch
    {
        "ctrl" => UnityEngine.InputSystem.Key.LeftCtrl,
        "shift" => UnityEngine.InputSystem.Key.LeftShift,
        _ => Enum.Parse<Key>(name, true)
    };

    /// <summary>Presses the keys together, holds them for the given frames, releases them.</summary>
    private static void PressKeys(Key[] keys, int frames)
    {
        foreach (Key key in keys) Keyboard.current.SetKey(key, true);
        Frames(frames);
        foreach (Key key in keys) Keyboard.current.SetKey(key, false);
        Frames(1);
    }

    private static void Action(string name, InputActionPhase phase, object value)
    {
        PlayerInput input = UnityEngine.Object.FindObjectOfType<PlayerInput>();
        if (input) input.Trigger(name, phase, value);
        else Console.WriteLine("(no player input in this scene)");
    }

    private static void MoveCursor(Vector2 position)
    {
        _cursor = position;
        Action("CursorPosition", InputActionPhase.Performed, position);
    }

    /// <summary>Cursor to the screen point of world (x, 0, z) once the view has stopped moving, press, release the next frame.</summary>
    private static void Click(float x, float z)
    {
        Camera camera = Singleton<CameraManager>.Instance ? Singleton<CameraManager>.Instance.mainCamera : Camera.main;
        if (camera)
        {
            // As a player would, aims only when the view is still (it eases to a selected piece and back).
            Vector3 centre;
            do
            {
                centre = camera.transform.position;
                Frames(1);
            } while ((camera.transform.position - centre).sqrMagnitude > 1e-6f);
            MoveCursor(camera.WorldToScreenPoint(new Vector3(x, 0, z)));
        }
        Action("Click", InputActionPhase.Performed, 1f);
        Frames(1);
        Action("Click", InputActionPhase.Canceled, 0f);
        Frames(1);
    }

    /// <summary>Press, move the cursor by (dx, dy) pixels over ten frames, release.</summary>
    private static void Drag(Vector2 delta)
    {
        Action("Click", InputActionPhase.Performed, 1f);
        Frames(1);
        for (int i = 0; i < 10; i++)
        {
            MoveCursor(_cursor + delta / 10);
            Action("Drag", InputActionPhase.Performed, delta / 10);
            Frames(1);
        }
        Action("Drag", InputActionPhase.Performed, Vector2.zero);
        Action("Click", InputActionPhase.Canceled, 0f);
        Frames(2);
    }

    /// <summary>Uses the UI element at the path if a player could: active, interactable, not under a blocking group.</summary>
    private static void Use<T>(string path, Action<T> use) where T : Selectable
    {
        T[] found = HostUI.Find(path).Select(go => go.GetComponent<T>()).Where(c => c).ToArray();
        T target = found.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? found.FirstOrDefault();
        string why = target == null ? $"no {typeof(T).Name} at '{path}'"
            : found.Count(c => c.gameObject.activeInHierarchy) > 1 ? $"'{path}' is ambiguous: " + string.Join(", ", found.Select(c => HostUI.PathOf(c.transform)))
            : !target.gameObject.activeInHierarchy ? $"{HostUI.PathOf(target.transform)} is not shown"
            : !target.interactable ? $"{HostUI.PathOf(target.transform)} is not interactable"
            : target.GetComponentsInParent<CanvasGroup>().FirstOrDefault(g => !g.blocksRaycasts || !g.interactable) is CanvasGroup group
                ? $"{HostUI.PathOf(target.transform)} is blocked by {HostUI.PathOf(group.transform)}" : null;
        if (why != null)
        {
            Console.WriteLine("cannot: " + why);
            return;
        }
        use(target);
        Frames(1);
    }
}
