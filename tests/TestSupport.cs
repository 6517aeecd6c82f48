using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Lorvaren;
using UnityEngine;
using Xunit;

// The game keeps its state in statics (StaticObj, the engine stand-in): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the start program on a new temporary data folder and drives it with the host's commands.
public class Game : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "course-test-" + Guid.NewGuid().ToString("N"));
    public readonly StringWriter Output = new StringWriter();

    public Game(Action<string> beforeBoot = null)
    {
        Directory.CreateDirectory(Data);
        if (beforeBoot != null) beforeBoot(Data);
        Host.Boot(Data);
    }

    public Game Run(params string[] commands)
    {
        foreach (string c in commands) Host.Command(c, Output);
        return this;
    }

    // A new course on scenery 1, the first home straight at the offered width, the map guide closed.
    public Game Layout()
    {
        return Run("click CourseList NewCourse", "frames 3", "click ScenerySelectMain SelectScenery1", "frames 5",
            "click HomeSelect Selected 0", "click HomeSelect WidthOK", "frames 3", "tap /UI Root MapGuide/Container/Footer/Button", "frames 2");
    }

    public T Script<T>(int index = 0) where T : MonoBehaviour
    {
        return (T)Host.Scripts(typeof(T).Name).ElementAt(index);
    }

    public string Show()
    {
        var w = new StringWriter();
        Host.Command("show", w);
        return w.ToString();
    }

    public void Dispose()
    {
        Player.Reset();
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }
}

// The track editor, driven as a user does: touches on EditMain (UICamera.fallThrough) and the add pin.
public static class Editing
{
    public static Vector2 Dev(double x, double y)
    {
        var v = new MapVector2();
        v.SetMapPos(x, y);
        return new Vector2((float)v.DeviceX, (float)v.DeviceY);
    }

    public static string P(Vector2 v) { return v.x.ToString(CultureInfo.InvariantCulture) + " " + v.y.ToString(CultureInfo.InvariantCulture); }

    public static Vector2 At(SpriteBase s) { return new Vector2((float)s.GetDeviceX(), (float)s.GetDeviceY()); }

    public static Vector2 Pin() { return At(GameObject.Find("UI Root TrackEditor/RootContainer/Add").GetComponent<AddSprite>()); }

    // One finger from a to b in four moves, then lifted (the first drag event marks where it starts).
    public static void Drag(Game game, Vector2 a, Vector2 b)
    {
        game.Run("press " + P(a), "drag " + P(a));
        for (int i = 1; i <= 4; i++) game.Run("drag " + P(Vector2.Lerp(a, b, i / 4f)));
        game.Run("release", "frames 2");
    }

    // Drags the add pin to the map point (x, y).
    public static void Add(Game game, double x, double y) { Drag(game, Pin(), Dev(x, y)); }

    // Two curves, a straight and a curve round the home straight; `close` drags the pin onto the start.
    public static void Course(Game game, bool close)
    {
        Add(game, 350, -1350);
        Add(game, 200, -1200);
        game.Run("click Layout ButtonLayoutLineTool");
        Add(game, -200, -1200);
        Add(game, -350, -1350);
        if (close) Add(game, -200, -1500);
    }
}
