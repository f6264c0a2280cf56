using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// The project's assets as the editor would hold them: the ScriptableObjects and the prefabs, with
/// blank placeholder meshes, materials and sprites. Made once, before the first scene loads.
/// </summary>
public static class GameAssets
{
    public const int LevelLayer = 6;

    public static GlobalData GlobalData { get; private set; }
    public static LevelData LevelData { get; private set; }
    public static GridData GridData { get; private set; }
    public static InputData InputData { get; private set; }
    public static GameObject PlayerPrefab { get; private set; }
    public static GameObject GrassPrefab { get; private set; }
    public static GameObject CampaignLevelRow { get; private set; }
    public static GameObject GlobalLevelRow { get; private set; }
    public static Mesh CubeMesh { get; private set; }

    public static void Create()
    {
        // The cube mesh comes first because the grid cell, every model and the ramp steps use it.
        CubeMesh = MakeCube();
        GlobalData = ScriptableObject.CreateInstance<GlobalData>();
        InputData = MakeInputData();
        GridData = MakeGridData();
        LevelData = MakeLevelData();
        PlayerPrefab = MakePlayer();
        GrassPrefab = Model("Grass", Material("Grass"));
        CampaignLevelRow = MakeRow("CampaignLevelRow", MainMenuObjectType.CampaignLevelObject);
        GlobalLevelRow = MakeRow("GlobalLevelRow", MainMenuObjectType.GlobalLevelObject);
    }

    public static Material Material(string name) => new Material { name = name };

    private static Mesh MakeCube()
    {
        var mesh = new Mesh { name = "Cube" };
        var vertices = new List<Vector3>();
        // Bits 0, 1 and 2 of i pick x, y and z at -0.5 or +0.5: i = 5 gives (0.5, -0.5, 0.5), a
        // unit cube centred on the origin.
        for (int i = 0; i < 8; i++) vertices.Add(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
        mesh.vertices = vertices.ToArray();
        mesh.uv = new Vector2[8];
        // Twelve triangles, two for each face.
        mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        return mesh;
    }

    /// <summary>A blank model: a cube render child under the root.</summary>
    public static GameObject Model(string name, Material material)
    {
        var root = new GameObject(name);
        var render = new GameObject("Render");
        // The mesh sits on a child named "Render", and VoxelModel looks it up by that name.
        render.transform.SetParent(root.transform, false);
        render.AddComponent<MeshFilter>().sharedMesh = CubeMesh;
        render.AddComponent<MeshRenderer>().sharedMaterial = material;
        return root;
    }

    private static InputData MakeInputData()
    {
        var data = ScriptableObject.CreateInstance<InputData>();
        // The main menu's controls text repeats these keys by hand.
        Inspector.Set(data, "_zoom_In", KeyCode.Z);
        Inspector.Set(data, "_zoom_Out", KeyCode.X);
        Inspector.Set(data, "_camera_Rotate_Left", KeyCode.Q);
        Inspector.Set(data, "_camera_Rotate_Right", KeyCode.E);
        Inspector.Set(data, "_camera_Up", KeyCode.R);
        Inspector.Set(data, "_camera_Down", KeyCode.F);
        Inspector.Set(data, "_rotate_Voxel", KeyCode.T);
        Inspector.Set(data, "_player_Front", KeyCode.W);
        Inspector.Set(data, "_player_Back", KeyCode.S);
        Inspector.Set(data, "_player_Left", KeyCode.A);
        Inspector.Set(data, "_player_Right", KeyCode.D);
        Inspector.Set(data, "_player_Interact", KeyCode.Space);
        return data;
    }

    private static GridData MakeGridData()
    {
        var data = ScriptableObject.CreateInstance<GridData>();
        var cell = new GameObject("GridCell");
        cell.AddComponent<MeshFilter>().sharedMesh = CubeMesh;
        var renderer = cell.AddComponent<MeshRenderer>();
        cell.AddComponent<BoxCollider>();
        Inspector.Set(cell.AddComponent<CellObject>(), "_cellRenderer", renderer);
        data.GridCellPrefab = cell;
        // 10 by 5 by 10 cells, 500 in all, at one unit per voxel.
        data.GridSize = Inspector.Make<GridSize>(("_x_Size", 10), ("_y_Size", 5), ("_z_Size", 10));
        data.VoxelScale = 1f;
        Inspector.Set(data, "_emptyMaterial", Material("CellEmpty"));
        Inspector.Set(data, "_hoverMaterial", Material("CellHover"));
        Inspector.Set(data, "_selectedMaterial", Material("CellSelected"));
        Inspector.Set(data, "_referenceCubeMesh", CubeMesh);
        return data;
    }

    private static LevelData MakeLevelData()
    {
        var data = ScriptableObject.CreateInstance<LevelData>();
        Inspector.Set(data, "_levelPrefab", new GameObject("Level"));
        Inspector.Set(data, "_levelPhysicMaterial", new PhysicMaterial { name = "LevelPhysics" });
        var voxels = new List<VoxelData>();
        foreach (VoxelType type in Enum.GetValues(typeof(VoxelType)))
        {
            // Empty gets no voxel data and no model.
            if (type == VoxelType.Empty) continue;
            // Index 0 is the idle material, which the model starts with; index 1 is the "on"
            // material.
            var materials = new[] { Material(type + "_Idle"), Material(type + "_On") };
            voxels.Add(Inspector.Make<VoxelData>(("_type", type), ("_voxelModel", VoxelModel(type, materials[0])), ("_voxelMaterials", materials)));
        }
        Inspector.Set(data, "_voxelsData", voxels);
        return data;
    }

    /// <summary>
    /// Wires, detectors and bridge decks are floor plates, a ramp is four steps rising toward its
    /// forward; the other voxels fill their cell.
    /// </summary>
    private static GameObject VoxelModel(VoxelType type, Material material)
    {
        var model = Model(type + "Model", material);
        model.layer = LevelLayer;
        LevelObject levelObject = type == VoxelType.Bridge ? model.AddComponent<BridgeObject>()
            : type == VoxelType.EndLevel ? model.AddComponent<EndLevelObject>()
            : model.AddComponent<LevelObject>();
        // Only the ramp gets a mesh collider; the casts below hold because Ramp is not one of the
        // plate types.
        Collider collider = type == VoxelType.Ramp ? RampSteps(model) : model.AddComponent<BoxCollider>();
        // Plate colliders are 0.1 high with centre -0.45, spanning -0.5 to -0.4, the bottom tenth
        // of the cell.
        if (type == VoxelType.Circuit || type == VoxelType.Detector || type == VoxelType.Bridge)
        {
            ((BoxCollider)collider).center = new Vector3(0, -0.45f, 0);
            ((BoxCollider)collider).size = new Vector3(1, 0.1f, 1);
        }
        Inspector.Set(levelObject, "_collider", collider);
        Inspector.Set(levelObject, "_objectRender", model.transform.Find("Render").gameObject);
        if (type == VoxelType.Detector || type == VoxelType.EndLevel || type == VoxelType.Bridge)
        {
            // Detectors, the end level and bridges are animated; the end level and bridge scripts
            // receive this animator.
            var animator = model.AddComponent<Animator>();
            if (levelObject is EndLevelObject endLevel) endLevel.EndLevelAnimator = animator;
            if (levelObject is BridgeObject bridge)
            {
                // Across the bridge's cell and down past the deck, where a walking player's
                // foot-level ray meets it; off the level layer, so that the navmesh bake leaves it out.
                var denier = new GameObject("PathDenier") { tag = "Obstacle" };
                denier.transform.SetParent(model.transform, false);
                denier.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
                Inspector.Set(bridge, "_bridgeAnimator", animator);
                Inspector.Set(bridge, "_pathDenier", denier);
            }
        }
        return model;
    }

    private static MeshCollider RampSteps(GameObject model)
    {
        var steps = new CombineInstance[4];
        for (int i = 0; i < steps.Length; i++)
        {
            // Step i is (i + 1) quarters high: 0.25, 0.5, 0.75, 1.
            float height = (i + 1) * 0.25f;
            // Centre y = height / 2 - 0.5 keeps every step on the cell floor; z centres -0.375,
            // -0.125, 0.125 and 0.375 set the four 0.25-deep steps across the cell, highest at +z.
            steps[i] = new CombineInstance { mesh = CubeMesh, transform = Matrix4x4.TRS(new Vector3(0, height / 2 - 0.5f, i * 0.25f - 0.375f), Quaternion.identity, new Vector3(1, height, 0.25f)) };
        }
        var mesh = new Mesh { name = "RampSteps" };
        // The steps are merged into one submesh with each step's matrix applied, so the collider
        // gets a single mesh.
        mesh.CombineMeshes(steps, true, true);
        var collider = model.AddComponent<MeshCollider>();
        collider.sharedMesh = mesh;
        return collider;
    }

    private static GameObject MakePlayer()
    {
        var player = Model("Player", Material("Player"));
        player.tag = "Player";
        var collider = player.AddComponent<CapsuleCollider>();
        // A centre of (0, 1, 0) with height 2 spans the capsule from 0 to 2, its bottom at the
        // player's origin.
        collider.center = Vector3.up;
        collider.radius = 0.3f;
        collider.height = 2f;
        var agent = player.AddComponent<NavMeshAgent>();
        agent.stoppingDistance = 0.1f;
        player.AddComponent<PhysicsController>();
        var animator = player.AddComponent<Animator>();
        var arrow = Model("Arrow", Material("Arrow"));
        arrow.transform.SetParent(player.transform, false);
        var script = player.AddComponent<Player>();
        Inspector.Set(script, "_arrow", arrow);
        Inspector.Set(script, "_animator", animator);
        Inspector.Set(script, "_speed", 3f);
        return player;
    }

    private static GameObject MakeRow(string name, MainMenuObjectType type)
    {
        // Row template for the main menu's level lists; its button sits 150 pixels right of the
        // text.
        var row = new GameObject(name, typeof(RectTransform));
        var text = Ui.Text("LevelText", row.transform, Vector2.zero, "");
        var button = Ui.Button("ActionButton", row.transform, new Vector2(150, 0), null);
        var script = row.AddComponent<MainMenuLevelObject>();
        Inspector.Set(script, "_levelText", text);
        Inspector.Set(script, "_objectType", type);
        Inspector.Set(script, "_actionButton", button);
        return row;
    }
}
