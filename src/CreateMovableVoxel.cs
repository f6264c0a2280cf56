/*
 * Finishes placing a movable voxel: in the editor it clears the current cell object's selection
 * and saves the voxel info. It then names the template cell after its position.
 */
using UnityEngine;

public class CreateMovableVoxel: CreateVoxel
{
    public CreateMovableVoxel(VoxelInfo info, LevelController levelController, LevelData levelData, GameObject templateLevelCell, CellObject currentVoxelObject, bool isInEditorLevels) 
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
            
            _levelData.SaveVoxel(_info);
        }

        // No direction is applied here, unlike the other voxel creators in these files.
        _templateLevelCell.name = "Movable_Voxel_" + _templateLevelCell.GetComponent<LevelObject>().VoxelInfo.Position;
    }
}
