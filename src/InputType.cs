/// <summary>
/// Values of InputListener's input type: the editor moves the camera with the movement keys, the
/// game moves the player.
/// </summary>
public static class InputType
{
    public const int Editor = 0;
    public const int Game = 1;
}
