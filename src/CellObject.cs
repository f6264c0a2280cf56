using UnityEngine;

/// <summary>
/// One editor grid cell: its own grid info, its selection and hover state shown by the grid
/// materials, and the level object placed on it.
/// </summary>
public class CellObject : MonoBehaviour
{
    [SerializeField] private MeshRenderer _cellRenderer;
    private GridData _gridData;
    private VoxelInfo _voxelGridData;
    private LevelObject _levelObject;
    private bool _isSelected;
    private bool _isCursorHover;

    public VoxelInfo VoxelGridData => _voxelGridData;
    public VoxelType VoxelType => _voxelGridData.Type;

    public VoxelDirection VoxelDirection
    {
        get => _voxelGridData.Direction;
        set => _voxelGridData.Direction = value;
    }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            UpdateMaterial();
        }
    }

    public bool IsCursorHover
    {
        get => _isCursorHover;
        set
        {
            _isCursorHover = value;
            UpdateMaterial();
        }
    }

    public void InitializeCell(GridData gridData, VoxelInfo voxelGridData)
    {
        _gridData = gridData;
        _voxelGridData = voxelGridData;
        UpdateMaterial();
    }

    public Vector3 GetVoxelPostion()
    {
        return _voxelGridData.Position;
    }

    public int GetVoxelFloor()
    {
        return _voxelGridData.FloorIndex;
    }

    public void SetVoxelType(VoxelType type)
    {
        _voxelGridData = new VoxelInfo(type, _voxelGridData.Position, _voxelGridData.Direction, _voxelGridData.FloorIndex);
    }

    public void AssingLevelObject(LevelObject levelObject)
    {
        _levelObject = levelObject;
    }

    public LevelObject GetLevelObject()
    {
        return _levelObject;
    }

    /// <summary>
    /// Empties the cell but keeps its level object, which a delete still reads after the reset.
    /// </summary>
    public void ResetVoxelObject()
    {
        SetVoxelType(VoxelType.Empty);
        IsSelected = false;
    }

    public void RemoveLevelObject()
    {
        if (_levelObject != null)
        {
            Destroy(_levelObject.gameObject);
        }
        _levelObject = null;
    }

    private void UpdateMaterial()
    {
        _cellRenderer.sharedMaterial = _isSelected ? _gridData.SelectedMaterial : _isCursorHover ? _gridData.HoverMaterial : _gridData.EmptyMaterial;
    }
}
