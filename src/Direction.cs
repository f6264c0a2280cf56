/// <summary>
/// Six axis directions: forward, backward, left, right, up and down.
/// </summary>
public enum Direction
{
    Forward,
    Backward,
    Left,
    Right,
    Up,
    Down
}
