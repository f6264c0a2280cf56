using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Base of a walking character: it moves by key through its PhysicsController and walks to a point
/// through its NavMeshAgent.
/// </summary>
public class Avatar : MonoBehaviour
{
    [SerializeField] protected float _speed = 3f;
    protected NavMeshAgent _agent;
    protected PhysicsController _physicsController;
    protected bool _canMove;
    protected bool _movingWithMouse;

    protected virtual void OnEnable()
    {
        _agent = GetComponent<NavMeshAgent>();
        _physicsController = GetComponent<PhysicsController>();
        _agent.speed = _speed;
        ResetAvatar();
    }

    public virtual void MoveAvatarByKey(Vector3 direction)
    {
        if (!_canMove)
        {
            return;
        }

        // A key press takes over from a walk to a clicked point.
        _movingWithMouse = false;
        _agent.isStopped = true;
        _physicsController.MoveObject(direction, _speed * Time.deltaTime);
    }

    public virtual void MoveAvatarByMouse(Vector3 destination)
    {
        if (!_canMove || !_agent.isOnNavMesh)
        {
            return;
        }

        _movingWithMouse = true;
        _agent.isStopped = false;
        _agent.SetDestination(destination);
    }

    public virtual void ResetAvatar()
    {
        _movingWithMouse = false;
        _agent.isStopped = true;
        _agent.ResetPath();
    }
}
