/*
 * Drives act 1 through the game's acting manager inside the test engine host. It checks each
 * step's effect on things, events, loaded resources and the message sent to the game server. Enter
 * boots the host, enters the game without a server and waits for the player's RolePlayer. On
 * collects the parameter of every later dispatch of one event. The first test points the game
 * connection at a local listener so it can read the end-of-act message. The second checks that
 * dispose cancels both a pending preload and a running timeline.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

// act_1 (res/config/act.lua) on map 10102: NPCs 40001 and 40002; the player jumps onto 40001 and off to (700, 0, 700).
[Collection("engine")]
public class ActingTests
{
    /// <summary>
    /// Run is asserted true, so the test fails at once if the player object never appears within
    /// the host's wait.
    /// </summary>
    static RolePlayer Enter()
    {
        TestHost.Boot();
        NoServerUtil.enterGame();
        RolePlayer r = null;
        Assert.True(TestHost.Run(() => (r = ThingUtil.instance.getThingById(GlobalVar.roleId) as RolePlayer) != null));
        return r;
    }

    /// <summary>
    /// The returned list keeps growing as the event fires, so callers read it only after the act
    /// has run.
    /// </summary>
    static List<object> On(string e)
    {
        List<object> l = new List<object>();
        MsgUtil.addEventListener(e, l.Add);
        return l;
    }

    /// <summary>
    /// Gives null both for an unknown id and for a thing that is not an AnimalPlayer; the tests use
    /// this to tell that an NPC is gone.
    /// </summary>
    static AnimalPlayer Thing(long id) { return ThingUtil.instance.getThingById(id) as AnimalPlayer; }

    [Fact]
    public void StartActLoadsThenRunsEveryStepInOrderAndSendsTheEnd()
    {
        RolePlayer r = Enter();
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint to build
        // the game_server address.
        TcpListener srv = new TcpListener(IPAddress.Loopback, 0);
        srv.Start();
        ServerConfig.game_server = "127.0.0.1:" + ((IPEndPoint)srv.LocalEndpoint).Port;
        // Nulls the private client field of connection 1 through reflection before the act starts;
        // the test later accepts that connection on srv to read what it sends.
        typeof(Connection).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ConnectionManager.getInstace().getConnection(1), null);
        List<object> fin = On("FINISH_ACT"), wins = On("WIN_SHOW_HIDE");
        // The talk counter is read before the act so the +1 check below counts only this act's
        // talk event.
        int talks = LuaConfigUtil.getConfigInt("actEvents", "talk");
        ActingManager am = ActingManager.getInstance();
        am.startAct(1);
        // loadedDic is private; reflection gives the live dictionary, so the test can see the act
        // bundle arrive and leave.
        var dic = (Dictionary<string, LoadParam>)typeof(ActingManager).GetField("loadedDic", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(am);
        AnimalPlayer a = null, b = null;
        Assert.True(TestHost.Run(() => (a = Thing(40001)) != null));
        LoadParam lp = dic["/act/act_1.unity3d"]; // in before the first step; the type 2 entry is not waited on
        // The number of owners under the key acting is kept so the end check can confirm that
        // exactly one hold is released.
        int held = lp.owners["acting"];
        Assert.Null(Thing(40002)); // one step a tick
        // 40002 appears a tick after 40001, at (900, 0, 300), facing 90, as an NPC.
        Assert.True(TestHost.Run(() => (b = Thing(40002)) != null));
        Assert.Equal((new Vector3(900, 0, 300), 90f, AnKind.NPC), (b.currentPoint, b.direction, b.data.kind));
        Assert.True(TestHost.Run(() => r.ac.isDoingAction(13) && b.ac.isDoingAction(13)));
        // The player rides on 40001's root and 40002 sits under 40001's role/body child, so both
        // move with 40001.
        Assert.Equal((a.root.transform, a.root.transform.Find("role/body")), (r.root.transform.parent, b.root.transform.parent));
        Assert.Equal(new Vector3(0, 1.5f, 0), r.root.transform.localPosition);
        Assert.Equal((new Vector3(1000, 0, 500), 1000, 500), (a.currentPoint, a.data.spd, r.data.spd)); // the player keeps its speed
        Assert.True(TestHost.Run(() => a.curAction == 3 && a.curActionName == "attack"));
        // The 5 s wait leaves time for the whole timeline to finish; FINISH_ACT carries the act id
        // 1.
        Assert.True(TestHost.Run(() => fin.Count == 1, 5));
        Assert.Equal(1, fin[0]);
        // Ending puts the player at the jump-off point, back under the Thing container, with
        // isActing cleared.
        Assert.Equal((new Vector3(700, 0, 700), ContainerUtil.getConainer("Thing").transform, false), (r.currentPoint, r.root.transform.parent, GlobalVar.isActing));
        Assert.Null(Thing(40001) ?? Thing(40002));
        Assert.Equal(talks + 1, LuaConfigUtil.getConfigInt("actEvents", "talk"));
        WinParam w = (WinParam)Assert.Single(wins);
        Assert.Equal(("Lua_ActTalkWindow", 1, (object)40001L), (w.type, w.action, w.data));
        // An empty dictionary and one owner fewer show that the act gives back what it loaded.
        Assert.True(dic.Count == 0 && lp.owners.GetValueOrDefault("acting") == held - 1);
        byte[] m = new byte[64];
        // A single Read into 64 bytes is expected to hold a 4-byte length prefix, the 4-byte
        // big-endian message id and the protobuf body from offset 8, so the body is n - 8 bytes
        // long.
        int n = srv.AcceptTcpClient().GetStream().Read(m);
        srv.Stop();
        Assert.Equal(10400111, BinaryPrimitives.ReadInt32BigEndian(m.AsSpan(4)));
        Proto.Proto10400111 p = ProtoBuf.Serializer.Deserialize<Proto.Proto10400111>(new MemoryStream(m, 8, n - 8));
        Assert.Equal((10102, 700, 0, 700), (p.scene_id, p.pixel_x, p.pixel_y, p.pixel_z));
    }

    [Fact]
    public void DisposeStopsTheTimelineAndALatePreloadIsIgnored()
    {
        Enter();
        List<object> fin = On("FINISH_ACT");
        ActingManager am = ActingManager.getInstance();
        am.startAct(1);
        am.dispose(); // before the preload is in
        // A condition that never holds makes Run just wait its 0.3 s, long enough for a late
        // preload to have come in.
        TestHost.Run(() => false, 0.3f);
        Assert.Null(Thing(40001));
        am.startAct(1);
        AnimalPlayer a = null;
        Assert.True(TestHost.Run(() => (a = Thing(40001)) != null));
        am.dispose();
        // The 0.5 s wait would let a still-running timeline reach its later steps and its end.
        TestHost.Run(() => false, 0.5f);
        Assert.Equal(new Vector3(800, 0, 500), a.currentPoint); // its move at 100 ms never ran
        // With no FINISH_ACT and isActing false, dispose ends the act without its finishing steps.
        Assert.True(fin.Count == 0 && !GlobalVar.isActing);
    }
}
