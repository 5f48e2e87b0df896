// The host's part: loads "Level", runs the frame loop and takes typed commands as a player's input,
// printing what the screen would show after each one.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Drives a text session with the game: Main starts the Level scene, then carries out each typed
/// line with Do and prints what Show reads back from the live objects. Each command acts as a
/// player's input would: keys go into Host.Keys, the mouse into Input.mousePosition, and pointer
/// and mouse messages go straight to a block or a menu icon. Time moves only through Host.Frame,
/// two frames per command plus any that "wait" asks for, so the scripts have reacted to one command
/// before its screen is printed.
/// </summary>
public static class Program {
    public static void Main() {
        Start();
        Console.WriteLine(Show());
        // The loop ends at the end of input, or once a script has called Application.Quit and so
        // set Host.Quit; the quit is noticed only after that command's screen is printed.
        for (string line; !Host.Quit && (line = Console.ReadLine()) != null;) {
            string answer = Do(line);
            if (answer != null) {
                Console.WriteLine(answer);
            }
            Console.WriteLine(Show());
        }
    }

    /// Registers the scenes, loads "Level" and runs until its scripts have started.
    public static void Start() {
        // With the invariant culture, the floats Do parses and the numbers Show prints use a dot,
        // whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host.Reset();
        Scenes.Register();
        Screen.width = 800;
        Screen.height = 600;
        // The mouse starts at the centre of the 800 by 600 screen.
        Input.mousePosition = new Vector3(400, 300, 0);
        // LoadScene only records the name. The first frame builds Level at its end, and the second
        // runs Start and then Update on the new scripts.
        SceneManager.LoadScene("Level");
        Host.Frame();
        Host.Frame();
    }

    /// Carries out one typed command, then runs two frames, so that a scene loaded in the first
    /// has started in the second. Returns a line when the command can't be carried out.
    public static string Do(string line) {
        // Words split on any run of spaces. Every word after the first becomes a number, or NaN
        // when it does not parse, so "mouse 10 x" fails the guard below and gets the default
        // answer.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, out float n) ? n : float.NaN).ToArray();
        // Null outside Level, as in GameWon or GameLost, which turns rocket, enter, exit and click
        // into the default answer.
        GameManager manager = Object.FindObjectOfType<GameManager>();
        string answer = null;
        // An empty line gives null here and so the default answer.
        switch (words.FirstOrDefault()) {
            case "key":
                Host.Keys.Add(KeyCode.Space);
                break;
            case "esc":
                Host.Keys.Add(KeyCode.Escape);
                break;
            case "mouse" when numbers.Length == 2 && !numbers.Any(float.IsNaN):
                Input.mousePosition = new Vector3(numbers[0], numbers[1], 0);
                break;
            // "wait 1" runs Math.Round(1 / 0.02) = 50 frames, on top of the two that every command
            // runs.
            case "wait" when numbers.Length == 1 && numbers[0] >= 0:
                Host.Run(numbers[0]);
                break;
            case "rocket" when manager != null:
                manager.AddRocketMaterial();
                break;
            // The when clause guards all three words; the second word is either a block's x or an
            // icon's name.
            case "enter" or "exit" or "click" when manager != null && words.Length == 2:
                answer = Point(manager, words[0], words[1]);
                break;
            default:
                answer = "can't do \"" + line + "\" here";
                break;
        }
        Host.Frame();
        // The key is held for the first frame only, so a script reading Input in Update sees it
        // once and no longer sees it in the second frame.
        Host.Keys.Clear();
        Host.Frame();
        return answer;
    }

    /// The mouse on a block at x = target, or on the build menu's icon of that name.
    static string Point(GameManager manager, string action, string target) {
        // A number picks the first block, in GetAllBlocks order, whose x lies within 0.5 of it, so
        // "click 2" hits a block at x 2 but also one at 2.4. That block then gets OnMouseEnter,
        // OnMouseExit or OnMouseDown through SendMessage.
        if (float.TryParse(target, out float x)) {
            BlockManager block = manager.GetAllBlocks().FirstOrDefault(b => Mathf.Abs(b.transform.position.x - x) < 0.5f);
            if (block == null) {
                return "no block at x = " + target;
            }
            block.gameObject.SendMessage(action == "enter" ? "OnMouseEnter" : action == "exit" ? "OnMouseExit" : "OnMouseDown");
            return null;
        }
        // Any other word is an icon's name, searched depth first under the build menu. A hidden
        // menu or icon, or a child without BuildUI such as Costs, gives the answer below.
        Transform icon = Utils.FindRecursive(manager.GetBuildMenu().transform, target);
        BuildUI ui = icon != null && icon.gameObject.activeInHierarchy ? icon.GetComponent<BuildUI>() : null;
        if (ui == null) {
            return "no icon " + target + " shown";
        }
        if (action == "enter") {
            ui.OnPointerEnter(new PointerEventData());
        } else if (action == "exit") {
            ui.OnPointerExit(new PointerEventData());
        } else {
            ui.OnPointerClick(new PointerEventData());
        }
        return null;
    }

    /// What the screen shows, in a few plain lines.
    public static string Show() {
        // The first line holds the scene name, followed by the game state when a GameManager
        // exists.
        var screen = new StringBuilder("scene " + Host.Scene);
        GameManager m = Object.FindObjectOfType<GameManager>();
        if (m == null) {
            return screen.ToString();
        }
        screen.Append(", " + m.gameState);
        if (m.resourceMenu.activeInHierarchy) {
            screen.Append($"\nsteel {m.steelText.text}, oil {m.oilText.text}, gas {m.gasText.text}; rocket steel {m.rocketSteelText.text}, "
                + $"oil {m.rocketOilText.text}, gas {m.rocketGasText.text}: {m.rocketBuildText.text} ({Name(m.rocketBuildText.color)})");
        }
        // Blocks are listed left to right. A tower's line names its class and counts its modules
        // as guns.
        foreach (BlockManager b in m.GetAllBlocks().OrderBy(b => b.transform.position.x)) {
            screen.Append($"\nblock {b.transform.position.x}: {(b.IsBuildable() ? "buildable" : "unbuildable")}, {b.GetComponent<Renderer>().material.name}");
            if (b.GetTower() != null) {
                screen.Append($", {b.GetTower().GetType().Name} with {b.GetModules().Count} guns");
            }
            if (b.healthBar.gameObject.activeInHierarchy) {
                screen.Append($", health {b.healthBar.value}/{b.healthBar.maxValue}");
            }
        }
        foreach (Enemy enemy in Object.FindObjectsOfType<Enemy>()) {
            screen.Append($"\nenemy at x {enemy.transform.position.x:0.00}, health {enemy.health}");
        }
        Transform menu = m.GetBuildMenu().transform;
        if (menu.gameObject.activeInHierarchy) {
            // Only direct children that are shown and carry BuildUI count as icons, which keeps
            // Costs out of the list.
            var icons = Enumerable.Range(0, menu.childCount).Select(menu.GetChild).Where(i => i.gameObject.activeInHierarchy && i.GetComponent<BuildUI>() != null);
            screen.Append("\nbuild menu: " + string.Join(", ", icons.Select(i => i.name)));
            TMPro.TextMeshProUGUI steel = Utils.FindRecursive(menu, "SteelCosts").GetComponent<TMPro.TextMeshProUGUI>();
            TMPro.TextMeshProUGUI oil = Utils.FindRecursive(menu, "OilCosts").GetComponent<TMPro.TextMeshProUGUI>();
            // Costs are printed only while SteelCosts is shown, and OilCosts is printed with them.
            if (steel.gameObject.activeInHierarchy) {
                screen.Append($"; costs: steel {steel.text} ({Name(steel.color)}), oil {oil.text} ({Name(oil.color)})");
            }
        }
        if (GameObject.Find("Rocket").GetComponent<PlayableDirector>().state == PlayState.Playing) {
            screen.Append("\nthe rocket flies away");
        }
        Camera camera = Object.FindObjectOfType<Camera>();
        screen.Append($"\ncamera x {camera.transform.position.x:0.00}, z {camera.transform.position.z:0.00}, field of view {camera.fieldOfView:0.0}");
        return screen.ToString();
    }

    /// <summary>
    /// Colours compare by exact components, so any colour other than pure white or red is named
    /// grey, not just grey itself.
    /// </summary>
    static string Name(Color color) => color.Equals(Color.white) ? "white" : color.Equals(Color.red) ? "red" : "grey";
}
