/*
 * Reads the jump points listed in a Lua config table and links the scene area of each take-off
 * point to the area of its landing point. findPath then searches those one-way links breadth-first
 * for the shortest chain of jumps between two areas. The constructor looks cells up through
 * Scene3DControl, so the scene's cells must be loaded first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.scripts.dalvanex
{
    // The current map's jump points (map_<sceneId>.jumps) and routes between its areas through them.
    public class MapDivider
    {
        public static MapDivider instance;

        private Dictionary<int, JumpPoint> jumps = new Dictionary<int, JumpPoint>();
        private List<LinkStruct> links = new List<LinkStruct>();

        public MapDivider(string table)
        {
            // Values are read as ints, so fractional coordinates in the table lose their fraction.
            int n = LuaConfigUtil.getConfigLen(table, "jumps");
            for (int i = 1; i <= n; i++)
            {
                JumpPoint jp = new JumpPoint();
                jp.id = LuaConfigUtil.getConfigInt(table, "jumps", i, "id");
                jp.posX = LuaConfigUtil.getConfigInt(table, "jumps", i, "x");
                jp.posY = LuaConfigUtil.getConfigInt(table, "jumps", i, "y");
                jp.posZ = LuaConfigUtil.getConfigInt(table, "jumps", i, "z");
                jp.targetX = LuaConfigUtil.getConfigInt(table, "jumps", i, "tx");
                jp.targetY = LuaConfigUtil.getConfigInt(table, "jumps", i, "ty");
                jp.targetZ = LuaConfigUtil.getConfigInt(table, "jumps", i, "tz");
                jp.r = LuaConfigUtil.getConfigInt(table, "jumps", i, "r");
                jp.midPoints = new List<Vector3>();
                int m = LuaConfigUtil.getConfigLen(table, "jumps", i, "mid");
                // Each mid point is a three-element Lua array read as x, y, z at indices 1 to 3.
                for (int j = 1; j <= m; j++)
                    jp.midPoints.Add(new Vector3(LuaConfigUtil.getConfigInt(table, "jumps", i, "mid", j, 1),
                        LuaConfigUtil.getConfigInt(table, "jumps", i, "mid", j, 2), LuaConfigUtil.getConfigInt(table, "jumps", i, "mid", j, 3)));
                // A repeated id replaces the earlier point here, but both links are kept.
                jumps[jp.id] = jp;
                LinkStruct ls = new LinkStruct();
                ls.jumpPointKey = jp.id;
                ls.fromAreaId = Scene3DControl.getInstance().getRoundCellByPos(jp.posX, jp.posY, jp.posZ).cell.areaId;
                ls.toAreaId = Scene3DControl.getInstance().getRoundCellByPos(jp.targetX, jp.targetY, jp.targetZ).cell.areaId;
                links.Add(ls);
            }
        }

        // The jumps leading from area fromAreaId to toAreaId, in order (fewest jumps); null for the same area or no route.
        public List<LinkStruct> findPath(int fromAreaId, int toAreaId)
        {
            if (fromAreaId == toAreaId) return null;
            Dictionary<int, LinkStruct> via = new Dictionary<int, LinkStruct>();
            Queue<int> todo = new Queue<int>();
            todo.Enqueue(fromAreaId);
            via[fromAreaId] = null;
            while (todo.Count > 0)
            {
                int a = todo.Dequeue();
                foreach (LinkStruct ls in links)
                    if (ls.fromAreaId == a && !via.ContainsKey(ls.toAreaId)) { via[ls.toAreaId] = ls; todo.Enqueue(ls.toAreaId); }
            }
            if (!via.ContainsKey(toAreaId)) return null;
            List<LinkStruct> path = new List<LinkStruct>();
            // Follows the links back from the target and inserts each at the front. For example,
            // with links A→B (jump 1) and B→C (jump 2), the path from A to C is jump 1, then jump
            // 2.
            for (LinkStruct ls = via[toAreaId]; ls != null; ls = via[ls.fromAreaId]) path.Insert(0, ls);
            return path;
        }

        public JumpPoint getJumpPointData(int key)
        {
            // An unknown key throws KeyNotFoundException.
            return jumps[key];
        }
    }
}
