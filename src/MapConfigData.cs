using System.Collections.Generic;
using UnityEngine;

// A scene's row of the Lua table mapConfig (res/config/mapConfig.lua): flags, walls and safe areas.
public class MapConfigData
{
    // A wall across the map (x/z segment); roleId is its id, checked against RoleData.isWallClear.
    public class Wall
    {
        public long roleId;
        public float x1, z1, x2, z2;

        // True if sp→ep crosses the wall over x/z; hit gets the crossing point.
        public bool lineCrossWall(Vector3 sp, Vector3 ep, ref Vector3 hit)
        {
            float dx = ep.x - sp.x, dz = ep.z - sp.z, wx = x2 - x1, wz = z2 - z1;
            float d = dx * wz - dz * wx;
            if (d == 0) return false;
            float t = ((x1 - sp.x) * wz - (z1 - sp.z) * wx) / d;
            float u = ((x1 - sp.x) * dz - (z1 - sp.z) * dx) / d;
            if (t < 0 || t > 1 || u < 0 || u > 1) return false;
            hit = sp + (ep - sp) * t;
            return true;
        }
    }

    public int noRelive;
    public int no_level_protected;
    public List<Wall> wallList = new List<Wall>();
    public List<float[]> safeList = new List<float[]>(); // circles {x, z, r}

    private static Dictionary<int, MapConfigData> rows = new Dictionary<int, MapConfigData>();

    // The row of sceneId, or null if mapConfig has none.
    public static MapConfigData getConfigData(int sceneId)
    {
        MapConfigData d;
        if (rows.TryGetValue(sceneId, out d)) return d;
        string k = sceneId.ToString();
        if (LuaConfigUtil.getConfigString("mapConfig", k, "name") == null) return null;
        d = new MapConfigData();
        d.noRelive = LuaConfigUtil.getConfigInt("mapConfig", k, "noRelive");
        d.no_level_protected = LuaConfigUtil.getConfigInt("mapConfig", k, "no_level_protected");
        for (int i = 1; i <= LuaConfigUtil.getConfigLen("mapConfig", k, "walls"); i++)
        {
            Wall w = new Wall();
            w.roleId = LuaConfigUtil.getConfigInt("mapConfig", k, "walls", i, "id");
            w.x1 = LuaConfigUtil.getConfigInt("mapConfig", k, "walls", i, "x1");
            w.z1 = LuaConfigUtil.getConfigInt("mapConfig", k, "walls", i, "z1");
            w.x2 = LuaConfigUtil.getConfigInt("mapConfig", k, "walls", i, "x2");
            w.z2 = LuaConfigUtil.getConfigInt("mapConfig", k, "walls", i, "z2");
            d.wallList.Add(w);
        }
        for (int i = 1; i <= LuaConfigUtil.getConfigLen("mapConfig", k, "safe"); i++)
            d.safeList.Add(new float[] { LuaConfigUtil.getConfigInt("mapConfig", k, "safe", i, "x"),
                LuaConfigUtil.getConfigInt("mapConfig", k, "safe", i, "z"), LuaConfigUtil.getConfigInt("mapConfig", k, "safe", i, "r") });
        rows[sceneId] = d;
        return d;
    }
}
