/*
 * Builds a flat ribbon mesh along a polyline for drawing a trail: each segment becomes a quad
 * reaching width out on both sides of it in the XY plane, and consecutive quads share their
 * joining edge. U grows with path length times vScale, V runs from 0 to 1 across the ribbon, and
 * every vertex gets color c.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshUtil {
    public static Mesh CreateTrailMesh(Vector3[] positions, Color c, float width, float vScale)
    {
        Vector3 back = new Vector3(0, 0, -1.0f);
        List<Vector3> points = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> idx = new List<int>();

        // An empty array throws here; a single point yields a mesh with no vertices.
        Vector3 lastPos = positions[0];
        float vMapping = 0.0f;
        int lastCount0 = -1, lastCount1 = -1;
        for (int i = 1; i < positions.Length; ++i)
        {
            Vector3 curPos = positions[i];
            Vector3 diff = curPos - lastPos;
            diff.z = 0;
            float mag = Vector3.Magnitude(diff);
            diff.Normalize();

            // Crossing (0,0,-1) with the heading gives its XY perpendicular, e.g. heading (1,0,0)
            // gives (0,-1,0); if two points coincide in XY this is zero and the quad collapses
            // onto the line.
            Vector3 xDir = Vector3.Cross(back, diff);
            xDir.Normalize();
            Vector3 p0 = lastPos + xDir * width;
            Vector3 p1 = curPos + xDir * width;
            Vector3 p2 = lastPos - xDir * width;
            Vector3 p3 = curPos - xDir * width;

            float vMappingEnd = mag * vScale;

            // Only the first segment adds all four corners; later ones add just p1 and p3 and
            // reuse the previous end pair, so each joint keeps the previous segment's offset.
            if (lastCount0 == -1 || lastCount1 == -1)
            {
                points.Add(p0);
                points.Add(p1);
                points.Add(p2);
                points.Add(p3);

                uvs.Add(new Vector2(vMapping, 0));
                uvs.Add(new Vector2(vMapping + vMappingEnd, 0));
                uvs.Add(new Vector2(vMapping, 1));
                uvs.Add(new Vector2(vMapping + vMappingEnd, 1));

                idx.Add(points.Count - 4);
                idx.Add(points.Count - 3);
                idx.Add(points.Count - 1);

                idx.Add(points.Count - 4);
                idx.Add(points.Count - 1);
                idx.Add(points.Count - 2);

                lastCount0 = points.Count - 3;
                lastCount1 = points.Count - 1;
            }
            else
            {
                points.Add(p1);
                points.Add(p3);

                uvs.Add(new Vector2(vMapping + vMappingEnd, 0));
                uvs.Add(new Vector2(vMapping + vMappingEnd, 1));

                idx.Add(lastCount0);
                idx.Add(points.Count - 2);
                idx.Add(points.Count - 1);

                idx.Add(lastCount0);
                idx.Add(points.Count - 1);
                idx.Add(lastCount1);

                lastCount0 = points.Count - 2;
                lastCount1 = points.Count - 1;
            }

            lastPos = curPos;
            vMapping += vMappingEnd;
        }

        Color[] colors = new Color[points.Count];
        for (int j = 0; j < points.Count; ++j)
            colors[j] = c;

        Mesh m = new Mesh();
        m.vertices = points.ToArray();
        m.triangles = idx.ToArray();
        m.uv = uvs.ToArray();
        m.colors = colors;

        return m;
    }
}
