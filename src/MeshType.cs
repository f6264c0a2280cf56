/// <summary>
/// Mesh shapes a voxel can use: quad, triangle and cube.
/// </summary>
public enum MeshType
{
    Quad,
    Triangle,
    Cube
}
