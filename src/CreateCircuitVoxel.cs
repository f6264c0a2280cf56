/*
 * Finishes placing a circuit voxel. Editor placement deselects the cell and saves the voxel, then
 * the object is named after its position and turned to the voxel's direction.
 */
using UnityEngine;

public class CreateCircuitVoxel : CreateVoxel
{
    public CreateCircuitVoxel(VoxelInfo info, LevelController levelController,LevelData levelData, GameObject templateLevelCell, CellObject currentVoxelObject, bool isInEditorLevels)
        : base(info, levelController, levelData, templateLevelCell, currentVoxelObject, isInEditorLevels)
    {

    }

    public override void Create()
    {
        if (_isInEditorLevels)
        {
          if(_currentVoxelObject.IsSelected)
            {
                _currentVoxelObject.IsSelected = false;
            }

            // Unlike the bridge, the cell's own VoxelDirection is left unchanged here.
            _levelData.SaveVoxel(_info);
        }

        _templateLevelCell.name = "Circuit_Voxel_" + _templateLevelCell.GetComponent<LevelObject>().VoxelInfo.Position;
        _levelController.SetVoxelDirection(_templateLevelCell, _info.Direction);
    }
}
