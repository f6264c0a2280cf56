using UnityEngine;

/// <summary>
/// What a voxel type looks like: its model prefab and its materials (0 idle, 1 powered or merged).
/// </summary>
[System.Serializable]
public class VoxelData
{
    [SerializeField] private VoxelType _type;
    [SerializeField] private GameObject _voxelModel;
    [SerializeField] private Material[] _voxelMaterials;

    public VoxelType Type => _type;
    public GameObject VoxelModel => _voxelModel;
    public Material[] VoxelMaterials => _voxelMaterials;
}
