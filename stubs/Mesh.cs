// Stand-in for the Unity engine (the host of the scripts in src/): meshes and the components
// that hold and draw them. Only what src/, the example and the tests call.
namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        int[] _triangles = new int[0];
        Vector2[] _uv = new Vector2[0], _uv2 = new Vector2[0];
        Vector4[] _tangents = new Vector4[0];
        Color[] _colors = new Color[0];
        BoneWeight[] _boneWeights = new BoneWeight[0];
        Matrix4x4[] _bindposes = new Matrix4x4[0];

        static T[] Copy<T>(T[] array) => array == null ? new T[0] : (T[])array.Clone();

        public Vector3[] vertices { get => Copy(_vertices); set => _vertices = Copy(value); }
        /// <summary>
        /// Any indices are stored as given. Unity refuses triangles that point past the vertex
        /// array and logs an error, and it also logs one when a uv, normal or other array's length
        /// differs from the vertex count.
        /// </summary>
        public int[] triangles { get => Copy(_triangles); set => _triangles = Copy(value); }
        public Vector2[] uv { get => Copy(_uv); set => _uv = Copy(value); }
        public Vector2[] uv2 { get => Copy(_uv2); set => _uv2 = Copy(value); }
        public Vector3[] normals { get => Copy(_normals); set => _normals = Copy(value); }
        public Vector4[] tangents { get => Copy(_tangents); set => _tangents = Copy(value); }
        public Color[] colors { get => Copy(_colors); set => _colors = Copy(value); }
        public BoneWeight[] boneWeights { get => Copy(_boneWeights); set => _boneWeights = Copy(value); }
        public Matrix4x4[] bindposes { get => Copy(_bindposes); set => _bindposes = Copy(value); }

        public int vertexCount => _vertices.Length;

        public Bounds bounds
        {
            get
            {
                if (_vertices.Length == 0) return new Bounds();
                Vector3 min = _vertices[0], max = _vertices[0];
                foreach (Vector3 v in _vertices)
                {
                    min = new Vector3(System.Math.Min(min.x, v.x), System.Math.Min(min.y, v.y), System.Math.Min(min.z, v.z));
                    max = new Vector3(System.Math.Max(max.x, v.x), System.Math.Max(max.y, v.y), System.Math.Max(max.z, v.z));
                }
                return new Bounds((min + max) / 2, max - min);
            }
        }

        // Each vertex gets the normalised sum of the face normals of the triangles it belongs to.
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                Vector3 a = _vertices[_triangles[i]], b = _vertices[_triangles[i + 1]], c = _vertices[_triangles[i + 2]];
                Vector3 face = Vector3.Cross(b - a, c - a).normalized;
                for (int k = 0; k < 3; k++) sums[_triangles[i + k]] = sums[_triangles[i + k]] + face;
            }
            for (int i = 0; i < sums.Length; i++) sums[i] = sums[i].normalized;
            _normals = sums;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { set => sharedMesh = value; }
    }

    public abstract class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        public Material material { set => sharedMaterial = value; }

        internal abstract Mesh drawnMesh { get; }

        /// <summary>
        /// Only the transform's position is added to the mesh bounds here. Unity's renderer bounds
        /// are the world-space box after rotation and scale as well.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = drawnMesh ? drawnMesh.bounds : new Bounds();
                return new Bounds(transform.position + local.center, local.size);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh drawnMesh => GetComponent<MeshFilter>() ? GetComponent<MeshFilter>().sharedMesh : null;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        internal override Mesh drawnMesh => sharedMesh;
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public struct BoneWeight
    {
        public int boneIndex0;
        public float weight0;
    }

    public struct Matrix4x4
    {
        public float m00, m11, m22, m33;
        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };
    }

    public class LightmapData { }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps = new LightmapData[0];
    }
}
