/*
 * Builds one procedural mesh at Start on a newly created GameObject that gets a renderer with the
 * set material, a mesh filter and a mesh collider. The serialized mesh type picks a flat grid of
 * quads, one or two triangles from given positions, or a 14-vertex cube. Each shape fills the
 * shared vertex, UV and index lists in that order. The mesh is then optimized, given normals and
 * assigned to both the filter and the collider. The lists are fields, so they are cleared before
 * each build.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshGenerator : MonoBehaviour
{
    private List<Vector3> _vertices = new List<Vector3>();
    private List<Vector2> _uvs = new List<Vector2>();
    private List<int> _triangleIndexes = new List<int>();
    [SerializeField] private MeshType _meshType;
    [SerializeField] private string _meshName;
    private GameObject _customMeshObject;
    private MeshRenderer _meshRenderer;
    private MeshFilter _meshFilter;
    private MeshCollider _meshCollider;
    private Mesh _mesh;
    /// <summary>
    /// Scales only the cube; quads are one unit per cell, and triangles use the positions as given.
    /// </summary>
    [SerializeField] private float _size = 1f;
    
    /// <summary>
    /// Offset added to each quad grid vertex; the other shapes ignore it.
    /// </summary>
    [SerializeField] private Vector3 _spawnPosition;
    /// <summary>
    /// Cells along X and along Z; the grid has one more vertex than cells on each axis.
    /// </summary>
    [SerializeField] private int _numberOfQuadsXAxis;
    [SerializeField] private int _numberOfQuadsYAxis;
    [SerializeField] private Vector3[] _vertexPositions;
    [SerializeField] private Material _meshMaterial;
    private Vector2 _currentVertex2;
    private Vector3 _currentVertex3;
    void Start()
    {
        GenerateMesh(_meshType);
    }
    private void GenerateMesh(MeshType type)
    {
        ClearList();
        // Each call makes a new object at the world origin with a fresh mesh; this component's own
        // GameObject gets no mesh.
        _customMeshObject = new GameObject();
        _customMeshObject.name = "CustomMeshObject";
        _meshRenderer = _customMeshObject.AddComponent<MeshRenderer>();
        _meshRenderer.sharedMaterial = _meshMaterial;
        _meshFilter = _customMeshObject.AddComponent<MeshFilter>();
        _meshCollider = _customMeshObject.AddComponent<MeshCollider>();
        _mesh = new Mesh();
        _mesh.name = _meshName;
        
        // The switch reads the _meshType field. Each shape sets vertices, then UVs, then
        // triangles, and the UV and triangle steps rely on the vertex list the first step filled.
        switch (_meshType)
        {
            case MeshType.Quad:
                CreateQuadVertices(_mesh);
                CreateQuadUVs(_mesh);
                CreateQuadTriangles(_mesh);
                break;
            case MeshType.Triangle:
                CreateTriangleVertices(_mesh);
                CreateTriangleUVs(_mesh);
                CreateTriangles(_mesh);
                break;
            case MeshType.Cube:
                CreateCubeVertices(_mesh);
                CreateCubeUVs(_mesh);
                CreateCubeTriangles(_mesh);
                break;
        }
        _mesh.Optimize();
        // Normals are derived from the triangles, so they are computed only after all three arrays
        // are set.
        _mesh.RecalculateNormals();
        _meshFilter.mesh = _mesh;
        _meshCollider.sharedMesh = _mesh;
        if (Application.isEditor)
        {
            ClearList();
        }
    }

    private void CreateQuadVertices(Mesh mesh)
    {
        // Vertices are laid row by row along Z, with X+1 points per row along X, so vertex (x, y)
        // has index x + y*(X+1); with X=2 and Y=1 that gives 6 vertices.
        for (int y = 0; y < _numberOfQuadsYAxis + 1; y++)
        {
            for (int x = 0; x < _numberOfQuadsXAxis + 1; x++)
            {
                _currentVertex3 = new Vector3(x, 0, y) + _spawnPosition;
                _vertices.Add(_currentVertex3);
            }
        }
        mesh.vertices = _vertices.ToArray();
    }
    private void CreateTriangleVertices(Mesh mesh)
    {
        // Fewer than 3 positions leaves the mesh without vertices, yet CreateTriangles still adds
        // indices up to 2.
        if (_vertexPositions.Length < 3)
        {
            return;
        }
        for (int i = 0; i < _vertexPositions.Length; i++)
        {
            _vertices.Add(_vertexPositions[i]);
        }
        mesh.vertices = _vertices.ToArray();
    }
    
    private void CreateCubeVertices(Mesh mesh)
    {
        _vertices.Clear();
        // Vertices 0 to 7 are the cube corners; 8 to 13 repeat corners 0, 2, 1, 4, 3 and 5, so the
        // top, left and right faces can use different UVs.
        _vertices.Add(new Vector3(-0.5f, 0.5f,  0.5f) * _size);
        _vertices.Add(new Vector3(-0.5f, -0.5f, 0.5f) * _size);
        _vertices.Add(new Vector3(0.5f, 0.5f,   0.5f) * _size);
        _vertices.Add(new Vector3(0.5f, -0.5f,  0.5f) * _size);
        _vertices.Add(new Vector3(-0.5f, -0.5f, -0.5f) * _size);
        _vertices.Add(new Vector3(0.5f, -0.5f, -0.5f) * _size);
        _vertices.Add(new Vector3(-0.5f, 0.5f, -0.5f) * _size);
        _vertices.Add(new Vector3(0.5f, 0.5f, -0.5f) * _size);
        _vertices.Add(new Vector3(-0.5f, 0.5f, 0.5f) * _size);
        _vertices.Add(new Vector3(0.5f, 0.5f, 0.5f) * _size);
        _vertices.Add(new Vector3(-0.5f, -0.5f, 0.5f) * _size);
        _vertices.Add(new Vector3(-0.5f, -0.5f, -0.5f) * _size);
        _vertices.Add(new Vector3(0.5f,  -0.5f, 0.5f) * _size);
        _vertices.Add(new Vector3(0.5f, -0.5f, -0.5f) * _size);
        mesh.vertices = _vertices.ToArray();
    }

    private void CreateQuadUVs(Mesh mesh)
    {
        for (int y = 0; y < _numberOfQuadsYAxis + 1; y++)
        {
            for (int x = 0; x < _numberOfQuadsXAxis + 1; x++)
            {
                // Each UV equals the grid coordinate, so UVs run from 0 to the cell count and the
                // texture repeats once per cell if its wrap mode repeats.
                _currentVertex2 = new Vector2(x, y);
                _uvs.Add(_currentVertex2);
            }
        }
        mesh.uv = _uvs.ToArray();
    }

    private void CreateTriangleUVs(Mesh mesh)
    {
        for (int i = 0; i < _vertices.Count; i++)
        {
            // The Vector3 to Vector2 conversion drops z, so each UV is the vertex's x and y.
            _currentVertex2 = _vertices[i];
            _uvs.Add(_currentVertex2);
        }
        mesh.uv= _uvs.ToArray();
    }
    
    private void CreateCubeUVs(Mesh mesh)
    {
        _uvs.Clear();
        // Entry i is the UV of vertex i, so this list must keep the same length and order as the
        // cube vertices.
        _uvs.Add(new Vector2(1f, 0.5f));
        _uvs.Add(new Vector2(0.75f, 0.5f));
        _uvs.Add(new Vector2(1f, 0.25f));
        _uvs.Add(new Vector2(0.75f, 0.25f));
        _uvs.Add(new Vector2(0.5f, 0.5f));
        _uvs.Add(new Vector2(0.5f, 0.25f));
        _uvs.Add(new Vector2(0.25f, 0.5f));
        _uvs.Add(new Vector2(0.25f, 0.25f));
        _uvs.Add(new Vector2(0f, 0.5f));
        _uvs.Add(new Vector2(0f, 0.25f));
        _uvs.Add(new Vector2(0f, 0.75f));
        _uvs.Add(new Vector2(0.25f, 0.75f));
        _uvs.Add(new Vector2(0f, 0f));
        _uvs.Add(new Vector2(0.25f, 0f));
        mesh.uv = _uvs.ToArray();
    }
    
    private void CreateQuadTriangles(Mesh mesh)
    {
        for (int y = 0; y < _numberOfQuadsYAxis; y++)
        {
            for (int x = 0; x < _numberOfQuadsXAxis; x++)
            {
                // Each cell makes two triangles from its corners. With X=2, cell (0,0) gives 0, 3,
                // 1 and 1, 3, 4, where 3 is the vertex above 0 in the next row.
                _triangleIndexes.Add(x + y * (_numberOfQuadsXAxis + 1));
                _triangleIndexes.Add(x + y * (_numberOfQuadsXAxis + 1) + _numberOfQuadsXAxis + 1);
                _triangleIndexes.Add(x + y * (_numberOfQuadsXAxis + 1) + 1);
                _triangleIndexes.Add(x + y * (_numberOfQuadsXAxis + 1) + 1);
                _triangleIndexes.Add(x + y * (_numberOfQuadsXAxis + 1) + _numberOfQuadsXAxis + 1);
                _triangleIndexes.Add(x + y * (_numberOfQuadsXAxis + 1) + _numberOfQuadsXAxis + 2);
            }
        }
        mesh.triangles = _triangleIndexes.ToArray();
    }

    /// <summary>
    /// The second triangle uses indices 3 and 4, so it is added only from 5 vertex positions on.
    /// </summary>
    private void CreateTriangles(Mesh mesh)
    {
        _triangleIndexes.Add(0);
        _triangleIndexes.Add(1);
        _triangleIndexes.Add(2);
        if (_vertices.Count > 4)
        {
            _triangleIndexes.Add(3);
            _triangleIndexes.Add(4);
            _triangleIndexes.Add(2);
        }
        mesh.triangles = _triangleIndexes.ToArray();
    }
    
    private void CreateCubeTriangles(Mesh mesh)
    {
        // Twelve triangles, two per face, given as 36 indices into the 14 cube vertices.
        var triangles = new[]
        {
            //FrontFace
            3, 2, 0,
            0, 1, 3,
            
            //BackFace Counter Clock wise
            7, 5, 4,
            4, 6, 7,
            
            //Face Top
            9, 7, 6,
            6, 8, 9,
            
            //Face Down
            5, 3, 1,
            1, 4, 5,
            
            // Face Left
            11, 10, 8,
            8, 6, 11,
            
            //Face Right
            7, 9, 12,
            12, 13, 7
        };
        mesh.triangles = triangles;
    }
    
    private void ClearList()
    {
        // Clearing all three lists keeps a rebuild from appending to the previous shape's data.
        _vertices.Clear();
        _uvs.Clear();
        _triangleIndexes.Clear();
    }
}
