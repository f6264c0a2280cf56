/*
 * Finishes placing a bridge voxel. In the editor it clears the cell's selection, stores the
 * direction on the cell and saves the voxel to level data. In every mode it then names and orients
 * the instantiated object.
 */
using UnityEngine;

public class CreateBridgeVoxel : CreateVoxel
{
    public CreateBridgeVoxel(VoxelInfo info, LevelController levelController, LevelData levelData, GameObject templateLevelCell, CellObject currentVoxelObject, bool isInEditorLevels)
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

            _currentVoxelObject.VoxelDirection = _info.Direction;

            _levelData.SaveVoxel(_info);
        }

        // The position in the name comes from the object's own LevelObject, not from _info.
        _templateLevelCell.name = "Bridge_Voxel_" + _templateLevelCell.GetComponent<LevelObject>().VoxelInfo.Position;
        _levelController.SetVoxelDirection(_templateLevelCell, _info.Direction);
    }
}
