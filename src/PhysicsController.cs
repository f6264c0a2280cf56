/*
 * Moves and shields its object from collisions and runs a charge-and-release push on nearby
 * movable objects. LookForCollisions sweeps a thin capsule ahead of the object, treating trigger
 * hits as clear, letting Detector voxels be passed through and giving Movable ones a small
 * impulse. The push works in steps that share the _forceTarget and force fields: GetCollisionWith
 * picks and freezes a target, IncreaseForce and ModifyApplyForceAngle build up strength and tilt
 * while ForceTime is true, and ApplyForceTo fires one impulse and then calls ResetApplyForce, so
 * each push needs a fresh GetCollisionWith.
 */
using UnityEngine;

public class PhysicsController : MonoBehaviour
{
    public bool ForceTime { get { return _forceTime; } }

    private Vector3 _currentMoveDirection;
    private bool _forceTime;

    //Collisions between two rigidbodys
    private float _forceCollisionFactor = .5f;
    private Vector3 _currentCollisionForceDiretion;
    //----------------------
    
    
    private float _minDistanceCollision = .5f;
    private RaycastHit _hit;
    private Transform _shape;
    private GameObject _target;
    private GameObject _forceTarget;
    private float _sphereRadius = 1.5f;
    private Collider[] _hitColliders;
    private Vector3 _targetFreezePosition;
    private Vector3 _currentApplyForceDirection;
    private float _currentApplyForceModule;
    private const float _increaseApplyForceFactor = 0.1f;
    private const float _maxApplyForce = 8f;
    private float _currentApplyAngleForce;
    private const float _angleFactor = 1f;
    private const float _maxAngle = 50f;
    private Quaternion _forceRotation;

    private const bool _useVolumeTrigger = false;

    private VoxelType _checkType;

    public void MoveObject(Vector3 direction,float speed)
    {
        transform.position += direction * speed;
    }

    /// <summary>
    /// The impulse of 0.5 acts along the line from this object to the other and at its world center
    /// of mass, so it moves it without adding spin; the other object needs a Rigidbody.
    /// </summary>
    public void ApplyCollisionTo(GameObject collisionObject)
    {
        _currentCollisionForceDiretion = collisionObject.transform.position - transform.position;
        _currentCollisionForceDiretion.Normalize();

        collisionObject.GetComponent<Rigidbody>().AddForceAtPosition(_currentCollisionForceDiretion * _forceCollisionFactor,
                                                                     collisionObject.GetComponent<Rigidbody>().worldCenterOfMass, 
                                                                     ForceMode.Impulse);
        _currentCollisionForceDiretion = Vector3.zero;
    }

    public GameObject GetCollisionWith()
    {
        // Checks a 1.5-radius sphere; the first suitable collider in the returned array wins,
        // which need not be the nearest.
        _hitColliders = Physics.OverlapSphere(transform.position, _sphereRadius);

        foreach(Collider _collider in _hitColliders)
        {
            if(_collider.gameObject != gameObject && 
               _collider.GetComponent<LevelObject>() != null && 
               _collider.GetComponent<LevelObject>().AllowInteraction)
            {
                _target = _collider.gameObject;

                // Only a Movable target becomes the push target; any other interactable is
                // returned without arming a push.
                if (_target.GetComponent<LevelObject>().VoxelInfo.Type == VoxelType.Movable)
                {
                    _forceTarget = _target;
                    _targetFreezePosition = _forceTarget.transform.position;
                    FreezeTarget();
                    // The direction is flattened to the horizontal plane by GetForceDirection.
                    _currentApplyForceDirection = GetForceDirection(transform.position, _forceTarget.transform.position + _forceTarget.GetComponent<Rigidbody>().centerOfMass);
                    Debug.Log("Can apply force to " + _forceTarget.name);
                    return _forceTarget;
                }
                return _target;
            }
        }
        Debug.Log("Cant interact");
        return null;
    }

    public bool LookForCollisionsWithObstacles(string tagLabel, Vector3 direction, float distance)
    {
        // Only the first hit counts: a trigger or a differently tagged object in front hides any
        // match behind it.
        if (Physics.Raycast(transform.position, direction, out _hit, distance))
        {
            if (_hit.collider.isTrigger)
            {
                return false;
            }
            if (_hit.collider.gameObject.tag == tagLabel)
            {
                Debug.Log("Player Collides with " + _hit.collider.gameObject.name);
                return true;
            }
        }

        return false;
    }
     
    public bool LookForCollisions(Vector3 direction)
    {
        _currentMoveDirection = direction;

        // The capsule runs from 0.95 to 1.86 above the object's position, radius 0.1, and is swept
        // 0.5 units along the move direction.
        Vector3 startPos  = transform.position + Vector3.up * 1.85f
                           + Vector3.up * 0.01f;

        if (Physics.CapsuleCast(transform.position + Vector3.up - Vector3.up * 0.05f, startPos, 0.1f, _currentMoveDirection, out _hit, _minDistanceCollision))
        {
            if(_hit.collider.isTrigger)
            {
                return false;
            }
            Debug.Log("Player Collides with " + _hit.collider.gameObject.name);

            // The hit's type starts as Empty, so a blocker without a LevelObject still counts as a
            // collision below.
            _currentMoveDirection = Vector3.zero;
            _checkType = VoxelType.Empty;
            if(_hit.collider.gameObject.TryGetComponent<LevelObject>(out LevelObject obj))
            {
                _checkType = obj.VoxelInfo.Type;
            }
            
            // Detectors never block movement; Movable objects block and also get pushed.
            if (_checkType != VoxelType.Detector)
            {
                if (_checkType == VoxelType.Movable)
                {
                    ApplyCollisionTo(_hit.collider.gameObject);
                }
                return true;
            }
        }

        return false;
    }

    private void FreezeTarget()
    {
        _forceTarget.transform.position = _targetFreezePosition;
        // Sleeping the body stops it drifting while force is charged.
        _forceTarget.GetComponent<Rigidbody>().Sleep();
    }

    public void IncreaseForce()
    {
        _forceTime = true;
        // Adds 0.1 per call while below 8, so charging from zero takes about 80 calls; once at or
        // above 8 the value is pinned to exactly 8.
        if (_currentApplyForceModule < _maxApplyForce)
        {
            _currentApplyForceModule += _increaseApplyForceFactor;
        }
        else
        {
            _currentApplyForceModule = _maxApplyForce;
        }
    }

    public Vector3 GetApplyForceDirection()
    {
        return _currentApplyForceDirection;
    }
    
    public float GetApplyCurrentForce()
    {
        return _currentApplyForceModule;
    }

    public float GetMaxApplyForce()
    {
        return _maxApplyForce;
    }

    public Quaternion ModifyApplyForceAngle(bool goUp)
    {
        // A negative angle about the x axis tilts a forward vector upward, which is why goUp
        // decrements; each call moves one degree within ±50.
        if (goUp)
        {
            _currentApplyAngleForce--;
        }
        else
        {
            _currentApplyAngleForce++;
        }
        _currentApplyAngleForce = Mathf.Clamp(_currentApplyAngleForce, -_maxAngle, _maxAngle);

        _forceRotation = Quaternion.AngleAxis(_currentApplyAngleForce, Vector3.right);
        Debug.Log("Modify Apply Force Angle: " + _currentApplyAngleForce.ToString());
        return _forceRotation;
    }

    public void ApplyForceTo(Vector3 direction)
    {
        // Does nothing until GetCollisionWith has picked a Movable target.
        if (_forceTarget == null)
        {
            return;
        }

        // The caller's direction replaces the one found at targeting; only its direction matters,
        // the strength comes from the charged module.
        _currentApplyForceDirection = direction.normalized;
        Debug.Log("Force direction: " + _currentApplyForceDirection.ToString());
        
        _forceTarget.GetComponent<Rigidbody>().AddForceAtPosition(_currentApplyForceDirection * _currentApplyForceModule, 
                                                                     _forceTarget.GetComponent<Rigidbody>().worldCenterOfMass,
                                                                     ForceMode.Impulse);
        // Clears the target and charge, so the next push must retarget.
        ResetApplyForce();
    }

    public void ResetApplyForce()
    {
        _forceTarget = null;
        _currentApplyForceModule = 0f;
        _currentApplyAngleForce = 0f;
        _currentApplyForceDirection = Vector3.zero;
        _forceTime = false;
    }

    public Vector3 GetForceDirection(Vector3 objectPosition, Vector3 targetPosition)
    {
        // Drops the height difference before normalizing: from (0,0,0) to (3,5,4) gives
        // (0.6,0,0.8); equal x and z give a zero vector.
        Vector3 dirToTarget = new Vector3(targetPosition.x - objectPosition.x, 0f, targetPosition.z - objectPosition.z);
        dirToTarget.Normalize();

        return dirToTarget;
    }

    private void RenderVolume(Vector3 p1, Vector3 p2, float radius, Vector3 dir, float distance)
    {
        if (!_shape)
        {
            _shape = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
            _shape.name = "Trigger";
            Destroy(_shape.GetComponent<Collider>());
            _shape.GetComponent<Renderer>().material = null;
        }

        // Sizes a box to the capsule's length plus the sweep distance, and centres it halfway
        // along the swept volume.
        _shape.localScale = new Vector3(radius * 2f, Vector3.Distance(p2, p1) + radius * 2f, distance + radius * 2f);
        _shape.position = (p1 + p2 + dir.normalized * distance) / 2f;
        _shape.rotation = Quaternion.LookRotation(dir, p2 - p1);

        _shape.GetComponent<Renderer>().enabled = true;
    }

    private void HideVolume()
    {
        if (_shape)
            _shape.GetComponent<Renderer>().enabled = false;
    }
}
