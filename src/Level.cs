/*
 * Builds one merged mesh and collider for a group of voxel children. In the greedy path, the
 * children's voxel positions fill an occupancy grid, which is scanned into boxes; each box grows
 * up a column, then along z, then along x. Each box becomes a scaled copy of the grid's reference
 * cube, and for grass voxels the controller is asked for grass on exposed tops. All boxes are then
 * combined into this object's mesh and collider, and the temporary objects are destroyed.
 * SetAsGameplayLevel instead merges the children's own meshes, and SetAsEditorLevel removes the
 * merged components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level : MonoBehaviour
{
    private LevelController _controller;
    private VoxelType _type;
    private GridData _gridData;
    private MeshFilter _meshFilter;
    private MeshRenderer _meshRenderer;
    private MeshCollider _meshCollider;
    private List<MeshFilter> _filters = new List<MeshFilter>();
    private CombineInstance[] _combine;
    private GameObject _newMeshObject;
    private MeshRenderer _newMeshRenderer;
    private MeshFilter _newMeshFilter;
    private MeshData _newMeshData;
    /// <summary>
    /// The open box's extent in cells; a _sizeY of 0 means no box is open.
    /// </summary>
    private int _sizeX;
    private int _sizeY;
    private int _sizeZ;
    private float _newPosX;
    private float _newPosY;
    private float _newPosZ;
    /// <summary>
    /// The number of filled cells found in the z layer or x slab under test.
    /// </summary>
    private int _counter;
    private Vector3Int _newMeshSize;
    private Vector3 _newMeshPosition;
    private List<Vector3> _vertices = new List<Vector3>();
    private Yielders _yielders = new Yielders();
    /// <summary>
    /// Occupancy indexed [x, y, z] in grid cells; true means a voxel is still waiting to be put
    /// into a box.
    /// </summary>
    private bool[,,] _levelSpots;
    /// <summary>
    /// The first-scanned, lowest cell of the box being built; every box offset is measured from it.
    /// </summary>
    private Vector3Int _startPosition;
    /// <summary>
    /// Coordinates of the single cell tested before a full layer or slab is absorbed.
    /// </summary>
    private int _checkerX;
    private int _checkerY;
    private int _checkerZ;

    public IEnumerator GreedyMeshLevel(LevelController controller, VoxelType type, GridData data, Material material, PhysicMaterial physicMaterial)
    {
        // Without children there is nothing to mark, so no components are added and the coroutine
        // ends.
        if (transform.childCount == 0)
        {
            yield break;
        }

        _controller = controller;
        _type = type;
        _gridData = data;

        // Every voxel position must lie inside GridSize, or the marking below throws
        // IndexOutOfRangeException.
        _levelSpots = new bool[_gridData.GridSize.X_Size, _gridData.GridSize.Y_Size, _gridData.GridSize.Z_Size];
        _filters.Clear();
        ResetSize();

        // These receive the merged mesh and material in CombineMeshes.
        _meshFilter = gameObject.AddComponent<MeshFilter>();
        _meshRenderer = gameObject.AddComponent<MeshRenderer>();

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.TryGetComponent<LevelObject>(out LevelObject levelObject))
            {
                // The (int) casts truncate, so a voxel at (2, 0, 5) marks [2, 0, 5]; children
                // without a LevelObject mark nothing.
                _levelSpots[(int)levelObject.VoxelInfo.Position.x, (int)levelObject.VoxelInfo.Position.y, (int)levelObject.VoxelInfo.Position.z] = true;
            }
        }

        yield return RunGreedyMesh(material, physicMaterial);
    }

    /// <summary>
    /// Scans x, then z, then y, so a box first grows upward as a column of consecutive filled
    /// cells. The first empty cell above an open column, or the top of the grid, closes it through
    /// ConsumeGreedyMesh. Cells are cleared once used, so no voxel goes into two boxes.
    /// </summary>
    private IEnumerator RunGreedyMesh(Material material, PhysicMaterial physicMaterial)
    {
        for (int x = 0; x < _levelSpots.GetLength(0); x++)
        {
            for (int z = 0; z < _levelSpots.GetLength(2); z++)
            {
                for (int y = 0; y < _levelSpots.GetLength(1); y++)
                {
                    // Example: in column x=0, z=0, with y=0 and y=1 filled and y=2 empty, a box
                    // opens at (0, 0, 0), grows to _sizeY 2, and the empty y=2 closes it.
                    if (_levelSpots[x, y, z])
                    {
                        // With no open box, this cell becomes the bottom of a new 1x1x1 box.
                        if (_sizeY == 0)
                        {
                            _startPosition = new Vector3Int(x, y, z);

                            if (_type == VoxelType.Grass)
                            {
                                // Grass goes on the start cell when the cell above is empty or
                                // it is the top of the grid.
                                if (y + 1 == _gridData.GridSize.Y_Size || !_levelSpots[x, y + 1, z])
                                {
                                    _controller.GenerateGrassAtPosition(_startPosition);
                                }
                            }

                            _sizeY++;
                            _sizeX++;
                            _sizeZ++;
                        }
                        else if (y == (_startPosition.y + _sizeY))
                        {
                            if (_type == VoxelType.Grass)
                            {
                                if (y + 1 == _gridData.GridSize.Y_Size)
                                {
                                    // start + (0, sizeY, 0) is this cell, because the column
                                    // already has sizeY cells below it.
                                    _controller.GenerateGrassAtPosition(_startPosition + (new Vector3(0, _sizeY, 0)));
                                }
                                else if (y + 1 < _gridData.GridSize.Y_Size && !_levelSpots[x, y + 1, z])
                                {
                                    _controller.GenerateGrassAtPosition(_startPosition + (new Vector3(0, _sizeY, 0)));
                                }
                            }

                            // A filled cell while a box is open always continues the column,
                            // because any empty cell closes the box first.
                            _sizeY++;
                        }

                        // Clearing the cell makes later scans and box growth treat it as used.
                        _levelSpots[x, y, z] = false;
                    }
                    else if (_sizeY > 0)
                    {
                        // Closing here lets the scan go on up the same column and open a new box
                        // above the gap.
                        yield return ConsumeGreedyMesh(material);
                    }
                }

                // A column that reaches the top of the grid has no empty cell above to close it.
                if (_sizeY > 0)
                {
                    yield return ConsumeGreedyMesh(material);
                }
            }
        }

        yield return CombineMeshes(material, physicMaterial);
    }

    /// <summary>
    /// Grows the open column sideways, first along +z one layer at a time and then along +x one
    /// slab at a time, then places a box mesh and resets the sizes for the next box. Cells ahead of
    /// the scan in z and x have not been visited yet, so they are still marked unless an earlier
    /// box took them.
    /// </summary>
    private IEnumerator ConsumeGreedyMesh(Material material)
    {
        _counter = 0;

        // Each z layer is the column's sizeY cells at x = start.x; growth stops at the first layer
        // that is not fully filled.
        for (int z = _startPosition.z + 1; z < _levelSpots.GetLength(2); z++)
        {
            for (int y = 0; y < _sizeY; y++)
            {
                if (_levelSpots[_startPosition.x, _startPosition.y + y, z])
                {
                    _counter++;
                }
            }

            if (_counter == _sizeY)
            {
                _checkerX = _startPosition.x;
                // One cell is tested before a full layer is taken. Example: a box from (1, 0, 2)
                // with sizeY 2 and sizeZ 1 tests (1, 3, 4) before taking z = 3.
                _checkerY = _startPosition.y + _sizeY + 1;
                _checkerZ = _startPosition.z + _sizeZ + 1;

                // A tested cell outside the grid does not block, so the layer is then taken in the
                // else branch below.
                if (_checkerX < _levelSpots.GetLength(0) && _checkerY < _levelSpots.GetLength(1) && _checkerZ < _levelSpots.GetLength(2))
                {
                    if (!_levelSpots[_checkerX, _checkerY, _checkerZ])
                    {
                        for (int y = 0; y < _sizeY; y++)
                        {
                            if (_type == VoxelType.Grass)
                            {
                                // Grass goes only on the top cell of each absorbed layer.
                                if (y == _sizeY - 1)
                                {
                                    _controller.GenerateGrassAtPosition(new Vector3(_startPosition.x, _startPosition.y + y, z));
                                }
                            }

                            _levelSpots[_startPosition.x, _startPosition.y + y, z] = false;
                        }

                        // Layers are contiguous, so start.z + sizeZ stays equal to the next z to
                        // test.
                        _sizeZ++;
                        _counter = 0;
                    }
                    else
                    {
                        // The layer is refused, so the slab search along x starts from no count.
                        _counter = 0;
                        break;
                    }
                }
                else
                {
                    for (int y = 0; y < _sizeY; y++)
                    {
                        if (_type == VoxelType.Grass)
                        {
                            if (y == _sizeY - 1)
                            {
                                _controller.GenerateGrassAtPosition(new Vector3(_startPosition.x, _startPosition.y + y, z));
                            }
                        }

                        _levelSpots[_startPosition.x, _startPosition.y + y, z] = false;
                    }

                    _sizeZ++;
                    _counter = 0;
                }
            }
            else
            {
                _counter = 0;
                break;
            }
        }

        // Each x slab covers sizeY by sizeZ cells. Example: with sizeY 2 and sizeZ 3, _counter
        // must reach 6.
        for (int x = _startPosition.x + 1; x < _levelSpots.GetLength(0); x++)
        {
            for (int z = 0; z < _sizeZ; z++)
            {
                for (int y = 0; y < _sizeY; y++)
                {
                    if (_levelSpots[x, _startPosition.y + y, _startPosition.z + z])
                    {
                        _counter++;
                    }
                }
            }

            if (_counter == _sizeY * _sizeZ)
            {
                // As with layers, a full slab is absorbed when this cell is empty or lies outside
                // the grid.
                _checkerX = _startPosition.x + _sizeX + 1;
                _checkerY = _startPosition.y + _sizeY + 1;
                _checkerZ = _startPosition.z + _sizeZ;

                if (_checkerX < _levelSpots.GetLength(0) && _checkerY < _levelSpots.GetLength(1) && _checkerZ < _levelSpots.GetLength(2))
                {
                    if (!_levelSpots[_checkerX, _checkerY, _checkerZ])
                    {
                        for (int z = 0; z < _sizeZ; z++)
                        {
                            for (int y = 0; y < _sizeY; y++)
                            {
                                if (_type == VoxelType.Grass)
                                {
                                    if (y == _sizeY - 1)
                                    {
                                        _controller.GenerateGrassAtPosition(new Vector3(x, _startPosition.y + y, _startPosition.z + z));
                                    }
                                }

                                _levelSpots[x, _startPosition.y + y, _startPosition.z + z] = false;
                            }
                        }

                        _sizeX++;
                        _counter = 0;
                    }
                }
                else
                {
                    for (int z = 0; z < _sizeZ; z++)
                    {
                        for (int y = 0; y < _sizeY; y++)
                        {
                            if (_type == VoxelType.Grass)
                            {
                                if (y == _sizeY - 1)
                                {
                                    _controller.GenerateGrassAtPosition(new Vector3(x, _startPosition.y + y, _startPosition.z + z));
                                }
                            }

                            _levelSpots[x, _startPosition.y + y, _startPosition.z + z] = false;
                        }
                    }

                    _sizeX++;
                    _counter = 0;
                }
            }
            else
            {
                _counter = 0;
                break;
            }
        }

        _newMeshSize = new Vector3Int(_sizeX, _sizeY, _sizeZ);

        if (_newMeshSize == Vector3Int.one)
        {
            _newMeshPosition = _startPosition;
        }
        else
        {
            // Each offset equals (size - 1) / 2 cells, the middle of the box from its start cell.
            // Size 4 gives 4/2 - 0.5 = 1.5, and size 3 gives the integer 3/2 = 1.
            _newPosX = _sizeX % 2 == 0 ? (_sizeX / 2) - 0.5f : Mathf.RoundToInt(_sizeX / 2);
            _newPosY = _sizeY % 2 == 0 ? (_sizeY / 2) - 0.5f : Mathf.RoundToInt(_sizeY / 2);
            _newPosZ = _sizeZ % 2 == 0 ? (_sizeZ / 2) - 0.5f : Mathf.RoundToInt(_sizeZ / 2);

            _newMeshPosition = _startPosition + new Vector3(_newPosX, _newPosY, _newPosZ);
        }

        yield return NewMeshCreator(material, _newMeshSize);
        // This sets _sizeY back to 0, which RunGreedyMesh reads as no open box.
        ResetSize();
    }

    /// <summary>
    /// Creates a separate object at _newMeshPosition that holds the reference cube scaled by size,
    /// and queues its filter for CombineMeshes.
    /// </summary>
    private IEnumerator NewMeshCreator(Material newMeshMaterial, Vector3 size)
    {
        _newMeshObject = new GameObject();
        _newMeshObject.name = gameObject.name + "_NewMesh";
        _newMeshObject.transform.position = _newMeshPosition;

        _newMeshRenderer = _newMeshObject.AddComponent<MeshRenderer>();
        _newMeshRenderer.sharedMaterial = newMeshMaterial;

        // UVs and triangles are taken unchanged from the reference cube and only the vertices are
        // scaled, so the texture stretches over the box instead of repeating.
        _newMeshData = new MeshData(GetNewCubeVertices(size, _gridData.ReferenceCubeMesh), _gridData.ReferenceCubeMesh.uv, _gridData.ReferenceCubeMesh.triangles);
        _newMeshFilter = _newMeshObject.AddComponent<MeshFilter>();
        _newMeshFilter.ApplyMeshData(_newMeshData);

        _filters.Add(_newMeshFilter);

        // ToArray has already copied the list, so clearing it frees it for the next box.
        ClearLists();

        yield break;
    }

    /// <summary>
    /// Scales each reference vertex per axis: a vertex at (0.5, -0.5, 0.5) with size (2, 3, 1)
    /// becomes (1, -1.5, 0.5). The shared _vertices list is reused between boxes.
    /// </summary>
    private Vector3[] GetNewCubeVertices(Vector3 meshSize, Mesh oldMesh)
    {
        _vertices.Clear();

        for (int i = 0; i < oldMesh.vertices.Length; i++)
        {
            _vertices.Add(new Vector3(oldMesh.vertices[i].x * meshSize.x, oldMesh.vertices[i].y * meshSize.y, oldMesh.vertices[i].z * meshSize.z));
        }

        return _vertices.ToArray();
    }

    private void ClearLists()
    {
        _vertices.Clear();
    }

    /// <summary>
    /// Merges all box meshes into this object's filter, gives it the material and a MeshCollider
    /// with the physic material, then destroys each box's mesh and object. With no marked cells the
    /// merged mesh is empty, but the collider is still added.
    /// </summary>
    private IEnumerator CombineMeshes(Material material, PhysicMaterial physicMaterial)
    {
        _combine = new CombineInstance[_filters.Count];

        for (int i = 0; i < _filters.Count; i++)
        {
            _combine[i].mesh = _filters[i].sharedMesh;
            // The world matrix bakes each box's position into the merged vertices.
            _combine[i].transform = _filters[i].transform.localToWorldMatrix;
        }

        transform.GetComponent<MeshFilter>().mesh = new Mesh();
        // Passing true, true merges everything into one submesh and applies each matrix, so the
        // single material covers the whole level.
        transform.GetComponent<MeshFilter>().mesh.CombineMeshes(_combine, true, true);

        _meshRenderer.sharedMaterial = material;

        _meshCollider = gameObject.AddComponent<MeshCollider>();
        _meshCollider.sharedMesh = transform.GetComponent<MeshFilter>().mesh;
        _meshCollider.material = physicMaterial;

        foreach (MeshFilter filter in _filters)
        {
            // The box meshes and objects were needed only as input to the merge.
            Destroy(filter.sharedMesh);
            Destroy(filter.gameObject);
        }

        _filters.Clear();

        Debug.Log("End Greedy mesh for: " + _type);

        yield break;
    }

    private void ResetSize()
    {
        _sizeX = 0;
        _sizeZ = 0;
        _sizeY = 0;
    }

    /// <summary>
    /// Merges the meshes of active children and hides their objects. A child's own MeshFilter is
    /// taken first, else the first one below it, so each child's mesh is added once.
    /// </summary>
    public void SetAsGameplayLevel(GridData data, Material material, PhysicMaterial physicMaterial)
    {
        _gridData = data;
        _filters.Clear();

        // These are added to this parent to hold the merge, as in GreedyMeshLevel;
        // SetAsEditorLevel removes them.
        _meshFilter = gameObject.AddComponent<MeshFilter>();
        _meshRenderer = gameObject.AddComponent<MeshRenderer>();

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeInHierarchy)
            {
                if (transform.GetChild(i).TryGetComponent<MeshFilter>(out MeshFilter filter))
                {
                    _filters.Add(filter);
                }
                else if (transform.GetChild(i).GetComponentInChildren<MeshFilter>() != null)
                {
                    _filters.Add(transform.GetChild(i).GetComponentInChildren<MeshFilter>());
                }
            }
        }

        _combine = new CombineInstance[_filters.Count];

        for (int i = 0; i < _filters.Count; i++)
        {
            _combine[i].mesh = _filters[i].sharedMesh;
            _combine[i].transform = _filters[i].transform.localToWorldMatrix;

            // Each child is hidden after its mesh and matrix are read, so only the merged copy is
            // drawn; the children are kept, not destroyed.
            _filters[i].gameObject.SetActive(false);
        }

        transform.GetComponent<MeshFilter>().mesh = new Mesh();
        transform.GetComponent<MeshFilter>().mesh.CombineMeshes(_combine, true, true);
        _meshRenderer.sharedMaterial = material;

        _meshCollider = gameObject.AddComponent<MeshCollider>();
        _meshCollider.sharedMesh = transform.GetComponent<MeshFilter>().mesh;
        _meshCollider.material = physicMaterial;

        _filters.Clear();
    }

    /// <summary>
    /// Undoes either merge by destroying the merged mesh and the filter, renderer and collider
    /// added to this object. Destroy is deferred, so these stay until later in the frame.
    /// </summary>
    public void SetAsEditorLevel()
    {
        // The merged mesh goes with its components; a parent never merged has none.
        if (_meshFilter != null)
        {
            Destroy(_meshFilter.sharedMesh);
        }
        Destroy(_meshFilter);
        Destroy(_meshRenderer);
        Destroy(_meshCollider);
    }
}
