using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level assets and the level being edited or played. Assigning a level stores a copy, so editing
/// does not touch the stored level until it is saved.
/// </summary>
[CreateAssetMenu(fileName = "LevelData", menuName = "ScriptableObjects/LevelData", order = 0)]
public class LevelData : ScriptableObject
{
    [SerializeField] private GameObject _levelPrefab;
    [SerializeField] private List<VoxelData> _voxelsData = new List<VoxelData>();
    [SerializeField] private PhysicMaterial _levelPhysicMaterial;
    private LevelSerialized _levelSerialized = new LevelSerialized();

    private readonly Vector3[] _neighbourOffsets =
    {
        Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back
    };

    public GameObject LevelPrefab => _levelPrefab;
    public PhysicMaterial LevelPhysicMaterial => _levelPhysicMaterial;
    public LevelSerialized LevelSerialized => _levelSerialized;

    public VoxelData GetVoxelData(VoxelType type)
    {
        return _voxelsData.Find(x => x.Type == type);
    }

    public void AssingSerializeLevel(LevelSerialized level)
    {
        _levelSerialized = new LevelSerialized();
        _levelSerialized.Name = level.Name;
        foreach (VoxelInfo voxel in level.LevelVoxels)
        {
            _levelSerialized.LevelVoxels.Add(new VoxelInfo(voxel.Type, voxel.Position, voxel.Direction, voxel.FloorIndex, voxel.Info));
        }
    }

    public void ClearLevelVoxels()
    {
        _levelSerialized.LevelVoxels.Clear();
    }

    public bool IsLevelLoad()
    {
        return _levelSerialized.LevelVoxels.Count > 0;
    }

    /// <summary>
    /// A voxel at the same position is replaced where it stands, so loops over the voxels keep
    /// their order.
    /// </summary>
    public void SaveVoxel(VoxelInfo info)
    {
        int index = _levelSerialized.LevelVoxels.FindIndex(x => x.Position == info.Position);
        if (index >= 0)
        {
            _levelSerialized.LevelVoxels[index] = info;
            return;
        }
        _levelSerialized.LevelVoxels.Add(info);
    }

    public void RemoveVoxelFromLevel(VoxelInfo info)
    {
        _levelSerialized.LevelVoxels.RemoveAll(x => x.Position == info.Position);
    }

    public int GetLevelVoxelsCount()
    {
        return _levelSerialized.LevelVoxels.Count;
    }

    public VoxelInfo GetVoxelInfoByIndex(int index)
    {
        return _levelSerialized.LevelVoxels[index];
    }

    public VoxelInfo GetVoxelInfoByType(VoxelType type)
    {
        return _levelSerialized.LevelVoxels.Find(x => x.Type == type);
    }

    public VoxelInfo GetVoxelInfoByPosition(Vector3 position)
    {
        return _levelSerialized.LevelVoxels.Find(x => x.Position == position);
    }

    public bool IsPlayerSpawnerCreated()
    {
        return GetVoxelInfoByType(VoxelType.PlayerSpawner) != null;
    }

    /// <summary>
    /// Links a circuit piece to the wire around it: it lists the positions of its face neighbours
    /// that carry power on (circuit pieces, listeners, end levels, bridges), and a detector beside
    /// it lists the piece, so power starts from the detector.
    /// </summary>
    public void FindCircuitElements(LevelObject element)
    {
        LevelController controller = FindObjectOfType<LevelController>();
        foreach (Vector3 offset in _neighbourOffsets)
        {
            LevelObject neighbour = controller.GetLevelObjectByPosition(element.VoxelInfo.Position + offset);
            if (neighbour == null)
            {
                continue;
            }

            switch (neighbour.VoxelInfo.Type)
            {
                case VoxelType.Circuit:
                case VoxelType.Listener:
                case VoxelType.EndLevel:
                case VoxelType.Bridge:
                    if (!element.NearCircuitElementsPositions.Contains(neighbour.VoxelInfo.Position))
                    {
                        element.NearCircuitElementsPositions.Add(neighbour.VoxelInfo.Position);
                    }
                    break;
                case VoxelType.Detector:
                    if (element.VoxelInfo.Type == VoxelType.Circuit && !neighbour.NearCircuitElementsPositions.Contains(element.VoxelInfo.Position))
                    {
                        neighbour.NearCircuitElementsPositions.Add(element.VoxelInfo.Position);
                    }
                    break;
            }
        }
    }
}
