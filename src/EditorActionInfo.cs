/// <summary>
/// One undo or redo entry: the action to run and the cell it runs on.
/// </summary>
public class EditorActionInfo
{
    private EditorAction _action;
    private CellObject _voxel;

    public EditorAction Action => _action;
    public CellObject Voxel => _voxel;

    public EditorActionInfo(EditorAction action, CellObject voxel)
    {
        _action = action;
        _voxel = voxel;
    }
}
