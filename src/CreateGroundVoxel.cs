/*
 * Finishes placing a ground-style voxel on its template cell. It first gives the cell's mesh the
 * first material listed for the voxel type. In the editor it then clears any selection on the
 * current cell object, copies the direction onto it and saves the voxel info to the level data.
 * Last, it picks a name prefix by type, names the template cell after its position and turns it
 * through the level controller.
 */
using UnityEngine;

public class CreateGroundVoxel: CreateVoxel
{
    public CreateGroundVoxel(VoxelInfo info, LevelController controller, LevelData levelData, GameObject templateLevelCell, CellObject currentVoxelObject, bool isInEditorLevels)
        : base(info, controller, levelData, templateLevelCell, currentVoxelObject, isInEditorLevels)
    {
    }
    
    public override void Create()
    {
        // Index 0 is read, so the data for this type must hold at least one material.
        _templateLevelCell.GetComponentInChildren<MeshRenderer>().sharedMaterial = _levelData.GetVoxelData(_info.Type).VoxelMaterials[0];

        if (_isInEditorLevels)
        {
            if (_currentVoxelObject.IsSelected)
            {
                _currentVoxelObject.IsSelected = false;
            }
            
            _currentVoxelObject.VoxelDirection = _info.Direction;
            _levelData.SaveVoxel(_info);
        }
        
        
        // A type with no case below keeps this empty prefix, so the cell is named by its position
        // alone.
        _voxelName = string.Empty;
        switch (_info.Type)
        {
            case VoxelType.Rock:
                _voxelName = "Rock_Voxel_";
                break;
            case VoxelType.Stone:
                _voxelName = "Stone_Voxel_";
                break;
            case VoxelType.Grass:
                _voxelName = "Grass_Voxel_";
                // The grass parent is created only outside the editor.
                if (_isInEditorLevels == false)
                {
                    _levelController.CreateGrassParent();
                }
                break;
            case VoxelType.Metal:
                _voxelName = "Metal_Voxel_";
                break;
            case VoxelType.Bricks:
                _voxelName = "Bricks_Voxel_";
                break;
        }

        _templateLevelCell.name = _voxelName + _templateLevelCell.GetComponent<LevelObject>().VoxelInfo.Position;
        _levelController.SetVoxelDirection(_templateLevelCell, _info.Direction);
    }
}
