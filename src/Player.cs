/*
 * Player avatar that moves by keys relative to the camera's movement reference or by mouse through
 * a navigation agent. It interacts with whatever its physics controller reports in front of it.
 * Sign posts show their level text. Movable blocks start a charge: a coroutine grows and reddens
 * an arrow each frame until the force peaks, the arrow can be tilted, and ApplyForceTo pushes the
 * block along it and resets. OnEnable registers with InputGame, which then feeds all these calls.
 */
using UnityEngine;
using UnityEngine.AI;

public class Player : Avatar {

    private InputGame _input;
    private Transform _movementReference;
    private Vector3 _currentDirection;
    private Vector3 _playerDirection;

    [SerializeField]
    private GameObject _arrowTarget;
    [SerializeField]
    private GameObject _arrow;
    private readonly Color _beginColor = Color.gray;
    private readonly Color _targetColor = Color.red;
    private const float _increaseScaleArrowFactor = 0.01f;
    private Optional<System.Collections.IEnumerator> _coroutine = new Optional<System.Collections.IEnumerator>();

    [SerializeField]
    private Animator _animator;

    private CoroutineController _coroutineController;
    private Yielders _yielders = new Yielders();

    private Vector3 _obstacleDirection;

    protected override void OnEnable() {
        // The InputGame lookup runs once and is cached across later enables.
        if(_input == null)
            _input = FindObjectOfType<InputGame>();

        _input.SetActivePlayer(this);

        _canMove = true;
        _arrow.SetActive(false);

        _movementReference = _input.GetComponent<CameraController>().GetMovementReference();

        base.OnEnable();
    }

    void Update() {
        // Watched only during a mouse move on the navmesh: an obstacle within 2 units ahead stops
        // the avatar, and reaching the stopping distance ends the walk animation.
        if(_movingWithMouse && _agent.isOnNavMesh && _agent.isStopped == false) {
            if(_physicsController.LookForCollisionsWithObstacles("Obstacle", transform.forward, 2f))
                ResetAvatar();
            
            if(Vector3.Distance(_agent.transform.position, _agent.destination) <= _agent.stoppingDistance)
                _animator.SetBool("Walk", false);
        }
    }

    public bool GetForceTime() {
        return _physicsController.ForceTime;
    }

    #region Movement

    public void MovePlayer(Vector2 input) {
        // Direction accumulates instead of being replaced, so turning is gradual. Example in
        // reference axes: facing (0,0,1) and holding right adds (1,0,0), giving about
        // (0.71,0,0.71); the next frame gives about (0.92,0,0.38), nearing right.
        _currentDirection += GetPlayerDirection(input);
        _currentDirection.Normalize();
        
        Debug.Log("Current direction = " + _currentDirection);

        transform.forward = _currentDirection;
        MoveAvatarByKey(_currentDirection);
    }

    public override void MoveAvatarByKey(Vector3 direction) {
        // A collision in the move direction stops the avatar instead of moving it.
        if(_physicsController.LookForCollisions(direction)) {
            ResetAvatar();
            return;
        }

        base.MoveAvatarByKey(direction);
        _animator.SetBool("Walk", true);
    }

    public override void MoveAvatarByMouse(Vector3 destination) {
        base.MoveAvatarByMouse(destination);
        _animator.SetBool("Walk", true);
    }

    public override void ResetAvatar() {
        base.ResetAvatar();
        _animator.SetBool("Walk", false);
    }

    private Vector3 GetPlayerDirection(Vector2 input) {
        // Input (0,0) matches no branch and returns the previous direction; diagonals add forward
        // and right before normalising, so (1,1) gives (forward+right)/√2.
        if(input.x > 0f && input.y == 0f) {
            _playerDirection = _movementReference.right;
        } else if(input.x < 0f && input.y == 0f) {
            _playerDirection = _movementReference.right * -1f;
        } else if(input.x == 0f && input.y > 0f) {
            _playerDirection = _movementReference.forward;
        } else if(input.x == 0f && input.y < 0f) {
            _playerDirection = _movementReference.forward * -1f;
        } else if(input.x > 0f && input.y > 0f) {
            _playerDirection = _movementReference.forward + _movementReference.right;
        } else if(input.x < 0f && input.y > 0f) {
            _playerDirection = _movementReference.forward + _movementReference.right * -1f;
        } else if(input.x < 0f && input.y < 0f) {
            _playerDirection = (_movementReference.forward * -1f) + (_movementReference.right * -1f);
        } else if(input.x > 0f && input.y < 0f) {
            _playerDirection = (_movementReference.forward * -1f) + (_movementReference.right);
        }

        _playerDirection.Normalize();

        Debug.Log("Player Direction = " + _playerDirection);
        return _playerDirection;
    }

    #endregion

    #region Interaction

    GameObject _target;
    string _textToShow;
    public void SearchForInterection() {
        // The target's LevelObject is read without a null check, so anything returned here must
        // carry one.
        _target = _physicsController.GetCollisionWith();

        if(_target != null) {
            ResetAvatar();
            switch(_target.GetComponent<LevelObject>().VoxelInfo.Type) {
                case VoxelType.SignPost:
                    OpenInGameText(_target.GetComponent<LevelObject>().VoxelInfo);
                    break;
                case VoxelType.Movable:
                    InitializeUIForce(_target);
                    break;
            }
        }
    }

    private void InitializeUIForce(GameObject newTarget) {
        // Interact arrives every frame its key is held, so this guard keeps repeats on the same
        // block from restarting the charge.
        if(_arrowTarget != null && _arrowTarget == newTarget)
            return;

        _arrowTarget = newTarget;
        _arrow.transform.position = _arrowTarget.transform.position + _arrowTarget.GetComponent<Rigidbody>().centerOfMass;
        _arrow.transform.forward = _physicsController.GetApplyForceDirection();

        _arrow.SetActive(true);

        IncreaseArrow();
    }

    private void IncreaseArrow() {
        if(_coroutine.IfPresent())
            StopPlayerCoroutine();

        _coroutine = new Optional<System.Collections.IEnumerator>(IncreasingArrow());
        _coroutineController = new CoroutineController(_coroutine, this);
        _coroutineController.StartCurrentCoroutine();
    }

    private System.Collections.IEnumerator IncreasingArrow() {
        // Example: at half the maximum force the colour lerp uses 0.5² = 0.25, a quarter of the
        // way from gray to red; the arrow also grows 0.01 on each axis per frame.
        while(_physicsController.GetApplyCurrentForce() < _physicsController.GetMaxApplyForce()) {
            Debug.Log("Increasing Arrow");

            _physicsController.IncreaseForce();
            _arrow.transform.localScale = _arrow.transform.localScale + (Vector3.one * _increaseScaleArrowFactor);
            _arrow.GetComponentInChildren<MeshRenderer>().material.color = Color.Lerp(_beginColor, _targetColor, Mathf.Pow(_physicsController.GetApplyCurrentForce() / _physicsController.GetMaxApplyForce(), 2f));
            yield return _yielders.EndOfFrame;
        }

        // Ends itself by clearing _coroutine once the maximum is reached.
        StopPlayerCoroutine();
    }

    private void StopPlayerCoroutine() {
        if(_coroutine.IfPresent()) {
            _coroutineController.StopCurrentCoroutine();
            _coroutine = new Optional<System.Collections.IEnumerator>();
        }
    }

    public void ModifyForceAngle(bool goUp) {
        _arrow.transform.localRotation = _physicsController.ModifyApplyForceAngle(goUp);
        Debug.Log("Modify Arrow rotation = " + _arrow.transform.localRotation);
    }

    public void ApplyForceTo() {
        // Runs every frame the interact key is up, so this return keeps it idle without a movable
        // target; clearing _target at the end makes each push fire once.
        if(_target == null || _target.GetComponent<LevelObject>().VoxelInfo.Type != VoxelType.Movable)
            return;

        _physicsController.ApplyForceTo(_arrow.transform.forward);
        ResetArrow();
        ResetAvatar();

        _target = null;
    }

    private void ResetArrow() {
        Debug.Log("ResetArrow");

        _physicsController.ResetApplyForce();
        _arrow.transform.localPosition = Vector3.zero;
        _arrow.transform.localScale = Vector3.one;
        _arrow.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

        _arrow.SetActive(false);
        // Clearing this lets the same block be charged again on the next interaction.
        _arrowTarget = null;

        StopPlayerCoroutine();
    }

    private void OpenInGameText(VoxelInfo info) {
        _textToShow = string.Empty;
        // Text comes from level data by the sign's position; LevelController and UIController are
        // read from the InputGame object.
        _textToShow = _input.gameObject.GetComponent<LevelController>().LevelData.GetVoxelInfoByPosition(info.Position).Info;
        _input.gameObject.GetComponent<UIController>().ShowTextInGame(_textToShow);
    }

    #endregion
}
