using System.Collections.Generic;
using UnityEngine;
using dalvanex.geom;
using Assets.scripts.dalvanex;

// The current map's walkable triangles (from the Lua table map_<sceneId>): cell lookups, A* paths and rays over x/z.
public class Scene3DControl
{
    private static Scene3DControl _instance;
    public static Scene3DControl getInstance()
    {
        if (_instance == null) _instance = new Scene3DControl();
        return _instance;
    }

    public int sceneId;
    public List<Cell> cells = new List<Cell>();

    // Loads res/config/map_<sceneId>.lua, builds the cells and MapDivider.instance, then calls done.
    public void loadMap(int sceneId, VoidCallback done)
    {
        string name = "map_" + sceneId;
        LoadManager.getInstance().Load(4, UrlManager.GetConfigPath(name + ".lua"), delegate (LoadRequest lr, object param)
        {
            LuaPackLoadParam lp = LoadManager.getInstance().getResource(lr, "map") as LuaPackLoadParam;
            LuaManager.getInstance().onDecompress(lp.fileName, lp.bytes);
            LoadManager.getInstance().returnResource(lp, "map");
            build(sceneId, name);
            if (done != null) done();
        }, null);
    }

    private void build(int id, string name)
    {
        sceneId = id;
        cells = new List<Cell>();
        int n = LuaConfigUtil.getConfigLen(name, "points");
        Vector3[] pts = new Vector3[n + 1];
        for (int i = 1; i <= n; i++)
            pts[i] = new Vector3(LuaConfigUtil.getConfigInt(name, "points", i, 1), LuaConfigUtil.getConfigInt(name, "points", i, 2), LuaConfigUtil.getConfigInt(name, "points", i, 3));
        // an edge (lower corner number * 100000 + higher) -> the cell and edge that has it, to link neighbours
        Dictionary<int, int[]> edges = new Dictionary<int, int[]>();
        n = LuaConfigUtil.getConfigLen(name, "cells");
        for (int i = 0; i < n; i++)
        {
            int[] k = new int[3];
            for (int j = 0; j < 3; j++) k[j] = LuaConfigUtil.getConfigInt(name, "cells", i + 1, j + 1);
            Vector3 a = pts[k[0]], b = pts[k[1]], c = pts[k[2]];
            if ((b.x - a.x) * (c.z - a.z) - (b.z - a.z) * (c.x - a.x) < 0) { int t = k[1]; k[1] = k[2]; k[2] = t; }
            Cell cell = new Cell();
            cell.index = i;
            for (int j = 0; j < 3; j++)
            {
                cell.v[j] = pts[k[j]];
                int key = System.Math.Min(k[j], k[(j + 1) % 3]) * 100000 + System.Math.Max(k[j], k[(j + 1) % 3]);
                int[] o;
                if (edges.TryGetValue(key, out o))
                {
                    cell.links[j] = o[0];
                    cells[o[0]].links[o[1]] = i;
                }
                else edges[key] = new int[] { i, j };
            }
            cells.Add(cell);
        }
        // area ids: the connected groups of cells, numbered from 1
        int area = 0;
        foreach (Cell c in cells)
        {
            if (c.areaId != 0) continue;
            area++;
            Stack<Cell> todo = new Stack<Cell>();
            c.areaId = area;
            todo.Push(c);
            while (todo.Count > 0)
                foreach (int l in todo.Pop().links)
                    if (l != -1 && cells[l].areaId == 0) { cells[l].areaId = area; todo.Push(cells[l]); }
        }
        MapDivider.instance = new MapDivider(name);
    }

    // The cell that holds p over x/z, or null off the mesh.
    public CrossPlaneData getCellByPos(Vector3 p)
    {
        return getRoundCellByPos(p, 0, -1);
    }

    public CrossPlaneData getCellByPos(Vector3 p, int range, int areaId)
    {
        return getRoundCellByPos(p, range, areaId);
    }

    public CrossPlaneData getRoundCellByPos(float x, float y, float z)
    {
        return getRoundCellByPos(new Vector3(x, y, z));
    }

    public CrossPlaneData getRoundCellByPos(Vector3 p)
    {
        return getRoundCellByPos(p, 50, -1);
    }

    // The nearest cell within range of p (only in areaId unless it is -1), with the nearest point on it; null if none.
    public CrossPlaneData getRoundCellByPos(Vector3 p, int range, int areaId)
    {
        CrossPlaneData r = null;
        float best = float.MaxValue;
        foreach (Cell c in cells)
        {
            if (areaId != -1 && c.areaId != areaId) continue;
            Vector3 q = c.closest(p.x, p.z);
            float d = Mathf.Sqrt((q.x - p.x) * (q.x - p.x) + (q.z - p.z) * (q.z - p.z));
            if (c.contains(p.x, p.z)) d = 0;
            if (d <= range && d < best)
            {
                best = d;
                r = new CrossPlaneData();
                r.cell = c;
                r.pos = r.foundPos = q;
                if (d == 0) break;
            }
        }
        return r;
    }

    // Follows the ray s→dir (over x/z) from cell c for len units; adds each crossing (and the exit) to pts.
    // Returns the border edge where the ray leaves the mesh, or null if it stays on the mesh for len.
    private Line2D trace(Vector3 s, Cell c, Vector3 dir, float len, List<CrossLinePoint> pts)
    {
        float m = Mathf.Sqrt(dir.x * dir.x + dir.z * dir.z);
        if (m == 0) return null;
        float dx = dir.x / m, dz = dir.z / m;
        for (int n = 0; n <= cells.Count; n++)
        {
            // the exit: the nearest edge the ray crosses outwards
            int e = -1;
            float t = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                Vector3 a = c.v[i], b = c.v[(i + 1) % 3];
                float nx = b.z - a.z, nz = a.x - b.x;
                float dn = dx * nx + dz * nz;
                if (dn <= 0) continue;
                float ti = ((a.x - s.x) * nx + (a.z - s.z) * nz) / dn;
                if (ti < t) { t = ti; e = i; }
            }
            if (e < 0 || t >= len) return null;
            if (pts != null) pts.Add(new CrossLinePoint(c.closest(s.x + dx * t, s.z + dz * t)));
            if (c.links[e] == -1) return new Line2D(c.v[e], c.v[(e + 1) % 3]);
            c = cells[c.links[e]];
        }
        return null;
    }

    // The border edge the ray from origin along dir meets within len past the role (the caller starts it 2·dir behind), or null.
    public Line2D rayCrossLastLine(Vector3 origin, Cell startCell, Vector3 dir, float len)
    {
        return trace(origin, startCell, dir, len + 2 * Mathf.Sqrt(dir.x * dir.x + dir.z * dir.z), null);
    }

    // start, then each point where the ray crosses into the next cell; the last is where it leaves the mesh.
    public List<CrossLinePoint> getRayPointList(Vector3 start, Vector3 dirNormalized)
    {
        CrossPlaneData d = getRoundCellByPos(start);
        if (d == null) return null;
        List<CrossLinePoint> list = new List<CrossLinePoint>();
        list.Add(new CrossLinePoint(d.pos));
        trace(d.pos, d.cell, dirNormalized, float.MaxValue, list);
        return list;
    }

    // True if the straight line a→b stays on the mesh.
    public bool CanWalkThePath(Vector3 a, Vector3 b)
    {
        CrossPlaneData d = getRoundCellByPos(a);
        Vector3 v = b - a;
        return d != null && trace(a, d.cell, v, Mathf.Sqrt(v.x * v.x + v.z * v.z), null) == null;
    }

    // A* over the cells, through the middles of the crossed edges, then straightened; the first point is from.
    // Null when either end is off the mesh or they are in different areas.
    public List<Vector3> findPath(Vector3 from, Vector3 to)
    {
        CrossPlaneData s = getRoundCellByPos(from), g = getRoundCellByPos(to);
        if (s == null || g == null || s.cell.areaId != g.cell.areaId) return null;
        int[] prev = new int[cells.Count];
        float[] cost = new float[cells.Count];
        for (int i = 0; i < cost.Length; i++) cost[i] = float.MaxValue;
        PriorityQueue<Cell, float> open = new PriorityQueue<Cell, float>();
        cost[s.cell.index] = 0;
        open.Enqueue(s.cell, 0);
        while (open.Count > 0)
        {
            Cell c = open.Dequeue();
            if (c == g.cell) break;
            for (int i = 0; i < 3; i++)
            {
                int l = c.links[i];
                if (l == -1) continue;
                float nc = cost[c.index] + Vector3.Distance(mid(c), mid(cells[l]));
                if (nc < cost[l])
                {
                    cost[l] = nc;
                    prev[l] = c.index;
                    open.Enqueue(cells[l], nc + Vector3.Distance(mid(cells[l]), g.pos));
                }
            }
        }
        List<Vector3> pts = new List<Vector3>();
        pts.Add(g.pos);
        for (Cell c = g.cell; c != s.cell; c = cells[prev[c.index]])
        {
            Cell p = cells[prev[c.index]];
            int e = System.Array.IndexOf(p.links, c.index);
            pts.Insert(0, (p.v[e] + p.v[(e + 1) % 3]) * 0.5f);
        }
        pts.Insert(0, from);
        // keep only the points a straight walk cannot skip
        List<Vector3> path = new List<Vector3>();
        path.Add(from);
        for (int i = 0; i < pts.Count - 1;)
        {
            int j = pts.Count - 1;
            while (j > i + 1 && !CanWalkThePath(pts[i], pts[j])) j--;
            path.Add(pts[j]);
            i = j;
        }
        return path;
    }

    private static Vector3 mid(Cell c)
    {
        return (c.v[0] + c.v[1] + c.v[2]) / 3f;
    }

    // True if p is in one of the current map's safe areas (MapConfigData).
    public bool isInSafeArea(Vector3 p)
    {
        MapConfigData cfg = MapConfigData.getConfigData(sceneId);
        if (cfg == null) return false;
        foreach (float[] a in cfg.safeList)
            if ((p.x - a[0]) * (p.x - a[0]) + (p.z - a[1]) * (p.z - a[1]) <= a[2] * a[2]) return true;
        return false;
    }
}
