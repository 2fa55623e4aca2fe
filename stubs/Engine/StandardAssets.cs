// Stand-in for the Standard Assets classes the game derives from or calls: ImageEffectBase
// (a camera effect with its material) and MeshCombineUtility (joins meshes into one).
using System.Collections.Generic;
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
    public Shader shader;
    Material effectMaterial;
    protected Material material { get { return effectMaterial ?? (effectMaterial = new Material(shader)); } }
    protected virtual void Start() { if (shader == null) enabled = false; }
}

public static class MeshCombineUtility
{
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    /// One mesh holding every instance's vertices moved by its matrix and the triangles of its submesh.
    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> triangles = new List<int>();
        foreach (MeshInstance c in combines)
        {
            if (c.mesh == null) continue;
            int first = vertices.Count;
            foreach (Vector3 v in c.mesh.vertices) vertices.Add(c.transform.MultiplyPoint(v));
            for (int i = 0; i < c.mesh.vertices.Length; i++) uv.Add(i < c.mesh.uv.Length ? c.mesh.uv[i] : Vector2.zero);
            foreach (int t in c.mesh.GetTriangles(c.subMeshIndex)) triangles.Add(first + t);
        }
        Mesh mesh = new Mesh { name = "Combined Mesh", vertices = vertices.ToArray(), uv = uv.ToArray() };
        mesh.triangles = triangles.ToArray();
        return mesh;
    }
}
