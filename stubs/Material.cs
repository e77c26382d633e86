// Stand-in for the Unity engine (the host of the scripts in src/): shaders, materials and
// compute buffers, which keep the values they are given. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();
        static readonly Dictionary<string, Vector4> globalVectors = new Dictionary<string, Vector4>();

        /// <summary>
        /// Any name gives a new shader here, unlike Unity, where Shader.Find returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static void SetGlobalFloat(string name, float value) => globalFloats[name] = value;
        public static float GetGlobalFloat(string name) => globalFloats.GetValueOrDefault(name);
        public static void SetGlobalVector(string name, Vector4 value) => globalVectors[name] = value;
        public static Vector4 GetGlobalVector(string name) => globalVectors.GetValueOrDefault(name);
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, string> tags = new Dictionary<string, string>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, ComputeBuffer> buffers = new Dictionary<string, ComputeBuffer>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            tags = new Dictionary<string, string>(source.tags);
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            buffers = new Dictionary<string, ComputeBuffer>(source.buffers);
            keywords = new HashSet<string>(source.keywords);
        }

        public void SetOverrideTag(string tag, string value) => tags[tag] = value;
        /// <summary>
        /// Only tags set with SetOverrideTag are seen and searchFallbacks is ignored; Unity also
        /// reads the tags declared in the shader itself.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks) => tags.GetValueOrDefault(tag, "");

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.GetValueOrDefault(name);
        public void SetBuffer(string name, ComputeBuffer value) => buffers[name] = value;
        public ComputeBuffer GetBuffer(string name) => buffers.GetValueOrDefault(name);

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class ComputeBuffer
    {
        Array data;
        bool released;
        public int count { get; }
        public int stride { get; }

        public ComputeBuffer(int count, int stride) { this.count = count; this.stride = stride; }

        public void SetData(Array data) => this.data = (Array)data.Clone();
        public void GetData(Array data) => Array.Copy(this.data, data, Math.Min(data.Length, this.data.Length));
        public void Release() { data = null; released = true; }
        public bool IsValid() => !released;
    }
}
