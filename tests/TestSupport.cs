using System;
using System.IO;
using System.Linq;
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
