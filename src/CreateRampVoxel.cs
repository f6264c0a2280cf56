/*
 * Finishes placing a ramp voxel: in the editor it clears the current cell object's selection,
 * copies the direction onto it and saves the voxel info. In every mode it names the template cell
 * after its position and turns it through the level controller.
 */
using UnityEngine;

public class CreateRampVoxel: CreateVoxel
{
    public CreateRampVoxel(VoxelInfo info, LevelController levelController, LevelData levelData, GameObject templateLevelCell, CellObject currentVoxelObject, bool isInEditorLevels) 
        : base(info, levelController, levelData, templateLevelCell, currentVoxelObject, isInEditorLevels)
    {
    }
    
    public override void Create()
    {
        if (_isInEditorLevels)
        {
            if (_currentVoxelObject.IsSelected)
            {
                _currentVoxelObject.IsSelected = false;
            }
            
            // The cell object keeps its own copy of the direction alongside the saved info.
            _currentVoxelObject.VoxelDirection = _info.Direction;
            _levelData.SaveVoxel(_info);
        }

        _templateLevelCell.name = "Ramp_Voxel_" + _templateLevelCell.GetComponent<LevelObject>().VoxelInfo.Position;
        _levelController.SetVoxelDirection(_templateLevelCell, _info.Direction);
    }
}
