/*
 * Drives the level editor through scripted commands and checks the serialized voxel list, the grid
 * cells, the saved files and the log. Each test opens the editor, sometimes after writing levels
 * into the levels folder, then passes Run command strings that point at a grid coordinate, press
 * or release a mouse button, press keys, click, toggle or type into named UI elements, or let
 * frames pass. Assertions read three views of one edit: the level data's voxel list, the
 * CellObject named after each grid coordinate, and the level objects grouped under Level by type
 * name. Paint, Erase and Select each set the pointer before pressing and releasing, so every click
 * lands on the cell just pointed at.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

public class EditorTests : GameTest
{
    /// <summary>
    /// Read anew on each access, so an assertion sees whatever list the level data holds at that
    /// moment.
    /// </summary>
    private static List<VoxelInfo> Voxels => GameAssets.LevelData.LevelSerialized.LevelVoxels;
    /// <summary>
    /// Cells are found by name: Cell(6, 1, 2) looks up "Cell_6_1_2".
    /// </summary>
    private static CellObject Cell(int x, int y, int z) => Get<CellObject>($"Cell_{x}_{y}_{z}");

    /// <summary>
    /// Paint("Rock", 2, 0, 2) runs "toggle RockTool on", "point 2 0 2", then a left press and
    /// release; the tool stays on afterwards.
    /// </summary>
    private void Paint(string tool, int x, int y, int z) => Run($"toggle {tool}Tool on", $"point {x} {y} {z}", "press left", "release left");

    /// <summary>
    /// Uses the right button and changes no tool, so a tool left on by Paint is still on after the
    /// erase.
    /// </summary>
    private void Erase(int x, int y, int z) => Run($"point {x} {y} {z}", "press right", "release right");

    /// <summary>
    /// Paint without the tool toggle; with a painting tool still on, a left click could paint, so
    /// the undo test turns its tool off before selecting.
    /// </summary>
    private void Select(int x, int y, int z) => Run($"point {x} {y} {z}", "press left", "release left");

    /// <summary>
    /// A level saved before the editor opens must appear in the load dropdown, while the editor
    /// itself starts with no voxels.
    /// </summary>
    [Fact]
    public void OpensOnAnEmptyLevelWithTheGridAndTheSavedLevels()
    {
        SaveLevel("Saved", Floor(2, 2));
        OpenEditor();
        Assert.Equal(500, FindObjectsOfCells().Count());
        Assert.Empty(Voxels);
        Assert.Equal(new[] { "Saved" }, Get<Dropdown>("LoadDropdown").options.Select(o => o.text));
    }

    /// <summary>
    /// Transform enumerates its children, so this maps each child of Grid to its CellObject; the
    /// count is of children.
    /// </summary>
    private static IEnumerable<CellObject> FindObjectsOfCells() => Find("Grid").transform.Cast<Transform>().Select(t => t.GetComponent<CellObject>());

    [Fact]
    public void PaintsEveryVoxelTypeAndErasesWithTheRightButton()
    {
        OpenEditor();
        Run("key R");
        // Every type but Empty, in enum order, placed at x = i % 8 and z = i / 8 * 2: i = 14 gives
        // (6, 1, 2), which the asserts expect to hold SignPost.
        var types = Enum.GetValues(typeof(VoxelType)).Cast<VoxelType>().Where(t => t != VoxelType.Empty).ToList();
        for (int i = 0; i < types.Count; i++) Paint(types[i].ToString(), i % 8, 1, i / 8 * 2);

        Assert.Equal(types, Voxels.Select(v => v.Type));
        // Each type name is a group under Level, and one painted voxel gives that group exactly
        // one child.
        Assert.All(types, t => Assert.Equal(1, Find("Level").transform.Find(t.ToString()).childCount));
        Assert.Equal(VoxelType.SignPost, Cell(6, 1, 2).VoxelType);

        Erase(6, 1, 2);
        Assert.Equal(VoxelType.Empty, Cell(6, 1, 2).VoxelType);
        Assert.DoesNotContain(Voxels, v => v.Type == VoxelType.SignPost);
        // The cell and the voxel list are checked right after the erase, but the SignPost group is
        // counted only after one frame has passed.
        Run("frames 1");
        Assert.Equal(0, Find("Level").transform.Find("SignPost").childCount);
    }

    [Fact]
    public void PaintRulesOccupiedCellsSpawnerAndEndLevelFloors()
    {
        OpenEditor();
        // Stone over Rock leaves the Rock and logs a refusal naming the position.
        Paint("Rock", 2, 0, 2);
        Paint("Stone", 2, 0, 2);
        Assert.Equal(VoxelType.Rock, Cell(2, 0, 2).VoxelType);
        Assert.Contains("Imposible create voxel at position: (2.0, 0.0, 2.0)", Log);

        // At height 0 neither a spawner nor an end level is accepted; the spawner is accepted at
        // height 1 once R has been pressed.
        Paint("PlayerSpawner", 3, 0, 3);
        Paint("EndLevel", 4, 0, 4);
        Assert.DoesNotContain(Voxels, v => v.Type == VoxelType.PlayerSpawner || v.Type == VoxelType.EndLevel);

        Run("key R");
        Paint("PlayerSpawner", 5, 1, 5);
        Paint("PlayerSpawner", 6, 1, 6);
        Assert.Contains("You already have a player spawner", Log);
        Assert.Single(Voxels, v => v.Type == VoxelType.PlayerSpawner);

        // Erasing the only spawner frees the slot, so the spawner refused at (6, 1, 6) is now
        // accepted.
        Erase(5, 1, 5);
        Paint("PlayerSpawner", 6, 1, 6);
        Assert.Equal(new Vector3(6, 1, 6), Voxels.Single(v => v.Type == VoxelType.PlayerSpawner).Position);
    }

    [Fact]
    public void PaintingToolPaintsTheSelectionAndTheSelectionErases()
    {
        OpenEditor();
        Select(1, 0, 1);
        Select(2, 0, 1);
        Assert.True(Cell(1, 0, 1).IsSelected);
        // With cells selected, toggling a tool on paints all of them without a click and then
        // drops the selection.
        Run("toggle GrassTool on");
        Assert.Equal(VoxelType.Grass, Cell(1, 0, 1).VoxelType);
        Assert.Equal(VoxelType.Grass, Cell(2, 0, 1).VoxelType);
        Assert.False(Cell(1, 0, 1).IsSelected);

        Run("toggle GrassTool off");
        Select(1, 0, 1);
        // Only the selected cell is erased; (2, 0, 1), unselected, keeps its Grass.
        Run("click EraseSelectionButton");
        Assert.Equal(VoxelType.Empty, Cell(1, 0, 1).VoxelType);
        Assert.Equal(new[] { new Vector3(2, 0, 1) }, Voxels.Select(v => v.Position));
    }

    [Fact]
    public void RotateTurnsTheSelectionAndWhatIsPaintedFacesIt()
    {
        OpenEditor();
        Select(3, 0, 3);
        Run("click RotateButton");
        Assert.Equal(VoxelDirection.Backward, Cell(3, 0, 3).VoxelDirection);
        // Toggling the tool paints the selected cell, so the ramp takes the selection's direction,
        // and its level object faces Vector3.back.
        Run("toggle RampTool on");

        Assert.Equal(VoxelDirection.Backward, Voxels.Single().Direction);
        Assert.Equal(Vector3.back, LevelObjectAt(3, 0, 3).transform.forward);

        Select(4, 0, 4);
        for (int i = 0; i < 8; i++) Run("key T");
        Assert.Equal(VoxelDirection.Forward, Cell(4, 0, 4).VoxelDirection);
    }

    [Fact]
    public void UndoAndRedoPaintsErasesAndSelections()
    {
        OpenEditor();
        Paint("Metal", 1, 0, 1);
        Run("click UndoButton");
        Assert.Equal(VoxelType.Empty, Cell(1, 0, 1).VoxelType);
        Assert.Empty(Voxels);
        Run("click RedoButton");
        Assert.Equal(VoxelType.Metal, Cell(1, 0, 1).VoxelType);
        Assert.Single(Voxels);

        Erase(1, 0, 1);
        Run("click UndoButton");
        Assert.Equal(VoxelType.Metal, Voxels.Single().Type);

        // Paint left MetalTool on, and a left click would then paint rather than select.
        Run("toggle MetalTool off");
        Select(5, 0, 5);
        Run("click UndoButton");
        Assert.False(Cell(5, 0, 5).IsSelected);
        Run("click RedoButton");
        Assert.True(Cell(5, 0, 5).IsSelected);

        // A new edit after an undo leaves nothing stale to redo.
        Run("click UndoButton");
        Select(6, 0, 6);
        Run("click RedoButton");
        Assert.False(Cell(5, 0, 5).IsSelected);
    }

    [Fact]
    public void UndoKeepsAVoxelARefusedPaintMetAndBringsBackAnErasedBridge()
    {
        SaveLevel("Walls", Voxel(VoxelType.Bricks, 6, 0, 6), Voxel(VoxelType.Bridge, 7, 0, 7));
        OpenEditor();
        Run("choose LoadDropdown Walls", "click LoadButton");
        // Stone over Bricks is refused, so the undo that follows must not clear the Bricks voxel.
        Paint("Stone", 6, 0, 6);
        Run("click UndoButton");
        Assert.Equal(VoxelType.Bricks, Cell(6, 0, 6).VoxelType);

        Erase(7, 0, 7);
        Run("click UndoButton");
        Assert.Equal(VoxelType.Bridge, Cell(7, 0, 7).VoxelType);
        // Two voxels again: the undone erase puts the Bridge back into the list, not only into its
        // cell.
        Assert.Equal(2, Voxels.Count);
    }

    [Fact]
    public void CameraZoomsTurnsAndMovesWithinItsLimits()
    {
        OpenEditor();
        var parent = Find("CameraParent").transform;
        Run("key D");
        Assert.Equal(new Vector3(5.5f, 0, 4.5f), parent.position);

        var camera = Get<Camera>("Main Camera");
        Run("scroll 1", "key X");
        Assert.Equal(7f, camera.orthographicSize);
        // Two Z presses take the size from 7 to 6.5, 0.25 each; twenty X presses then end at 9,
        // the largest size the test allows.
        Run("key Z", "key Z");
        Assert.Equal(6.5f, camera.orthographicSize);
        for (int i = 0; i < 20; i++) Run("key X");
        Assert.Equal(9f, camera.orthographicSize);

        // At a fixed 1/60 s per frame, 60 frames is one second per turn: Q gives 45 degrees, and
        // two E turns give 45 - 45 - 45 = -45, read back as 315.
        Run("key Q", "frames 60");
        Assert.Equal(45f, parent.eulerAngles.y, 3);
        Run("key E", "frames 60", "key E", "frames 60");
        Assert.Equal(315f, parent.eulerAngles.y, 3);
        Assert.Contains("Stop Camera movement", Log);

        // Q turns back to 0 degrees; forty W and twenty R presses end at z 15 and y 9, and the
        // presses back end at (4, 0, 4), the positions the test treats as the movement limits.
        Run("key Q", "frames 60", "key W 40", "key R 20");
        Assert.Equal(new Vector3(5.5f, 9, 15), parent.position);
        Run("key F 30", "key S 40", "key A 10");
        Assert.Equal(new Vector3(4, 0, 4), parent.position);
    }

    [Fact]
    public void SavesUnderTheTypedNameAndRefusesNamesLeavingTheFolder()
    {
        OpenEditor();
        Paint("Bricks", 2, 0, 3);
        Run("type SaveNameInput Castle", "click SaveButton");
        var saved = JObject.Parse(File.ReadAllText(Path.Combine(LevelsFolder, "Castle.json")));
        Assert.Equal("Castle", saved["Name"].ToString());
        // The serializer writes serialized fields by their field names, so the voxel type appears
        // under "_type", and the enum as its number.
        Assert.Equal((int)VoxelType.Bricks, (int)saved["LevelVoxels"][0]["_type"]);
        Assert.Equal(new[] { "Castle" }, Get<Dropdown>("LoadDropdown").options.Select(o => o.text));

        // A name leading out of the levels folder is refused: nothing is written beside the folder
        // and no save message is shown.
        Run("type SaveNameInput ../Escaped", "click SaveButton");
        Assert.Contains("Invalid file name: ../Escaped", Log);
        Assert.False(File.Exists(Path.Combine(LevelsFolder, "..", "Escaped.json")));
        Assert.DoesNotContain("Save level: ../Escaped", Get<Text>("InGameText/Text").text);
        // A valid name right after the refusal still saves.
        Run("type SaveNameInput Final", "click SaveButton");
        Assert.True(File.Exists(Path.Combine(LevelsFolder, "Final.json")));
    }

    [Fact]
    public void LoadsASavedLevelIntoTheGridAndReportsAnUnknownName()
    {
        SaveLevel("Saved", Voxel(VoxelType.Stone, 1, 0, 2), Voxel(VoxelType.Water, 2, 0, 2));
        OpenEditor();
        Paint("Rock", 7, 0, 7);
        Run("choose LoadDropdown Saved", "click LoadButton");
        Assert.Equal(VoxelType.Stone, Cell(1, 0, 2).VoxelType);
        Assert.Equal(VoxelType.Water, Cell(2, 0, 2).VoxelType);
        Assert.Equal(VoxelType.Empty, Cell(7, 0, 7).VoxelType);
        Assert.Equal(2, Voxels.Count);

        // Called directly, since the dropdown lists only saved names.
        UnityEngine.Object.FindObjectOfType<LevelController>().LoadLevel("Missing");
        Assert.Contains("Not level to load with name Missing", Log);
        Assert.Equal("Not level to load with name Missing", Get<Text>("InGameText/Text").text);
        // After the error message is closed, saving must still work.
        Run("click InGameText/CloseButton", "type SaveNameInput Again", "click SaveButton");
        Assert.True(File.Exists(Path.Combine(LevelsFolder, "Again.json")));
    }

    [Fact]
    public void DeletesTheLevelChosenInTheLoadDropdown()
    {
        SaveLevel("Keep", Floor(1, 1));
        SaveLevel("Drop", Floor(1, 1));
        SaveLevel("Other", Floor(1, 1));
        OpenEditor();
        // A test play round is started and stopped first, two frames each, so the delete is
        // checked after gameplay has been on and off.
        Run("toggle GameplayToggle on", "frames 2", "toggle GameplayToggle off", "frames 2");
        Run("choose LoadDropdown Drop", "click DeleteButton");
        Assert.False(File.Exists(Path.Combine(LevelsFolder, "Drop.json")));
        // Sorted so the check does not rely on the dropdown's order.
        Assert.Equal(new[] { "Keep", "Other" }, Get<Dropdown>("LoadDropdown").options.Select(o => o.text).OrderBy(t => t));
    }

    [Fact]
    public void SignPostTextIsKeptWithTheVoxelAndSaved()
    {
        OpenEditor();
        Paint("SignPost", 2, 0, 2);
        Assert.False(Find("InsertTextPanel").activeSelf);
        // The pointer and the SignPost tool are still set from Paint, so this click lands on the
        // new sign post and opens its text panel instead of painting.
        Run("press left", "release left");
        Assert.True(Find("InsertTextPanel").activeSelf);
        Run("type InsertTextInput Read me", "click SaveTextButton");
        Assert.False(Find("InsertTextPanel").activeSelf);
        Assert.Equal("Read me", Voxels.Single().Info);

        // Opening the panel again fills the input with the stored text.
        Run("press left", "release left");
        Assert.Equal("Read me", Get<InputField>("InsertTextInput").text);
        Run("click SaveTextButton", "type SaveNameInput Signs", "click SaveButton");
        Assert.Contains("Read me", File.ReadAllText(Path.Combine(LevelsFolder, "Signs.json")));

        // A sign post over another voxel is refused, and that voxel is kept.
        Run("click InGameText/CloseButton");
        Paint("Rock", 3, 0, 3);
        Paint("SignPost", 3, 0, 3);
        Assert.False(Find("InsertTextPanel").activeSelf);
        Assert.Equal(VoxelType.Rock, Voxels.Single(v => v.Position == new Vector3(3, 0, 3)).Type);
    }

    [Fact]
    public void TestPlayMergesBakesLinksAndSpawnsThenRestoresTheVoxels()
    {
        SavePuzzle("Puzzle");
        OpenEditor();
        // Two frames after the toggle let the play setup finish before anything is checked.
        Run("choose LoadDropdown Puzzle", "click LoadButton", "toggle GameplayToggle on", "frames 2");

        // During play the rock voxels share one MeshCollider on the Rock group and their separate
        // objects are hidden; turning play off removes the collider and shows them again.
        Assert.NotNull(Find("Rock").GetComponent<MeshCollider>());
        Assert.False(Find("Rock").transform.GetChild(0).gameObject.activeSelf);
        Assert.True(Get<NavMeshAgent>("Player").isOnNavMesh);
        Assert.Equal(new Vector3(1, 0.5f, 1), Find("Player").transform.position);
        Assert.Contains(new Vector3(6, 1, 2), LevelObjectAt(6, 1, 1).NearCircuitElementsPositions);
        Assert.False(Find("Grid").activeSelf);

        Run("toggle GameplayToggle off", "frames 2");
        Assert.Null(Find("Rock").GetComponent<MeshCollider>());
        Assert.True(Find("Rock").transform.GetChild(0).gameObject.activeSelf);
        Assert.False(Find("Player").activeSelf);
        Assert.True(Find("Grid").activeSelf);
        Assert.Empty(LevelObjectAt(6, 1, 1).NearCircuitElementsPositions);
    }

    [Fact]
    public void SettingToggleStopsPaintingAndAToolShowsItsTipAfterASecond()
    {
        OpenEditor();
        Run("toggle SettingToggle on");
        Paint("Rock", 1, 0, 1);
        Assert.Empty(Voxels);
        Run("toggle SettingToggle off");
        Paint("Rock", 1, 0, 1);
        Assert.Single(Voxels);

        // At 1/60 s per frame, 50 frames (about 0.83 s) is too early for the tip and 65 frames
        // (about 1.08 s) is past one second.
        Run("pointui BridgeTool/Background", "frames 50");
        Assert.False(Find("InfoObject").activeSelf);
        Run("frames 15");
        Assert.True(Find("InfoObject").activeSelf);
        Assert.Equal("Bridge: lowers when powered", Get<Text>("InfoText").text);
        Run("point 1 0 1");
        Assert.False(Find("InfoObject").activeSelf);
    }

    [Fact]
    public void MainMenuButtonGoesBackToTheMenu()
    {
        OpenEditor();
        // 65 frames, just over one second at 1/60 s each, pass before the scene index is checked.
        Run("click MainMenuButton", "frames 65");
        Assert.Equal(0, Engine.ActiveScene);
    }
}
