// The start: does Unity's part and no more. Sets the engine's paths and platform, creates the object that
// carries CodeUpdate and runs the player loop until stopped. A line on stdin "Type.method [args]" calls that
// public static method (or the method on Type.getInstance()) between frames, to drive the game after the start;
// "click PATH" clicks the UI object at that path as NGUI does.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

class Program
{
    static void Main(string[] args)
    {
        string root = args.Length > 0 ? args[0] : ".";
        Application.streamingAssetsPath = Path.GetFullPath(Path.Combine(root, "res"));
        Application.persistentDataPath = Path.GetFullPath(Path.Combine(root, "run", "persistent"));
        Directory.CreateDirectory(Application.persistentDataPath);
        Application.platform = Enum.Parse<RuntimePlatform>(Environment.GetEnvironmentVariable("HOST_PLATFORM") ?? "LinuxPlayer");
        new GameObject("Main").AddComponent<CodeUpdate>();

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Enqueue(l); }) { IsBackground = true }.Start();
        while (true)
        {
            EngineLoop.RunFrame();
            string line;
            while (lines.TryDequeue(out line))
            {
                try { call(line.Trim()); } catch (Exception e) { Console.WriteLine("call failed: " + (e.InnerException ?? e).Message); }
            }
            Thread.Sleep(16);
        }
    }

    static void call(string line)
    {
        if (line == "") return;
        if (line.StartsWith("click ")) { click(line.Substring(6)); return; }
        string[] parts = line.Split(' ');
        int dot = parts[0].LastIndexOf('.');
        Type type = typeof(CodeUpdate).Assembly.GetType(parts[0].Substring(0, dot));
        string name = parts[0].Substring(dot + 1);
        object target = null;
        MethodInfo m = type.GetMethod(name, BindingFlags.Public | BindingFlags.Static);
        if (m == null)
        {
            target = type.GetMethod("getInstance").Invoke(null, null);
            m = type.GetMethod(name);
        }
        ParameterInfo[] ps = m.GetParameters();
        object[] values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            values[i] = i + 1 < parts.Length ? Convert.ChangeType(parts[i + 1], ps[i].ParameterType) : ps[i].DefaultValue;
        Console.WriteLine(line + " -> " + m.Invoke(target, values));
    }

    // As NGUI clicks an object: pressed, released, then clicked, on its UIEventListener.
    static void click(string path)
    {
        GameObject go = GameObject.Find(path);
        UIEventListener l = go == null ? null : go.GetComponent<UIEventListener>();
        if (go == null) Console.WriteLine("click: no object " + path);
        else if (l == null || (l.onPress == null && l.onClick == null)) Console.WriteLine("click: no listener on " + path);
        else
        {
            if (l.onPress != null) { l.onPress(go, true); l.onPress(go, false); }
            if (l.onClick != null) l.onClick(go);
            Console.WriteLine("clicked " + path + (l.onPress != null ? " (pressed, released)" : "") + (l.onClick != null ? " (onClick)" : ""));
        }
    }
}
