// The start: plays the Unity player's part for the game's scripts (see README). It fills the scene
// table, boots 400_CourseList, runs frames and reads commands, one a line, from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
    // Each scene: the objects Unity's scene file would hold, with the scripts that run on their own.
    public static readonly Dictionary<string, Action> SceneTable = new Dictionary<string, Action>
    {
        { "400_CourseList", () => { SortLabels(); GameObject.Find("/UI Root CourseList/Window/Footer/Execute/Label").GetComponent<UILabel>(); Add<CourseList>("UI Root CourseList"); } },
        { "110_ScenerySelect", () => { SceneryCards(); Add<ScenerySelectMain>("UI Root ScenerySelect"); } },
        { "120_ScenerySelectTest", () => { SceneryCards(); Add<ScenerySelectTestMain>("UI Root ScenerySelect"); } },
        { "130_Welcome", () => Add<Welcome>("UI Root Welcome") },
        { "131_Tutorial", () => { TutorialPages(); Add<Tutorial>("UI Root Tutorial"); } },
        { "201_TrackEditor", () => { Add<EditMain>("EditMain"); Add<PrintNotice>("UI Root TrackEditor"); Add<Lorvaren.ZoneMap>("UI Root TrackEditor/RootContainer/ZoneMap"); Add<Lorvaren.ZoneInfo>("UI Root TrackEditor/RootContainer/ZoneBalloon"); } },
        { "203_Layout", () => Slider(Add<Layout>("UI Root Layout").BankChanged, "/UI Root Layout/RootContainer/BankWindow/Control - Colored Slider") },
        { "204_Decorate", () => Add<Decorate>("UI Root Decorate") },
        { "206_HomeStraightSelect", () => Slider(Add<HomeSelect>("UI Root HomeStraight Select/HomeSelect").WidthChanged, "/UI Root HomeStraight Select/HomeSelect/WidthWindow/Slider") },
        { "207_HomeStraightCreate", () => Slider(Add<HomeCreate>("UI Root HomeStraight Create").WidthChanged, "/UI Root HomeStraight Create/RootContainer/WidthWindow/Control - Colored Slider") },
        { "208_Photo", () => Add<Photo>("UI Root Photo") },
        { "231_MessageBox", () => Add<MessageBox>("UI Root MessageBox") },
        { "220_MapGuide", () => GameObject.Find("/UI Root MapGuide").GetComponent<UIRoot>() },
        { "300_Options", () => { GameObject.Find("/UI Root Options/Popup/Item/Label").GetComponent<UILocalize>(); Add<Options>("UI Root Options"); } },
        { "301_License", () => Add<License>("UI Root License") },
    };

    // A script on its object; a scene's "UI Root …" object also carries NGUI's UIRoot, as in the scene file.
    static T Add<T>(string path) where T : Component
    {
        GameObject go = GameObject.Find(path);
        // Only a root whose name starts with "UI Root" gets the UIRoot lookup; roots such as
        // EditMain skip it.
        if (go.transform.root.name.StartsWith("UI Root")) go.transform.root.GetComponent<UIRoot>();
        return go.GetComponent<T>();
    }

    // A slider the scene wires to its handler.
    static void Slider(EventDelegate.Callback changed, string path)
    {
        // Appends the scene's handler to the bar's onChange list, so the handler runs when that
        // bar reports a change, for example after the slide command sets its value.
        EventDelegate.Add(GameObject.Find(path).GetComponent<UIProgressBar>().onChange, changed);
    }

    // The texts the sort popup's items hold in the scene.
    static void SortLabels()
    {
        string[] keys = { "SORT_NEWEST", "SORT_OLDEST", "SORT_LONGEST", "SORT_SHORTEST" };
        // Items are numbered from 1, so i = 0 puts SORT_NEWEST on Item1 and i = 3 puts
        // SORT_SHORTEST on Item4.
        for (int i = 0; i < keys.Length; i++)
            GameObject.Find("/UI Root CourseList/Window/SortPopup/List/Item" + (i + 1) + "/Label").GetComponent<UILabel>().text = Localization.Get(keys[i]);
    }

    // The six scenery cards, their navigation toggles, names and descriptions.
    static void SceneryCards()
    {
        // Cards Scenery1 to Scenery6 pair with the toggles Navi1 to Navi6 and the name and popup
        // entries of the same number.
        for (int i = 1; i <= 6; i++)
        {
            GameObject card = GameObject.Find("/UI Root ScenerySelect/Scroll View/Grid/Scenery" + i);
            card.AddComponent<UIPlayTween>();
            SceneImageFade fade = card.GetComponent<SceneImageFade>();
            // fade.tween gets its own UIPlayTween, separate from the one added on the line before.
            fade.tween = card.AddComponent<UIPlayTween>();
            fade.uiTex1 = GameObject.Find("/UI Root ScenerySelect/Scroll View/Grid/Scenery" + i + "/Texture1").GetComponent<UITexture>();
            fade.uiTex2 = GameObject.Find("/UI Root ScenerySelect/Scroll View/Grid/Scenery" + i + "/Texture2").GetComponent<UITexture>();
            fade.uiLogo = GameObject.Find("/UI Root ScenerySelect/Scroll View/Grid/Scenery" + i + "/Logo").GetComponent<UITexture>();
            GameObject.Find("/UI Root ScenerySelect/Grid/Navi" + i).GetComponent<UIToggle>();
            GameObject.Find("/UI Root ScenerySelect/SceneryName/Scenery" + i);
            GameObject.Find("/UI Root ScenerySelect/Popup/Text/Scroll View/Scenery" + i);
        }
    }

    /// <summary>
    /// Looks up the four tutorial pages: toggle Page i and its body Tutorial i, for i from 1 to 4.
    /// </summary>
    static void TutorialPages()
    {
        for (int i = 1; i <= 4; i++)
        {
            GameObject.Find("/UI Root Tutorial/Container/Body/Grid/Page" + i).GetComponent<UIToggle>();
            GameObject.Find("/UI Root Tutorial/Container/Body/Tutorial" + i);
        }
    }

    // Makes the scene table, the persistent plug-in object, and loads the boot scene.
    public static void Boot(string dataFolder)
    {
        // The folder must exist first, because the server keeps its files in its "server"
        // subfolder and persistentDataPath points at it.
        Directory.CreateDirectory(dataFolder);
        // A second Boot reuses the running server. Port 0 makes Start pick a free loopback port.
        if (GameServer.Current == null) GameServer.Start(0, Path.Combine(dataFolder, "server"));
        // MapHost reads GameServer.Current, so it has to follow the start above.
        GameServer.MapHost();
        Application.persistentDataPath = Path.GetFullPath(dataFolder);
        Player.Reset();
        // Player gets a copy, so the BG scenes added below never enter SceneTable and a repeated
        // Boot starts from the same set.
        Player.Scenes = new Dictionary<string, Action>(SceneTable);
        for (int n = 1; n <= 6; n++)
        {
            int i = n;
            // Keys run from "211_BG1" to "216_BG6" (n = 3 gives "213_BG3"), and each of these
            // scenes finds only /BG/Panel.
            Player.Scenes["21" + i + "_BG" + i] = () => GameObject.Find("/BG/Panel");
        }
        // CompanionFunc sends its results to the object named "Companion Plugin", which is this
        // one.
        GameObject plugin = GameObject.Find("/Companion Plugin");
        plugin.tag = "CompanionPlugin";
        plugin.GetComponent<CompanionPlugin>();
        Player.LoadScene("400_CourseList");
        // One frame after the load lets the boot scene's scripts run before the first command is
        // read.
        Player.Frame();
    }

    /// <summary>
    /// Position of fingers 0 and 1, written by press and drag.
    /// </summary>
    static readonly Vector2[] s_touch = new Vector2[2];
    /// <summary>
    /// Whether each finger is down; Touch copies the fingers that are down into Input.
    /// </summary>
    static readonly bool[] s_down = new bool[2];
    /// <summary>
    /// Receives OnPress and OnDrag for both fingers. Only a press on finger 0 sets it, and only a
    /// release of finger 0 clears it.
    /// </summary>
    static GameObject s_target;

    // Runs one command; returns false on quit.
    public static bool Command(string line, TextWriter output)
    {
        // Runs of spaces are ignored. Object paths that contain spaces are rebuilt from the
        // remaining words with Skip and Join.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing and keeps the program running.
        if (w.Length == 0) return true;
        switch (w[0])
        {
            case "quit": return false;
            // Stops early once a script asks to quit. A missing or bad count throws, and Main logs
            // it.
            case "frames": for (int i = int.Parse(w[1]); i > 0 && !Player.QuitRequested; i--) Player.Frame(); break;
            case "back": Input.SetBackKey(); Player.Frame(); break;
            // Finger 0's touch is made current again, with its own down state, before the method
            // is called, as NGUI does during a click.
            case "click": Touch(0, s_down[0]); Click(w[1], w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null); Player.Frame(); break;
            case "tap": UIEventListener.Click(GameObject.Find(string.Join(" ", w.Skip(1)))); Player.Frame(); break;
            case "press":
            case "press2":
                // Commands without the "2" suffix drive finger 0; the "2" forms drive finger 1.
                int f = w[0] == "press" ? 0 : 1;
                s_touch[f] = new Vector2(float.Parse(w[1]), float.Parse(w[2]));
                // With no path given, the target is NGUI's fallThrough object.
                if (f == 0) s_target = w.Length > 3 ? GameObject.Find(string.Join(" ", w.Skip(3))) : UICamera.fallThrough;
                Touch(f, true);
                if (s_target != null) s_target.SendMessage("OnPress", true);
                Player.Frame();
                break;
            case "drag":
            case "drag2":
                f = w[0] == "drag" ? 0 : 1;
                Vector2 to = new Vector2(float.Parse(w[1]), float.Parse(w[2]));
                // The delta is measured from this finger's last position; going from (100, 200) to
                // (130, 180) sends (30, -20).
                Vector2 delta = to - s_touch[f];
                s_touch[f] = to;
                Touch(f, true);
                if (s_target != null) s_target.SendMessage("OnDrag", delta);
                Player.Frame();
                break;
            case "release":
            case "release2":
                f = w[0] == "release" ? 0 : 1;
                // The finger stays down while OnPress false is sent and goes up only afterwards,
                // matching the order NGUI uses.
                Touch(f, true);
                if (s_target != null) s_target.SendMessage("OnPress", false);
                Touch(f, false);
                if (f == 0) s_target = null;
                Player.Frame();
                break;
            case "slide": GameObject.Find(string.Join(" ", w.Skip(2))).GetComponent<UIProgressBar>().value = float.Parse(w[1]); Player.Frame(); break;
            // Sets no frame and sends nothing, since the path is only read when a picker opens.
            case "pick": jp.co.lorvaren.companionplugin.CompanionFunc.PickPath = string.Join(" ", w.Skip(1)); break;
            // "account" with no name sets null, so the next sign-in fails.
            case "account": jp.co.lorvaren.companionplugin.CompanionFunc.UserName = w.Length > 1 ? w[1] : null; break;
            case "wait": System.Threading.Thread.Sleep(int.Parse(w[1])); Player.Frame(); break;
            case "show": Show(output); break;
            case "ls":
                // Lists only the files at the top of the data folder, sorted by name, each with
                // its size in bytes.
                foreach (string file in Directory.GetFiles(Application.persistentDataPath).OrderBy(n => n))
                    output.WriteLine(Path.GetFileName(file) + " " + new FileInfo(file).Length);
                break;
            default: output.WriteLine("unknown command: " + w[0]); break;
        }
        // Returns false once a handler has asked to quit, so Main stops reading.
        return !Player.QuitRequested;
    }

    // Finger f's touch, made current as NGUI does while it sends the event; Input holds the fingers that are down.
    static void Touch(int f, bool down)
    {
        s_down[f] = down;
        UICamera.SetTouch(f, s_touch[f], down, s_target);
        // Only fingers that are down appear in Input, each with fingerId equal to its index; with
        // only finger 1 down, Input holds one touch whose fingerId is 1.
        Input.SetTouches(Enumerable.Range(0, 2).Where(i => s_down[i]).Select(i => new Touch { fingerId = i, position = s_touch[i] }).ToArray());
    }

    // `click Script[#n] Method [arg]`: calls a method of the n-th live script of that type, as an
    // NGUI button's notify target does.
    public static void Click(string script, string method, string arg)
    {
        string[] s = script.Split('#');
        // "CourseList#1" picks the second active CourseList, and a name without "#" picks the
        // first. ElementAt throws when there are too few.
        MonoBehaviour target = Scripts(s[0]).ElementAt(s.Length > 1 ? int.Parse(s[1]) : 0);
        // Takes the first method with that name that takes no parameter when arg is null, or
        // exactly one when it is not.
        MethodInfo m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
            .First(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
        object[] args = arg == null ? new object[0] : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
        // A static method is invoked with a null target.
        m.Invoke(m.IsStatic ? null : target, args);
    }

    static object Convert(string arg, Type type)
    {
        // A GameObject argument is a scene path that is looked up, enums are parsed by name, and
        // other types are converted with the invariant culture, so "0.5" always means one half.
        if (type == typeof(GameObject)) return GameObject.Find(arg);
        if (type.IsEnum) return Enum.Parse(type, arg);
        return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static IEnumerable<MonoBehaviour> Scripts(string typeName)
    {
        // Inactive objects and their scripts are skipped, and the order is the one AllObjects
        // returns.
        return Player.AllObjects().Where(o => o.activeInHierarchy)
            .SelectMany(o => o.GetComponents<MonoBehaviour>()).Where(c => c.GetType().Name == typeName);
    }

    static string PathOf(Transform t)
    {
        // Builds a path without a leading slash, for example "UI Root CourseList/Window/Footer".
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    static void Show(TextWriter output)
    {
        output.WriteLine("scene " + Player.CurrentScene);
        // Prints the scene name, then every active root object, then each active label that has
        // text as "path: text".
        foreach (GameObject o in Player.AllObjects().Where(o => o.activeInHierarchy && o.transform.parent == null))
            output.WriteLine("root " + o.name);
        foreach (UILabel l in Player.AllObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<UILabel>()))
            if (!string.IsNullOrEmpty(l.text)) output.WriteLine(PathOf(l.transform) + ": " + l.text);
    }

    public static int Main(string[] args)
    {
        // With no argument, the data folder is "data" under the working directory.
        Boot(args.Length > 0 ? args[0] : "data");
        string line;
        // Ends on end of input or on a quit request.
        while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                if (!Command(line, Console.Out)) break;
            }
            catch (Exception e)
            {
                // As the player does, an exception in a handler is logged and the program goes on.
                Console.Error.WriteLine((e as TargetInvocationException)?.InnerException ?? e);
            }
        }
        // Printed on every way out of the loop, so a script driving the program can tell it
        // finished.
        Console.WriteLine("quit");
        return 0;
    }
}
