/*
 * Serializable record of one voxel, with private serialized fields so JSON round-trips them.
 */
using UnityEngine;

/// <summary>
/// One voxel of a level as it is saved: type, grid position, facing, floor and the sign text.
/// </summary>
[System.Serializable]
public class VoxelInfo
{
    [SerializeField] private VoxelType _type;
    [SerializeField] private Vector3 _position;
    [SerializeField] private VoxelDirection _direction;
    [SerializeField] private int _floorIndex;
    [SerializeField] private string _info = string.Empty;
    /// <summary>
    /// The constructor does not set dimensions, so every voxel made here keeps one by one by one.
    /// </summary>
    [SerializeField] private Vector3Int _voxelDimensions = Vector3Int.one;

    public VoxelType Type => _type;
    public Vector3 Position => _position;
    public VoxelDirection Direction { get => _direction; set => _direction = value; }
    public int FloorIndex => _floorIndex;
    public string Info => _info;
    public Vector3Int VoxelDimensions => _voxelDimensions;

    private VoxelInfo()
    {
    }

    public VoxelInfo(VoxelType type, Vector3 position, VoxelDirection direction, int floorIndex, string info = "")
    {
        _type = type;
        _position = position;
        _direction = direction;
        _floorIndex = floorIndex;
        // A null info is stored as empty, so Info is never null after this constructor.
        _info = info ?? string.Empty;
    }
}
