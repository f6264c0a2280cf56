using System.Collections.Generic;

[System.Serializable]
public class LevelSerialized : DataSerialized
{
    public List<VoxelInfo> LevelVoxels = new List<VoxelInfo>();

    public LevelSerialized()
    {
        DataType = DataType.Level;
    }

    /// <summary>
    /// The list is copied, so the new level does not share it with the one it came from.
    /// </summary>
    public LevelSerialized(List<VoxelInfo> levelVoxels) : this()
    {
        LevelVoxels = new List<VoxelInfo>(levelVoxels);
    }
}
