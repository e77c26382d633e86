// Stand-in for the Unity editor (UnityEditor namespace): only the prefab query that src/ calls.
// Every object here is made in a scene, none comes from a prefab asset.
namespace UnityEditor
{
    public enum PrefabType { None, Prefab }

    public static class PrefabUtility
    {
        public static PrefabType GetPrefabType(UnityEngine.Object target) => PrefabType.None;
    }
}
