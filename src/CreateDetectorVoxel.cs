/*
 * Finishes placing a detector voxel. In the editor the selected cell is deselected and the voxel
 * is saved to level data; in every mode the new object is renamed by position and oriented.
 */
using UnityEngine;

public class CreateDetectorVoxel : CreateVoxel
{
    public CreateDetectorVoxel(VoxelInfo info, LevelController levelController, LevelData levelData, GameObject templateLevelCell, CellObject currentVoxelObject, bool isInEditorLevels)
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

            // Only the object's rotation below is set; the cell's VoxelDirection is not.
            _levelData.SaveVoxel(_info);
        }

        _templateLevelCell.name = "Detector_Voxel_" + _templateLevelCell.GetComponent<LevelObject>().VoxelInfo.Position;
        _levelController.SetVoxelDirection(_templateLevelCell, _info.Direction);
    }
}
