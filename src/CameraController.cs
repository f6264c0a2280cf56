/*
 * Moves, turns and zooms a camera rig by working on a scene object named CameraParent, and sets
 * the orthographic size of every serialized camera. Turning steps through eight yaw targets 45
 * degrees apart. Each step starts a coroutine that eases the parent's yaw toward the target,
 * writes the exact value and clears itself, so at most one turn runs at a time. Free movement
 * steps the parent one unit along a reference transform's horizontal axes or up and down, clamped
 * to a box. It is ignored in gameplay mode, where LateUpdate instead puts the parent on an
 * assigned player transform. Yaw is read and written through SetCorrectAngle, which keeps it in
 * the -180 to 180 range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// MakeZoom reads the first entry and gives every camera the same orthographic size, so the
    /// array needs at least one camera.
    /// </summary>
    [SerializeField] private             Camera[]           _cameras;
    /// <summary>
    /// Its forward and right vectors give the horizontal step directions for the free-movement
    /// methods.
    /// </summary>
    [SerializeField] private             Transform          _movementReference;
    private                              GameObject         _cameraParent;
    private                              Transform          _playerTransform; 
    /// <summary>
    /// When true, free movement is ignored and LateUpdate makes the parent follow the player
    /// instead.
    /// </summary>
    private                              bool               _gameplayMode=false; 

    private                              int                _rotationIndex;
    /// <summary>
    /// Eight yaw targets 45 degrees apart. The index wraps at both ends, so repeated steps go round
    /// the full circle.
    /// </summary>
    private                              float[]            _rotations = new float[] { 0f, 45, 90f, 135f, 180f, 225f, 270f, 315f };
    private                              float              _nextRotation;
    private                              float              _newRotation;

    private                              Optional<IEnumerator>   _cameraAction = new Optional<IEnumerator>();
    private                               CoroutineController   _actionController;
    private                                             Yielders          yielders = new Yielders(); 
    private const                                       float _smoothTime = 0.03f;
    /// <summary>
    /// SmoothDampAngle velocity, carried from frame to frame through a turn and on into the next
    /// one.
    /// </summary>
    private                                              float _velovity;
    private const                                      float _maxVelocity = 200;

    private                                             float _currentZoom;
    private const                                      float _zoomFactor = 0.25f;
    private const                                       float _minZoom = 5f;
    private const                                       float _maxZoom = 9f;

    private const                                       float _amountMovement = 1f;
    private readonly                                   Vector2 _xAxisLimits = new Vector2(4, 15);
    private readonly                                    Vector2 _yAxisLimits = new Vector2( 0, 9);
    private readonly                                    Vector2 _zAxisLimits = new Vector2(4, 15);
    private                                           Vector3   _directionMovement = new Vector3();
    private                                               float _newXAxisValue;
    private                                               float _newYAxisValue;
    private                                               float _newZAxisValue;

    private void Awake()
    {
        // The lookup by name runs once, so an object named CameraParent must exist when Awake
        // runs. The X, Y and Z fields start from its position, so the first move is taken from
        // where it was placed.
        _cameraParent = GameObject.Find("CameraParent");
        _newXAxisValue = _cameraParent.transform.position.x;
        _newYAxisValue = _cameraParent.transform.position.y;
        _newZAxisValue = _cameraParent.transform.position.z;
    }

    public void AssingPlayerTransform(Transform player)
    {
        _playerTransform = player;
    }
 
    public void SetGameplayMode(bool state)
    {
        _gameplayMode = state;
    }

    public void GoNextCameraPositionToLeft()
    {
        // Going left, the index wraps from 7 back to 0.
        if (_rotationIndex < _rotations.Length - 1)     
        {
            _rotationIndex++;        
        }
        else
        {
            _rotationIndex = 0;
        }

        // Targets above 180 are stored as negative angles, for example 225 becomes -135, matching
        // how GetCameraParentRotation reports the current yaw.
        _nextRotation = SetCorrectAngle(_rotations[_rotationIndex]);
        RotateCamera();
    }

    public int GetRotationIndex()
    {
        return _rotationIndex;
    }

    public void GoNextCameraPositionToRight()
    {
        if (_rotationIndex > 0)
        {
            _rotationIndex--;
        }
        else
        {
            // Going right from 0, the index wraps to 7, the 315 entry.
            _rotationIndex = _rotations.Length - 1;
        }

        _nextRotation = SetCorrectAngle(_rotations[_rotationIndex]);

        // At exactly 180 the parent is nudged to 181, which SetCameraParentRotation stores as
        // -179, before the eased turn begins.
        if(GetCameraParentRotation()==180)
        {
            SetCameraParentRotation(181);
        }

        RotateCamera();       
    }

    #region CameraRotation
    private void RotateCamera()
    {
        // While a turn is still running, no second one starts. The running loop reads
        // _nextRotation on each step, so a target set by the caller in the meantime still takes
        // effect.
        if (_cameraAction.IfPresent())
        {
            return;
        }
        _cameraAction = new Optional<IEnumerator>(RotatingCamera());
        _actionController = new CoroutineController(_cameraAction, this);
        _actionController.StartCurrentCoroutine();
    }

    private IEnumerator RotatingCamera()
    {
        yield return DoRotation();
        // Once easing ends, the exact target is written so the yaw does not rest slightly short.
        // The action is then cleared so the next call can start a new turn.
        SetCameraParentRotation(_nextRotation);
        StopRotateCamera();
    }

    private IEnumerator DoRotation()
    {      
        // The current angle is taken as the target plus the shortest turn between them, so 180 and
        // -180 compare equal at the seam.
        while (!Mathf.Approximately(_nextRotation, _nextRotation + Mathf.DeltaAngle(_nextRotation, GetCameraParentRotation())))
        {
            // Eases with a 0.03 second smooth time and at most 200 degrees per second, taking the
            // short way round the circle.
            _newRotation = Mathf.SmoothDampAngle(GetCameraParentRotation(), _nextRotation, ref _velovity, _smoothTime, _maxVelocity);
            SetCameraParentRotation(_newRotation);
            yield return yielders.FixedUpdate;
        }
    }

    private void StopRotateCamera()
    {
        Debug.Log("Stop Camera movement");
        if (_cameraAction.IfPresent())
        {
            _actionController.StopCurrentCoroutine();
            _cameraAction = new Optional<IEnumerator>();
        }
    }
  
    private void SetCameraParentRotation(float rotation)
    {
        rotation = SetCorrectAngle(rotation);
        // Only yaw changes; the parent's current pitch and roll are kept.
        _cameraParent.transform.rotation = Quaternion.Euler(_cameraParent.transform.rotation.eulerAngles.x, rotation, _cameraParent.transform.rotation.eulerAngles.z);
    }

    private float GetCameraParentRotation()
    {
        return SetCorrectAngle(_cameraParent.transform.rotation.eulerAngles.y);
    }

    private float SetCorrectAngle(float angle)
    {
        // Values above 180 drop by 360, so 181..360 map to -179..0 and smaller values stay as they
        // are: 315 gives -45, while 180 stays 180.
        angle = angle > 180 ? angle - 360 : angle; 
        return angle;
    }
    #endregion

    #region CameraMovement
    public void MakeZoom(bool increase)
    {
        // Starts from the first camera's size on every call, so all cameras are brought to match
        // it.
        _currentZoom = _cameras[0].orthographicSize;
        // A smaller orthographic size shows less, so increase lowers the size by 0.25. For example
        // 6 becomes 5.75, and 5.1 becomes 4.85, which the clamp raises to 5.
        _currentZoom = increase?_currentZoom-_zoomFactor: _currentZoom + _zoomFactor;
        _currentZoom = Mathf.Clamp(_currentZoom, _minZoom, _maxZoom);
        foreach (Camera camera in _cameras)
        {
            camera.orthographicSize = _currentZoom;
        }
    }

    public void MoveCameraFront()
    {
        if (_gameplayMode)
        {
            return;
        }
        // Takes the reference's full forward vector, but SetCameraMove applies only its x and z
        // parts.
        _directionMovement = _movementReference.transform.forward;
        SetCameraMove();
    }

    public void MoveCameraBack()
    {
        if (_gameplayMode)
        {
            return;
        }
        _directionMovement = (-1) * _movementReference.transform.forward;
        SetCameraMove();
    }

    public void MoveCameraRight()
    {
        if (_gameplayMode)
        {
            return;
        }
        _directionMovement = _movementReference.transform.right;
        SetCameraMove();
    }

    public void MoveCameraLeft()
    {
        if (_gameplayMode)
        {
            return;
        }
        _directionMovement = (-1) * _movementReference.transform.right;
        SetCameraMove();
    }

    public void MoveCameraUp()
    {
        if (_gameplayMode)
        {
            return;
        }
        // Y is read again from the parent's position on each call, while x and z come from the
        // fields.
        _newYAxisValue=_cameraParent.transform.position.y;
        _newYAxisValue++;
        SetCameraMove();
    }

    public void MoveCameraDown()
    {
        if (_gameplayMode)
        {
            return;
        }
        _newYAxisValue = _cameraParent.transform.position.y;
        _newYAxisValue--;
        SetCameraMove();
    }

    /// <summary>
    /// X and z accumulate in fields across calls, starting from the camera parent's position.
    /// </summary>
    private void SetCameraMove()
    {    
        // Worked case: from x 4, z 4 with a direction of (0.707, 0, 0.707), the target becomes
        // (4.707, y, 4.707). Any axis past its limits is held at the bound: x and z stay within
        // 4..15, and y within 0..9.
        _newXAxisValue += _directionMovement.x*_amountMovement;
        _newZAxisValue += _directionMovement.z * _amountMovement;
        _newXAxisValue= Mathf.Clamp(_newXAxisValue, _xAxisLimits.x, _xAxisLimits.y);
        _newYAxisValue = Mathf.Clamp(_newYAxisValue, _yAxisLimits.x, _yAxisLimits.y);
        _newZAxisValue = Mathf.Clamp(_newZAxisValue, _zAxisLimits.x, _zAxisLimits.y);
        _cameraParent.transform.position = new Vector3(_newXAxisValue, _newYAxisValue, _newZAxisValue);
    }
    #endregion

    private void LateUpdate()
    {
        if(_gameplayMode && _playerTransform!=null)
        {
            // Running after Update puts the parent on the player's position for this frame.
            // Nothing happens until a player transform has been assigned.
            _cameraParent.transform.position = _playerTransform.position;
        }
    }

    public Transform GetMovementReference()
    {
        return _movementReference;
    }

    public void ResetEditorCamera()
    {
    }

}
