/*
 * Pairs a Direction value with its Vector3, set once by the constructor and exposed only through
 * read-only properties.
 */
using UnityEngine;

public struct DirectionData
{
    public DirectionData(Direction direction, Vector3 directionVector)
    {
        _direction = direction;
        _directionVector = directionVector;
    }

    public Vector3 DirectionVector { get { return _directionVector; } }
    public Direction Direction { get { return _direction; } }

    private Direction _direction;
    private Vector3 _directionVector;

}
