/*
 * Holds a serialized InputData asset reference and has no behaviour of its own.
 */
using UnityEngine;

public class CameraInputService : MonoBehaviour
{
    [SerializeField] private     InputData          _inputData;
}
