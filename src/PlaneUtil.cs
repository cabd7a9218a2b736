/*
 * Makes a flat regular polygon mesh in one of three axis planes and attaches it to a GameObject
 * for rendering. Vertex 0 is the middle. Vertices 1 to n lie on an ellipse whose diameters are the
 * two Size components. UVs map that ellipse onto the unit square, with the middle at (0.5, 0.5).
 * ToAxis places each 2D point in 3D.
 */
using UnityEngine;

namespace TELRELOR
{
    public static class PlaneUtil
    {
        /// <summary>
        /// Builds the polygon as a fan of triangles around its middle and puts it in the object's
        /// MeshFilter, adding the filter and a MeshRenderer when missing.
        /// </summary>
        public static Mesh Generate(PlaneDescription desc, GameObject go)
        {
            int n = desc.PolygonVertices;
            Vector3[] vertices = new Vector3[n + 1];
            Vector2[] uv = new Vector2[n + 1];
            int[] triangles = new int[n * 3];
            // With Center off, the whole shape moves by half its size so it spans from 0 to Size;
            // e.g. Size (2,4) puts the middle at (1,2) and the outline inside x 0..2, y 0..4.
            Vector2 offset = desc.Center ? Vector2.zero : desc.Size * 0.5f;

            vertices[0] = ToAxis(desc.NormalAxis, offset.x, offset.y);
            uv[0] = new Vector2(0.5f, 0.5f);
            for (int i = 0; i < n; i++)
            {
                // Rim points are spaced evenly from angle 0; e.g. n=4 gives 0, 90, 180 and 270
                // degrees.
                float angle = i * 2f * Mathf.PI / n;
                float u = 0.5f + 0.5f * Mathf.Cos(angle);
                float v = 0.5f + 0.5f * Mathf.Sin(angle);
                vertices[i + 1] = ToAxis(desc.NormalAxis, offset.x + (u - 0.5f) * desc.Size.x, offset.y + (v - 0.5f) * desc.Size.y);
                uv[i + 1] = new Vector2(u, v);
                triangles[i * 3] = 0;
                // The modulo closes the fan: for n=4 the triangles are (0,2,1), (0,3,2), (0,4,3)
                // and (0,1,4), all wound the same way.
                triangles[i * 3 + 1] = (i + 1) % n + 1;
                triangles[i * 3 + 2] = i + 1;
            }

            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            // Normals are recalculated from that winding, so all of them point to one side of the
            // plane.
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

            MeshFilter mf = go.GetComponent<MeshFilter>();
            if (mf == null)
            {
                mf = go.AddComponent<MeshFilter>();
            }
            mf.mesh = mesh;
            if (go.GetComponent<MeshRenderer>() == null)
            {
                go.AddComponent<MeshRenderer>();
            }
            return mesh;
        }

        /// <summary>
        /// Puts plane coordinates a and b on the two axes other than the normal; any axis but X or
        /// Y is treated as a normal along z.
        /// </summary>
        private static Vector3 ToAxis(PlaneDescription.AxisEnum axis, float a, float b)
        {
            switch (axis)
            {
                case PlaneDescription.AxisEnum.X:
                    return new Vector3(0f, a, b);
                case PlaneDescription.AxisEnum.Y:
                    return new Vector3(a, 0f, b);
                default:
                    return new Vector3(a, b, 0f);
            }
        }
    }
}
