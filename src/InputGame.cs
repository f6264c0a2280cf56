/*
 * Game-mode handler that turns InputListener hooks into player actions and camera calls. Clicks
 * raycast from the main camera and send the hit point as a navigation destination. Each movement
 * key sends a one-axis vector to Player.MovePlayer, and the factors are zeroed after every send,
 * so front and right held together reach the player as two calls in one frame. While the player
 * charges a push, front and back tilt the force arrow and left and right do nothing. The player
 * reference arrives through SetActivePlayer, which Player.OnEnable calls.
 */
using UnityEngine;

public class InputGame : InputListener {

    #region Player
    private RaycastHit _hit;
    private Ray _ray;

    private Player _player;

    /// <summary>
    /// Set by key movement or interaction and cleared by NoInputPlayer, so the avatar is reset once
    /// when keys are released, not on every idle frame; mouse moves never set it, so idle keys
    /// don't cancel a click path.
    /// </summary>
    private bool _isPlayerInput;
    private const float _inputFactor = 1f;
    private float _x_InputFactor;
    private float _y_InputFactor;

    private void OnEnable() {
        InputActive = true;
        CheckInputType();
    }

    protected override void CheckInputType() {
        // The game type routes the movement keys to the player instead of the camera.
        _inputType = InputType.Game;
    }

    private void SetPlayerDestination(Vector3 cursorPosition) {
        _ray = Camera.main.ScreenPointToRay(cursorPosition);

        // A click that hits no collider is ignored.
        if(Physics.Raycast(_ray, out _hit)) {
            // Fetches the player through GameplayController rather than _player, so clicks don't
            // wait on SetActivePlayer.
            GetComponent<GameplayController>().GetPlayer().MoveAvatarByMouse(_hit.point);
        }
    }

    protected override void Press_Left_MouseButton(Vector3 cursorPosition) {
        base.Press_Left_MouseButton(cursorPosition);
        
        SetPlayerDestination(cursorPosition);
    }

    protected override void Hold_Left_MouseButton(Vector3 cursorPosition) {
        base.Hold_Left_MouseButton(cursorPosition);
    }

    protected override void Release_Left_MouseButton(Vector3 cursorPosition) {
        base.Release_Left_MouseButton(cursorPosition);
    }

    protected override void Press_Right_MouseButton(Vector3 cursorPosition) {
        base.Press_Right_MouseButton(cursorPosition);
    }

    protected override void Hold_Right_MouseButton(Vector3 cursorPosition) {
        base.Hold_Right_MouseButton(cursorPosition);
    }

    protected override void Release_Right_MouseButton(Vector3 cursorPosition) {
        base.Release_Right_MouseButton(cursorPosition);
    }

    protected override void CameraZoomIn() {
        base.CameraZoomIn();
        GetComponent<CameraController>().MakeZoom(true);
    }

    protected override void CameraZoomOut() {
        base.CameraZoomOut();
        GetComponent<CameraController>().MakeZoom(false);
    }

    protected override void CameraRotateLeft() {
        base.CameraRotateLeft();
        GetComponent<CameraController>().GoNextCameraPositionToLeft();
    }

    protected override void CameraRotateRight() {
        base.CameraRotateRight();
        GetComponent<CameraController>().GoNextCameraPositionToRight();
    }

    protected override void PlayerFront() {
        base.PlayerFront();

        // Keys arrive every held frame, so these guards also cover frames before spawning and
        // while the player is hidden.
        if(_player == null)
            return;

        if(!_player.gameObject.activeInHierarchy)
            return;

        // During force time front passes true and back passes false to tilt the arrow.
        if(_player.GetForceTime()) {
            ModifyForceAngle(true);
            return;
        }

        _isPlayerInput = true;
        _y_InputFactor = _inputFactor;
        PlayerMovement(GetInputVector());
    }
    
    protected override void PlayerBack() {
        base.PlayerBack();

        if(_player == null)
            return;

        if(!_player.gameObject.activeInHierarchy)
            return;

        if(_player.GetForceTime()) {
            ModifyForceAngle(false);
            return;
        }

        _isPlayerInput = true;
        _y_InputFactor = _inputFactor * -1;
        PlayerMovement(GetInputVector());
    }

    protected override void PlayerRight() {
        base.PlayerRight();

        if(_player == null)
            return;

        if(!_player.gameObject.activeInHierarchy)
            return;

        // Sideways keys are swallowed during force time.
        if(_player.GetForceTime())
            return;

        _isPlayerInput = true;
        _x_InputFactor = _inputFactor;
        PlayerMovement(GetInputVector());
    }

    protected override void PlayerLeft() {
        base.PlayerLeft();

        if(_player == null)
            return;

        if(!_player.gameObject.activeInHierarchy)
            return;

        if(_player.GetForceTime())
            return;

        _isPlayerInput = true;
        _x_InputFactor = _inputFactor * -1;
        PlayerMovement(GetInputVector());
    }

    protected override void Interact() {
        base.Interact();

        if(_player == null)
            return;

        if(!_player.gameObject.activeInHierarchy)
            return;

        _isPlayerInput = true;
        _player.SearchForInterection();
    }

    private void ModifyForceAngle(bool goUp) {
        _player.ModifyForceAngle(goUp);
    }

    private Vector2 GetInputVector() {
        return new Vector2(_x_InputFactor, _y_InputFactor);
    }

    private void PlayerMovement(Vector2 inputVector) {
        _player.MovePlayer(inputVector);
        ResetInputs();
    }

    /// <summary>
    /// Zeroing keeps one key's factor out of the next call in the same frame: front then right
    /// sends (0,1) and then (1,0), never (1,1).
    /// </summary>
    private void ResetInputs() {
        _x_InputFactor = 0f;
        _y_InputFactor = 0f;
    }

    protected override void NoInputPlayer() {
        if(_player == null)
            return;

        if(!_player.gameObject.activeInHierarchy)
            return;

        if(!_isPlayerInput)
            return;

        _isPlayerInput = false;
        _player.ResetAvatar();
    }

    /// <summary>
    /// InputListener calls this every frame the interact key is up; Player.ApplyForceTo returns
    /// early unless a movable target is held, so the push fires when the key is released.
    /// </summary>
    protected override void CancelInteractAction() {
        base.CancelInteractAction();

        if(_player == null)
            return;

        if(!_player.gameObject.activeInHierarchy)
            return;

        _player.ApplyForceTo();
    }

    public void SetActivePlayer(Player player) {
        _player = player;
    }
    #endregion
}
