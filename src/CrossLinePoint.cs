using UnityEngine;

namespace dalvanex.geom
{
    // A point where a ray crosses from one cell into the next (or leaves the mesh).
    public class CrossLinePoint
    {
        public Vector3 p;

        public CrossLinePoint(Vector3 p) { this.p = p; }
    }
}
