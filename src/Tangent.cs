/*
 * Computes per-vertex tangents from a mesh's positions, normals and UVs and writes them back to
 * the mesh. Each triangle contributes the directions in which its U and V coordinates grow, and
 * these are summed per vertex. The U sum is then made perpendicular to the normal, and the fourth
 * component records whether the V sum agrees with normal cross tangent.
 */
using System;
using UnityEngine;

[Serializable]
public class Tangent : MonoBehaviour
{
    public Tangent()
    {
    }

    public virtual void CreateTangent(Mesh theMesh)
    {
        int vertexCount = theMesh.vertexCount;
        Vector3[] vertices = theMesh.vertices;
        Vector3[] normals = theMesh.normals;
        Vector2[] uv = theMesh.uv;
        // Normals and uv are expected to hold one entry per vertex.
        int[] triangles = theMesh.triangles;
        int triangleCount = triangles.Length / 3;
        Vector4[] tangents = new Vector4[vertexCount];
        Vector3[] tan1 = new Vector3[vertexCount];
        Vector3[] tan2 = new Vector3[vertexCount];
        int index = 0;
        for (int i = 0; i < triangleCount; i++)
        {
            int i1 = triangles[index];
            int i2 = triangles[index + 1];
            int i3 = triangles[index + 2];
            Vector3 v1 = vertices[i1];
            Vector3 v2 = vertices[i2];
            Vector3 v3 = vertices[i3];
            Vector2 w1 = uv[i1];
            Vector2 w2 = uv[i2];
            Vector2 w3 = uv[i3];
            float x1 = v2.x - v1.x;
            float x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y;
            float y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z;
            float z2 = v3.z - v1.z;
            float s1 = w2.x - w1.x;
            float s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y;
            float t2 = w3.y - w1.y;
            // This is the inverse of the UV determinant. UVs (0,0), (1,0), (0,1) give r = 1, sdir
            // equal to edge v2 - v1 and tdir equal to edge v3 - v1; a triangle with zero UV area
            // makes r infinite.
            float r = 1f / (s1 * t2 - s2 * t1);
            Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
            Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);
            tan1[i1] = tan1[i1] + sdir;
            tan1[i2] = tan1[i2] + sdir;
            tan1[i3] = tan1[i3] + sdir;
            tan2[i1] = tan2[i1] + tdir;
            tan2[i2] = tan2[i2] + tdir;
            tan2[i3] = tan2[i3] + tdir;
            index += 3;
        }
        for (int i = 0; i < vertexCount; i++)
        {
            Vector3 n = normals[i];
            Vector3 tangent = tan1[i];
            // Normalizes n and turns tangent into a unit vector perpendicular to it.
            Vector3.OrthoNormalize(ref n, ref tangent);
            tangents[i].x = tangent.x;
            tangents[i].y = tangent.y;
            tangents[i].z = tangent.z;
            // w is -1 where the UV mapping is mirrored, so shaders can flip the rebuilt bitangent.
            float handedness = (Vector3.Dot(Vector3.Cross(n, tangent), tan2[i]) >= 0f) ? 1f : -1f;
            tangents[i].w = handedness;
        }
        theMesh.tangents = tangents;
    }
    public virtual void Main()
    {
    }
}
