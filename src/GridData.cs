/*
 * Grid settings for the level editor: the cell prefab, its dimensions and voxel scale, and the
 * materials for empty, hovered and selected cells, plus a reference cube mesh. The materials and
 * mesh are set in the Inspector and exposed read-only.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GridData", menuName = "ScriptableObjects/LevelEditor/GridData", order = 0)]
public class GridData : ScriptableObject
{
    public GameObject           GridCellPrefab;
    public GridSize             GridSize;
    public float                VoxelScale;
    [SerializeField] private    Material  _emptyMaterial;
    [SerializeField] private    Material   _hoverMaterial;
    [SerializeField] private    Material    _selectedMaterial;
    [SerializeField] private    Mesh       _referenceCubeMesh;
    public Material             EmptyMaterial => _emptyMaterial;
    public Material             HoverMaterial => _hoverMaterial;
    public Material             SelectedMaterial => _selectedMaterial;
    public Mesh                 ReferenceCubeMesh => _referenceCubeMesh;
}
