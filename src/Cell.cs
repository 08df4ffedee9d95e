using UnityEngine;

namespace dalvanex.geom
{
    // A walkable triangle: corners v counter-clockwise over x/z (pixel units, y up);
    // links[i] is the cell across edge v[i]→v[i+1], -1 on a border.
    public class Cell
    {
        public int index;
        public int areaId;
        public Vector3[] v = new Vector3[3];
        public int[] links = { -1, -1, -1 };

        public Vector2 pointA { get { return new Vector2(v[0].x, v[0].z); } }
        public Vector2 pointB { get { return new Vector2(v[1].x, v[1].z); } }
        public Vector2 pointC { get { return new Vector2(v[2].x, v[2].z); } }

        public bool contains(float x, float z)
        {
            for (int i = 0; i < 3; i++)
            {
                Vector3 a = v[i], b = v[(i + 1) % 3];
                float ex = b.x - a.x, ez = b.z - a.z;
                // distance inside the edge; a tenth of a unit of slack keeps points on an edge
                if ((ex * (z - a.z) - ez * (x - a.x)) / Mathf.Sqrt(ex * ex + ez * ez) < -0.1f) return false;
            }
            return true;
        }

        // The point of the triangle nearest to (x, z), with the triangle's height there.
        public Vector3 closest(float x, float z)
        {
            if (contains(x, z))
            {
                Vector3 a = v[0], b = v[1], c = v[2];
                float d = (b.x - a.x) * (c.z - a.z) - (b.z - a.z) * (c.x - a.x);
                float wb = ((x - a.x) * (c.z - a.z) - (z - a.z) * (c.x - a.x)) / d;
                float wc = ((b.x - a.x) * (z - a.z) - (b.z - a.z) * (x - a.x)) / d;
                return new Vector3(x, a.y + wb * (b.y - a.y) + wc * (c.y - a.y), z);
            }
            Vector3 best = v[0];
            float bd = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                Vector3 a = v[i], b = v[(i + 1) % 3];
                float ex = b.x - a.x, ez = b.z - a.z;
                float t = System.Math.Clamp(((x - a.x) * ex + (z - a.z) * ez) / (ex * ex + ez * ez), 0f, 1f);
                Vector3 p = a + (b - a) * t;
                float d = (p.x - x) * (p.x - x) + (p.z - z) * (p.z - z);
                if (d < bd) { bd = d; best = p; }
            }
            return best;
        }
    }
}
