/*
 * Tests for the game world, run through a test host that boots the engine, enters the game offline
 * and waits until the player's role has its model loaded. Each test then drives the role by
 * message-bus calls (joystick, stop, collect), by direct method calls and by small Lua snippets.
 * It asserts positions, raised events and the messages the game sends to a local TCP listener that
 * stands in for the game server. Events are caught through the shared got table, and server
 * messages through srv and net. Listen must run before any Msg call, and Msg accepts the game's
 * connection on its first call. xUnit runs the tests of the "engine" collection one after another,
 * never in parallel.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

// Map 10102: spawn (500, 0, 500); area 1 x 0..2000 z 0..1000 and x 0..1000 z 1000..2000; area 2 x 3000..4000
// at height 200 by jump 1 (mid point 2500, 400, 500); a wall at z 1500 for x 0..600.
[Collection("engine")]
public class WorldTests
{
    /// <summary>
    /// Maps an event name to the payloads raised under it. Each name gets a listener only once, so
    /// reusing a name in later tests does not add the same payload twice.
    /// </summary>
    static Dictionary<string, List<object>> got = new Dictionary<string, List<object>>();
    static TcpListener srv;
    /// <summary>
    /// Stream of the accepted game connection, or null until Msg first accepts one after Listen.
    /// </summary>
    static Stream net;

    /// <summary>
    /// Starts each test from the same state: resets the player data, enters the map offline and
    /// returns the player's role with its walk speed set to spd.
    /// </summary>
    static RolePlayer Enter(int spd = 500)
    {
        TestHost.Boot();
        // dispose clears data left by earlier tests; the last settings test shows that it zeroes
        // roleId and stored settings.
        PlayerData.getInstance().dispose();
        PlayerData.getInstance().collectId = 0;
        NoServerUtil.enterGame();
        RolePlayer r = null;
        // Polls until the role with GlobalVar.roleId exists and its "role" model child is
        // attached, so later steps never see a half-built role.
        Assert.True(TestHost.Run(() => (r = Thing(GlobalVar.roleId) as RolePlayer) != null && r.root.transform.Find("role") != null));
        // The speed is set after loading. At the default of 500, a 0.1 s joystick step moves 50
        // units.
        r.anData.spd = spd;
        return r;
    }

    // The events of that name raised from now on.
    static List<object> On(string e)
    {
        // The listener is added once per name and writes into the list stored in got, so clearing
        // the list here is enough to start afresh.
        if (!got.ContainsKey(e)) { got[e] = new List<object>(); MsgUtil.addEventListener(e, p => got[e].Add(p)); }
        got[e].Clear();
        return got[e];
    }

    /// <summary>
    /// The stick's x goes into pos.x and the world z into pos.y. For example, Joy(1, 0, 0.1f) at
    /// speed 500 moves the player from x 500 to 550.
    /// </summary>
    static void Joy(float x, float z, float dt) { MsgUtil.callFunc("JOYSTICK_MOVE", new JoystickData { pos = new Vector3(x, z, 0), deltaTime = dt }); }

    /// <summary>
    /// Compares only the ground plane (x and z) and ignores height, with a tolerance of 1 unit. On
    /// failure it reports the actual x,z.
    /// </summary>
    static void Near(Vector3 p, float x, float z) { Assert.True(Mathf.Sqrt((p.x - x) * (p.x - x) + (p.z - z) * (p.z - z)) <= 1, p.x + "," + p.z); }

    /// <summary>
    /// Takes ground coordinates first, so V(500, 500) is the Vector3 (500, 0, 500), and V(3500,
    /// 500, 200) sits at height 200.
    /// </summary>
    static Vector3 V(float x, float z, float y = 0) { return new Vector3(x, y, z); }

    static ThingPlayer Thing(long id) { return ThingUtil.instance.getThingById(id); }

    /// <summary>
    /// Runs Lua source by passing its UTF-8 bytes to onDecompress under the chunk name "test".
    /// </summary>
    static void Lua(string code) { LuaManager.getInstance().onDecompress("test", Encoding.UTF8.GetBytes(code)); }

    // A game server on a new port; the game's connection to the old one is dropped.
    static void Listen()
    {
        // Port 0 lets the system pick a free port, which is then written into
        // ServerConfig.game_server.
        srv?.Stop();
        (srv = new TcpListener(IPAddress.Loopback, 0)).Start();
        // Forgets the old stream so that the next Msg accepts a new connection.
        net = null;
        ServerConfig.game_server = "127.0.0.1:" + ((IPEndPoint)srv.LocalEndpoint).Port;
        // Clears the private client field of connection 1 through reflection; the tests rely on
        // this so that the next sends reach this listener.
        typeof(Connection).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ConnectionManager.getInstace().getConnection(1), null);
    }

    // The next message's body; it must have command id cmd.
    static byte[] Msg(int cmd)
    {
        // The accept waits at most 3 s, and the read timeout makes a message that never comes fail
        // the test instead of hanging it.
        if (net == null) { var c = srv.AcceptTcpClientAsync(); Assert.True(c.Wait(3000)); (net = c.Result.GetStream()).ReadTimeout = 3000; }
        // Frame layout: an 8-byte header holding a big-endian int32 length, then a big-endian
        // int32 command id. The length counts the command id, so a length of 12 means a body of 8
        // bytes.
        byte[] h = new byte[8], body;
        net.ReadExactly(h);
        net.ReadExactly(body = new byte[BinaryPrimitives.ReadInt32BigEndian(h) - 4]);
        Assert.Equal(cmd, BinaryPrimitives.ReadInt32BigEndian(h.AsSpan(4)));
        return body;
    }

    /// <summary>
    /// Decodes a body with protobuf-net into the expected proto type.
    /// </summary>
    static T Body<T>(byte[] b) { return ProtoBuf.Serializer.Deserialize<T>(new MemoryStream(b)); }

    /// <summary>
    /// An arrival action that only counts how often it runs, so a test can check that a rush calls
    /// it exactly once.
    /// </summary>
    class Mark : ArriveActionVo { public int done; public override void exce(RolePlayer p) { done++; } }

    [Fact]
    public void OfflineLoginPutsThePlayerInTheMap()
    {
        RolePlayer r = Enter();
        RoleData d = PlayerData.getInstance().data;
        // Offline entry fills fixed role data: id 12345, level 1, map 10102 and max HP 100.
        Assert.Equal((12345L, "玩家", 1, 10102, 100), (d.roleId, d.name, d.lvl, d.scene_id, d.maxHp));
        Assert.Equal(10102, Scene3DControl.getInstance().sceneId);
        Assert.Equal(V(500, 500), r.currentPoint);
        // The display point is the world point divided by 100, so 500,500 shows as 5,5.
        Assert.Equal(V(5, 5), r.currentShowPoint);
        Assert.True(Thing(30001).data.isCollect);
        Assert.NotNull(Thing(20002).root.transform.Find("role"));
    }

    [Fact]
    public void JoystickStepsSlidesStopsAtWallsAndSends()
    {
        RolePlayer r = Enter();
        List<object> moves = On("PLAYER_MOVE");
        TestHost.Run(() => false, 1); // no stick move within 1 s of entering the map
        Joy(1, 0, 0.1f);
        // 500 speed × 0.1 s gives 50 along +x, and moving along +x gives direction 0.
        Assert.Equal(V(550, 500), r.currentPoint);
        Assert.Equal(0, r.direction);
        Joy(1, 0, 0.01f);
        Assert.Single(moves); // within the joystick send interval
        MsgUtil.callFunc("JOYSTICK_STOP_MOVE");
        // moves[1] is the piece sent on stop, marked as the end of the move.
        Assert.True(((BlockPlayerMove)moves[1]).isEnd);
        Joy(1, 0, 0.01f);
        Assert.Equal(2, moves.Count); // within the joystick send interval
        r.setPosPoint(1950, 0, 500);
        // Worked numbers: 100 units split over the diagonal are about 70.7 on each axis. x would
        // reach 2020.7 and is clamped to 2000, while z still advances from 500 to 570.7.
        Joy(1, 1, 0.2f); // 100 along the diagonal: slides along the border x = 2000
        Assert.Equal(2000, r.currentPoint.x, 1);
        Assert.Equal(570.7f, r.currentPoint.z, 1);
        r.setPosPoint(300, 0, 1450);
        // 0.2 s at 500 would reach z 1550, but the wall at z 1500 stops the player there.
        Joy(0, 1, 0.2f);
        Near(r.currentPoint, 300, 1500);
    }

    [Fact]
    public void JoystickRefusalsAndTurnOnlyInSkill()
    {
        RolePlayer r = Enter();
        Joy(1, 0, 0.1f); // within 1 s of entering the map
        TestHost.Run(() => false, 1);
        GlobalVar.isActing = true;
        // Four attempts in a row: inside the first second, while GlobalVar.isActing is set, under
        // a MOVE buff limit, and right after stopMove(true). None of them moves the player.
        Joy(1, 0, 0.1f);
        GlobalVar.isActing = false;
        r.anData.buffLimits.Add(BuffDoType.MOVE);
        Joy(1, 0, 0.1f);
        r.anData.buffLimits.Clear();
        r.stopMove(true);
        Joy(1, 0, 0.1f);
        Assert.Equal(V(500, 500), r.currentPoint);
        TestHost.Run(() => false, 1);
        List<object> rot = On("PLAYER_CHANGE_ROT");
        // Puts the role into a skill state; there the stick only turns the role, limited per step.
        r.ac.setActionState(ActionState.SKILL, false, true, false, false, false, true, false);
        Joy(0, 1, 0.1f); // wants 90 degrees: turns 30 (skill_turn_speed)
        Assert.Equal(V(500, 500), r.currentPoint);
        Assert.Equal(30f, (float)rot[0]);
    }

    [Fact]
    public void ClickMoveWalksAndJumpsToAnotherArea()
    {
        // A speed of 2000 keeps the walks in this test short.
        RolePlayer r = Enter(2000);
        List<object> moves = On("PLAYER_MOVE"), end = On("MOVE_END"), jumps = On("PLAYER_MAP_JUMP");
        r.moveTo(V(1500, 300));
        Assert.True(TestHost.Run(() => end.Count == 1));
        Near(r.currentPoint, 1500, 300);
        Assert.NotEmpty(moves);
        // The target lies in area 2, which can only be reached through jump 1, so the walk
        // includes a jump.
        r.moveTo(V(3500, 500, 200));
        Assert.True(TestHost.Run(() => end.Count == 2, 15));
        Near(r.currentPoint, 3500, 500);
        Assert.Equal(200f, r.currentPoint.y);
        Assert.Equal(3100, ((Proto.Proto10400113)Assert.Single(jumps)).pixel_x); // the mid point is not sent
    }

    [Fact]
    public void ClickMoveOffMeshEndsAtBorderAndStopsAtWall()
    {
        RolePlayer r = Enter(2000);
        List<object> end = On("MOVE_END");
        // The target at x 2500 lies off the walkable area, so the walk ends at that area's border,
        // x 2000.
        r.moveTo(V(2500, 500));
        Assert.True(TestHost.Run(() => end.Count == 1));
        Near(r.currentPoint, 2000, 500);
        r.setPosPoint(300, 0, 1300);
        r.moveTo(V(300, 1800));
        // Blocked by the wall, the walk ends without a MOVE_END, so the test waits for the move
        // action to stop instead.
        Assert.True(TestHost.Run(() => !r.ac.isDoingAction(0)));
        Near(r.currentPoint, 300, 1500);
        // After 9001 is added to clearWalls, the same walk passes the wall and reaches z 1800.
        PlayerData.getInstance().data.clearWalls.Add(9001);
        r.moveTo(V(300, 1800));
        Assert.True(TestHost.Run(() => end.Count == 2));
        Near(r.currentPoint, 300, 1800);
    }

    [Fact]
    public void ClickMoveDelayedWhileBlockedAndMoveTest()
    {
        RolePlayer r = Enter();
        // While this skill state holds, moveTo does not start walking. The walk starts by itself
        // once the state is disabled.
        r.ac.setActionState(ActionState.SKILL, false, true);
        r.moveTo(V(900, 500));
        TestHost.Run(() => false, 0.1f);
        Assert.False(r.ac.isDoingAction(0));
        r.ac.disableActionState(ActionState.SKILL);
        Assert.True(TestHost.Run(() => r.ac.isDoingAction(0)));
        r.stopMove(true);
        List<object> test = On("PLAYER_TEST_MOVE");
        // With moveTest set, moveTo only raises PLAYER_TEST_MOVE with the target and does not
        // walk.
        Lua("DataCenter.moveTest = true");
        r.moveTo(V(900, 500));
        Lua("DataCenter.moveTest = false");
        Assert.Equal(V(900, 500), ((BlockPlayerMove)Assert.Single(test)).pointArr[0]);
        Assert.False(r.ac.isDoingAction(0));
    }

    [Fact]
    public void StopMoveWalksOnToTheSentEndPointAlongZ()
    {
        RolePlayer r = Enter();
        List<object> moves = On("PLAYER_MOVE");
        r.moveTo(V(500, 950));
        // Waits until at least one piece has been sent and the player has passed z 510.
        Assert.True(TestHost.Run(() => moves.Count > 0 && r.currentPoint.z > 510));
        // The end point of the last piece sent, which the player must still reach after
        // stopMove(false).
        Vector3 last = ((BlockPlayerMove)moves[moves.Count - 1]).pointArr[^1];
        r.stopMove(false); // the sent piece ends 5 or more ahead along z
        Assert.True(r.ac.isDoingAction(0));
        Assert.True(TestHost.Run(() => !r.ac.isDoingAction(0)));
        Near(r.currentPoint, last.x, last.z);
    }

    [Fact]
    public void CollectIsAskedByLuaSentOnceCancelledAndEnded()
    {
        RolePlayer r = Enter();
        Listen();
        // A string returned by the Lua check refuses the collect and is shown as the alert text.
        Lua("function c_checkCanCollectTarget(id, objId) return 'busy ' .. objId end");
        r.startCollect(30001); // refused by Lua
        Lua("c_checkCanCollectTarget = nil");
        Assert.Equal("busy 1001", OperateAlert.lastText);
        r.startCollect(30001);
        r.startCollect(30001); // a repeat is ignored
        MsgUtil.callFunc("CANCEL_COLLECT");
        // The first message carries the collect start; the repeated start sent nothing more.
        // Cancelling then sends 10400011.
        Assert.Equal(30001L, Body<Proto.Proto10400010>(Msg(10400010)).id);
        Msg(10400011);
        List<object> win = On("WIN_SHOW_HIDE");
        // A start confirmed by the server enters the COLLECT action. Cancelling clears collectId
        // and leaves the action.
        r.serverStartCollect(30001);
        Assert.True(r.ac.isDoingAction(ActionState.COLLECT));
        r.cancelCollect();
        Assert.Equal(0, PlayerData.getInstance().collectId);
        Assert.False(r.ac.isDoingAction(ActionState.COLLECT));
        // The collect window receives action 1 on start and action 2 on cancel.
        Assert.Equal(("Lua_CollectWindow", 1, 2), (((WinParam)win[0]).type, ((WinParam)win[0]).action, ((WinParam)win[1]).action));
        // END_COLLECT takes the id as a string and sends 10400003 with it as goods_id.
        MsgUtil.callFunc("END_COLLECT", "30001");
        Assert.Equal(30001L, Body<Proto.Proto10400003>(Msg(10400003)).goods_id);
    }

    [Fact]
    public void JumpLandsAndRushSendsDashesAndActs()
    {
        RolePlayer r = Enter();
        List<object> jumps = On("PLAYER_MAP_JUMP"), end = On("MOVE_END");
        r.roleJumpTo(V(1000, 500), 0);
        // The jump message carries the index of the scene cell at the landing point.
        Assert.Equal(Scene3DControl.getInstance().getCellByPos(V(1000, 500)).cell.index, ((Proto.Proto10400113)jumps[0]).cell_index);
        Assert.True(TestHost.Run(() => r.currentPoint.y > 10));
        Assert.True(TestHost.Run(() => end.Count == 1)); // lands after 2 * 400 / 1100 s
        Assert.Equal(V(1000, 500), r.currentPoint);
        Assert.Equal(V(2000, 500), r.getJumpTargetPoint(1200)); // the farthest walkable point ahead
        // Listens before the rush so that its dash message is captured.
        Listen();
        Mark m = new Mark();
        r.rushTo(V(1500, 800), 3, m);
        Assert.Equal(1500, Body<Proto.Proto10400117>(Msg(10400117)).pixel_x);
        // Movement stays locked during the rush. The arrival action runs once on landing, and then
        // movement is allowed again.
        Assert.False(r.roleCanMove());
        Assert.True(TestHost.Run(() => m.done == 1));
        Assert.Equal(V(1500, 800), r.currentPoint);
        Assert.True(r.roleCanMove());
    }

    [Fact]
    public void BuffsAndLife()
    {
        RolePlayer r = Enter();
        // The KONGJU buff moves the player by itself. After stopping it, the player stays within
        // 300 of the spawn point.
        r.startKongju(new BuffVo());
        Assert.True(TestHost.Run(() => r.currentPoint.x != 500));
        Assert.True(r.ac.isDoingAction(ActionState.KONGJU));
        r.stopKongju();
        r.stopMove(true);
        Assert.False(r.ac.isDoingAction(ActionState.KONGJU));
        Assert.True(Vector3.Distance(r.currentPoint, V(500, 500)) < 300);
        r.startBianXing(new BuffVo());
        Assert.True(r.ac.isDoingAction(ActionState.MAKEUPTOACT9));
        r.stopBianXing();
        Assert.False(r.ac.isDoingAction(ActionState.MAKEUPTOACT9));
        MsgUtil.callFunc("PLAYER_LEVEL_UP");
        // The level-up event reports the level to the SDK as "UpdateLevel 1".
        Assert.Equal("UpdateLevel 1", SDKInterface.told[SDKInterface.told.Count - 1]);
        ShadowMananger.instance.shadowState = true;
        MsgUtil.callFunc("SHADOW_STATE_CHANGE");
        ShadowMananger.instance.shadowState = false;
        // After SHADOW_STATE_CHANGE is raised while shadowState is true, the role's shadow child
        // stays inactive.
        Assert.False(r.root.transform.Find("shadow").gameObject.activeSelf);
        r.moveTo(V(1500, 500));
        MsgUtil.callFunc("PLAYER_STOP_WALK");
        Assert.False(r.ac.isDoingAction(0));
        Lua("function c_showReviveWindow() shown = {n = 1} end");
        // With noRelive set on the map, dying does not call c_showReviveWindow, so shown is never
        // set and the read gives 0.
        MapConfigData.getConfigData(10102).noRelive = 1;
        r.die();
        Assert.Equal(0, LuaConfigUtil.getConfigInt("shown", "n"));
        MapConfigData.getConfigData(10102).noRelive = 0;
        r.moveTo(V(1500, 500));
        // Dying while walking stops the walk, plays DEAD and calls the revive window.
        r.die();
        Lua("c_showReviveWindow = nil");
        Assert.False(r.ac.isDoingAction(0));
        Assert.Equal(Model_actName.DEAD, r.curAction);
        Assert.Equal(1, LuaConfigUtil.getConfigInt("shown", "n"));
        // Revive rebuilds the model: the "role" child is gone at first and comes back after
        // loading, with the role standing.
        r.revive();
        Assert.Null(r.root.transform.Find("role"));
        Assert.True(TestHost.Run(() => r.root.transform.Find("role") != null));
        Assert.Equal(Model_actName.STAND, r.curAction);
    }

    [Fact]
    public void PlayerDataKeepsSettingsAndSelectionAndTellsTheMovableSkill()
    {
        RolePlayer r = Enter();
        PlayerData pd = PlayerData.getInstance();
        // Unset settings read as 0, while MUSIC_VOLUME has a default of 50.
        Assert.Equal((50, 0), (pd.getSettingValue("MUSIC_VOLUME"), pd.getSettingValue("NO_SUCH")));
        pd.setSettingValue("IS_SHOCK", 1);
        // Selecting another thing clears the selection flag of the previous one.
        pd.selectedId = 30001;
        pd.selectedId = 20002;
        Assert.False(Thing(30001).selected);
        Assert.True(Thing(20002).selected);
        r.fightControl.curSkill = 7;
        // isDoingCanMoveSkill returns curSkill only while the skill state is set with its second
        // flag true, and 0 otherwise.
        r.ac.setActionState(ActionState.SKILL, true, true);
        Assert.Equal(7, pd.isDoingCanMoveSkill());
        r.ac.setActionState(ActionState.SKILL, false, true);
        Assert.Equal(0, pd.isDoingCanMoveSkill());
        Assert.Equal(1, pd.getSettingValue("IS_SHOCK"));
        ThingUtil.instance.removeThing(GlobalVar.roleId);
        Assert.Equal(0, pd.isDoingCanMoveSkill()); // no role object, as in a scene change
        pd.dispose();
        // dispose resets both the role data and the stored settings.
        Assert.Equal((0L, 0), (pd.data.roleId, pd.getSettingValue("IS_SHOCK")));
    }

    [Fact]
    public void CalDistanceMeasuresTwoClicksAndShowsTheRadiusCircle()
    {
        RolePlayer r = Enter();
        List<object> s = On("START_POINT"), e = On("END_POINT"), d = On("POINT_DIS");
        Transform thing = ContainerUtil.getConainer("Thing").transform;
        int n = thing.childCount;
        CalDistanceMananger c = CalDistanceMananger.getInstance();
        c.startDis(true);
        // Points are reported scaled by 100. Worked example: (100, 200) to (400, 600) is sqrt(300²
        // + 400²) = 500.
        c.setPos(V(1, 2));
        c.setPos(V(4, 6));
        Assert.Equal(("100, 0, 200", "400, 0, 600", 500), ((string)s[0], (string)e[0], (int)d[0]));
        // Each click adds one marker under the "Thing" container.
        Assert.Equal(n + 2, thing.childCount);
        MsgUtil.callFunc("SHOW_CIRCLE", "true");
        // A radius of 150 gives a cylinder scale of 3 in x and z, that is 2 × 150 / 100.
        MsgUtil.callFunc("CIRCLE_CHANGE", "150");
        Assert.Equal(new Vector3(3, 0.02f, 3), r.root.transform.Find("Cylinder").localScale);
        // Switching measuring off removes both markers and the circle.
        c.startDis(false);
        Assert.Equal(n, thing.childCount);
        Assert.Null(r.root.transform.Find("Cylinder"));
    }

    [Fact]
    public void CameraFollowsThePlayerAndShakesUnlessSwitchedOff()
    {
        RolePlayer r = Enter(2000);
        List<object> end = On("MOVE_END");
        r.moveTo(V(1500, 300));
        Assert.True(TestHost.Run(() => end.Count == 1));
        Transform cam = ContainerUtil.getConainer("camRoot2").transform;
        Vector3 followed = cam.position;
        Assert.NotEqual(Vector3.zero, followed);
        PlayerData.getInstance().setSettingValue("IS_SHOCK", 1);
        // With IS_SHOCK at 1 the shake is skipped, and the camera's local offset stays zero.
        ShakeUtil.beginShake(0.2f, 0.5f);
        Assert.Equal(Vector3.zero, cam.localPosition);
        PlayerData.getInstance().setSettingValue("IS_SHOCK", 0);
        ShakeUtil.beginShake(0.2f, 0.5f);
        Assert.NotEqual(Vector3.zero, cam.localPosition);
        // Waits up to 2 s for the shake to settle back to a zero offset.
        Assert.True(TestHost.Run(() => cam.localPosition.Equals(Vector3.zero), 2));
        Assert.Equal(followed, cam.position); // back with the player
    }
}
