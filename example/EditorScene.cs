using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

/// <summary>
/// Scene 1 as its scene file would hold it: the editor installer and its parts, the camera, the
/// tool bar and the editor's panels, wired to the methods the scene calls.
/// </summary>
public static class EditorScene
{
    public static void Build()
    {
        // The canvas, pop-up text and event system come first; the fader is made last so it covers
        // the rest.
        var (canvas, inGameText) = Ui.Common();
        var root = canvas.transform;
        var camera = CameraRig();
        var clouds = Clouds();

        var installerObject = new GameObject("LevelEditorInstaller");
        var grid = installerObject.AddComponent<GridController>();
        var level = installerObject.AddComponent<LevelController>();
        var editorInput = installerObject.AddComponent<InputLevelEditor>();
        var gameInput = installerObject.AddComponent<InputGame>();
        var navmesh = installerObject.AddComponent<NavmeshController>();
        var gameplay = installerObject.AddComponent<GameplayController>();
        var cameraController = installerObject.AddComponent<CameraController>();
        var ui = installerObject.AddComponent<UiLevelEditor>();
        var installer = installerObject.AddComponent<LevelEditorInstaller>();
        SetPlayParts(level, navmesh, gameplay, cameraController, camera, clouds);

        var toolBar = Ui.Panel("ToolBar", root);
        var toggleGroup = toolBar.AddComponent<EventToggleGroup>();
        // One toggle per voxel type except Empty, 70 pixels apart from x = 60, so the fourth one
        // sits at 270.
        var tools = Enum.GetValues(typeof(VoxelType)).Cast<VoxelType>().Where(t => t != VoxelType.Empty).Select((type, i) =>
        {
            var toggle = Ui.Toggle(type + "Tool", toolBar.transform, new Vector2(60 + i * 70, 1030), null);
            // The tool's text comes from the "Tools" table under "Tool_" plus the type name, such
            // as "Tool_Ramp".
            Inspector.Set(toggle.gameObject.AddComponent<UI_Info>(), "_info", new LocalizedString("Tools", "Tool_" + type));
            return toggle;
        }).ToArray();
        var selected = Ui.Element("SelectedTool", toolBar.transform, new Vector2(500, 0), new Vector2(60, 60));
        Inspector.Set(toggleGroup, "_toggles", tools);
        Inspector.Set(toggleGroup, "_selectedObject", selected);
        Inspector.Set(toggleGroup, "_selectedIcon", Ui.Image("SelectedIcon", selected.transform, Vector2.zero, new Vector2(60, 60)));
        // The event is created here before the listener is added; when no tool is toggled, cursor
        // action 0 is selected.
        toggleGroup.OnDeactiveAllToggles = new UnityEngine.Events.UnityEvent();
        toggleGroup.OnDeactiveAllToggles.AddListener(() => editorInput.SelectCursorAction(0));

        var actions = Ui.Panel("EditorActions", root);
        Ui.Button("UndoButton", actions.transform, new Vector2(100, 900), editorInput.ConsumeActionFromUndo);
        Ui.Button("RedoButton", actions.transform, new Vector2(100, 840), editorInput.ConsumeActionFromRedo);
        Ui.Button("RotateButton", actions.transform, new Vector2(100, 780), editorInput.DoRotateVoxel);
        Ui.Button("EraseSelectionButton", actions.transform, new Vector2(100, 720), editorInput.EraseSelection);

        var settings = Ui.Panel("SettingsPanel", root);
        var settingToggle = Ui.Toggle("SettingToggle", settings.transform, new Vector2(1850, 1030), null);
        var saveToggle = Ui.Toggle("SaveToggle", settings.transform, new Vector2(1850, 960), null);
        var saveField = Ui.InputField("SaveNameInput", settings.transform, new Vector2(1700, 900));
        Ui.Button("SaveButton", settings.transform, new Vector2(1700, 850), ui.Save);
        var loadToggle = Ui.Toggle("LoadToggle", settings.transform, new Vector2(1850, 790), null);
        var loadDropdown = Ui.Dropdown("LoadDropdown", settings.transform, new Vector2(1700, 730));
        Ui.Button("LoadButton", settings.transform, new Vector2(1700, 680), ui.Load);
        var deleteRow = Ui.Element("DeleteLevel", settings.transform, new Vector2(1700, 620), new Vector2(220, 40));
        var deleteScript = deleteRow.AddComponent<EditorLevelController>();
        // The delete row reads its level name from the load dropdown's caption, so it acts on the
        // level shown there.
        Inspector.Set(deleteScript, "_levelText", loadDropdown.captionText);
        Inspector.Set(deleteScript, "_actionButton", Ui.Button("DeleteButton", deleteRow.transform, Vector2.zero, null));
        Ui.Button("MainMenuButton", settings.transform, new Vector2(1700, 100), ui.GoMainMenu);
        // Placed on the canvas, not in SettingsPanel, so it is under none of the three panels
        // given to EditorElementsTunrOff.
        var gameplayToggle = Ui.Toggle("GameplayToggle", root, new Vector2(1850, 500), null);

        var insertText = Ui.Panel("InsertTextPanel", root);
        var insertField = Ui.InputField("InsertTextInput", insertText.transform, new Vector2(960, 250));
        Ui.Button("SaveTextButton", insertText.transform, new Vector2(1200, 250), ui.SaveTextOnVoxelInfo);

        var info = Ui.Element("InfoObject", root, Vector2.zero, new Vector2(300, 40));
        Inspector.Set(info.AddComponent<InfoObjectController>(), "_infoTextObject", Ui.Text("InfoText", info.transform, Vector2.zero, ""));
        Inspector.Set(editorInput, "_infoObject", info);
        Inspector.Set(editorInput, "_xInfoOffset", 40f);
        Inspector.Set(editorInput, "_yInfoOffset", 60f);

        Inspector.Set(ui, "_globalData", GameAssets.GlobalData);
        Inspector.Set(ui, "_inGameTextController", inGameText);
        Inspector.Set(ui, "_loadDropdown", loadDropdown);
        Inspector.Set(ui, "_saveInputField", saveField);
        Inspector.Set(ui, "_insertTextInputField", insertField);
        Inspector.Set(ui, "_settingsToggle", settingToggle);
        Inspector.Set(ui, "_loadToggle", loadToggle);
        Inspector.Set(ui, "_saveToggle", saveToggle);
        Inspector.Set(installer, "_globalData", GameAssets.GlobalData);
        Inspector.Set(installer, "_gridData", GameAssets.GridData);
        Inspector.Set(installer, "_levelData", GameAssets.LevelData);
        Inspector.Set(installer, "_inpuData", GameAssets.InputData);
        // Only these three panels are listed; the gameplay toggle, the insert-text panel and the
        // info object are not among them.
        installer.EditorElementsTunrOff = new[] { toolBar, actions, settings };
        Ui.Fader(root);
    }

    /// <summary>
    /// The camera parent with the orthographic camera looking straight down just above it, so the
    /// parent's height picks the floor the pointer reaches, and the movement reference.
    /// </summary>
    public static Camera CameraRig()
    {
        var parent = new GameObject("CameraParent");
        parent.transform.position = new Vector3(4.5f, 0, 4.5f);
        // The MainCamera tag is what Camera.main finds, and Device's "point" command projects
        // through it.
        var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
        cameraObject.transform.SetParent(parent.transform, false);
        // Set 0.75 above the parent and turned 90 degrees about x, so the camera looks straight
        // down.
        cameraObject.transform.localPosition = new Vector3(0, 0.75f, 0);
        cameraObject.transform.localRotation = Quaternion.Euler(90, 0, 0);
        var camera = cameraObject.AddComponent<Camera>();
        // Orthographic size is half the view height: 7 shows 14 units from top to bottom.
        camera.orthographicSize = 7f;
        // SetPlayParts looks this object up by name, so renaming it breaks that lookup.
        new GameObject("MovementReference").transform.SetParent(parent.transform, false);
        return camera;
    }

    public static GameObject Clouds()
    {
        var clouds = new GameObject("Clouds");
        clouds.SetActive(false);
        return clouds;
    }

    /// <summary>The inspector fields of the parts that play a level, shared by scenes 1 and 2.</summary>
    public static void SetPlayParts(LevelController level, NavmeshController navmesh, GameplayController gameplay, CameraController cameraController, Camera camera, GameObject clouds)
    {
        Inspector.Set(level, "_clouds", clouds);
        Inspector.Set(level, "_additionalMesh", GameAssets.GrassPrefab);
        // Grass offsets stay within ±0.4 in x and z, inside a unit cell, at height 0.5, with scale
        // between 0.2 and 0.4.
        Inspector.Set(level, "_minPosition", new Vector3(-0.4f, 0.5f, -0.4f));
        Inspector.Set(level, "_maxPosition", new Vector3(0.4f, 0.5f, 0.4f));
        Inspector.Set(level, "_scaleMinMax", new Vector2(0.2f, 0.4f));
        // Layer 6 as a mask is 1 << 6 = 64, so only level-layer objects count for the navmesh.
        Inspector.Set(navmesh, "BuildMask", (LayerMask)(1 << GameAssets.LevelLayer));
        Inspector.Set(gameplay, "_playerPrefab", GameAssets.PlayerPrefab);
        Inspector.Set(cameraController, "_cameras", new[] { camera });
        // The reference is found under the camera's parent, so this needs a camera made by
        // CameraRig.
        Inspector.Set(cameraController, "_movementReference", camera.transform.parent.Find("MovementReference"));
    }
}
