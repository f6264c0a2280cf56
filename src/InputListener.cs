/*
 * Polls Unity's legacy Input each frame and turns key and mouse state into virtual hooks for
 * subclasses; every hook here is empty. Bindings come from the InputData given to SetInputData,
 * read without a null check, so it must be set before an Update with input active. Update always
 * reports UI hover. Only while InputActive is true does it run the mouse, camera, voxel-rotate and
 * gameplay checks. It then fires the "no input" hooks for each axis, for interact and for all
 * movement keys.
 */
using UnityEngine;

public class InputListener : MonoBehaviour {

    private InputData _data;

    [SerializeField]
    bool _inputActive;
    public bool InputActive {
        get { return _inputActive; }
        set { _inputActive = value; }
    }

    protected Vector3 _cursorPosition;
    /// <summary>
    /// Set by subclasses in CheckInputType and read by Front, Back, Left and Right.
    /// </summary>
    protected int _inputType;

    public void SetInputData(InputData data) {
        _data = data;
    }

    protected virtual void Update() {
        _cursorPosition = Input.mousePosition;
        
        // Runs before the InputActive check, so hover feedback keeps working while input is off.
        OverUI();

        if(!_inputActive)
            return;

        CheckMouse();
        CheckCamera();

        if(Input.GetKeyDown(_data.Rotate_Voxel))
            RotateVoxel();

        CheckGameplay();
        
        // These hooks fire on every frame the keys are up, not just the release frame, so
        // overrides see repeats.
        if(!CheckForPlayerInputXAxis())
            NoInputPlayerXAxis();
        if(!CheckForPlayerInputYAxis())
            NoInputPlayerYAxis();
        
        if(!CheckForPlayerInteract())
            CancelInteractAction();

        if(!CheckForPlayerInput())
            NoInputPlayer();
    }

    private void CheckMouse() {
        // The else-if chain fires one of press, hold or release per button per frame; press and
        // hold are suppressed over UI but release is not, so a drag ending over UI still gets its
        // release.
        if(Input.GetMouseButtonDown(0) && !ClickOnUI())
            Press_Left_MouseButton(_cursorPosition);
        else if(Input.GetMouseButton(0) && !ClickOnUI())
            Hold_Left_MouseButton(_cursorPosition);
        else if(Input.GetMouseButtonUp(0))
            Release_Left_MouseButton(_cursorPosition);

        if(Input.GetMouseButtonDown(1) && !ClickOnUI())
            Press_Right_MouseButton(_cursorPosition);
        else if(Input.GetMouseButton(1) && !ClickOnUI())
            Hold_Right_MouseButton(_cursorPosition);
        else if(Input.GetMouseButtonUp(1))
            Release_Right_MouseButton(_cursorPosition);
    }

    private void CheckCamera() {
        // Scroll and keys are checked independently, so a scroll plus a zoom key in one frame
        // zooms twice.
        if(Input.mouseScrollDelta.y > 0f)
            CameraZoomIn();
        if(Input.mouseScrollDelta.y < 0f)
            CameraZoomOut();

        if(Input.GetKeyDown(_data.Zoom_In))
            CameraZoomIn();
        if(Input.GetKeyDown(_data.Zoom_Out))
            CameraZoomOut();

        if(Input.GetKeyDown(_data.Rotate_Camera_Left))
            CameraRotateLeft();
        if(Input.GetKeyDown(_data.Rotate_Camera_Right))
            CameraRotateRight();

        // Up and down use GetKey and repeat every held frame, while zoom and rotate use GetKeyDown
        // and fire once per press.
        if(Input.GetKey(_data.Camera_Up))
            CameraMoveUp();
        if(Input.GetKey(_data.Camera_Down))
            CameraMoveDown();
    }

    private void CheckGameplay() {
        // Each hook runs every frame its key is held; opposite keys held together both run, in
        // front, back, left, right order.
        if(Input.GetKey(_data.Player_Front))
            Front();
        if(Input.GetKey(_data.Player_Back))
            Back();
        if(Input.GetKey(_data.Player_Left))
            Left();
        if(Input.GetKey(_data.Player_Right))
            Right();

        if(Input.GetKey(_data.Player_Interact))
            Interact();
    }

    private bool ClickOnUI() {
        return RendererExtensionsUI.IsPointerOverUIElement();
    }

    GameObject _uiElementOver;
    private void OverUI() {
        _uiElementOver = RendererExtensionsUI.UIElementOver();

        // Reports every frame, passing false and a null object when nothing is under the cursor.
        if(_uiElementOver != null)
            IsOverUI(true, _uiElementOver, _cursorPosition);
        else
            IsOverUI(false, _uiElementOver, _cursorPosition);
    }

    private bool CheckForPlayerInput() {
        // False only when all five gameplay keys are up.
        if(!Input.GetKey(_data.Player_Front) && !Input.GetKey(_data.Player_Back) && !Input.GetKey(_data.Player_Left) && !Input.GetKey(_data.Player_Right) && !Input.GetKey(_data.Player_Interact))
            return false;

        return true;
    }

    private bool CheckForPlayerInputXAxis() {
        if(!Input.GetKey(_data.Player_Left) && !Input.GetKey(_data.Player_Right))
            return false;

        return true;
    }

    private bool CheckForPlayerInputYAxis() {
        if(!Input.GetKey(_data.Player_Front) && !Input.GetKey(_data.Player_Back))
            return false;

        return true;
    }

    private bool CheckForPlayerInteract() {
        if(!Input.GetKey(_data.Player_Interact))
            return false;

        return true;
    }

    /// <summary>
    /// The editor input type moves the camera; any other value moves the player.
    /// </summary>
    private void Front() {
        if(_inputType == InputType.Editor)
            CameraMoveFront();
        else
            PlayerFront();
    }

    private void Back() {
        if(_inputType == InputType.Editor)
            CameraMoveBack();
        else
            PlayerBack();
    }

    private void Left() {
        if(_inputType == InputType.Editor)
            CameraMoveLeft();
        else
            PlayerLeft();
    }

    private void Right() {
        if(_inputType == InputType.Editor)
            CameraMoveRight();
        else
            PlayerRight();
    }

    /// <summary>
    /// Empty defaults: a subclass overrides only the hooks it needs.
    /// </summary>
    protected virtual void Press_Left_MouseButton(Vector3 cursorPosition) { }

    protected virtual void Hold_Left_MouseButton(Vector3 cursorPosition) { }

    protected virtual void Release_Left_MouseButton(Vector3 cursorPosition) { }

    protected virtual void Press_Right_MouseButton(Vector3 cursorPosition) { }

    protected virtual void Hold_Right_MouseButton(Vector3 cursorPosition) { }

    protected virtual void Release_Right_MouseButton(Vector3 cursorPosition) { }

    protected virtual void CameraZoomIn() { }

    protected virtual void CameraZoomOut() { }

    protected virtual void CameraRotateLeft() { }

    protected virtual void CameraRotateRight() { }

    protected virtual void CameraMoveUp() { }

    protected virtual void CameraMoveDown() { }

    protected virtual void CameraMoveFront() { }

    protected virtual void CameraMoveBack() { }

    protected virtual void CameraMoveRight() { }

    protected virtual void CameraMoveLeft() { }

    protected virtual void RotateVoxel() { }

    protected virtual void PlayerFront() { }

    protected virtual void PlayerBack() { }

    protected virtual void PlayerLeft() { }

    protected virtual void PlayerRight() { }

    protected virtual void Interact() { }

    protected virtual void NoInputPlayer() { }

    protected virtual void NoInputPlayerXAxis() { }

    protected virtual void NoInputPlayerYAxis() { }

    protected virtual void CancelInteractAction() { }

    protected virtual void CheckInputType() { }

    protected virtual void IsOverUI(bool isOver, GameObject overObject, Vector3 cursorPosition) { }
}
