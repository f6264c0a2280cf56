using UnityEngine;

/// <summary>
/// Scene 2 as its scene file would hold it: the game installer and its parts, the camera, the
/// pop-up text and the main menu button.
/// </summary>
public static class PlayScene
{
    public static void Build()
    {
        var (canvas, inGameText) = Ui.Common();
        // Same camera rig, clouds and play-part settings as the editor, so a level plays the same
        // in both scenes.
        var camera = EditorScene.CameraRig();
        var clouds = EditorScene.Clouds();

        var installerObject = new GameObject("GameInstaller");
        var level = installerObject.AddComponent<LevelController>();
        // Game input only; there is no grid controller or editor input here.
        installerObject.AddComponent<InputGame>();
        var navmesh = installerObject.AddComponent<NavmeshController>();
        var gameplay = installerObject.AddComponent<GameplayController>();
        var ui = installerObject.AddComponent<GameUIController>();
        var cameraController = installerObject.AddComponent<CameraController>();
        var installer = installerObject.AddComponent<GameInstaller>();
        EditorScene.SetPlayParts(level, navmesh, gameplay, cameraController, camera, clouds);

        Ui.Button("MainMenuButton", canvas.transform, new Vector2(1800, 1030), ui.GoMainMenu);
        Inspector.Set(ui, "_globalData", GameAssets.GlobalData);
        Inspector.Set(ui, "_inGameTextController", inGameText);
        Inspector.Set(installer, "_globalData", GameAssets.GlobalData);
        Inspector.Set(installer, "_levelData", GameAssets.LevelData);
        Inspector.Set(installer, "_inpuData", GameAssets.InputData);
        Inspector.Set(installer, "_gridData", GameAssets.GridData);
        // The fader is made last, so it draws over the button and the pop-up text.
        Ui.Fader(canvas.transform);
    }
}
