/*
 * Finishes placing a listener voxel: in the editor it clears the current cell object's selection
 * and saves the voxel info. In every mode it names the template cell after its position and
 * applies the direction through the level controller.
 */
using UnityEngine;

public class CreateListenerVoxel: CreateVoxel
{
    public CreateListenerVoxel(VoxelInfo info, LevelController levelController, LevelData levelData, GameObject templateLevelCell, CellObject currentVoxelObject, bool isInEditorLevels) 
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
        
        _templateLevelCell.name = "Listener_Voxel_" + _templateLevelCell.GetComponent<LevelObject>().VoxelInfo.Position;
        _levelController.SetVoxelDirection(_templateLevelCell, _info.Direction);
    }
}
