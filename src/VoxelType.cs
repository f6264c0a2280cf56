/// <summary>
/// Empty, then the fifteen types in the order of the editor's tool bar. Level parents are named
/// after these values.
/// </summary>
public enum VoxelType
{
    Empty,
    Rock,
    Ramp,
    Stone,
    Grass,
    Metal,
    Bricks,
    Movable,
    Water,
    PlayerSpawner,
    Detector,
    Circuit,
    Listener,
    EndLevel,
    Bridge,
    SignPost
}
