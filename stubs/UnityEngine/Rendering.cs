// Stand-in for Unity's rendering types. There is no renderer: meshes, materials, cameras and the
// animator only keep the data the game sets and reads.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        private int[] _triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        internal List<Bounds> Parts = new List<Bounds>();

        /// <summary>Indices past the vertices are refused with an error, as the engine refuses them.</summary>
        public int[] triangles
        {
            get => _triangles;
            set
            {
                if (value.Any(i => i < 0 || i >= _vertices.Length))
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
                _triangles = value;
            }
        }

        public Vector3[] vertices
        {
            get => _vertices;
            set
            {
                _vertices = value ?? new Vector3[0];
                bounds = _vertices.Length == 0 ? new Bounds() : Bounds.FromMinMax(
                    _vertices.Aggregate(_vertices[0], Vector3.Min), _vertices.Aggregate(_vertices[0], Vector3.Max));
            }
        }

        public Bounds bounds { get; private set; }

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
            Parts.Clear();
        }

        /// <summary>
        /// An empty body here; Unity's Optimize reorders the mesh's vertex and index data for the
        /// GPU.
        /// </summary>
        public void Optimize() { }

        /// <summary>
        /// Every normal is set to Vector3.up, whatever the triangles; Unity computes each normal
        /// from the faces around its vertex.
        /// </summary>
        public void RecalculateNormals() => normals = vertices.Select(v => Vector3.up).ToArray();

        /// <summary>Merges the parts into this mesh, each moved by its matrix; each part's box is kept.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            // mergeSubMeshes is ignored and all parts go into one triangle list, while Unity,
            // given false, keeps one submesh per part.
            var verts = new List<Vector3>();
            var uvs = new List<Vector2>();
            var tris = new List<int>();
            Parts.Clear();
            foreach (var part in combine)
            {
                if (part.mesh == null) continue;
                var moved = part.mesh.vertices.Select(v => useMatrices ? part.transform.MultiplyPoint(v) : v).ToArray();
                tris.AddRange(part.mesh.triangles.Select(t => t + verts.Count));
                verts.AddRange(moved);
                uvs.AddRange(part.mesh.uv);
                if (moved.Length > 0) Parts.Add(Bounds.FromMinMax(moved.Aggregate(Vector3.Min), moved.Aggregate(Vector3.Max)));
            }
            vertices = verts.ToArray();
            uv = uvs.ToArray();
            triangles = tris.ToArray();
        }

        internal static Mesh UnitCube()
        {
            var mesh = new Mesh();
            var v = new List<Vector3>();
            for (int i = 0; i < 8; i++) v.Add(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
            mesh.vertices = v.ToArray();
            return mesh;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get => sharedMesh ??= new Mesh();
            set => sharedMesh = value;
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        private bool _ownMaterial;

        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                    _ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _ownMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out var value) && value;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920 by 1080; Unity reports the size of the actual window or display.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => Engine.LiveComponents<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        private float PixelsPerUnit => Screen.height / 2f / orthographicSize;

        /// <summary>
        /// Always an orthographic mapping from orthographicSize; Unity cameras can also be
        /// perspective, and then the rays spread out from the camera instead of running parallel.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var origin = transform.position
                + transform.right * ((position.x - Screen.width / 2f) / PixelsPerUnit)
                + transform.up * ((position.y - Screen.height / 2f) / PixelsPerUnit);
            return new Ray(origin, transform.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var d = position - transform.position;
            return new Vector3(Vector3.Dot(d, transform.right) * PixelsPerUnit + Screen.width / 2f,
                               Vector3.Dot(d, transform.up) * PixelsPerUnit + Screen.height / 2f,
                               Vector3.Dot(d, transform.forward));
        }
    }
}
