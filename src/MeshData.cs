/*
 * MeshData bundles vertex, UV and triangle arrays, and ApplyMeshData swaps a MeshFilter's mesh for
 * a fresh one built from them, then optimizes it and recomputes normals.
 */
using UnityEngine;

public struct MeshData
{
    public Vector3[] Vertices { get { return _vertices; } }
    public Vector2[] Uvs { get { return _uvs; } }
    public int[]  Triangles { get { return _triangles; } }

    private Vector3[] _vertices;
    private Vector2[] _uvs;
    private int[] _triangles;

    public MeshData(Vector3[] vertices, Vector2[] uvs, int[] triangles)
    {
        _vertices = vertices;
        _uvs = uvs;
        _triangles = triangles;
    }
}

public static class MeshFilterExts
{
    public static void ApplyMeshData(this MeshFilter meshFilter, MeshData meshData)
    {
        meshFilter.mesh.Clear();
        // The filter's own mesh is replaced below, so it is destroyed rather than left behind.
        Object.Destroy(meshFilter.mesh);

        meshFilter.mesh = new Mesh();
        // Vertices go in before triangles because triangle indices are checked against the current
        // vertex count; uv length must equal the vertex count.
        meshFilter.mesh.vertices = meshData.Vertices;
        meshFilter.mesh.uv = meshData.Uvs;
        meshFilter.mesh.triangles = meshData.Triangles;
        meshFilter.mesh.Optimize();
        meshFilter.mesh.RecalculateNormals();
    }
}
