/*
 * Creates one cell per grid position from a prefab and keeps them in a list whose order the
 * position lookup relies on. Cells are placed at grid coordinates times the voxel scale but store
 * their unscaled grid position. The lookup takes grid coordinates, not world positions.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds and keeps the editor grid: one cell per grid position, placed and scaled by the voxel
/// scale.
/// </summary>
public class GridController : MonoBehaviour
{
    private GridData _gridData;
    private Transform _gridParent;
    private List<CellObject> _cellObjects = new List<CellObject>();

    public GridData GridData => _gridData;
    public List<CellObject> CellObjects => _cellObjects;

    public void SetGridController(GridData gridData, Yielders yielders)
    {
        _gridData = gridData;
    }

    public void GenerateEditorGrid()
    {
        // SetGridState toggles this parent, so it needs GenerateEditorGrid to have run first.
        _gridParent = new GameObject("Grid").transform;
        _cellObjects.Clear();

        // The loop runs y outermost, then z, then x, so a cell's list index is x + z*X + y*X*Z.
        for (int y = 0; y < _gridData.GridSize.Y_Size; y++)
        {
            for (int z = 0; z < _gridData.GridSize.Z_Size; z++)
            {
                for (int x = 0; x < _gridData.GridSize.X_Size; x++)
                {
                    GameObject cell = Instantiate(_gridData.GridCellPrefab, new Vector3(x, y, z) * _gridData.VoxelScale, Quaternion.identity, _gridParent);
                    cell.name = "Cell_" + x + "_" + y + "_" + z;
                    cell.transform.localScale = Vector3.one * _gridData.VoxelScale;
                    // The cell's floor index is its y layer.
                    cell.GetComponent<CellObject>().InitializeCell(_gridData, new VoxelInfo(VoxelType.Empty, new Vector3(x, y, z), VoxelDirection.Forward, y));
                    _cellObjects.Add(cell.GetComponent<CellObject>());
                }
            }
        }
    }

    /// <summary>
    /// Returns null for a position outside the grid.
    /// </summary>
    public CellObject GetVoxelObjectByPosition(Vector3 position)
    {
        // Coordinates are rounded to the nearest cell, so 1.4 maps to 1.
        int x = Mathf.RoundToInt(position.x);
        int y = Mathf.RoundToInt(position.y);
        int z = Mathf.RoundToInt(position.z);

        if (x < 0 || y < 0 || z < 0 || x >= _gridData.GridSize.X_Size || y >= _gridData.GridSize.Y_Size || z >= _gridData.GridSize.Z_Size)
        {
            return null;
        }

        // Example with X 4 and Z 3: the cell at (1, 2, 2) is at index 1 + 8 + 24 = 33.
        return _cellObjects[x + z * _gridData.GridSize.X_Size + y * _gridData.GridSize.X_Size * _gridData.GridSize.Z_Size];
    }

    public void SetGridState(bool state)
    {
        _gridParent.gameObject.SetActive(state);
    }

    public void ResetGrid()
    {
        foreach (CellObject cell in _cellObjects)
        {
            // The level object stays on the cell; only type, selection and facing are reset.
            cell.ResetVoxelObject();
            cell.VoxelDirection = VoxelDirection.Forward;
        }
    }
}
