/*
 * Keeps the current scene's things in one map keyed by role id, which frameScript ticks and
 * findTarget searches. After init, each userInfoComplete event removes and disposes every thing
 * and loads the scene named in PlayerData. Inside the load callback it places the local role at
 * the "map_<sceneId>" config's spawn, then adds each configured monster and each other player.
 * GlobalVar.isMapLoading stays true from the load request until that callback runs. An add under
 * an id that is already stored replaces that entry.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The things of the current scene by id. On userInfoComplete it enters the role's map: loads it, puts
/// the local player at the map's spawn and the map's monsters and other players in it.
/// </summary>
public class ThingUtil
{
    /// <summary>
    /// Shared instance; init must run on it before the first userInfoComplete, or the scene is
    /// never filled.
    /// </summary>
    public static ThingUtil instance = new ThingUtil();

    /// <summary>
    /// Monsters are stored under MonsterData.roleId, the local player under GlobalVar.roleId and
    /// other players under UsData.roleId.
    /// </summary>
    private Dictionary<long, ThingPlayer> things = new Dictionary<long, ThingPlayer>();

    public void init()
    {
        MsgUtil.addEventListener("userInfoComplete", onUserInfoComplete);
    }

    public ThingPlayer getThingById(long id)
    {
        // TryGetValue leaves t null for an unknown id, so callers get null rather than an
        // exception.
        ThingPlayer t;
        things.TryGetValue(id, out t);
        return t;
    }

    public List<long> getThingIds()
    {
        // Returns a copy of the keys, so callers such as onUserInfoComplete can remove things
        // while looping over it.
        return new List<long>(things.Keys);
    }

    public void removeThing(long id)
    {
        ThingPlayer t = getThingById(id);
        if (t == null) return;
        things.Remove(id);
        t.dispose();
    }

    public void addNpc(MonsterData md)
    {
        AnimalPlayer a = new AnimalPlayer();
        a.data = md;
        a.setPosPoint(md.px, md.py, md.pz);
        a.direction = md.dir;
        a.loadBody();
        things[md.roleId] = a;
    }

    // The local player, with PlayerData's role data, at p.
    public RolePlayer addRole(Vector3 p)
    {
        RolePlayer r = new RolePlayer();
        r.data = PlayerData.getInstance().data;
        // GlobalVar.roleId is the key that findTarget reads the player's position from and that
        // isTargetSuit excludes.
        things[GlobalVar.roleId] = r;
        r.setPosPoint(p.x, p.y, p.z);
        r.loadBody();
        return r;
    }

    // Another player, with its data, at p.
    public UserPlayer addUser(UsData ud, Vector3 p)
    {
        UserPlayer u = new UserPlayer(null);
        u.data = ud;
        things[ud.roleId] = u;
        u.setPosPoint(p.x, p.y, p.z);
        return u;
    }

    // The selected id; with nothing selected, the nearest suitable target; 0 if none.
    public long findTarget(bool isAuto)
    {
        long id = PlayerData.getInstance().selectedId;
        // A nonzero selection is returned as it is, without the isTargetSuit check.
        if (id != 0) return id;
        // The local player must already be stored by addRole, because its position is read without
        // a null check.
        Vector3 me = getThingById(GlobalVar.roleId).currentPoint;
        float best = float.MaxValue;
        foreach (long i in getThingIds())
        {
            float d = Vector3.Distance(getThingById(i).currentPoint, me);
            // Keeps the closest suitable thing. For example, suitable monsters at distances 5 and
            // 3 give the id of the one at 3. With none suitable, 0 is returned. Because the test
            // is a strict less-than, the first thing enumerated wins a tie.
            if (isTargetSuit(i, isAuto) && d < best)
            {
                best = d;
                id = i;
            }
        }
        return id;
    }

    // True for a living monster or other player that is not collected.
    public bool isTargetSuit(long roleId, bool isAuto)
    {
        // The cast yields null for things that are not AnimalPlayer, so those fail the test. The
        // local player, collectable monsters and dead things fail too.
        AnimalPlayer t = getThingById(roleId) as AnimalPlayer;
        return t != null && roleId != GlobalVar.roleId && (t.data.kind == AnKind.MONSTER || t.data.kind == AnKind.USER)
            && !t.data.isCollect && t.curAction != Model_actName.DEAD;
    }

    public void frameScript(float deltaTime)
    {
        // Loops over a copy of the values, so a thing's frameScript can add or remove things
        // without breaking the loop.
        foreach (ThingPlayer t in new List<ThingPlayer>(things.Values)) t.frameScript(deltaTime);
    }

    private void onUserInfoComplete(object o)
    {
        foreach (long id in getThingIds()) removeThing(id);
        int sceneId = PlayerData.getInstance().data.scene_id;
        // The config table name; for example, scene 1001 gives "map_1001".
        string map = "map_" + sceneId;
        GlobalVar.isMapLoading = true;
        Scene3DControl.getInstance().loadMap(sceneId, delegate
        {
            GlobalVar.isMapLoading = false;
            PlayerData.getInstance().changeSceneTime = Time.realtimeSinceStartup;
            // The role is added before monsters and players, so findTarget can read its position
            // once the load is done.
            addRole(new Vector3(LuaConfigUtil.getConfigInt(map, "spawn", "x"), LuaConfigUtil.getConfigInt(map, "spawn", "y"), LuaConfigUtil.getConfigInt(map, "spawn", "z")));
            // Config lists are 1-based, as Lua arrays are, so i runs from 1 up to and including
            // the length.
            for (int i = 1; i <= LuaConfigUtil.getConfigLen(map, "monsters"); i++)
            {
                MonsterData md = new MonsterData(LuaConfigUtil.getConfigInt(map, "monsters", i, "id"), LuaConfigUtil.getConfigInt(map, "monsters", i, "objId"));
                md.kind = AnKind.MONSTER;
                // Only the value 1 marks a collectable monster, and isTargetSuit skips
                // collectables.
                md.isCollect = LuaConfigUtil.getConfigInt(map, "monsters", i, "collect") == 1;
                md.px = LuaConfigUtil.getConfigInt(map, "monsters", i, "x");
                md.py = LuaConfigUtil.getConfigInt(map, "monsters", i, "y");
                md.pz = LuaConfigUtil.getConfigInt(map, "monsters", i, "z");
                md.dir = LuaConfigUtil.getConfigInt(map, "monsters", i, "dir");
                addNpc(md);
            }
            for (int i = 1; i <= LuaConfigUtil.getConfigLen(map, "players"); i++)
            {
                UsData ud = new UsData();
                // The config id becomes the role id, and therefore the player's key in things.
                ud.roleId = LuaConfigUtil.getConfigInt(map, "players", i, "id");
                ud.kind = AnKind.USER;
                ud.lvl = LuaConfigUtil.getConfigInt(map, "players", i, "lvl");
                addUser(ud, new Vector3(LuaConfigUtil.getConfigInt(map, "players", i, "x"), LuaConfigUtil.getConfigInt(map, "players", i, "y"), LuaConfigUtil.getConfigInt(map, "players", i, "z")));
            }
        });
    }
}
