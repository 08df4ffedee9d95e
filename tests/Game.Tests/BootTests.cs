/*
 * Checks the boot path and several engine-side managers through the test host. BootTests covers
 * the first start: SDK and channel config, containers, the loading screen and its texts, the
 * second config stage, the role create time from the center server, and how a channel id picks the
 * resource directory. CodeUpdateAndToolsTests covers the code update that downloads newer dlls
 * before entering the game, then the delay, log, string cache, billboard, load and frame timer
 * managers. Both classes are in the xUnit collection named engine, so their tests do not run in
 * parallel with each other.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class BootTests
{
    [Fact]
    public void StartLoadsFirstConfigsBehindTheLoadingScreen()
    {
        TestHost.Boot();
        // The SDK config's channelId=1 is expected to give channel test, market 1 and the /cdn1
        // root.
        Assert.Contains("channelId=1", SDKInterface.SdkConfig);
        Assert.Equal("test", ServerConfig.channel);
        Assert.Equal(1, ServerConfig.market);
        Assert.Equal("/cdn1", UrlManager.serverRootPath);
        Assert.NotNull(ContainerUtil.getConainer("UI Root"));
        Assert.Equal(ContainerUtil.getConainer("Main Camera"), Camera.main.gameObject);
        var loading = TestHost.wins.Where(w => w.type == "LoadingScreenWindow").ToList();
        // The last loading-screen show that carries data must be complete, with current equal to
        // total, and the very last show must have action 2, which these tests treat as closing.
        var last = (LoadingScreenData)loading.Last(w => w.data != null).data;
        Assert.Equal(last.total, last.current);
        Assert.Equal(2, loading.Last().action);
        Assert.DoesNotContain(loading, w => w.data is LoadingScreenData d && d.tip == ""); // texts before the language config
        // By the end of boot the start window must be up and the login music denglubgm must have
        // started.
        Assert.True(TestHost.startWindowShown);
        Assert.Contains("denglubgm", TestHost.soundsAtStart);
        // Language text 105030 must already be loaded by the end of boot.
        Assert.Equal("Loading configs...", LanUtil.getValue(105030));
    }

    [Fact]
    public void ChannelPicksTheResourceDirectory()
    {
        TestHost.Boot();
        var go = new GameObject("cu");
        var cu = go.AddComponent<CodeUpdate>();
        // Rows are market, directory and an optional version; two rows share market 7, and the
        // test expects the row with 1.0.0 rather than the one listed first.
        typeof(CodeUpdate).GetField("resPathData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(cu, "7,other,9.9\n7,dir7,1.0.0\n8,dir8");
        string before = UrlManager.serverRootPath;
        // The argument is the channel and then the market, separated by a space: ch and 7.
        cu.ReceiveChannelID("ch 7");
        Assert.Equal("ch", ServerConfig.channel);
        Assert.Equal(7, ServerConfig.market);
        Assert.Equal("/dir7", UrlManager.serverRootPath);
        Object.Destroy(go);
        // Restores the root path and the test 1 channel so later tests see the settings from boot.
        UrlManager.serverRootPath = before;
        cu.ReceiveChannelID("test 1");
    }

    [Fact]
    public void SecondConfigStageRaisesConfigLoadedOnce()
    {
        TestHost.Boot();
        int raised = 0;
        MsgUtil.MsgCallBack cb = p => raised++;
        MsgUtil.addEventListener("CONFIG_LOADED", cb);
        // The first call raises CONFIG_LOADED only after some frames, which is why the test waits.
        ConfigManager.getInstance().loadOtherConfig();
        Assert.True(TestHost.Run(() => raised == 1));
        // A second call raises the event at once, since raised is 2 with no wait in between.
        ConfigManager.getInstance().loadOtherConfig();
        Assert.Equal(2, raised);
        MsgUtil.removeEventListener("CONFIG_LOADED", cb);
        // The first stage's config is still present after the second stage.
        Assert.IsType<FirstConfigData>(ConfigManager.getInstance().getConfig("first"));
    }

    [Fact]
    public void RoleCreateTimeComesFromTheCenterServer()
    {
        TestHost.Boot();
        // told records SDK calls; it is cleared so that told[0] is the call this test causes.
        SDKInterface.told.Clear();
        ServerConfig.initLocalTest();
        RoleUtil.GetRoleCTime(12345);
        Assert.True(TestHost.Run(() => SDKInterface.told.Count > 0));
        // The server stub answers rolecreatetime with 1500000000 + role_id, so role 12345 gives
        // 1500012345.
        Assert.Equal((1500000000L + 12345).ToString(), SDKInterface.CreateRoleTime);
        Assert.Equal("UpdatePlayerInfo " + SDKInterface.CreateRoleTime, SDKInterface.told[0]);
    }
}

[Collection("engine")]
public class CodeUpdateAndToolsTests
{
    [Fact]
    public void CodeUpdateDownloadsNewerDllsThenEntersTheGame()
    {
        TestHost.Boot();
        // a second start builds its own containers: they are put back afterwards
        var containers = (System.Collections.Generic.Dictionary<string, GameObject>)typeof(ContainerUtil)
            .GetField("containers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        // A copy of the container map, taken before the second start, so the original entries can
        // be put back.
        var saved = new System.Collections.Generic.Dictionary<string, GameObject>(containers);
        Application.platform = RuntimePlatform.Android;
        var main = GameObject.Find("Main");
        main.SetActive(false); // the SDK answers the one "Main"
        var go = new GameObject("Main");
        go.AddComponent<CodeUpdate>();
        var progress = new System.Collections.Generic.List<int>();
        // Only loading-screen data with a total of 100 counts as update progress; its current
        // values are collected.
        MsgUtil.MsgCallBack cb = p => { if (((WinParam)p).data is LoadingScreenData d && d.total == 100) progress.Add(d.current); };
        MsgUtil.addEventListener("WIN_SHOW_HIDE", cb);
        // The second start counts as having entered the game once GameEnter is added to the new
        // Main; the wait allows up to 30 s.
        bool entered = TestHost.Run(() => go.GetComponent<GameEnter>() != null, 30);
        MsgUtil.removeEventListener("WIN_SHOW_HIDE", cb);
        // Clean-up runs before the asserts, so a failing check still leaves the original Main,
        // platform and containers in place.
        Object.Destroy(go);
        main.SetActive(true);
        Application.platform = RuntimePlatform.LinuxPlayer;
        // Destroys the containers the second start built, then writes the saved ones back over
        // their keys.
        Object.Destroy(containers["UI Root"]); Object.Destroy(containers["Thing"]); Object.Destroy(containers["camRoot"]);
        foreach (var kv in saved) containers[kv.Key] = kv.Value;
        Assert.True(entered);
        string dir = UrlManager.ResourcesRootPath();
        // codeVersion.txt holding 2 and work.unity3d on disk show that the newer version was
        // downloaded into the resources root.
        Assert.Equal("2", File.ReadAllText(dir + "/codeVersion.txt"));
        Assert.True(File.Exists(dir + "/work.unity3d"));
        Assert.NotNull(SceneData.protoBuff1);
        Assert.NotNull(SceneData.assembly);
        // Of the progress values that are positive multiples of 25, with duplicates removed, the
        // last four must be 25, 50, 75 and 100 in that order.
        Assert.Equal(new[] { 25, 50, 75, 100 }, progress.Where(v => v % 25 == 0 && v > 0).Distinct().TakeLast(4));
    }

    [Fact]
    public void DelayManagerSpreadsCallsPerQueue()
    {
        TestHost.Boot();
        var objTimes = new System.Collections.Generic.List<float>();
        var effTimes = new System.Collections.Generic.List<float>();
        VoidCallback a = () => objTimes.Add(Time.realtimeSinceStartup), b = () => objTimes.Add(Time.realtimeSinceStartup);
        VoidCallback c = () => effTimes.Add(Time.realtimeSinceStartup), d = () => effTimes.Add(Time.realtimeSinceStartup);
        VoidCallback never = () => objTimes.Add(-1);
        DelayManager dm = DelayManager.getInstance();
        dm.addDelayCall(1, a); dm.addDelayCall(1, a); dm.addDelayCall(1, never); dm.addDelayCall(1, b);
        dm.addDelayCall(2, c); dm.addDelayCall(2, d);
        // never is removed before any call runs, so -1 must never reach objTimes.
        dm.removeDelayCall(1, never);
        Assert.True(TestHost.Run(() => objTimes.Count == 2 && effTimes.Count == 2));
        // Calls on queue 1 must be at least 0.08 s apart and calls on queue 2 between 0.02 and
        // 0.075 s apart, so each queue keeps its own spacing.
        Assert.True(objTimes[1] - objTimes[0] >= 0.08f);
        Assert.InRange(effTimes[1] - effTimes[0], 0.02f, 0.075f);
        VoidCallback self = null, boom = () => throw new System.Exception("boom");
        self = () => dm.removeDelayCall(1, self);
        dm.addDelayCall(1, self); dm.addDelayCall(1, a); // a call that takes itself off
        dm.addDelayCall(2, boom); dm.addDelayCall(2, c); // a call that throws
        // A call that removes itself and a call that throws must not stop the calls queued after
        // them: a and c each run once more.
        Assert.True(TestHost.Run(() => objTimes.Count == 3 && effTimes.Count == 3));
    }

    [Fact]
    public void LogKeepsTheLastHundredAndStringCacheKeepsTheFirst()
    {
        // With 105 logs and a limit of 100, the five oldest drop, so the list starts with m5; the
        // space in "m5 " keeps m50 from matching.
        for (int i = 0; i < 105; i++) LogManager.getInstance().showLog("m" + i);
        Assert.Equal(100, LogManager.getInstance().list.Count);
        Assert.StartsWith("m5 ", LogManager.getInstance().list[0]);
        StringCache sc = StringCache.getInstance();
        Assert.Equal("a1", sc.getCacheString("k", "s", StringCache.LINK_STR_Format, "a{0}", "1"));
        // The same key and sub-key give back the first cached a1, ignoring the new format and
        // argument.
        Assert.Equal("a1", sc.getCacheString("k", "s", StringCache.LINK_STR_Format, "b{0}", "2"));
        sc.resetString("k", "s", "x");
        sc.resetString("k", "none", "y");
        // resetString replaced the cached entry, so x comes back.
        Assert.Equal("x", sc.getCacheString("k", "s", StringCache.LINK_STR_NONE, "z"));
        // The sub-key none was never cached, and resetting it does not create it.
        Assert.False(sc.checkInDstr("k", "none"));
    }

    [Fact]
    public void BillBoardFacesTheMainCameraOrAPoint()
    {
        TestHost.Boot();
        // With the camera turned 90 degrees about y and faceMain on, the billboard must end one
        // frame later with a yaw of 90.
        Camera.main.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
        var go = new GameObject("bb");
        var bb = go.AddComponent<BillBoard>();
        bb.faceMain = true;
        EngineLoop.RunFrame();
        Assert.Equal(90f, go.transform.rotation.eulerAngles.y, 2);
        bb.faceMain = false;
        // A target at (0, 0, 10) is straight ahead along z from the object at the origin, so the
        // yaw becomes 0.
        bb.tx = 0; bb.ty = 0; bb.tz = 10;
        EngineLoop.RunFrame();
        Assert.Equal(0f, go.transform.rotation.eulerAngles.y, 2);
        Object.Destroy(go);
    }

    [Fact]
    public void LoadManagerCountsOwnersCancelsAndTimesOut()
    {
        TestHost.Boot();
        LoadManager lm = LoadManager.getInstance();
        string url = "/images/loading/res/xj_lianyi.unity3d";
        LoadRequest got = null, cancelled = null, late = null;
        lm.LoadSceneUnity3d(url, (lr, p) => got = lr);
        lm.LoadSceneUnity3d(url, (lr, p) => cancelled = lr);
        // A new lambda is a different delegate from the one registered, so this removal leaves the
        // second load in place.
        lm.removeLoad(url, (lr, p) => cancelled = lr); // another delegate: nothing removed
        Assert.True(TestHost.Run(() => got != null && cancelled != null));
        // a and b own the same bundle; returning a keeps it loaded while b still holds it, and
        // returning b, the last owner, frees it.
        U3dLoadParam a = (U3dLoadParam)lm.getResource(got, "a"), b = (U3dLoadParam)lm.getResource(got, "b");
        lm.returnResource(a, "a");
        Assert.NotNull(a.bundle);
        DownCompleteDelegate cb = (lr, p) => late = lr;
        lm.LoadSceneUnity3d(url, cb); // cached: answered on a later frame, unless removed first
        lm.removeLoad(url, cb);
        // Two frames would be enough to deliver a cached answer had it not been removed.
        EngineLoop.RunFrame(); EngineLoop.RunFrame();
        Assert.Null(late);
        lm.returnResource(b, "b");
        Assert.True(a.bundle == null);

        // This listener never answers, so the load can end only through its timeout callback, with
        // isTimeOut set.
        var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        silent.Start();
        LoadRequest timedOut = null;
        lm.LoadSceneUnity3d("http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port + "/x.unity3d", null, null, lr => timedOut = lr, null, 0, 0.3f);
        Assert.True(TestHost.Run(() => timedOut != null));
        silent.Stop();
        Assert.True(timedOut.isTimeOut);
    }

    [Fact]
    public void FrameTimerRepeatsCountsAndRemovesFromInsideATick()
    {
        FrameTimerManager ftm = FrameTimerManager.getInstance();
        int twice = 0, self = 0;
        TimeFrameItem.OnTick0 a = dt => twice++;
        TimeFrameItem.OnTick0 b = null;
        b = dt => { self++; ftm.removeCallback(b); };
        // a repeats 2 times with interval 0, and b removes itself during its own first tick.
        ftm.add("twice", 0, a, 2);
        ftm.add("self", 0, b);
        // Over four frames a runs twice and is then dropped, while b runs once; hasFunction gives
        // -1 for both afterwards.
        for (int i = 0; i < 4; i++) ftm.onEnterFrame();
        Assert.Equal((2, 1), (twice, self));
        Assert.Equal(-1, ftm.hasFunction(a));
        Assert.Equal(-1, ftm.hasFunction(b));
    }
}
