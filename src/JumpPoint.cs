using System.Collections.Generic;
using UnityEngine;

namespace Assets.scripts.dalvanex
{
    // A jump point: take off at pos (within r), pass the mid points in order, land at target.
    public class JumpPoint
    {
        public int id;
        public float posX, posY, posZ;
        public float targetX, targetY, targetZ;
        public float r;
        public List<Vector3> midPoints;
    }
}
