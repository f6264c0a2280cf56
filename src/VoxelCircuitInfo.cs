/*
 * Serializable pair of a voxel's current info and its previous info.
 */
using UnityEngine;

[System.Serializable]
public struct VoxelCircuitInfo
{
    public VoxelInfo info;
    public VoxelInfo lastInfo;

    public VoxelCircuitInfo(VoxelInfo info, VoxelInfo lastInfo)
    {
        this.info = info;
        this.lastInfo = lastInfo;
    }
}
