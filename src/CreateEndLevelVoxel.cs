/*
 * Finishes placing the level exit. Editor placement is refused on floor 0; otherwise the cell is
 * deselected, given the direction and saved. Then the object is named, the controller is told the
 * level has an exit, and the object is oriented.
 */
using UnityEngine;

public class CreateEndLevelVoxel : CreateVoxel
{
    public CreateEndLevelVoxel(VoxelInfo info, LevelController levelController, LevelData levelData, GameObject templateLevelCell, CellObject currentVoxelObject, bool isInEditorLevels)
        : base(info, levelController, levelData, templateLevelCell, currentVoxelObject, isInEditorLevels)
    {

    }

    public override void Create()
    {
        if (_isInEditorLevels)
        {
            // Returning here also skips naming, SetEndLevelState and orienting, so the object is
            // left as created.
            if (_info.FloorIndex == 0)
            {
                Debug.Log("Cant end level detector in first floor");
                return;
            }

            if (_currentVoxelObject.IsSelected)
            {
                _currentVoxelObject.IsSelected = false;
            }

            _currentVoxelObject.VoxelDirection = _info.Direction;

            _levelData.SaveVoxel(_info);
        }

        _templateLevelCell.name = "EndLevel_Voxel_" + _templateLevelCell.GetComponent<LevelObject>().VoxelInfo.Position;
        _levelController.SetEndLevelState(true);
        _levelController.SetVoxelDirection(_templateLevelCell, _info.Direction);
    }
}
