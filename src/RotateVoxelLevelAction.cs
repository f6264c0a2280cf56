/*
 * Turns a voxel game object to face one of four horizontal directions by setting its transform's
 * forward vector, then logs the change. The constructor captures the object and direction, and Do
 * applies them through Rotate.
 */
using UnityEngine;

public class RotateVoxelLevelAction : LevelAction
{
    private GameObject _voxelObject;
    private VoxelDirection _direction;

    public RotateVoxelLevelAction(GameObject voxelObject, VoxelDirection direction )
    {
        _voxelObject = voxelObject;
        _direction = direction;
    }

    public void Do()
    {
        Rotate(_voxelObject, _direction);
    }

    public void Rotate(GameObject voxelObject, VoxelDirection direction)
    {
        // A direction with no case below leaves the rotation as it was, but the log line still
        // reports it.
        switch (direction)
        {
            case VoxelDirection.Forward:
                voxelObject.transform.forward = Vector3.forward;
                break;
            case VoxelDirection.Backward:
                voxelObject.transform.forward = Vector3.back;
                break;
            case VoxelDirection.Left:
                voxelObject.transform.forward = Vector3.left;
                break;
            case VoxelDirection.Right:
                voxelObject.transform.forward = Vector3.right;
                break;
        }
        Debug.Log("Apply rotation " + direction + " to voxel: " + voxelObject.name);
    }

    public void UnDo()
    {
        
    }
}
