using UnityEngine;

// Ground queries on the current map (the mesh stands in for a downward ray).
public class MapUtil
{
    // The mesh height in metres under p (metres), or defY off the mesh; rayHeight and layer are the ray's (unused on the mesh).
    public static float GetGroundY(Vector3 p, float defY, float rayHeight, int layer)
    {
        CrossPlaneData d = Scene3DControl.getInstance().getRoundCellByPos(p * 100);
        return d == null ? defY : d.pos.y / 100;
    }
}
