/*
 * Plays saved levels using the device's keys, pointer and frame steps. It checks the player's
 * position, level objects, log lines, scene changes and campaign progress. Most tests build a
 * level with SavePuzzle or SaveExit and start it with Play, which goes through the menu and waits
 * 125 frames for scene 2. A voxel at height 1 stands the player at y 0.5: the spawner at (1,1,1)
 * puts the player at (1,0.5,1), and floor 1 at y 1.5.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
    private static Transform Player => Find("Player").transform;

    /// <summary>A block above a detector lands on it and powers the wire that opens the end level.</summary>
    private void SaveExit(string name) => SaveLevel(name, Floor(6, 3).Concat(new[]
    {
        Voxel(VoxelType.PlayerSpawner, 1, 1, 1), Voxel(VoxelType.Detector, 3, 1, 0), Voxel(VoxelType.Movable, 3, 2, 0),
        Voxel(VoxelType.Circuit, 4, 1, 0), Voxel(VoxelType.EndLevel, 4, 1, 1),
    }).ToArray());

    [Fact]
    public void LoadsTheFirstSavedLevelWhenNoneIsChosenWithGrassAndThePlayer()
    {
        SaveLevel("Meadow", Floor(3, 3, VoxelType.Grass).Append(Voxel(VoxelType.PlayerSpawner, 1, 1, 1)).ToArray());
        Program.Start();
        SceneManager.LoadScene(2);
        // Scene 2 is loaded directly with no level chosen, so the level scene must pick the first
        // saved level by itself.
        Run("frames 65");

        Assert.Equal("Meadow", GameAssets.LevelData.LevelSerialized.Name);
        Assert.NotNull(Find("Grass").GetComponent<MeshCollider>());
        // The 3×3 grass floor gets one merged collider and 45 effect children.
        Assert.Equal(45, Find("GrassEffects").transform.childCount);
        Assert.Equal(new Vector3(1, 0.5f, 1), Player.position);
        Assert.Equal(0f, Get<Image>("Fader").color.a);

        SaveLevel("Bare", Floor(2, 2));
        Play("Bare");
        // With no spawner, the player starts at (0,0.5,0) and the in-game text reports the missing
        // spawner.
        Assert.Equal(new Vector3(0, 0.5f, 0), Player.position);
        Assert.Equal("Not Player Spawner", Get<Text>("InGameText/Text").text);
        Assert.Equal(0f, Get<Image>("Fader").color.a);
    }

    [Fact]
    public void MergedGroundCoversItsVoxelsAndNoEmptyCell()
    {
        // A column up to the top of the grid beside a single rock; a rock pair whose probe cell
        // above is filled, beside an empty cell.
        SaveLevel("Blocks", Enumerable.Range(0, 5).Select(y => Voxel(VoxelType.Rock, 5, y, 5)).Concat(new[]
        {
            Voxel(VoxelType.Rock, 5, 0, 6), Voxel(VoxelType.Rock, 1, 0, 1), Voxel(VoxelType.Rock, 1, 0, 2), Voxel(VoxelType.Rock, 1, 2, 3),
        }).ToArray());
        Play("Blocks");

        // The column's top voxel at y 4 gives a surface at 4.5. The lone rock at (5,0,6) gives
        // 0.5. The cell at x 2, z 1 holds no voxel, so the ray hits nothing.
        Assert.True(Physics.Raycast(new Vector3(5, 9, 5), Vector3.down, out var hit, 20));
        Assert.Equal(4.5f, hit.point.y, 3);
        Assert.True(Physics.Raycast(new Vector3(5, 9, 6), Vector3.down, out hit, 20));
        Assert.Equal(0.5f, hit.point.y, 3);
        Assert.False(Physics.Raycast(new Vector3(2, 9, 1), Vector3.down, out hit, 20));
    }

    [Fact]
    public void KeysWalkRelativeToTheCameraAndWallsBlock()
    {
        SavePuzzle("Puzzle");
        Play("Puzzle");
        Run("key A 10");
        // A moves toward -x. The bricks at (0,1,1) hold the player at x 1 and log the collision.
        Assert.Equal(1f, Player.position.x, 3);
        Assert.Contains("Player Collides with Bricks", Log);

        Run("key D 10");
        Assert.InRange(Player.position.x, 1.4f, 1.5f);
        // Two Q turns, 30 frames apart, rotate the camera. W then moves along +x while z stays 1,
        // which shows the keys follow the camera.
        Run("key Q", "frames 30", "key Q", "frames 30", "key W 10");
        Assert.True(Player.position.x > 1.9f);
        Assert.Equal(1f, Player.position.z, 3);

        // Water is no ground; a ramp facing right climbs to floor 1, whose edge is a drop.
        SaveLevel("Hill", Floor(7, 3).Where(v => v.Position != new Vector3(1, 0, 0)).Concat(new[]
        {
            Voxel(VoxelType.Water, 1, 0, 0), Voxel(VoxelType.PlayerSpawner, 1, 1, 1),
            new VoxelInfo(VoxelType.Ramp, new Vector3(3, 1, 1), VoxelDirection.Right, 1), Voxel(VoxelType.Rock, 4, 1, 1), Voxel(VoxelType.Rock, 5, 1, 1),
        }).ToArray());
        Play("Hill");
        Run("key S 30");
        // S stops between z 0.5 and 0.55, at the edge above the water cell (1,0,0).
        Assert.InRange(Player.position.z, 0.5f, 0.55f);
        Run("key W 10", "key D 120");
        Assert.DoesNotContain("Player Collides with Ramp", Log);
        // After climbing the ramp at x 3 onto the rocks at x 4 and 5, the player stands on floor 1
        // at y 1.5. The player stops short of the edge at x 5.5.
        Assert.Equal(1.5f, Player.position.y, 3);
        Assert.InRange(Player.position.x, 5.4f, 5.5f);
        Run("key A 100");
        // Walking back with A returns the player to y 0.5 with x below 2.5.
        Assert.Equal(0.5f, Player.position.y, 3);
        Assert.True(Player.position.x < 2.5f);
    }

    [Fact]
    public void WalksToAClickedPoint()
    {
        SavePuzzle("Puzzle");
        Play("Puzzle");
        // The block at (4,1,1) stops the walk, the body turned toward it.
        Run("point 5 0 1", "press left", "release left", "frames 120");
        Assert.InRange(Player.position.x, 3f, 3.25f);
        Assert.Equal(1f, Player.forward.x, 3);
        Run("point 3 0 3", "press left", "release left", "frames 60");
        // The second click targets a free cell, and the walk ends within 0.1 of its centre with
        // the Walk flag cleared.
        Assert.InRange(Vector3.Distance(Player.position, new Vector3(3, 0.5f, 3)), 0f, 0.1f);
        Assert.False(Get<Animator>("Player").GetBool("Walk"));
    }

    [Fact]
    public void ReadsASignPostAndClosesIt()
    {
        SavePuzzle("Puzzle");
        Play("Puzzle");
        // W 40 brings the player to the sign post at (1,1,4). Space opens its text and turns game
        // input off until the text is closed.
        Run("key W 40", "key Space");
        Assert.True(Find("InGameText").activeSelf);
        Assert.Equal("Push the block", Get<Text>("InGameText/Text").text);
        Assert.False(Get<InputGame>("GameInstaller").InputActive);

        Run("click InGameText/CloseButton");
        Assert.False(Find("InGameText").activeSelf);
        Assert.True(Get<InputGame>("GameInstaller").InputActive);
    }

    [Fact]
    public void PushesABlockWithAChargedArrow()
    {
        SavePuzzle("Puzzle");
        Play("Puzzle");
        Run("key Space");
        // At the spawner nothing is in reach, so Space only logs a refusal and shows no arrow.
        Assert.Contains("Cant interact", Log);
        Assert.False(Find("Player/Arrow").activeSelf);

        Run("key D 36", "keydown Space", "frames 40", "key W 5");
        Assert.True(Find("Player/Arrow").activeSelf);
        // While Space is held, the arrow shows and the block has not moved from x 4, even after W
        // 5.
        Assert.Equal(4f, LevelObjectAt(4, 1, 1).transform.position.x, 2);
        Run("keyup Space", "frames 90");
        Assert.False(Find("Player/Arrow").activeSelf);
        // Releasing Space pushes the block to between x 5.2 and 6.5. LevelObjectAt still finds it
        // by its saved cell (4,1,1).
        Assert.InRange(LevelObjectAt(4, 1, 1).transform.position.x, 5.2f, 6.5f);
    }

    [Fact]
    public void BlockOnTheDetectorPowersTheWire()
    {
        SavePuzzle("Puzzle");
        Play("Puzzle");
        // The raised bridge stops a walk to a point on it; lowered, it lets the walk across.
        Run("point 4 0 3", "press left", "release left", "frames 80", "point 6 0 3", "press left", "release left", "frames 60");
        Assert.InRange(Player.position.x, 3.9f, 4.5f);

        // Play reloads a fresh copy of the level before the block is pushed onto the detector at
        // (6,1,1).
        Play("Puzzle");
        Run("key D 36", "keydown Space", "frames 40", "keyup Space", "frames 120");

        // Power runs from the detector through the wire at (6,1,2) and (7,1,2) to the listener. It
        // lowers the bridge, whose PathDenier turns off, and opens the end level as a trigger.
        Assert.True(LevelObjectAt(6, 1, 2).IsOn);
        Assert.Equal("Circuit_On", LevelObjectAt(7, 1, 2).GetCurrentMaterial().name);
        Assert.Equal("Listener_On", LevelObjectAt(8, 1, 2).GetCurrentMaterial().name);
        Assert.True(Get<Animator>("Bridge_Voxel_(6.0, 1.0, 3.0)").GetBool("Down"));
        Assert.False(Find("Bridge_Voxel_(6.0, 1.0, 3.0)/PathDenier").activeSelf);
        Assert.True(Get<Animator>("EndLevel_Voxel_(7.0, 1.0, 3.0)").GetBool("Open"));
        Assert.True(LevelObjectAt(7, 1, 3).Collider.isTrigger);
        Run("point 4 0 3", "press left", "release left", "frames 80", "point 6 0 3", "press left", "release left", "frames 60");
        // With the bridge lowered, the same walk reaches x 6.
        Assert.Equal(6f, Player.position.x, 0.15f);
    }

    [Fact]
    public void PowerThroughAWireLoopEnds()
    {
        SaveLevel("Loop", Floor(5, 5).Concat(new[]
        {
            Voxel(VoxelType.PlayerSpawner, 0, 1, 4), Voxel(VoxelType.Detector, 1, 1, 1), Voxel(VoxelType.Movable, 1, 2, 1),
            Voxel(VoxelType.Circuit, 2, 1, 1), Voxel(VoxelType.Circuit, 3, 1, 1), Voxel(VoxelType.Circuit, 3, 1, 2), Voxel(VoxelType.Circuit, 2, 1, 2),
        }).ToArray());
        Play("Loop");
        Run("frames 60");
        // The four wires form a square loop. Each turns on and logs exactly once, and the
        // detector's pending list ends empty.
        Assert.All(new[] { (2, 1), (3, 1), (3, 2), (2, 2) }, p => Assert.True(LevelObjectAt(p.Item1, 1, p.Item2).IsOn));
        Assert.Equal(4, Log.Split('\n').Count(l => l.StartsWith("Turn on circuit")));
        Assert.Empty(Get<Detector>("Detector_Voxel_(1.0, 1.0, 1.0)")._checkCircuitVoxels);
    }

    [Fact]
    public void OpenEndLevelReplaysASingleLevel()
    {
        SaveExit("Exit");
        Play("Exit");
        Run("key D 70");
        Assert.Contains("End Level", Log);
        Run("frames 125");
        Assert.Equal(2, Engine.ActiveScene);
        Assert.Equal("Exit", GameAssets.LevelData.LevelSerialized.Name);
        // A single level that is not part of a campaign reloads itself, and the player is back at
        // the spawner.
        Assert.Equal(new Vector3(1, 0.5f, 1), Player.position);
    }

    [Fact]
    public void CampaignGoesToTheNextLevelAndAfterTheLastToTheMenu()
    {
        SaveExit("One");
        SaveExit("Two");
        SaveCampaign("Run", "One", "Two");
        SaveCampaign("Lost", "Deleted");
        OpenMenu();
        Run("click PlayCampaignMenuButton", "choose LoadCampaignDropdown Run", "click PlayCampaignButton", "frames 125", "key D 70", "frames 125");
        Assert.Equal(2, Engine.ActiveScene);
        Assert.Equal("Two", GameAssets.LevelData.LevelSerialized.Name);
        // Finishing One loads Two, and CampaignLevelIndex becomes 1.
        Assert.Equal(1, GameAssets.GlobalData.CampaignLevelIndex);

        Run("key D 70", "frames 65");
        Assert.Equal(0, Engine.ActiveScene);
        // After the last level the menu returns, and CampaignToPlay is cleared.
        Assert.Null(GameAssets.GlobalData.CampaignToPlay);

        // A campaign level no longer saved leads back to the menu.
        Run("click PlayCampaignMenuButton", "choose LoadCampaignDropdown Lost", "click PlayCampaignButton", "frames 125", "frames 65");
        // The Lost campaign names Deleted, which has no saved file.
        Assert.Equal(0, Engine.ActiveScene);
    }

    [Fact]
    public void EndLevelInTestPlayGoesBackToEditing()
    {
        SaveExit("Exit");
        OpenEditor();
        // The level is played from the editor with GameplayToggle on. Reaching the open end level
        // turns the toggle off, shows the grid again and re-enables the editor's input.
        Run("choose LoadDropdown Exit", "click LoadButton", "toggle GameplayToggle on", "frames 5", "key D 70");
        Assert.Contains("End Level", Log);
        Assert.False(Get<Toggle>("GameplayToggle").isOn);
        Assert.True(Find("Grid").activeSelf);
        Assert.True(Get<InputLevelEditor>("LevelEditorInstaller").enabled);
    }

    [Fact]
    public void CameraZoomsTurnsAndFollowsThePlayer()
    {
        SavePuzzle("Puzzle");
        Play("Puzzle");
        Run("scroll -1", "key Q", "frames 60", "key D 10");
        // Scroll -1 gives an orthographic size of 7.25. One Q turns CameraParent to 45°, and the
        // parent sits exactly on the player's position.
        Assert.Equal(7.25f, Get<Camera>("Main Camera").orthographicSize);
        Assert.Equal(45f, Find("CameraParent").transform.eulerAngles.y, 3);
        Assert.Equal(Player.position, Find("CameraParent").transform.position);
    }

    [Fact]
    public void MainMenuButtonLeavesThePlay()
    {
        SavePuzzle("Puzzle");
        Play("Puzzle");
        Run("click MainMenuButton", "frames 65");
        Assert.Equal(0, Engine.ActiveScene);
        // Leaving through the main menu empties the level's voxel list.
        Assert.Empty(GameAssets.LevelData.LevelSerialized.LevelVoxels);
    }
}
