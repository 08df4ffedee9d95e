using UnityEngine;

namespace dalvanex.geom
{
    // An edge of a cell, pointA→pointB in the cell's counter-clockwise order (outside on its right).
    public class Line2D
    {
        public Vector3 pointA;
        public Vector3 pointB;

        public Line2D(Vector3 a, Vector3 b) { pointA = a; pointB = b; }

        public bool isSameLine(Line2D other)
        {
            return (same(pointA, other.pointA) && same(pointB, other.pointB)) || (same(pointA, other.pointB) && same(pointB, other.pointA));
        }

        private static bool same(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
    }
}
