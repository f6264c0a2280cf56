using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, with its save folder in a fresh temporary folder, and drives
/// it through the device. The engine stand-in has static state, so tests run one at a time.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly StringWriter _log = new StringWriter();
    private readonly TextWriter _console = Console.Out;
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "voxel-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable(Application.DataPathVariable, DataPath);
        Console.SetOut(_log);
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        Console.SetIn(new StringReader(""));
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }

    protected string Log => _log.ToString();
    protected string LevelsFolder => Path.Combine(DataPath, "StreamingAssets", "SaveData", "Levels");
    protected string CampaignsFolder => Path.Combine(DataPath, "StreamingAssets", "SaveData", "Campaigns");

    protected void Run(params string[] lines)
    {
        foreach (var line in lines) Device.Execute(line);
    }

    /// <summary>What the next file dialog reads as the chosen path.</summary>
    protected static void Answer(string line) => Console.SetIn(new StringReader(line + "\n"));

    protected static GameObject Find(string path) => Device.Find(path);
    protected static T Get<T>(string path) => Find(path).GetComponent<T>();

    protected void OpenMenu()
    {
        Program.Start();
        Run("frames 65");
    }

    protected void OpenEditor()
    {
        OpenMenu();
        Run("click EditorButton", "frames 125");
    }

    protected void Play(string level)
    {
        OpenMenu();
        Run("click PlayLevelMenuButton", "choose LoadLevelDropdown " + level, "click PlayLevelButton", "frames 125");
    }

    protected static VoxelInfo Voxel(VoxelType type, int x, int y, int z, string info = "") =>
        new VoxelInfo(type, new Vector3(x, y, z), VoxelDirection.Forward, y, info);

    /// <summary>Writes a level file the way the game saves one.</summary>
    protected void SaveLevel(string name, params VoxelInfo[] voxels)
    {
        Directory.CreateDirectory(LevelsFolder);
        var level = new LevelSerialized(voxels.ToList()) { Name = name };
        new SerializeData().DoSerializeData(new DataToSave(level), Path.Combine(LevelsFolder, name + ".json"));
    }

    protected void SaveCampaign(string name, params string[] levels)
    {
        Directory.CreateDirectory(CampaignsFolder);
        var campaign = new CampaignSerialized { Name = name };
        campaign.Levels.AddRange(levels);
        new SerializeData().DoSerializeData(new DataToSave(campaign), Path.Combine(CampaignsFolder, name + ".json"));
    }

    protected static VoxelInfo[] Floor(int sizeX, int sizeZ, VoxelType type = VoxelType.Rock) =>
        Enumerable.Range(0, sizeX).SelectMany(x => Enumerable.Range(0, sizeZ).Select(z => Voxel(type, x, 0, z))).ToArray();

    /// <summary>
    /// A level that uses every play rule: a floor, the spawner at (1,1,1) with a wall to its west, a
    /// sign post at (1,1,4), a movable block at (4,1,1) in front of a detector at (6,1,1), and a
    /// wire (6,1,2)-(7,1,2) joined to a listener, a bridge and the end level.
    /// </summary>
    protected void SavePuzzle(string name)
    {
        SaveLevel(name, Floor(9, 5).Concat(new[]
        {
            Voxel(VoxelType.PlayerSpawner, 1, 1, 1), Voxel(VoxelType.Bricks, 0, 1, 1), Voxel(VoxelType.SignPost, 1, 1, 4, "Push the block"),
            Voxel(VoxelType.Movable, 4, 1, 1), Voxel(VoxelType.Detector, 6, 1, 1), Voxel(VoxelType.Circuit, 6, 1, 2),
            Voxel(VoxelType.Circuit, 7, 1, 2), Voxel(VoxelType.Listener, 8, 1, 2), Voxel(VoxelType.EndLevel, 7, 1, 3),
            Voxel(VoxelType.Bridge, 6, 1, 3),
        }).ToArray());
    }

    protected static LevelObject LevelObjectAt(float x, float y, float z) =>
        UnityEngine.Object.FindObjectOfType<LevelController>().GetLevelObjectByPosition(new Vector3(x, y, z));
}
