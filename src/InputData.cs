/*
 * Maps each camera, voxel and player action to a KeyCode chosen in the Inspector, and exposes each
 * one through a read-only property. Property names do not always mirror field names:
 * Rotate_Camera_Left returns _camera_Rotate_Left.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "InputData", menuName = "ScriptableObjects/Input/InputData", order = 0)]
public class InputData : ScriptableObject
{
    /// <summary>
    /// Keys for the camera's zoom, turning and height, and for turning a voxel. Any key left unset
    /// in the Inspector is KeyCode.None.
    /// </summary>
    [SerializeField] private             KeyCode               _zoom_In;
    [SerializeField] private             KeyCode               _zoom_Out;
    [SerializeField] private             KeyCode               _camera_Rotate_Left;
    [SerializeField] private             KeyCode               _camera_Rotate_Right;
    [SerializeField] private             KeyCode               _camera_Up;
    [SerializeField] private             KeyCode               _camera_Down;
    [SerializeField] private             KeyCode               _rotate_Voxel;

    /// <summary>
    /// Keys for player movement in four directions and for interacting.
    /// </summary>
    [SerializeField] private             KeyCode               _player_Front;
    [SerializeField] private             KeyCode               _player_Back;
    [SerializeField] private             KeyCode               _player_Left;
    [SerializeField] private             KeyCode               _player_Right;
    [SerializeField] private             KeyCode               _player_Interact;

    public KeyCode Zoom_In => _zoom_In;
    public KeyCode Zoom_Out => _zoom_Out;
    public KeyCode Rotate_Camera_Left => _camera_Rotate_Left;
    public KeyCode Rotate_Camera_Right => _camera_Rotate_Right;
    public KeyCode Camera_Up => _camera_Up;
    public KeyCode Camera_Down => _camera_Down;
    public KeyCode Rotate_Voxel=>_rotate_Voxel;
    public KeyCode Player_Front => _player_Front;
    public KeyCode Player_Back => _player_Back;
    public KeyCode Player_Left => _player_Left;
    public KeyCode Player_Right => _player_Right;
    public KeyCode Player_Interact => _player_Interact;
}
