/*
 * Checks two building blocks on their own. MeshGenerator is checked first, then Spawner, which
 * makes named, pooled or UI copies of a prefab. Generate sets MeshGenerator's private fields
 * through Inspector before the first frame, and MeshGenerator builds its mesh on CustomMeshObject
 * during that frame. Generate then destroys that object and steps one more frame, so the next call
 * finds only its own object.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PartsTests : GameTest
{
    private static Mesh Generate(MeshType type, params (string field, object value)[] fields)
    {
        var generator = new GameObject("Generator").AddComponent<MeshGenerator>();
        Inspector.Set(generator, "_meshType", type);
        foreach (var (field, value) in fields) Inspector.Set(generator, field, value);
        Device.Frames(1);
        var mesh = Device.Find("CustomMeshObject").GetComponent<MeshFilter>().sharedMesh;
        // The filter and the collider must hold the same mesh instance.
        Assert.Same(mesh, Device.Find("CustomMeshObject").GetComponent<MeshCollider>().sharedMesh);
        Object.Destroy(Device.Find("CustomMeshObject"));
        Device.Frames(1);
        return mesh;
    }

    [Fact]
    public void MeshGeneratorBuildsItsMeshAtStart()
    {
        OpenMenu();
        var quads = Generate(MeshType.Quad, ("_numberOfQuadsXAxis", 2), ("_numberOfQuadsYAxis", 1));
        Assert.Equal(6, quads.vertices.Length);
        // Two by one quads give a grid of 3×2 vertices: 0 to 2 in the first row and 3 to 5 in the
        // second. Each quad splits into two triangles, for example (0,3,1) and (1,3,4). Vertex 5
        // at (2,0,1) shows the grid lies in the x-z plane.
        Assert.Equal(new[] { 0, 3, 1, 1, 3, 4, 1, 4, 2, 2, 4, 5 }, quads.triangles);
        Assert.Equal(new Vector3(2, 0, 1), quads.vertices[5]);

        var triangle = Generate(MeshType.Triangle, ("_vertexPositions", new[] { Vector3.zero, Vector3.up, Vector3.right, Vector3.one, Vector3.forward }));
        Assert.Equal(5, triangle.vertices.Length);
        Assert.Equal(new Vector2(0, 1), triangle.uv[1]);
        Assert.Equal(new[] { 0, 1, 2 }, Generate(MeshType.Triangle, ("_vertexPositions", new[] { Vector3.zero, Vector3.up, Vector3.right })).triangles);

        var cube = Generate(MeshType.Cube, ("_size", 2f));
        // A size of 2 centres the cube on the origin, with its minimum corner at (-1,-1,-1). The
        // cube has 14 vertices and 12 triangles, which is 36 indices.
        Assert.Equal(14, cube.vertices.Length);
        Assert.Equal(36, cube.triangles.Length);
        Assert.Equal(new Vector3(-1, -1, -1), cube.bounds.min);
    }

    [Fact]
    public void SpawnerNamesItsCopiesPoolsThemAndPlacesUiCopies()
    {
        OpenMenu();
        var prefab = Find("CreditsText");
        new Spawner().Spawn(prefab, new Vector3(1, 2, 3), 11, new Pool(), null, "Box", false);
        var pool = Find("BoxPool").transform;
        Assert.Equal(11, pool.childCount);
        // Names carry two-digit suffixes, so copy 9 is Box_09 and copy 10 is Box_10. Pooled copies
        // start inactive at the given position.
        Assert.Equal(new[] { "Box_00", "Box_09", "Box_10" }, new[] { 0, 9, 10 }.Select(i => pool.GetChild(i).name));
        Assert.False(pool.GetChild(0).gameObject.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), pool.GetChild(3).position);

        var single = new Spawner().SpawnWithReturn(prefab, Vector3.one, null, null, "");
        // An empty name keeps Unity's default "(Clone)" name.
        Assert.Equal("CreditsText(Clone)", single.name);

        var parent = (RectTransform)Find("Canvas").transform;
        new Spawner().SpawnUI(prefab, parent, new Vector3(5, 6, 0), Vector3.zero);
        var named = new Spawner().SpawnUIwithReturn(prefab, parent, "Label", new Vector3(7, 8, 0), new Vector3(2, 2, 2));
        Assert.Equal(new Vector3(5, 6, 0), Find("Canvas/CreditsText").transform.localPosition);
        Assert.Equal("Label", named.name);
        Assert.Equal(new Vector3(2, 2, 2), named.transform.localScale);
    }
}
