/// <summary>
/// Rotation steps through these in order and wraps from UpLeft back to Forward.
/// </summary>
public enum VoxelDirection
{
    Forward,
    Backward,
    Left,
    Right,
    UpForward,
    UpBackward,
    UpRight,
    UpLeft
}
