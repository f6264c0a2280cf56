/*
 * Base for the voxel creators. The constructor stores the voxel info, controller, level data,
 * template cell, current cell object and editor flag in protected fields. Subclasses override
 * Create to act on these fields, and the base Create does nothing.
 */
using UnityEngine;

public class CreateVoxel
{
    protected VoxelInfo _info;
    protected LevelController _levelController;
    protected LevelData _levelData;
    protected GameObject _templateLevelCell;
    protected CellObject _currentVoxelObject;
    protected bool _isInEditorLevels;
    
    /// <summary>
    /// Left unset unless a subclass fills it before naming the cell, as the ground creator does.
    /// </summary>
    protected string _voxelName;
    
    public VoxelInfo Info => _info;

    public CreateVoxel(VoxelInfo info, LevelController levelController, LevelData levelData, GameObject templateLevelCell, CellObject currentVoxelObject, bool isInEditorLevels)
    {
        _info = info;
        _levelController = levelController;
        _levelData = levelData;
        _templateLevelCell = templateLevelCell;
        _currentVoxelObject = currentVoxelObject;
        _isInEditorLevels = isInEditorLevels;
    }
    
    public virtual void Create()
    {
        
    }
}
