/*
 * Parses a comma-separated number list into vertex positions and assigns them to the attached mesh
 * at start.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class WriteMesh : MonoBehaviour
{
    /// <summary>
    /// Read in groups of three, so its count must be a multiple of three.
    /// </summary>
    private string meshDef;

    public WriteMesh()
    {
        meshDef = "0.0,0.5,0.0,0.0,-0.5,-0.5,-0.5,-0.5,0.0,0.0,0.5,0.0,0.5,-0.5,0.0,0.0,-0.5,-0.5,0.0,0.5,0.0,0.0,-0.5,0.5,0.5,-0.5,0.0,0.0,0.5,0.0,-0.5,-0.5,0.0,0.0,-0.5,0.5,0.0,-0.5,0.5,0.0,-0.5,-0.5,0.5,-0.5,0.0,-0.5,-0.5,0.0";
    }

    public virtual void Start()
    {
        Mesh mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
        UnityScript.Lang.Array verts = new UnityScript.Lang.Array();
        string[] vs = meshDef.Split(","[0]);
        // Each triple becomes one vertex with its second and third values swapped, so
        // "0.0,0.5,0.0" yields (0, 0, 0.5).
        for (int i = 0; i < vs.Length; i += 3) verts.Add(new Vector3(UnityBuiltins.parseFloat(vs[i]), UnityBuiltins.parseFloat(vs[i + 2]), UnityBuiltins.parseFloat(vs[i + 1])));
        mesh.vertices = (Vector3[])verts.ToBuiltin(typeof(Vector3));
    }

    public virtual void Update() {}
    public virtual void Main() {}
}
