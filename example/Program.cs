// The host's part, done by Unity's scenes and buttons in the game: builds the two scenes in code, takes
// typed commands as the player's input and prints what the screen shows after each.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Printed at startup and for any line that matches no command, which then runs no frame.
    /// </summary>
    const string Usage = "commands: wait S | hold Left|Right S | tilt X S | press Jump|Cancel|Mouse0 | click Start|Resume|MainMenu|Exit";

    public static void Main()
    {
        // So float.TryParse and the printed 0.0 formats use a dot in any locale: "0.5" reads as
        // half a second.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // LoadScene only records the name, and Step looks up the builder at the end of its frame,
        // so Register must run before that Step.
        Register();
        SceneManager.LoadScene("StartScreen");
        // The splash object is built at the end of this frame and starts on the next.
        Engine.Step();
        Console.WriteLine(Usage);
        // Ends when input runs out or when Command reports the quit.
        while (Console.ReadLine() is string line && Command(line)) { }
    }

    public static void Register()
    {
        SceneManager.builders["StartScreen"] = () => new GameObject("StartScreen").AddComponent<StartScreen>();
        SceneManager.builders["PaintSpot"] = BuildPaintSpot;
    }

    /// <summary>
    /// The size is the collider box centred on the position; a prefab stays out of Engine.scene
    /// until Instantiate copies it in.
    /// </summary>
    static GameObject Box(string name, float x, float y, float width, float height, bool prefab = false)
    {
        var o = new GameObject(name, prefab) { size = new Vector3(width, height, 0) };
        o.transform.position = new Vector3(x, y, 0);
        return o;
    }

    static Rigidbody Prefab(string name, string tag, float size)
    {
        var o = Box(name, 0, 0, size, size, true);
        o.tag = tag;
        return o.AddComponent<Rigidbody>();
    }

    static Text Label(string name) => new GameObject(name).AddComponent<Text>();
    static GameObject Hidden(string name) => new GameObject(name) { activeSelf = false };

    // The field is 120 wide and 70 high; the player walks its floor.
    static void BuildPaintSpot()
    {
        // Wall inner edges: x -60 and 60, y 40 and -30. Walls have no Rigidbody, so a body meeting
        // one bounces back.
        Box("LeftBorder", -61, 5, 2, 74);
        Box("RightBorder", 61, 5, 2, 74);
        Box("TopBorder", 0, 41, 124, 2);
        Box("BottomBorder", 0, -31, 124, 2);
        // Its box reaches down to y -30.19, into the bottom wall, but neither has a Rigidbody, so
        // Physics never pairs them.
        var player = Box("Player", 0, -26.19f, 6, 8).AddComponent<CharControll>();
        var frame = Box("Frame", 0, 10, 0, 0).AddComponent<CreateBubble>();
        frame.PanelMainMenu = new GameObject("PanelMainMenu");
        frame.PanelPaused = Hidden("PanelPaused");
        frame.PanelGameOver = player.PanelGameOver = Hidden("PanelGameOver");
        frame.PanelLevelUp = Hidden("PanelLevelUp");
        frame.Text_Level = Label("Text_Level");
        frame.Text_HighScore = Label("Text_HighScore");
        frame.Script_CharControll = player;
        player.Script_CreateBubble = frame;
        player.Char_middle = new GameObject("Char_middle");
        player.Char_left = Hidden("Char_left");
        player.Char_right = Hidden("Char_right");
        // Sizes run 4 to 12; the tests read the digit in each name.
        frame.Bubble1 = Prefab("Bubble1", "Bubble", 4);
        frame.Bubble2 = Prefab("Bubble2", "Bubble", 6);
        frame.Bubble3 = Prefab("Bubble3", "Bubble", 8);
        frame.Bubble4 = Prefab("Bubble4", "Bubble", 10);
        frame.Bubble5 = Prefab("Bubble5", "Bubble", 12);
        // Size 0: painted spots get no collider.
        frame.BlueSpot = Prefab("BlueSpot", "Spot", 0);
        frame.GreenSpot = Prefab("GreenSpot", "Spot", 0);
        frame.YellowSpot = Prefab("YellowSpot", "Spot", 0);
        frame.OrangeSpot = Prefab("OrangeSpot", "Spot", 0);
        frame.RedSpot = Prefab("RedSpot", "Spot", 0);
        player.shot = Prefab("Shot", "Shot", 1);
        // Instantiate clones every component but the Transform, so each shot copy carries its own
        // Shot.
        player.shot.gameObject.AddComponent<Shot>();
    }

    public static void Run(float seconds)
    {
        // At 60 frames per second, rounded, 0.25 s gives 15 steps. With Time.timeScale at 0,
        // frames still run but time stands still.
        for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Engine.Step();
    }

    // Runs one command and prints the screen; false once the game has quit.
    public static bool Command(string line)
    {
        // Each list pattern must match the whole array, so an extra word falls to the usage line,
        // which runs no frame.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Null on the splash screen, where the implicit bool in the click case then refuses
        // clicks.
        GameObject frame = GameObject.Find("Frame");
        switch (w)
        {
            case ["wait", var s] when float.TryParse(s, out float t):
                Run(t);
                break;
            case ["hold", "Left" or "Right", var s] when float.TryParse(s, out float t):
                KeyCode key = w[1] == "Left" ? KeyCode.LeftArrow : KeyCode.RightArrow;
                // The key is held for every frame of the run, then released.
                Input.keys.Add(key);
                Run(t);
                Input.keys.Remove(key);
                break;
            case ["tilt", var x, var s] when float.TryParse(x, out float a) && float.TryParse(s, out float t):
                Input.acceleration = new Vector3(a, 0, 0);
                Run(t);
                Input.acceleration = default;
                break;
            case ["press", "Jump" or "Cancel" or "Mouse0"]:
                // Step clears the buttons at the end of the frame, so one frame sees the press.
                Input.buttons.Add(w[1]);
                Engine.Step();
                break;
            case ["click", "Start" or "Resume" or "MainMenu" or "Exit"] when frame:
                // "click Resume" calls the public method ButtonResume.
                typeof(CreateBubble).GetMethod("Button" + w[1]).Invoke(frame.GetComponent<CreateBubble>(), null);
                Engine.Step();
                break;
            default:
                Console.WriteLine(Usage);
                return true;
        }
        Console.WriteLine(Application.quitting ? "Exit: Application.Quit, the program ends." : Screen());
        return !Application.quitting;
    }

    static string Place(GameObject o) => $"{o.name} ({o.transform.position.x:0.0}, {o.transform.position.y:0.0})";

    // The names of the active objects whose names start so: the panels, or the player's sprite.
    public static string Active(string prefix) =>
        string.Join(" ", Engine.scene.Where(o => o.activeSelf && o.name.StartsWith(prefix)).Select(o => o.name));

    public static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    static string Screen()
    {
        // Frame exists only in the game scene.
        if (!GameObject.Find("Frame")) return $"{Time.time:0.00}s splash screen";
        // The is-pattern binds tighter than &&, so this keeps the active objects with one of the
        // three tags.
        var things = Engine.scene.Where(o => o.activeSelf && o.tag is "Bubble" or "Shot" or "Spot").Select(Place);
        return $"{Time.time:0.00}s | Level {Text("Text_Level")} | Highscore {Text("Text_HighScore")} | panels: {Active("Panel")}"
            + $" | {Place(GameObject.Find("Player"))} {Active("Char_")} | {string.Join(", ", things)}";
    }
}
