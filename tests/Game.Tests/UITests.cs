/*
 * Exercises the UI layer through the same WIN_SHOW_HIDE message the game sends. It covers the
 * loading screen during the config stage, window show, hide and toggle, the notice window and its
 * fetch over HTTP, skins built from item lists, and the UIEffect and UIModelTexture model views.
 * The helpers find windows under UI Root, read every label including inactive ones, find sprites
 * by sprite name and call press handlers directly, so no real input is needed. Model views load
 * through setUrl and report through callBack, so tests tick the engine with TestHost.Run until it
 * has fired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class UITests
{
    /// <summary>
    /// As the tests below show, action 0 toggles, 1 shows, and 2 shows when given data and hides
    /// without it.
    /// </summary>
    static void Show(string type, int action, object data = null) => MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam(type, action, data));
    static GameObject Win(string type) => ContainerUtil.getConainer("UI Root").transform.Find(type).gameObject;
    static string[] Labels(GameObject go) => go.GetComponentsInChildren<UILabel>(true).Select(l => l.text).ToArray();
    /// <summary>
    /// First throws when no sprite has that name, so several calls act as assertions in their own
    /// right.
    /// </summary>
    static GameObject Sprite(GameObject go, string name) => go.GetComponentsInChildren<UISprite>(true).First(s => s.spriteName == name).gameObject;
    /// <summary>
    /// Invokes the registered handler directly instead of going through NGUI's input handling.
    /// </summary>
    static void Press(GameObject go, bool down = true) => UIEventListener.Get(go).onPress(go, down);
    /// <summary>
    /// Materials come back in renderer order, and tests index the first and second by position.
    /// </summary>
    static Material[] Mats(GameObject go) => go.GetComponentsInChildren<Renderer>().SelectMany(r => r.materials).ToArray();
    static bool Near(float a, float b) => Math.Abs(a - b) < 0.01f;

    [Fact]
    public void ConfigStageShowsProgressInLoadingScreenThenClosesIt()
    {
        TestHost.Boot();
        var seen = new List<string>();
        bool start = false;
        // Snapshots the loading window's visibility and labels at every window message, so the
        // whole progress sequence can be checked afterwards.
        MsgUtil.MsgCallBack cb = p =>
        {
            GameObject w = Win("LoadingScreenWindow");
            seen.Add(w.activeSelf + " " + string.Join("|", Labels(w)));
            start |= ((WinParam)p).type == "StartWindow";
        };
        MsgUtil.addEventListener("WIN_SHOW_HIDE", cb);
        new ConfigManager().loadFirstFileList();
        TestHost.Run(() => start);
        MsgUtil.removeEventListener("WIN_SHOW_HIDE", cb);
        Assert.True(start);
        // The progress total is expected to equal the number of lines in res/config/first that end
        // with ,1.
        int n = File.ReadAllLines(Path.Combine(TestHost.Root, "res/config/first")).Count(l => l.Trim().EndsWith(",1"));
        string tip = LanUtil.getValue(105030);
        // The first message shows 0 of n, some later message shows n of n, and the last has the
        // window hidden with n of n still on it.
        Assert.Equal("True " + tip + "|0/" + n, seen[0]);
        Assert.Contains("True " + tip + "|" + n + "/" + n, seen);
        Assert.Equal("False " + tip + "|" + n + "/" + n, seen[seen.Count - 1]);
    }

    [Fact]
    public void CloseWithDataShowsItCloseWithoutHidesAutoToggles()
    {
        TestHost.Boot();
        // Action 2 with data shows the window with the data's text and 25/100.
        Show("LoadingScreenWindow", 2, LoadingScreenData.getData(100, 25, "t", 3));
        GameObject w = Win("LoadingScreenWindow");
        Assert.True(w.activeSelf);
        Assert.Equal(new[] { "t", "25/100" }, Labels(w));
        Show("LoadingScreenWindow", 2);
        Assert.False(w.activeSelf);
        // Action 0 flips visibility on each call.
        Show("LoadingScreenWindow", 0);
        Assert.True(w.activeSelf);
        Show("LoadingScreenWindow", 0);
        Assert.False(w.activeSelf);
        // An unknown type and the name of a non-window class are ignored without error, and
        // nothing named WinParam appears.
        Show("NoSuchWindow", 1);
        Show("WinParam", 1);
        Assert.Null(ContainerUtil.getConainer("UI Root").transform.Find("WinParam"));
    }

    [Fact]
    public void NoticeTextShownAndSureAndMaskCloseIt()
    {
        TestHost.Boot();
        Show("AnnouncementWindow", 1, "Hi");
        GameObject w = Win("AnnouncementWindow");
        Assert.Contains("Hi", Labels(w));
        w.GetComponentsInChildren<UILabel>(true).First(l => l.text == "Hi").height = 1000; // a long notice, as NGUI sizes it
        // Shown again after the height change, so the window takes the long text into account when
        // dragging.
        Show("AnnouncementWindow", 1, "Hi");
        GameObject drag = w.GetComponentsInChildren<Transform>(true).First(t => t.name == "DragContainer").gameObject;
        UIEventListener.Get(drag).onDrag(drag, new Vector2(0, 100));
        Assert.Equal(100, drag.transform.Find("container").localPosition.y); // scrolls down the text
        // Both the sure button and the dark mask close the window.
        Press(Sprite(w, "announcementSureBtn"));
        Assert.False(w.activeSelf);
        Show("AnnouncementWindow", 1, "Hi");
        Press(Sprite(w, "announcementBlackBg"));
        Assert.False(w.activeSelf);
    }

    [Fact]
    public void StartWindowOpensTheNoticeAndEntersTheGame()
    {
        TestHost.Boot();
        Show("StartWindow", 1);
        GameObject w = Win("StartWindow");
        Press(Sprite(w, "noticeBtn"));
        Assert.True(Win("AnnouncementWindow").activeSelf);
        // Disposing player data first makes startBtn enter a fresh game, with the role expected at
        // 500,500.
        PlayerData.getInstance().dispose();
        Press(Sprite(w, "startBtn"));
        Assert.False(w.activeSelf);
        Assert.True(TestHost.Run(() => ThingUtil.instance.getThingById(GlobalVar.roleId) is RolePlayer r && r.currentPoint.Equals(new Vector3(500, 0, 500))));
    }

    [Theory]
    [InlineData("{\"content\":\"News\"}", "[192e41]News[-]")]
    [InlineData("{\"content\":null}", null)]
    [InlineData("{}", null)]
    public void NoticeFetchedFromCenterServer(string reply, string shown)
    {
        TestHost.Boot();
        string url = null;
        // Port 0 lets the OS pick a free port, which is then released for the HttpListener to use.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        ServerConfig.center_server = "127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        using var http = new HttpListener(); // the center server answering once
        http.Prefixes.Add("http://" + ServerConfig.center_server + "/");
        http.Start();
        // Answers a single request on a pool thread and records its path and query.
        Task.Run(() =>
        {
            var c = http.GetContext();
            url = c.Request.Url.PathAndQuery;
            c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply));
            c.Response.Close();
        });
        // The old text is shown first, so the test sees it replaced once the show without data has
        // fetched the notice.
        Show("AnnouncementWindow", 1, "old");
        Show("AnnouncementWindow", 1);
        // When content is null or missing, the fallback text from LanUtil is shown. Otherwise the
        // content appears wrapped in NGUI colour markup.
        shown = shown ?? LanUtil.getValue(123605);
        Assert.True(TestHost.Run(() => Labels(Win("AnnouncementWindow")).Contains(shown)));
        // The request carries the channel, the server sign and the program version as query
        // parameters.
        Assert.Equal("/hhsy/center/api.php?r=notice&channel=" + ServerConfig.channel + "&server=" + ServerConfig.sign + "&version=" + Version.PROGRAM_VERSION, url);
    }

    /// <summary>
    /// One item of each type from 1 to 9, linked through parent names. Items of type 1 and type 6
    /// get no entry in the items dictionary.
    /// </summary>
    class Skin : UIBaseSkin
    {
        protected override List<UIItemStruct> getSkinList() => new List<UIItemStruct> {
            new UIItemStruct { type = 1, name = "box", parent = "content", x = 10, y = 20 },
            new UIItemStruct { type = 2, name = "spr", parent = "box", atlas = "a", spriteName = "s", width = 30, height = 40, depth = 3, pivot = 1 },
            new UIItemStruct { type = 3, name = "lbl", parent = "spr", txt = "hi", pivot = 9 },
            new UIItemStruct { type = 4, name = "chk", parent = "box", txt = "c", style = "tick" },
            new UIItemStruct { type = 5, name = "btn", parent = "box", txt = "b", style = "blue" },
            new UIItemStruct { type = 6, name = "own", parent = "box" },
            new UIItemStruct { type = 7, name = "inp", parent = "box", pivot = 0 },
            new UIItemStruct { type = 8, name = "img", parent = "box", depth = 2 },
            new UIItemStruct { type = 9, name = "pb", parent = "box", width = 100, height = 10, offsetWidth = 4, offsetHeight = 2 },
        };
    }

    [Fact]
    public void SkinBuildsItsListUnderParentsAndBaseBuildsNothing()
    {
        var go = new GameObject("skin");
        var items = new Dictionary<string, UIComponent>();
        new Skin().buildSkin(go, items);
        // box (type 1) and own (type 6) are missing from the keys.
        Assert.Equal(new[] { "spr", "lbl", "chk", "btn", "inp", "img", "pb" }, items.Keys);
        Transform box = go.transform.Find("box");
        Assert.Equal(new Vector3(10, 20, 0), box.localPosition);
        Assert.Same(items["spr"].mainContent.transform, items["lbl"].mainContent.transform.parent);
        UISprite spr = items["spr"].mainContent.GetComponent<UISprite>();
        // pivot 1 comes out as TopLeft and 9 as BottomRight. pivot 0 on the input gives Left.
        Assert.Equal((UIWidget.Pivot.TopLeft, 30, 3, "s"), (spr.pivot, spr.width, spr.depth, spr.spriteName));
        Assert.Equal(UIWidget.Pivot.BottomRight, items["lbl"].mainContent.GetComponent<UILabel>().pivot);
        Assert.Equal(UIWidget.Pivot.Left, items["inp"].mainContent.GetComponent<UILabel>().pivot);
        Sprite(items["chk"].mainContent, "tick");
        Sprite(items["btn"].mainContent, "blue");
        // The progress bar's inner sprite is the full width less offsetWidth: 100 - 4 = 96.
        Assert.Equal(96, items["pb"].mainContent.GetComponentsInChildren<UISprite>()[1].width);
        // lbl is not in this list because it hangs under spr.
        Assert.All(new[] { "spr", "chk", "btn", "inp", "img", "pb" }, k => Assert.Same(box, items[k].mainContent.transform.parent));
        var empty = new Dictionary<string, UIComponent>();
        // The base class's item list is empty, so it adds nothing.
        new UIBaseSkin().buildSkin(go, empty);
        Assert.Empty(empty);
    }

    static UIEffect LoadedEffect(GameObject parent, float life = -1)
    {
        UIEffect e = UICreate.createUIEffect(parent);
        // setAction and setAutoDisposeTime are called before setUrl, and the loaded model is
        // expected to pick up both. The callback reads the Animator's action parameter.
        int act = -1;
        e.callBack = x => act = x.mainContent.GetComponentsInChildren<Animator>()[0].GetInteger("action");
        e.setAction(3);
        e.setAutoDisposeTime(life);
        e.setUrl("/uimodel/uimodel", "uimodel");
        Assert.True(TestHost.Run(() => act == 3));
        // The model child is expected to carry no local rotation.
        Assert.Equal(Quaternion.identity, e.mainContent.transform.GetChild(0).localRotation);
        return e;
    }

    [Fact]
    public void UIEffectLoadsModelOnLayer5AndOrdersQueuesAboveWidget()
    {
        TestHost.Boot();
        var root = new GameObject("ui");
        UIEffect e = LoadedEffect(root);
        // Every transform in the loaded model is put on layer 5.
        Assert.All(e.mainContent.transform.GetChild(0).GetComponentsInChildren<Transform>(), t => Assert.Equal(5, t.gameObject.layer));
        AtlasImage w = UICreate.createUIAtlasImage(root, "a", "s", 0, 0, 10, 10);
        w.depth = 10;
        Material[] m = Mats(e.mainContent);
        m[0].renderQueue = 3100;
        m[1].renderQueue = 3000;
        // Against a widget of depth 10, NormalSort keeps the two materials' relative order: the
        // one that was higher (3100) gets 3012 and the lower gets 3011. JustOne gives both 3011.
        e.SetRenderQueue(w, 1, UIEffect.NormalSort);
        Assert.Equal(new[] { 3012, 3011 }, m.Select(x => x.renderQueue));
        e.SetRenderQueue(w, 1, UIEffect.JustOne);
        Assert.Equal(new[] { 3011, 3011 }, m.Select(x => x.renderQueue));
        e.dispose();
    }

    [Fact]
    public void UIEffectGraysAndRestoresAndTurnsOnDrag()
    {
        TestHost.Boot();
        var root = new GameObject("ui");
        UIEffect e = LoadedEffect(root);
        Material[] m = Mats(e.mainContent);
        // A custom shader on the first material lets the test see that ungraying restores the
        // material's own shader.
        Shader own = new Shader { name = "own" };
        m[0].shader = own;
        e.setGrayShader("Transparent_Gray", true);
        e.setGray(true);
        Assert.True(TestHost.Run(() => m[0].shader?.name == "Transparent_Gray"));
        // The second material gets Particle_Gray, although only Transparent_Gray was set.
        Assert.Equal("Particle_Gray", m[1].shader.name);
        e.setGray(false);
        Assert.Same(own, m[0].shader);

        // setRotEnable adds a rotBg drag area under the parent. Moving the mouse from 100 to 70
        // while pressed turns the model to 30 degrees on y.
        e.setRotEnable(true, 0, 0, 200, 200, 5);
        GameObject bg = root.transform.Find("rotBg").gameObject;
        Transform model = e.mainContent.transform.GetChild(0);
        Input.mousePosition = new Vector3(100, 0, 0);
        Press(bg);
        Input.mousePosition = new Vector3(70, 0, 0);
        Assert.True(TestHost.Run(() => Near(model.localEulerAngles.y, 30)));
        // After release, further mouse movement no longer turns the model.
        Press(bg, false);
        Input.mousePosition = new Vector3(0, 0, 0);
        TestHost.Run(() => false, 0.1f);
        Assert.True(Near(model.localEulerAngles.y, 30));
        Press(bg); // a drag going on when the model changes ends with it
        bool loaded = false;
        e.callBack = x => loaded = true;
        e.setUrl("/uimodel/uimodel", "uimodel");
        Assert.True(TestHost.Run(() => loaded));
        Input.mousePosition = new Vector3(-50, 0, 0);
        TestHost.Run(() => false, 0.1f);
        // The newly loaded model sits at 0 degrees, and mouse movement after the reload does not
        // turn it.
        Assert.True(Near(e.mainContent.transform.GetChild(0).localEulerAngles.y, 0));
        e.dispose();
    }

    [Fact]
    public void UIEffectLifetimeNeedsNoQueueAndStartsAgainWhenReused()
    {
        TestHost.Boot();
        // With a 0.1 s lifetime the view hides by itself. The 0.3 s wait runs past that before the
        // next view is created.
        UIEffect e = LoadedEffect(new GameObject("ui"), 0.1f);
        Assert.True(TestHost.Run(() => !e.mainContent.activeSelf));
        TestHost.Run(() => false, 0.3f);
        UIEffect again = LoadedEffect(new GameObject("ui2"), 0.2f); // a pooled view
        // The reused view starts active and runs its new 0.2 s lifetime from the start.
        Assert.True(again.mainContent.activeSelf);
        Assert.True(TestHost.Run(() => !again.mainContent.activeSelf));
    }

    [Fact]
    public void UIEffectAutoDisposesToPoolClean()
    {
        TestHost.Boot();
        var root = new GameObject("ui");
        UIEffect e = LoadedEffect(root);
        Transform model = e.mainContent.transform.GetChild(0);
        e.setRotEnable(true, 0, 0, 200, 200, 5);
        e.SetRenderQueue(UICreate.createUIAtlasImage(root, "a", "s", 0, 0, 10, 10), 1, UIEffect.JustOne);
        e.setAutoDisposeTime(0.1f);
        // Auto dispose destroys the model, removes the rotBg area, and leaves mainContent empty
        // and hidden.
        Assert.True(TestHost.Run(() => !e.mainContent.activeSelf));
        Assert.True(model == null);
        Assert.Equal(0, e.mainContent.transform.childCount);
        Assert.Null(root.transform.Find("rotBg"));
        var other = new GameObject("ui2");
        UIEffect again = UICreate.createUIEffect(other);
        // createUIEffect hands back the same object, active again and moved under the new parent.
        Assert.Same(e, again);
        Assert.True(again.mainContent.activeSelf);
        Assert.Same(other.transform, again.mainContent.transform.parent);
    }

    [Fact]
    public void UIModelTextureBuildsCameraImageAndRootAndTurnsOnDrag()
    {
        TestHost.Boot();
        var p = new GameObject("p");
        var mt = new UIModelTexture();
        // The asserts below read position 10,20, render size 256 by 128, depth 4, model offset 1,2
        // and scale 100 back from the built parts.
        mt.init(p, new Vector2(10, 20), new Vector2(256, 128), 4, new Vector3(0, 30, 0), new Vector2(1, 2), 100);
        Camera cam = p.transform.Find("uiEffectCam").GetComponent<Camera>();
        UITexture img = p.transform.Find("effectImage").GetComponent<UITexture>();
        // The camera renders only layer 5, the layer UIEffect puts its models on, into a texture
        // of the given size that effectImage displays.
        Assert.Equal((1 << 5, 256, 128), (cam.cullingMask, cam.targetTexture.width, cam.targetTexture.height));
        Assert.Same(cam.targetTexture, img.mainTexture);
        Assert.Equal((256, 4, new Vector3(10, 20, 0)), (img.width, img.depth, img.transform.localPosition));
        // The model root is a child of the camera, 5000 along its local z axis.
        Assert.Equal(new Vector3(1, 2, 5000), mt.root.transform.localPosition);
        Assert.Same(cam.transform, mt.root.transform.parent);
        Assert.Equal(new Vector3(100, 100, 100), mt.uiEffect.mainContent.transform.localScale);
        // Each setter changes only its own part, and setModelOffset keeps the root's z at 5000.
        mt.setModelOffset(3, 4); mt.setImgPos(5, 6); mt.setImgSize(64, 32); mt.setImgDepth(7); mt.setCamView(20); mt.setCamPos(1, 1, 1);
        Assert.Equal((new Vector3(3, 4, 5000), new Vector3(5, 6, 0), 64, 7, 20f, new Vector3(1, 1, 1)),
            (mt.root.transform.localPosition, img.transform.localPosition, img.width, img.depth, cam.fieldOfView, cam.transform.localPosition));

        mt.setRotEnable(true, 0, 0, 100, 100, 9);
        GameObject bg = p.transform.Find("rotBg").gameObject;
        // The drag area takes the image position set earlier.
        Assert.Equal(new Vector3(5, 6, 0), bg.transform.localPosition);
        Input.mousePosition = new Vector3(0, 0, 0);
        Press(bg);
        // A 45 pixel drag to the left turns the root to 45 degrees on y.
        Input.mousePosition = new Vector3(-45, 0, 0);
        Assert.True(TestHost.Run(() => Near(mt.root.transform.localEulerAngles.y, 45)));
        Press(bg, false);
        // setEffectActive(false) hides the image, the camera and the drag area together.
        mt.setEffectActive(false);
        Assert.False(img.gameObject.activeSelf || cam.gameObject.activeSelf || bg.activeSelf);
        mt.dispose();
        // dispose destroys the drag area. Unity's overloaded == reports a destroyed object as
        // null.
        Assert.True(bg == null);
    }
}
