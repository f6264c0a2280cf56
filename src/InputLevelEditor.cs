/*
 * Turns input events from the InputListener base into voxel level editing. Each frame a ray from
 * the main camera picks the nearest CellObject under the cursor, and left or right button presses
 * and holds run whatever the chosen tool has bound: select and deselect, paint a voxel type, or
 * erase. Paints go through LevelController, which may refuse them, and the cell's own type is set
 * only when it accepts. Selection changes, paints into empty cells and erases push their inverse
 * onto an undo stack. Undo and redo pop an entry, push its opposite onto the other stack, then
 * replay it through helpers that write no history. Camera input is forwarded to a CameraController
 * on the same GameObject, and hovering a UI element shows a delayed info tooltip beside the
 * cursor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputLevelEditor : InputListener
{
    /// <summary>
    /// Cells currently selected, in the order they were picked. Select checks IsVoxelOnSelection
    /// before adding, so a cell appears at most once even while the button is held over it.
    /// </summary>
    List<CellObject> _selectedVoxels = new List<CellObject>();
    /// <summary>
    /// Each entry is the inverse of an edit already made: a select pushes DeSelect, a paint into an
    /// empty cell pushes Erase, and an erase pushes the action that repaints the erased type.
    /// </summary>
    Stack<EditorActionInfo> _undoStack = new Stack<EditorActionInfo>();
    /// <summary>
    /// Filled only by undo, with the opposite of each undone entry. It is emptied by any new user
    /// edit, but not by the entries a redo pushes back onto the undo stack.
    /// </summary>
    Stack<EditorActionInfo> _redoStack = new Stack<EditorActionInfo>();

    /// <summary>
    /// Overwritten by every raycast in AssingVoxel and sorted nearest first.
    /// </summary>
    private RaycastHit[] _hits;
    private Ray _ray;
    private LevelController _levelController;
    /// <summary>
    /// The cell under the cursor, or null when the ray hits none. Every paint, select and erase
    /// handler acts on it. RunEditorActionInfo also points it at the replayed cell, and the next
    /// raycast replaces it.
    /// </summary>
    private CellObject _voxelInRay;
    /// <summary>
    /// Scratch value rebuilt on each SetVoxel call and passed to LevelController for both the check
    /// and the creation.
    /// </summary>
    private VoxelInfo _templateVoxelInfo;

    private delegate void MyDelegate();
    /// <summary>
    /// Bound by SelectCursorAction to one tool method per button. The handlers invoke it only while
    /// a cell is hovered, so the bound methods may read _voxelInRay without a null check.
    /// </summary>
    private MyDelegate _actionMouseLeftButton;
    private MyDelegate _actionMouseRightButton;

    [SerializeField]
    GameObject _infoObject;
    private InfoObjectController _infoController;
    /// <summary>
    /// Distance between the cursor and the tooltip. It is added to or subtracted from the cursor
    /// coordinates in IsOverUI, depending on their sign.
    /// </summary>
    [SerializeField]
    float _xInfoOffset;
    [SerializeField]
    float _yInfoOffset;
    float _xInfo;
    float _yInfo;

    /// <summary>
    /// The UI object the cursor was last over. Comparing against it keeps the one-second tooltip
    /// timer from being rescheduled every frame while the pointer stays on the same element.
    /// </summary>
    private GameObject _currentUIObject;
    private UI_Info _current_Ui_Info;

    /// <summary>
    /// The entry most recently popped by undo or redo. It is kept in a field but only used within
    /// the call that popped it.
    /// </summary>
    private EditorActionInfo _templateAction;
    /// <summary>
    /// True only while redo pushes its inverse onto the undo stack, so AddToUndoStack leaves the
    /// remaining redo entries in place.
    /// </summary>
    private bool _isRedoing;

    /// <summary>
    /// Resets editor state each time the component is enabled. History and selection from an
    /// earlier session are dropped, and the tooltip starts hidden.
    /// </summary>
    private void OnEnable()
    {
        InputActive = true;
        _selectedVoxels.Clear();
        // The selection is already cleared above, so switching to the select tool here paints and
        // deselects nothing and pushes no history.
        SelectCursorAction(0);
        CheckInputType();
        _infoController = _infoObject.GetComponent<InfoObjectController>();
        _levelController = GetComponent<LevelController>();
        _infoObject.SetActive(false);
        _undoStack.Clear();
        _redoStack.Clear();
    }

    protected override void CheckInputType()
    {
        _inputType = InputType.Editor;
    }

    protected override void Update()
    {
        // Anything the base reaches from here this frame sees _voxelInRay from the previous
        // frame's raycast, because AssingVoxel runs after it.
        base.Update();

        AssingVoxel(Input.mousePosition);
    }

    /// <summary>
    /// Runs every frame. The nearest CellObject in the hit list becomes the hovered cell, and the
    /// previous hovered cell loses its hover flag when a different cell is hit.
    /// </summary>
    private void AssingVoxel(Vector3 cursorPosition)
    {
        _ray = Camera.main.ScreenPointToRay(cursorPosition);

        _hits = Physics.RaycastAll(_ray.origin, _ray.direction, Mathf.Infinity);
        // RaycastAll returns the hits in no set order; the nearest cell is the hovered one.
        System.Array.Sort(_hits, (a, b) => a.distance.CompareTo(b.distance));

        foreach (var item in _hits)
        {
            if (item.transform.gameObject.TryGetComponent<CellObject>(out var cell))
            {
                if (_voxelInRay != null && _voxelInRay != cell)
                {
                    _voxelInRay.IsCursorHover = false;
                }
                _voxelInRay = cell;
                _voxelInRay.IsCursorHover = true;
                return;
            }
        }

        // Reached only when no hit carried a CellObject. The last hovered cell, if any, loses its
        // hover flag and is forgotten.
        if (_voxelInRay == null)
        {
            return;
        }

        _voxelInRay.IsCursorHover = false;
        _voxelInRay = null;
    }

    /// <summary>
    /// Presses and holds behave the same way: the tool's bound action fires once per call while a
    /// cell is hovered. Holding the button therefore paints or selects repeatedly as the cursor
    /// sweeps over cells.
    /// </summary>
    protected override void Press_Left_MouseButton(Vector3 cursorPosition)
    {
        base.Press_Left_MouseButton(cursorPosition);
        if (_voxelInRay != null)
        {
            DoActionMouseLeftButton();
        }
    }

    protected override void Hold_Left_MouseButton(Vector3 cursorPosition)
    {
        base.Hold_Left_MouseButton(cursorPosition);
        if (_voxelInRay != null)
        {
            DoActionMouseLeftButton();
        }
    }

    /// <summary>
    /// Clearing the hovered cell stops further actions until the next frame's raycast assigns one
    /// again.
    /// </summary>
    protected override void Release_Left_MouseButton(Vector3 cursorPosition)
    {
        _voxelInRay = null;
        base.Release_Left_MouseButton(cursorPosition);
    }

    protected override void Press_Right_MouseButton(Vector3 cursorPosition)
    {
        base.Press_Right_MouseButton(cursorPosition);

        if (_voxelInRay != null)
        {
            DoActionMouseRightButton();
        }
    }

    protected override void Hold_Right_MouseButton(Vector3 cursorPosition)
    {
        base.Hold_Right_MouseButton(cursorPosition);
        if (_voxelInRay != null)
        {
            DoActionMouseRightButton();
        }
    }

    protected override void Release_Right_MouseButton(Vector3 cursorPosition)
    {
        _voxelInRay = null;
        base.Release_Right_MouseButton(cursorPosition);
    }

    /// <summary>
    /// Each camera handler runs the base behaviour first, then forwards the command to the
    /// CameraController found on this GameObject at call time.
    /// </summary>
    protected override void CameraZoomIn()
    {
        base.CameraZoomIn();
        GetComponent<CameraController>().MakeZoom(true);
    }

    protected override void CameraZoomOut()
    {
        base.CameraZoomOut();
        GetComponent<CameraController>().MakeZoom(false);
    }

    protected override void CameraRotateLeft()
    {
        base.CameraRotateLeft();
        GetComponent<CameraController>().GoNextCameraPositionToLeft();
    }

    protected override void CameraRotateRight()
    {
        base.CameraRotateRight();
        GetComponent<CameraController>().GoNextCameraPositionToRight();
    }

    protected override void CameraMoveFront()
    {
        base.CameraMoveFront();
        GetComponent<CameraController>().MoveCameraFront();
    }

    protected override void CameraMoveBack()
    {
        base.CameraMoveBack();
        GetComponent<CameraController>().MoveCameraBack();
    }

    protected override void CameraMoveRight()
    {
        base.CameraMoveRight();
        GetComponent<CameraController>().MoveCameraRight();
    }

    protected override void CameraMoveLeft()
    {
        base.CameraMoveLeft();
        GetComponent<CameraController>().MoveCameraLeft();
    }

    protected override void CameraMoveUp()
    {
        base.CameraMoveUp();
        GetComponent<CameraController>().MoveCameraUp();
    }

    protected override void CameraMoveDown()
    {
        base.CameraMoveDown();
        GetComponent<CameraController>().MoveCameraDown();
    }

    /// <summary>
    /// Public entry to the protected RotateVoxel, so it can be called without going through the
    /// input base.
    /// </summary>
    public void DoRotateVoxel()
    {
        RotateVoxel();
    }

    /// <summary>
    /// Steps the direction of every selected cell by one enum value. The change is not pushed to
    /// the undo stack.
    /// </summary>
    protected override void RotateVoxel()
    {
        base.RotateVoxel();

        if (_selectedVoxels.Count > 0)
        {
            foreach (var item in _selectedVoxels)
            {
                // Values below UpLeft move to the next enum value; UpLeft, or anything ordered
                // after it, wraps to Forward. For example, a cell at UpLeft becomes Forward after
                // one call.
                if (item.VoxelDirection < VoxelDirection.UpLeft)
                {
                    item.VoxelDirection = item.VoxelDirection + 1;
                    Debug.Log(item.VoxelDirection.ToString());
                }
                else
                {
                    item.VoxelDirection = VoxelDirection.Forward;
                    Debug.Log(item.VoxelDirection.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Chooses the tool by index. 0 binds select and deselect; 1 to 15 bind a paint method on the
    /// left button and Erase on the right. For indexes 1 to 13, an existing selection is painted at
    /// once with that tool's type. Any other index leaves both buttons unbound.
    /// </summary>
    public void SelectCursorAction(int index)
    {
        // Assigning null before += means each button ends up with exactly one bound method, not a
        // growing chain.
        _actionMouseLeftButton = null;
        _actionMouseRightButton = null;
        switch (index)
        {
            case 0:
                {
                    _actionMouseLeftButton += Select;
                    _actionMouseRightButton += Deselect;
                    Debug.Log("Cursor Select Voxel");
                }
                break;
            case 1:
                {
                    _actionMouseLeftButton += Rock;
                    _actionMouseRightButton += Erase;

                    // Painting the selection also deselects it inside SetSelectionTo, so the count
                    // is zero by the time the final check runs.
                    if (_selectedVoxels.Count > 0)
                    {
                        SetSelectionTo(VoxelType.Rock);
                    }
                    Debug.Log("Cursor Rock");
                }
                break;
            case 2:
                {
                    _actionMouseLeftButton += Ramp;
                    _actionMouseRightButton += Erase;
                    if (_selectedVoxels.Count > 0)
                    {
                        SetSelectionTo(VoxelType.Ramp);
                    }
                    Debug.Log("Cursor Ramp");
                }
                break;
            case 3:
                {
                    _actionMouseLeftButton += Stone;
                    _actionMouseRightButton += Erase;
                    if (_selectedVoxels.Count > 0)
                    {
                        SetSelectionTo(VoxelType.Stone);
                    }
                    Debug.Log("Cursor Stone");
                }
                break;
            case 4:
                {
                    _actionMouseLeftButton += Grass;
                    _actionMouseRightButton += Erase;
                    if (_selectedVoxels.Count > 0)
                    {
                        SetSelectionTo(VoxelType.Grass);
                    }
                    Debug.Log("Cursor Grass");
                }
                break;
            case 5:
                {
                    _actionMouseLeftButton += Metal;
                    _actionMouseRightButton += Erase;
                    if (_selectedVoxels.Count > 0)
                    {
                        SetSelectionTo(VoxelType.Metal);
                    }
                    Debug.Log("Cursor Metal");
                }
                break;
            case 6:
                {
                    _actionMouseLeftButton += Bricks;
                    _actionMouseRightButton += Erase;
                    if (_selectedVoxels.Count > 0)
                    {
                        SetSelectionTo(VoxelType.Bricks);
                    }
                    Debug.Log("Cursor Bricks");
                }
                break;
            case 7:
                {
                    _actionMouseLeftButton += Movable;
                    _actionMouseRightButton += Erase;
                    if (_selectedVoxels.Count > 0)
                    {
                        SetSelectionTo(VoxelType.Movable);
                    }
                    Debug.Log("Cursor Movable");
                }
                break;
            case 8:
                {
                    _actionMouseLeftButton += Water;
                    _actionMouseRightButton += Erase;
                    if (_selectedVoxels.Count > 0)
                    {
                        SetSelectionTo(VoxelType.Water);
                    }
                    Debug.Log("Cursor Water");
                }
                break;
            case 9:
                {
                    _actionMouseLeftButton += PlayerSpawner;
                    _actionMouseRightButton += Erase;
                    if (_selectedVoxels.Count > 0)
                    {
                        SetSelectionTo(VoxelType.PlayerSpawner);
                    }
                    Debug.Log("Cursor Player Spawner");
                }
                break;
            case 10:
                {
                    _actionMouseLeftButton += Detector;
                    _actionMouseRightButton += Erase;
                    if (_selectedVoxels.Count > 0)
                    {
                        SetSelectionTo(VoxelType.Detector);
                    }
                    Debug.Log("Cursor Detector");
                }
                break;
            case 11:
                {
                    _actionMouseLeftButton += Circuit;
                    _actionMouseRightButton += Erase;
                    if (_selectedVoxels.Count > 0)
                    {
                        SetSelectionTo(VoxelType.Circuit);
                    }
                    Debug.Log("Cursor Circuit");
                }
                break;
            case 12:
                {
                    _actionMouseLeftButton += Listener;
                    _actionMouseRightButton += Erase;
                    if (_selectedVoxels.Count > 0)
                    {
                        SetSelectionTo(VoxelType.Listener);
                    }
                    Debug.Log("Cursor Listener");
                }
                break;
            case 13:
                {
                    _actionMouseLeftButton += EndLevel;
                    _actionMouseRightButton += Erase;
                    if (_selectedVoxels.Count > 0)
                    {
                        SetSelectionTo(VoxelType.EndLevel);
                    }
                    Debug.Log("Cursor End Level");
                }
                break;
            case 14:
                {
                    _actionMouseLeftButton += Bridge;
                    _actionMouseRightButton += Erase;

                    // This break leaves the whole switch, skipping the log line. The selection is
                    // not painted here; the check after the switch then deselects it.
                    if (_selectedVoxels.Count > 0)
                    {
                        break;
                    }

                    Debug.Log("Cursor Bridge");
                }
                break;
            case 15:
                {
                    _actionMouseLeftButton += SignPost;
                    _actionMouseRightButton += Erase;

                    if (_selectedVoxels.Count > 0)
                    {
                        break;
                    }

                    Debug.Log("Cursor SignPost");
                }
                break;
        }

        // Delegate equality compares both target and method, so only the select tool keeps the
        // selection. For an unknown index the delegate is null, which also differs from Select,
        // and the selection is dropped.
        if (_actionMouseLeftButton != Select && _selectedVoxels.Count > 0)
        {
            DeselectAllVoxels();
        }
    }

    public void EraseSelection()
    {
        SetSelectionTo(VoxelType.Empty);
    }

    /// <summary>
    /// Paints or erases each selected cell through the per-cell helpers, each of which records its
    /// own undo entry. Only the types with a case below are handled; for any other type the loop
    /// changes nothing. The selection is cleared at the end either way.
    /// </summary>
    private void SetSelectionTo(VoxelType type)
    {
        for (int i = 0; i < _selectedVoxels.Count; i++)
        {
            switch (type)
            {
                case VoxelType.Empty:
                    EraseSelection(_selectedVoxels[i]);
                    break;
                case VoxelType.Rock:
                    SelectedRock(_selectedVoxels[i]);
                    break;
                case VoxelType.Ramp:
                    SelectedRamp(_selectedVoxels[i]);
                    break;
                case VoxelType.Stone:
                    SelectedStone(_selectedVoxels[i]);
                    break;
                case VoxelType.Grass:
                    SelectedGrass(_selectedVoxels[i]);
                    break;
                case VoxelType.Metal:
                    SelectedMetal(_selectedVoxels[i]);
                    break;
                case VoxelType.Bricks:
                    SelectedBricks(_selectedVoxels[i]);
                    break;
                case VoxelType.Movable:
                    SelectedMovable(_selectedVoxels[i]);
                    break;
                case VoxelType.Water:
                    SelectedWater(_selectedVoxels[i]);
                    break;
                case VoxelType.Circuit:
                    SelectedCircuit(_selectedVoxels[i]);
                    break;
            }
        }

        // Runs after the painting, so the Select entries it pushes sit above the paint entries.
        // The first undo therefore reselects cells before any paint is reverted.
        DeselectAllVoxels();
    }

    private void DoActionMouseLeftButton()
    {
        _actionMouseLeftButton?.Invoke();
    }

    private void DoActionMouseRightButton()
    {
        _actionMouseRightButton?.Invoke();
    }

    /// <summary>
    /// The DeSelect entry is pushed only on the unselected-to-selected change, so holding the
    /// button over an already selected cell adds no extra history.
    /// </summary>
    private void Select()
    {
        if (_voxelInRay.IsSelected == false)
        {
            _voxelInRay.IsSelected = true;
            AddToUndoStack(new EditorActionInfo(EditorAction.DeSelect, _voxelInRay));
        }

        if (IsVoxelOnSelection(_voxelInRay) == false)
        {
            _selectedVoxels.Add(_voxelInRay);
        }
        Debug.Log("Select Voxel");
    }
    /// <summary>
    /// Same effect as Select but without an undo entry. Undo and redo use it so that replaying a
    /// history entry does not create new history.
    /// </summary>
    private void SelectFromEditorAction()
    {
        if (_voxelInRay.IsSelected == false)
        {
            _voxelInRay.IsSelected = true;
        }

        if (IsVoxelOnSelection(_voxelInRay) == false)
        {
            _selectedVoxels.Add(_voxelInRay);
        }

        Debug.Log("Select Voxel");
    }


    /// <summary>
    /// The mirror of Select: the Select entry is pushed only when the cell actually was selected,
    /// and the cell leaves the list if present.
    /// </summary>
    private void Deselect()
    {
        if (_voxelInRay.IsSelected == true)
        {
            _voxelInRay.IsSelected = false;
            AddToUndoStack(new EditorActionInfo(EditorAction.Select, _voxelInRay));
        }

        if (IsVoxelOnSelection(_voxelInRay) == true)
        {
            _selectedVoxels.Remove(_voxelInRay);
        }
        Debug.Log("Deselect Voxel");
    }
    /// <summary>
    /// History-free twin of Deselect, used only by RunEditorActionInfo.
    /// </summary>
    private void DeSelectFromEditorAction()
    {
        if (_voxelInRay.IsSelected == true)
        {
            _voxelInRay.IsSelected = false;
        }

        if (IsVoxelOnSelection(_voxelInRay) == true)
        {
            _selectedVoxels.Remove(_voxelInRay);
        }
        Debug.Log("Deselect Voxel");
    }

    /// <summary>
    /// Each cell still flagged as selected gets its own Select entry, so undo restores a cleared
    /// selection one cell per step. Clearing the list after the loop keeps the indexes stable while
    /// it runs.
    /// </summary>
    private void DeselectAllVoxels()
    {
        Debug.Log("Deselect all voxels");
        for (int i = 0; i < _selectedVoxels.Count; i++)
        {
            if (_selectedVoxels[i].IsSelected)
            {
                _selectedVoxels[i].IsSelected = false;
                AddToUndoStack(new EditorActionInfo(EditorAction.Select, _selectedVoxels[i]));
            }
        }
        _selectedVoxels.Clear();
    }

    /// <summary>
    /// Builds the request from the cell's position, current direction and floor, so a rotated cell
    /// is created facing that direction. If LevelController refuses, neither the cell nor the level
    /// changes. An Erase entry already pushed by the caller then finds an empty cell on undo and
    /// does nothing.
    /// </summary>
    private void SetVoxel(CellObject cellObject, VoxelType type)
    {

        _templateVoxelInfo = new VoxelInfo(type, cellObject.GetVoxelPostion(), cellObject.VoxelDirection, cellObject.GetVoxelFloor());
        if (_levelController.CanCreateVoxel(_templateVoxelInfo))
        {
            cellObject.SetVoxelType(type);
            GetComponent<LevelController>().CreateVoxel(_templateVoxelInfo);
        }
    }

    private void Rock()
    {
        Debug.Log("Paint rock");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            // The Erase entry is pushed only for an empty cell, the one a paint fills, so holding
            // the button over a painted cell adds no duplicate history and a refused paint over
            // another voxel leaves none to erase it. Painting any other tool below follows the same
            // rule.
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.Rock);
    }

    /// <summary>
    /// Per-cell paint used when a tool is chosen with a selection. It follows the same undo rule as
    /// the hover paint, but on the given target.
    /// </summary>
    private void SelectedRock(CellObject target)
    {
        Debug.Log("Paint ground on selected voxels");

        if (target.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, target));
        }
        SetVoxel(target, VoxelType.Rock);
    }

    private void Ramp()
    {
        Debug.Log("Paint Ramp");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.Ramp);
    }

    private void SelectedRamp(CellObject target)
    {
        Debug.Log("Paint ramp on selected voxels");

        if (target.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, target));
        }
        SetVoxel(target, VoxelType.Ramp);
    }

    private void Stone()
    {
        Debug.Log("Paint stone");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.Stone);
    }

    private void SelectedStone(CellObject target)
    {
        Debug.Log("Paint stone on selected voxels");

        if (target.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, target));
        }
        SetVoxel(target, VoxelType.Stone);
    }

    private void Grass()
    {
        Debug.Log("Paint grass");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.Grass);
    }

    private void SelectedGrass(CellObject target)
    {
        Debug.Log("Paint grass on selected voxels");

        if (target.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, target));
        }
        SetVoxel(target, VoxelType.Grass);
    }

    private void Metal()
    {
        Debug.Log("Paint metal");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.Metal);
    }

    private void SelectedMetal(CellObject target)
    {
        Debug.Log("Paint metal on selected voxels");

        if (target.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, target));
        }
        SetVoxel(target, VoxelType.Metal);
    }

    private void Bricks()
    {
        Debug.Log("Paint bricks");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.Bricks);
    }

    private void SelectedBricks(CellObject target)
    {
        Debug.Log("Paint bricks on selected voxels");

        if (target.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, target));
        }
        SetVoxel(target, VoxelType.Bricks);
    }

    private void Movable()
    {
        Debug.Log("Paint Movable");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.Movable);
    }

    private void SelectedMovable(CellObject target)
    {
        Debug.Log("Paint movable on selected voxels");

        if (target.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, target));
        }
        SetVoxel(target, VoxelType.Movable);
    }

    private void Water()
    {
        Debug.Log("Paint water");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.Water);
    }

    private void SelectedWater(CellObject target)
    {
        Debug.Log("Paint water on selected voxels");

        if (target.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, target));
        }
        SetVoxel(target, VoxelType.Water);
    }

    /// <summary>
    /// Refuses while LevelController reports a spawner already placed, so at most one exists
    /// through this path. Nothing is pushed in that case. Erasing a spawner clears the flag again
    /// in EraseVoxelObject.
    /// </summary>
    private void PlayerSpawner()
    {
        if (GetComponent<LevelController>().IsPlayerSpawnerActive)
        {
            Debug.Log("You already have a player spawner");
            return;
        }

        Debug.Log("Paint Player Spawner");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.PlayerSpawner);
    }

    private void Detector()
    {
        Debug.Log("Paint Detector");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.Detector);
    }

    private void Circuit()
    {
        Debug.Log("Paint Circuit");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.Circuit);
    }

    private void SelectedCircuit(CellObject target)
    {
        Debug.Log("Paint circuit on selected voxels");

        if (target.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, target));
        }
        SetVoxel(target, VoxelType.Circuit);
    }

    private void Listener()
    {
        Debug.Log("Paint Listener");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.Listener);
    }

    private void EndLevel()
    {
        Debug.Log("Paint End Level");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.EndLevel);
    }

    private void Bridge()
    {
        Debug.Log("Paint Bridge");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.Bridge);
    }

    private void SignPost()
    {
        Debug.Log("Paint SignPost");
        if (_voxelInRay.VoxelType == VoxelType.Empty)
        {
            AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _voxelInRay));
        }
        SetVoxel(_voxelInRay, VoxelType.SignPost);
    }

    /// <summary>
    /// Right-button erase. Empty or missing cells are skipped, so sweeping over empty space adds no
    /// history.
    /// </summary>
    private void Erase()
    {
        if (_voxelInRay == null || _voxelInRay.VoxelType == VoxelType.Empty)
        {
            return;
        }
        Debug.Log("Erase voxel");
        // The entry is built from the cell's current type, so it must be pushed before
        // EraseVoxelObject resets the cell to empty.
        AddToUndoStackByCellObject(_voxelInRay);
        EraseVoxelObject(_voxelInRay);
    }
    /// <summary>
    /// History-free erase replayed by undo and redo. It shares Erase's empty-cell guard, so
    /// replaying an Erase on an already empty cell does nothing.
    /// </summary>
    private void EraseFromEditorAction()
    {
        if (_voxelInRay == null || _voxelInRay.VoxelType == VoxelType.Empty)
        {
            return;
        }
        Debug.Log("Erase from editor action voxel");
        EraseVoxelObject(_voxelInRay);
    }

    /// <summary>
    /// Erase for one selected cell, called by SetSelectionTo with the Empty type; it pushes the
    /// same repaint entry as Erase does.
    /// </summary>
    private void EraseSelection(CellObject target)
    {
        if (target == null || target.VoxelType == VoxelType.Empty)
        {
            return;
        }
        Debug.Log("Erase voxel");
        AddToUndoStackByCellObject(target);
        EraseVoxelObject(target);
    }

    /// <summary>
    /// Removes the voxel from the level and resets the cell. When the removed voxel is a player
    /// spawner or level end, the matching LevelController flag is cleared; the spawner flag is what
    /// lets PlayerSpawner place a new one.
    /// </summary>
    private void EraseVoxelObject(CellObject cellObject)
    {
        if (cellObject != null)
        {
            if (cellObject.VoxelType != VoxelType.Empty)
            {
                if (cellObject.VoxelType == VoxelType.PlayerSpawner)
                {
                    GetComponent<LevelController>().IsPlayerSpawnerActive = false;
                }
                if (cellObject.VoxelType == VoxelType.EndLevel)
                {
                    GetComponent<LevelController>().IsEndLevelActive = false;
                }

                // The delete resets the cell, so it and the reset are done last, after the type has
                // been read by the checks above.
                GetComponent<LevelController>().DeleteLevelVoxel(cellObject);
                cellObject.ResetVoxelObject();
            }
        }
    }


    /// <summary>
    /// Linear scan by identity, so the cost grows with the selection size.
    /// </summary>
    private bool IsVoxelOnSelection(CellObject target)
    {
        for (int i = 0; i < _selectedVoxels.Count; i++)
        {
            if (_selectedVoxels[i] == target)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// While over UI, the tooltip follows the cursor every frame. The text lookup is scheduled only
    /// when the pointer enters a different object. Leaving UI hides the tooltip and forgets the
    /// object, so re-entering the same one schedules the lookup again.
    /// </summary>
    protected override void IsOverUI(bool isOver, GameObject overObject, Vector3 cursorPosition)
    {
        base.IsOverUI(isOver, overObject, cursorPosition);
        _cursorPosition = cursorPosition;
        if (isOver)
        {
            // The offset pushes the box right of and below the cursor for non-negative
            // coordinates. For example, cursor (400, 300) with offsets 20 and 30 places it at
            // (420, 270). Negative coordinates flip the direction.
            _xInfo = _cursorPosition.x >= 0 ? _cursorPosition.x + _xInfoOffset : _cursorPosition.x - _xInfoOffset;
            _yInfo = _cursorPosition.y >= 0 ? _cursorPosition.y - _yInfoOffset : _cursorPosition.y + _yInfoOffset;

            _infoObject.transform.position = new Vector3(_xInfo, _yInfo, 0);

            // Same element as before: only the position above is refreshed, and no new timer is
            // started.
            if (_currentUIObject == overObject)
            {
                return;
            }

            _currentUIObject = overObject;

            // The UI_Info is looked up on the parent first, then on the object itself. When
            // neither has one, the out field ends up null, which AssingInfoText checks.
            if (_currentUIObject.transform.parent.TryGetComponent<UI_Info>(out _current_Ui_Info) || _currentUIObject.transform.TryGetComponent<UI_Info>(out _current_Ui_Info))
            {
                // Unity's Invoke finds the method by its name string after a one-second delay, so
                // renaming AssingInfoText stops the tooltip without any compile error.
                Invoke("AssingInfoText", 1f);
            }
        }
        else
        {
            ResetInfoText();
        }
    }

    /// <summary>
    /// Runs one second after the pointer reached a UI element and reads whichever UI_Info is
    /// current then. The pointer may have moved to an element without one, leaving it null, so the
    /// null check is needed.
    /// </summary>
    private void AssingInfoText()
    {
        if (_current_Ui_Info == null)
        {
            return;
        }
        _infoController.SetInfoText(_current_Ui_Info.GetInfo());
        _infoObject.SetActive(true);
    }

    /// <summary>
    /// Clearing _currentUIObject is what makes the next hover count as a new element in IsOverUI.
    /// </summary>
    private void ResetInfoText()
    {
        _currentUIObject = null;
        _cursorPosition = Vector3.zero;
        _infoObject.SetActive(false);
    }

    #region editor actions

    /// <summary>
    /// Every recorded user edit passes through here.
    /// </summary>
    private void AddToUndoStack(EditorActionInfo action)
    {
        _undoStack.Push(action);
        // A new edit makes what was undone stale; a redo's own inverse keeps the rest to redo.
        if (!_isRedoing)
        {
            _redoStack.Clear();
        }
    }

    /// <summary>
    /// Maps the cell's current type to the action that would paint it back. An empty cell or an
    /// unlisted type pushes nothing, so erasing an empty cell leaves no history.
    /// </summary>
    private void AddToUndoStackByCellObject(CellObject cellObject)
    {
        switch (cellObject.VoxelType)
        {
            case VoxelType.Empty:
                break;
            case VoxelType.Rock:
                AddToUndoStack(new EditorActionInfo(EditorAction.Rock, cellObject));
                break;
            case VoxelType.Ramp:
                AddToUndoStack(new EditorActionInfo(EditorAction.Ramp, cellObject));
                break;
            case VoxelType.Stone:
                AddToUndoStack(new EditorActionInfo(EditorAction.Stone, cellObject));
                break;
            case VoxelType.Grass:
                AddToUndoStack(new EditorActionInfo(EditorAction.Grass, cellObject));
                break;
            case VoxelType.Metal:
                AddToUndoStack(new EditorActionInfo(EditorAction.Metal, cellObject));
                break;
            case VoxelType.Bricks:
                AddToUndoStack(new EditorActionInfo(EditorAction.Bricks, cellObject));
                break;
            case VoxelType.Movable:
                AddToUndoStack(new EditorActionInfo(EditorAction.Movable, cellObject));
                break;
            case VoxelType.Water:
                AddToUndoStack(new EditorActionInfo(EditorAction.Water, cellObject));
                break;
            case VoxelType.PlayerSpawner:
                AddToUndoStack(new EditorActionInfo(EditorAction.PlayerSpawner, cellObject));
                break;
            case VoxelType.Detector:
                AddToUndoStack(new EditorActionInfo(EditorAction.Detector, cellObject));
                break;
            case VoxelType.Circuit:
                AddToUndoStack(new EditorActionInfo(EditorAction.Circuit, cellObject));
                break;
            case VoxelType.Listener:
                AddToUndoStack(new EditorActionInfo(EditorAction.Listener, cellObject));
                break;
            case VoxelType.EndLevel:
                AddToUndoStack(new EditorActionInfo(EditorAction.EndLevel, cellObject));
                break;
            case VoxelType.Bridge:
                AddToUndoStack(new EditorActionInfo(EditorAction.Bridge, cellObject));
                break;
            case VoxelType.SignPost:
                AddToUndoStack(new EditorActionInfo(EditorAction.SignPost, cellObject));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Pops the newest inverse entry, records its opposite on the redo stack, then applies it. For
    /// example, after painting Rock into an empty cell the stack holds Erase. Undo pushes Rock to
    /// redo, then empties the cell. A later redo pushes Erase back and paints Rock again. With an
    /// empty stack nothing happens.
    /// </summary>
    public void ConsumeActionFromUndo()
    {
        if (_undoStack.Count > 0)
        {
            _templateAction = _undoStack.Pop();

            // The opposite must be recorded before RunEditorActionInfo runs. The Erase case reads
            // the cell's type, which the erase about to run resets to empty.
            switch (_templateAction.Action)
            {
                case EditorAction.Select:
                    AddToRedoStack(new EditorActionInfo(EditorAction.DeSelect, _templateAction.Voxel));
                    break;

                case EditorAction.DeSelect:
                    AddToRedoStack(new EditorActionInfo(EditorAction.Select, _templateAction.Voxel));
                    break;

                case EditorAction.Rock:
                case EditorAction.Ramp:
                case EditorAction.Stone:
                case EditorAction.Grass:
                case EditorAction.Metal:
                case EditorAction.Bricks:
                case EditorAction.Movable:
                case EditorAction.Water:
                case EditorAction.PlayerSpawner:
                case EditorAction.Detector:
                case EditorAction.Circuit:
                case EditorAction.Listener:
                case EditorAction.EndLevel:
                case EditorAction.Bridge:
                case EditorAction.SignPost:
                    AddToRedoStack(new EditorActionInfo(EditorAction.Erase, _templateAction.Voxel));
                    break;
                case EditorAction.Erase:
                    AddToRedoStackByCellObject(_templateAction.Voxel);
                    break;
                default:
                    break;
            }

            // Replays through the history-free helpers and SetVoxel, so applying the entry pushes
            // nothing more onto either stack.
            RunEditorActionInfo(_templateAction);
        }

    }

    /// <summary>
    /// Unlike AddToUndoStack, this never touches the other stack.
    /// </summary>
    private void AddToRedoStack(EditorActionInfo action)
    {
        _redoStack.Push(action);
    }

    /// <summary>
    /// Redo-side copy of AddToUndoStackByCellObject. Called before an undone Erase runs, it
    /// captures the type the cell still has; an empty cell yields no redo entry.
    /// </summary>
    private void AddToRedoStackByCellObject(CellObject cellObject)
    {
        switch (cellObject.VoxelType)
        {
            case VoxelType.Empty:
                break;
            case VoxelType.Rock:
                AddToRedoStack(new EditorActionInfo(EditorAction.Rock, cellObject));
                break;
            case VoxelType.Ramp:
                AddToRedoStack(new EditorActionInfo(EditorAction.Ramp, cellObject));
                break;
            case VoxelType.Stone:
                AddToRedoStack(new EditorActionInfo(EditorAction.Stone, cellObject));
                break;
            case VoxelType.Grass:
                AddToRedoStack(new EditorActionInfo(EditorAction.Grass, cellObject));
                break;
            case VoxelType.Metal:
                AddToRedoStack(new EditorActionInfo(EditorAction.Metal, cellObject));
                break;
            case VoxelType.Bricks:
                AddToRedoStack(new EditorActionInfo(EditorAction.Bricks, cellObject));
                break;
            case VoxelType.Movable:
                AddToRedoStack(new EditorActionInfo(EditorAction.Movable, cellObject));
                break;
            case VoxelType.Water:
                AddToRedoStack(new EditorActionInfo(EditorAction.Water, cellObject));
                break;
            case VoxelType.PlayerSpawner:
                AddToRedoStack(new EditorActionInfo(EditorAction.PlayerSpawner, cellObject));
                break;
            case VoxelType.Detector:
                AddToRedoStack(new EditorActionInfo(EditorAction.Detector, cellObject));
                break;
            case VoxelType.Circuit:
                AddToRedoStack(new EditorActionInfo(EditorAction.Circuit, cellObject));
                break;
            case VoxelType.Listener:
                AddToRedoStack(new EditorActionInfo(EditorAction.Listener, cellObject));
                break;
            case VoxelType.EndLevel:
                AddToRedoStack(new EditorActionInfo(EditorAction.EndLevel, cellObject));
                break;
            case VoxelType.Bridge:
                AddToRedoStack(new EditorActionInfo(EditorAction.Bridge, cellObject));
                break;
            case VoxelType.SignPost:
                AddToRedoStack(new EditorActionInfo(EditorAction.SignPost, cellObject));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Mirror of ConsumeActionFromUndo with the stacks swapped. Each redo puts the opposite entry
    /// back on the undo stack, so undo and redo can alternate on the same edit.
    /// </summary>
    public void ConsumeActionFromRedo()
    {
        if (_redoStack.Count > 0)
        {
            _templateAction = _redoStack.Pop();
            // Set before pushing, so AddToUndoStack keeps the remaining redo entries instead of
            // clearing them as it does for a fresh edit.
            _isRedoing = true;

            switch (_templateAction.Action)
            {
                case EditorAction.Select:
                    AddToUndoStack(new EditorActionInfo(EditorAction.DeSelect, _templateAction.Voxel));
                    break;

                case EditorAction.DeSelect:
                    AddToUndoStack(new EditorActionInfo(EditorAction.Select, _templateAction.Voxel));
                    break;

                case EditorAction.Rock:
                case EditorAction.Ramp:
                case EditorAction.Stone:
                case EditorAction.Grass:
                case EditorAction.Metal:
                case EditorAction.Bricks:
                case EditorAction.Movable:
                case EditorAction.Water:
                case EditorAction.PlayerSpawner:
                case EditorAction.Detector:
                case EditorAction.Circuit:
                case EditorAction.Listener:
                case EditorAction.EndLevel:
                case EditorAction.Bridge:
                case EditorAction.SignPost:
                    AddToUndoStack(new EditorActionInfo(EditorAction.Erase, _templateAction.Voxel));
                    break;
                case EditorAction.Erase:
                    AddToUndoStackByCellObject(_templateAction.Voxel);
                    break;
                default:
                    break;
            }
            // Reset before the replay, although the replay itself pushes nothing. A later user
            // edit then clears the redo stack as usual.
            _isRedoing = false;

            RunEditorActionInfo(_templateAction);
        }
    }

    /// <summary>
    /// Applies one history entry to its cell. The log line and the switch both read info.Voxel, so
    /// an entry must carry a cell.
    /// </summary>
    private void RunEditorActionInfo(EditorActionInfo info)
    {
        Debug.Log("Run " + info.Action.ToString() + " at grid position: " + info.Voxel.GetVoxelPostion());
        // The FromEditorAction helpers act on _voxelInRay, so it is pointed at the entry's cell
        // first. The next frame's raycast replaces it with the cell actually under the cursor.
        _voxelInRay = info.Voxel;
        // Select and DeSelect restore the selection list as well as the flag. Each paint action
        // recreates its type through SetVoxel, which LevelController may still refuse.
        switch (info.Action)
        {
            case EditorAction.Select:
                SelectFromEditorAction();
                break;
            case EditorAction.DeSelect:
                DeSelectFromEditorAction();
                break;
            case EditorAction.Erase:
                EraseFromEditorAction();
                break;
            case EditorAction.Rock:
                SetVoxel(_voxelInRay, VoxelType.Rock);
                break;
            case EditorAction.Ramp:
                SetVoxel(_voxelInRay, VoxelType.Ramp);
                break;
            case EditorAction.Stone:
                SetVoxel(_voxelInRay, VoxelType.Stone);
                break;
            case EditorAction.Grass:
                SetVoxel(_voxelInRay, VoxelType.Grass);
                break;
            case EditorAction.Metal:
                SetVoxel(_voxelInRay, VoxelType.Metal);
                break;
            case EditorAction.Bricks:
                SetVoxel(_voxelInRay, VoxelType.Bricks);
                break;
            case EditorAction.Movable:
                SetVoxel(_voxelInRay, VoxelType.Movable);
                break;
            case EditorAction.Water:
                SetVoxel(_voxelInRay, VoxelType.Water);
                break;
            case EditorAction.PlayerSpawner:
                SetVoxel(_voxelInRay, VoxelType.PlayerSpawner);
                break;
            case EditorAction.Detector:
                SetVoxel(_voxelInRay, VoxelType.Detector);
                break;
            case EditorAction.Circuit:
                SetVoxel(_voxelInRay, VoxelType.Circuit);
                break;
            case EditorAction.Listener:
                SetVoxel(_voxelInRay, VoxelType.Listener);
                break;
            case EditorAction.EndLevel:
                SetVoxel(_voxelInRay, VoxelType.EndLevel);
                break;
            case EditorAction.Bridge:
                SetVoxel(_voxelInRay, VoxelType.Bridge);
                break;
            case EditorAction.SignPost:
                SetVoxel(_voxelInRay, VoxelType.SignPost);
                break;
            default:
                break;
        }
    }
    #endregion

}
