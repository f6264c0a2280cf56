using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host: what the Unity player does. It makes the assets, registers the three scenes, loads
/// scene 0 and runs the frame loop while the device reads what a person does from standard input.
/// </summary>
public static class Program
{
    public static void Start()
    {
        Engine.Reset();
        GameAssets.Create();
        Engine.RegisterScene(0, MainMenuScene.Build);
        Engine.RegisterScene(1, EditorScene.Build);
        Engine.RegisterScene(2, PlayScene.Build);
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    public static void Main()
    {
        Start();
        Device.Run();
    }
}
