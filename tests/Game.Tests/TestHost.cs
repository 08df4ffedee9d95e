/*
 * Boots the game inside the test process once and lets tests advance it tick by tick. Boot takes
 * the root folder from this source file's path and makes sure a server answers on port 8090. It
 * points the engine at res and a temp persistent folder, records window-show messages, and starts
 * CodeUpdate on a Main object. It then ticks until the start window is requested. Run passes a
 * condition to EngineLoop.RunUntil, which every test uses to wait for work that completes over
 * later ticks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test class joins this collection, so none of them run in parallel against the shared
/// engine state.
/// </summary>
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

/// <summary>
/// Starts the program once per test run as the host does (res/ as StreamingAssets, a temp persistent folder),
/// with the servers stand-in, up to the end of the first config stage.
/// </summary>
public static class TestHost
{
    public static string Root;
    public static bool startWindowAsked, startWindowShown;
    public static List<WinParam> wins = new List<WinParam>();
    public static List<string> soundsAtStart;
    /// <summary>What the servers stand-in printed (when this run started it).</summary>
    public static List<string> serverLines = new List<string>();
    static bool booted;

    public static void Boot()
    {
        // The flag is set before the work, so even a boot that fails part way is not run again.
        if (booted) return;
        booted = true;
        // CallerFilePath gives this file's compile-time path. Two levels up from its folder is the
        // repository root, which holds res.
        Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here()), "../.."));
        startServers();
        EngineLoop.Reset();
        Application.streamingAssetsPath = Path.Combine(Root, "res");
        Application.persistentDataPath = Directory.CreateTempSubdirectory("game").FullName;
        Application.platform = RuntimePlatform.LinuxPlayer;
        // Added before CodeUpdate starts, so the very first window messages are captured.
        MsgUtil.addEventListener("WIN_SHOW_HIDE", p => { wins.Add((WinParam)p); startWindowAsked |= ((WinParam)p).type == "StartWindow"; });
        new GameObject("Main").AddComponent<CodeUpdate>();
        // Allows up to 20 s for the first config stage to reach the start window.
        Assert.True(Run(() => startWindowAsked, 20));
        startWindowShown = GameObject.Find("UI Root/StartWindow") != null;
        // Copied into a new list, so later sound changes do not alter the start-up snapshot.
        soundsAtStart = new List<string>(AudioManager.playing);
    }

    static string here([System.Runtime.CompilerServices.CallerFilePath] string path = "") => path;

    static void startServers()
    {
        // If something already answers on port 8090, it is used and no process is started.
        try { new TcpClient("127.0.0.1", 8090).Close(); return; } catch (SocketException) { }
        // Runs Servers.dll from the test output folder with the working directory at the root, so
        // the relative res/serverConfig.txt path resolves.
        Process p = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Servers.dll") + "\" res/serverConfig.txt") { WorkingDirectory = Root, RedirectStandardOutput = true });
        // Output lines arrive on another thread, hence the lock.
        p.OutputDataReceived += (s, e) => { lock (serverLines) serverLines.Add(e.Data); };
        p.BeginOutputReadLine();
        // The child process is killed when the test process exits.
        AppDomain.CurrentDomain.ProcessExit += (s, e) => p.Kill();
        // Tries up to 100 times, 100 ms apart, about 10 s in all. If nothing ever answers, Boot
        // carries on anyway.
        for (int i = 0; i < 100; i++)
        {
            try { new TcpClient("127.0.0.1", 8090).Close(); return; } catch (SocketException) { System.Threading.Thread.Sleep(100); }
        }
    }

    /// <summary>
    /// seconds caps the wait. Tests treat the result as whether cond came true in time.
    /// </summary>
    public static bool Run(Func<bool> cond, float seconds = 5)
    {
        return EngineLoop.RunUntil(cond, seconds);
    }
}
