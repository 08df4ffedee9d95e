/*
 * Loads map 10102 through Scene3DControl.loadMap and waits for its callback. It then checks path
 * finding, routes between areas through MapDivider jump points, rays to the mesh border, border
 * normals, and the config's safe area and walls. Map returns the same singleton each time, after
 * the load has completed. The V helper takes x and z first and the height last, so V(3500, 500) is
 * a ground point and V(2500, 500, 400) sits 400 up.
 */
using System.Collections.Generic;
using Assets.scripts.dalvanex;
using dalvanex.geom;
using dalvanex.util;
using UnityEngine;
using Xunit;

// Map of scene 10102 (res/config/map_10102.lua, mapConfig.lua): an L-shaped area 1 at height 0,
// a square area 2 (x 3000..4000, z 0..1000) at height 200, jump 1 over the gap.
[Collection("engine")]
public class MapTests
{
    static Scene3DControl Map()
    {
        TestHost.Boot();
        bool done = false;
        // loadMap reports completion through its callback, and Run ticks the engine until that
        // callback has fired.
        Scene3DControl.getInstance().loadMap(10102, () => done = true);
        Assert.True(TestHost.Run(() => done));
        return Scene3DControl.getInstance();
    }

    static Vector3 V(float x, float z, float y = 0) { return new Vector3(x, y, z); }

    [Fact]
    public void FindPathGoesAroundTheCornerFromTheStart()
    {
        Scene3DControl m = Map();
        // The straight line from 1900,900 to 900,1900 passes 1400,1400 in the L's missing corner,
        // so the path needs at least one bend.
        List<Vector3> p = m.findPath(V(1900, 900), V(900, 1900));
        Assert.Equal(V(1900, 900), p[0]);
        Assert.Equal(V(900, 1900), p[p.Count - 1]);
        Assert.True(p.Count >= 3);
        // Each leg has to be walkable on its own for the path to count as valid.
        for (int i = 1; i < p.Count; i++) Assert.True(m.CanWalkThePath(p[i - 1], p[i]));
        // findPath gives null between the two areas, which are joined by a jump and not by the
        // mesh.
        Assert.Null(m.findPath(V(500, 500), V(3500, 500)));
    }

    [Fact]
    public void RouteAcrossAreasUsesTheJumpPointWithItsMidPoint()
    {
        Scene3DControl m = Map();
        int a1 = m.getCellByPos(V(500, 500)).cell.areaId, a2 = m.getCellByPos(V(3500, 500)).cell.areaId;
        Assert.NotEqual(a1, a2);
        // Area 2 stands at height 200, as read from the cell position.
        Assert.Equal(200, m.getCellByPos(V(3500, 500)).pos.y);
        // A route from an area to itself is null, not an empty list.
        Assert.Null(MapDivider.instance.findPath(a1, a1));
        List<LinkStruct> r = MapDivider.instance.findPath(a1, a2);
        JumpPoint jp = MapDivider.instance.getJumpPointData(r[0].jumpPointKey);
        Assert.Single(r);
        // Jump 1 leaves area 1 at x 1900 and lands at x 3100, height 200. Its first mid point sits
        // at x 2500, halfway along (1900 + 3100) / 2, and 400 up.
        Assert.Equal(new[] { 1900f, 3100f, 200f }, new[] { jp.posX, jp.targetX, jp.targetY });
        Assert.Equal(V(2500, 500, 400), jp.midPoints[0]);
        // The reverse route uses jump 2.
        Assert.Equal(2, MapDivider.instance.getJumpPointData(MapDivider.instance.findPath(a2, a1)[0].jumpPointKey).id);
    }

    [Fact]
    public void RayTowardsAnOffMeshTargetEndsAtTheBorder()
    {
        Scene3DControl m = Map();
        // 500,3000 is far off the mesh, and no round cell is found for it.
        Assert.Null(m.getRoundCellByPos(V(500, 3000)));
        // Casting north from 500,500, the last crossing point lies on the L's top border at z
        // 2000.
        List<CrossLinePoint> l = m.getRayPointList(V(500, 500), new Vector3(0, 0, 1));
        Vector3 end = m.getRoundCellByPos(l[l.Count - 1].p).foundPos;
        Assert.Equal(500, end.x, 2);
        Assert.Equal(2000, end.z, 2);
        // 500,2040 is just outside the border, yet near enough for getRoundCellByPos to find a
        // cell.
        Assert.NotNull(m.getRoundCellByPos(V(500, 2040)));
        // 2400,500 lies in the gap. A cell is still found when 500 and -1 are passed, while
        // getCellByPos restricted to an area id that is not on this map gives null.
        Assert.NotNull(m.getRoundCellByPos(V(2400, 500), 500, -1));
        Assert.Null(m.getCellByPos(V(2400, 500), 500, m.getCellByPos(V(3500, 500)).cell.areaId + 5));
    }

    [Fact]
    public void CanWalkThePathStopsAtBordersAndGaps()
    {
        Scene3DControl m = Map();
        Assert.True(m.CanWalkThePath(V(500, 500), V(1500, 500)));
        // Only the first walk stays on the mesh. The second crosses the missing corner and the
        // third crosses the gap to area 2.
        Assert.False(m.CanWalkThePath(V(500, 500), V(1500, 1500)));
        Assert.False(m.CanWalkThePath(V(1900, 500), V(3100, 500)));
    }

    [Fact]
    public void RayCrossLastLineGivesTheBorderAndItsOutwardNormal()
    {
        Scene3DControl m = Map();
        Cell c = m.getCellByPos(V(1500, 500)).cell;
        // A ray 100 long east from 1500,500 stays inside the mesh and returns no line. With length
        // 600 it reaches the border at x 2000.
        Assert.Null(m.rayCrossLastLine(V(1500, 500), c, new Vector3(1, 0, 0), 100));
        Line2D line = m.rayCrossLastLine(V(1500, 500), c, new Vector3(1, 0, 0), 600);
        Assert.Equal(2000, line.pointA.x);
        Assert.Equal(2000, line.pointB.x);
        // RolePlayer.onJoyMove: a positive dot means the step target lies past the border
        Vector3 n = MathUtil.getLineNormal(line.pointA, line.pointB);
        Assert.True(n.x * (2100 - line.pointA.x) > 0);
    }

    [Fact]
    public void BorderNormalsPointOutAsVector3AndInAsVector2()
    {
        Scene3DControl m = Map();
        // For each border edge, where the link is -1, d points from the edge's start vertex toward
        // the triangle's centroid, which is inward.
        foreach (Cell c in m.cells)
        {
            Vector2[] p = { c.pointA, c.pointB, c.pointC };
            Vector2 mid = new Vector2((p[0].x + p[1].x + p[2].x) / 3, (p[0].y + p[1].y + p[2].y) / 3);
            for (int i = 0; i < 3; i++)
            {
                if (c.links[i] != -1) continue;
                Vector2 d = new Vector2(mid.x - p[i].x, mid.y - p[i].y);
                // RolePlayer.getJoyPath: a negative dot means outside
                Assert.True(MathUtil.dotVector2(MathUtil.getLineNormal(p[i], p[(i + 1) % 3]), d) > 0);
                // The Vector3 overload uses the vertices in v, and its x,z normal points away from
                // the centroid, the opposite sign of the Vector2 result.
                Vector3 n = MathUtil.getLineNormal(c.v[i], c.v[(i + 1) % 3]);
                Assert.True(n.x * d.x + n.z * d.y < 0);
            }
        }
    }

    [Fact]
    public void SafeAreaAndWallsComeFromMapConfig()
    {
        Scene3DControl m = Map();
        // 600,600 lies inside the safe area and 1500,500 does not.
        Assert.True(m.isInSafeArea(V(600, 600)));
        Assert.False(m.isInSafeArea(V(1500, 500)));
        MapConfigData.Wall w = MapConfigData.getConfigData(10102).wallList[0];
        Vector3 hit = Vector3.zero;
        // The segment along x 300 from z 1400 to 1600 crosses the first wall, and hit is set to
        // the crossing at z 1500. The segment ending at z 1450 and the one at x 700 miss it.
        Assert.True(w.lineCrossWall(V(300, 1400), V(300, 1600), ref hit));
        Assert.Equal(1500, hit.z, 2);
        Assert.False(w.lineCrossWall(V(300, 1400), V(300, 1450), ref hit));
        Assert.False(w.lineCrossWall(V(700, 1400), V(700, 1600), ref hit));
        // A map id with no config returns null.
        Assert.Null(MapConfigData.getConfigData(1));
    }
}
