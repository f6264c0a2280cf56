/*
 * Finishes placing a player spawner voxel, but in the editor it refuses floor index 0. Otherwise,
 * in the editor it clears the selection and saves the voxel info. It then names the template cell,
 * marks the spawner as present on the level controller and applies the direction.
 */
using UnityEngine;

public class CreatePlayerSpawnerVoxel: CreateVoxel
{
    public CreatePlayerSpawnerVoxel(VoxelInfo info, LevelController levelController, LevelData levelData, GameObject templateLevelCell, CellObject currentVoxelObject, bool isInEditorLevels) 
        : base(info, levelController, levelData, templateLevelCell, currentVoxelObject, isInEditorLevels)
    {
    }
    
    public override void Create()
    {
        // Returning here skips saving, naming and the spawner state, so the refused cell is left
        // as it was.
        if(_isInEditorLevels && _info.FloorIndex == 0)
        {
            Debug.Log("Cant paint Player spawner in first floor");
            return;
        }
        
        if (_isInEditorLevels)
        {
            if (_currentVoxelObject.IsSelected)
            {
                _currentVoxelObject.IsSelected = false;
            }
            
            _levelData.SaveVoxel(_info);
        }

        _templateLevelCell.name = "PlayerSpawner_Voxel_" + _templateLevelCell.GetComponent<LevelObject>().VoxelInfo.Position;
        _levelController.SetPlayerSpawnerState(true);
        _levelController.SetVoxelDirection(_templateLevelCell, _info.Direction);
    }
}
