/*
 * Deletes the voxel held by a cell object. It removes the voxel's info from the level data and
 * drops its game object from the list of level objects. It then resets every grid cell inside the
 * voxel's dimensions and finally detaches the voxel from the cell object. Do runs the deletion.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeleteVoxelLevelAction : LevelAction
{
    private CellObject _voxelObject;
    private LevelData _levelData;
    private GridController _gridController;

    private List<GameObject> _levelObjects = new List<GameObject>();

    public DeleteVoxelLevelAction(CellObject deleteCellObject, LevelData levelData, List<GameObject> levelObjects, GridController gridController)
    {
        _voxelObject = deleteCellObject;
        _levelData = levelData;
        // The list is kept by reference, so removing an entry here also changes the caller's list.
        _levelObjects = levelObjects;
        _gridController = gridController;
    }

    public void Do()
    {
        DeleteLevelVoxel();
    }

    public void DeleteLevelVoxel()
    {
        // An empty cell has nothing to delete, so the action ends without touching the data or the
        // grid.
        if(_voxelObject.GetLevelObject() == null)
        {
            return;
        }
        
        _levelData.RemoveVoxelFromLevel(_voxelObject.GetLevelObject().VoxelInfo);
        _levelObjects.Remove(_voxelObject.GetLevelObject().gameObject);

        // Each offset inside the dimensions is added to the voxel's position; a 1x2x1 voxel at
        // (3,0,5) resets the cells at (3,0,5) and (3,1,5).
        for (int x = 0; x < _voxelObject.GetLevelObject().VoxelInfo.VoxelDimensions.x; x++)
        {
            for (int y = 0; y < _voxelObject.GetLevelObject().VoxelInfo.VoxelDimensions.y; y++)
            {
                for (int z = 0; z < _voxelObject.GetLevelObject().VoxelInfo.VoxelDimensions.z; z++)
                {
                    _gridController.GetVoxelObjectByPosition(_voxelObject.GetLevelObject().VoxelInfo.Position + new Vector3(x, y, z)).ResetVoxelObject();
                }
            }
        }

        // This must come last, because every step above reads the voxel through GetLevelObject.
        _voxelObject.RemoveLevelObject();
    }

    public void UnDo()
    {
        
    }
}
