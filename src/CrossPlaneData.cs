using UnityEngine;
using dalvanex.geom;

// A cell lookup's result: the cell and the point placed on it (pos and foundPos are the same point).
public class CrossPlaneData
{
    public Cell cell;
    public Vector3 pos;
    public Vector3 foundPos;
}
