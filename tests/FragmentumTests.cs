using System;
using System.IO;
using System.Linq;
using UnityEngine;
using VacuumShaders.Fragmentum;
using Xunit;
using static VacuumShaders.Fragmentum.FragmentumController;
using Object = UnityEngine.Object;

// Shader globals, lightmaps, Application.isPlaying and the first global controller are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FragmentumTests
{
    // A unit quad of two triangles whose centres are (2/3, 1/3, 0) and (1/3, 2/3, 0).
    static Mesh Quad(bool normalsAndUVs = true)
    {
        Mesh mesh = new Mesh { name = "Quad" };
        mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) };
        mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        if (normalsAndUVs)
        {
            mesh.uv = mesh.vertices.Select(v => new Vector2(v.x, v.y)).ToArray();
            mesh.normals = Enumerable.Repeat(new Vector3(0, 0, 1), 4).ToArray();
        }
        return mesh;
    }

    static Mesh Triangles(int count)
    {
        Mesh mesh = Quad();
        mesh.triangles = Enumerable.Repeat(new[] { 0, 1, 2 }, count).SelectMany(t => t).ToArray();
        return mesh;
    }

    static Material Tagged(string tag)
    {
        Material material = new Material(Shader.Find("Test"));
        if (tag != null) material.SetOverrideTag(fragmentumTagString, tag);
        return material;
    }

    static GameObject Fragmentable(string tag, Mesh mesh)
    {
        GameObject go = new GameObject("Object");
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        go.AddComponent<MeshRenderer>().sharedMaterial = Tagged(tag);
        return go;
    }

    // Points the plane activator, the sphere, the custom rotate point and the displace object at one object.
    static Transform Aim(FragmentumController fr, DISPLACE_TYPE displace)
    {
        Transform point = new GameObject("Point").transform;
        point.position = new Vector3(1, 2, 3);
        fr.activatorType = ACTIVATOR_TYPE.Plane;
        fr.activatorPlaneObject = fr.activatorSphereObject = fr.rotatePointObject = fr.displaceDirectionalObject = point;
        fr.rotateType = ROTATE_TYPE.AroundCustomPoint;
        fr.dispalceType = displace;
        fr.bUseDirectionalObject = true;
        return point;
    }

    static void Close(Vector4 expected, Vector4 actual)
    {
        Assert.Equal(expected.x, actual.x, 4);
        Assert.Equal(expected.y, actual.y, 4);
        Assert.Equal(expected.z, actual.z, 4);
        Assert.Equal(expected.w, actual.w, 4);
    }

    [Fact]
    public void Job1_FragmentsAMeshAtStart()
    {
        Mesh quad = Quad();
        GameObject go = Fragmentable("Mobile", quad);
        Material shared = go.GetComponent<Renderer>().sharedMaterial;

        FragmentumController fr = go.AddComponent<FragmentumController>();

        Material instance = go.GetComponent<Renderer>().sharedMaterial;
        Assert.NotSame(shared, instance);
        Assert.True(instance.IsKeywordEnabled("V_FR_EDITOR_OFF"));
        Assert.Equal(V_FR_ERROR.Ok, fr.error);
        Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal("Quad_fragmentum", mesh.name);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
        float length = MathF.Sqrt(5) / 3;
        for (int i = 0; i < 3; i++)
        {
            Close(new Vector4(2 / 3f, 1 / 3f, 0, length), mesh.tangents[i]);
            Close(new Vector4(1 / 3f, 2 / 3f, 0, length), mesh.tangents[i + 3]);
            Assert.Equal(mesh.colors[0], mesh.colors[i]);
            Assert.Equal(mesh.colors[3], mesh.colors[i + 3]);
            Assert.Equal(new Vector3(0, 0, 1), mesh.normals[i]);
        }
        Assert.Equal(4, quad.vertexCount);
        Assert.Empty(quad.tangents);
    }

    [Fact]
    public void Job10_HelperPreviewsInEditMode()
    {
        Application.isPlaying = false;
        try
        {
            GameObject go = Fragmentable("Mobile", Quad());
            FragmentumController fr = go.AddComponent<FragmentumController>();
            go.AddComponent<FragmentumHelper>();
            Transform point = Aim(fr, DISPLACE_TYPE.Radial);

            go.SendMessage("Update");

            Material shared = go.GetComponent<Renderer>().sharedMaterial;
            Assert.Equal("Quad", go.GetComponent<MeshFilter>().sharedMesh.name);
            Assert.Equal(new Vector4(1, 2, 3, 0), shared.GetVector("V_FR_ActivatorPlanePosition"));
            Assert.Equal(new Vector4(0, 1, 0, 0), shared.GetVector("V_FR_RotateCustomPointNormal"));
            Assert.Equal(new Vector4(1, 2, 3, 0), shared.GetVector("V_FR_DisplaceDirectionObjectPosition"));

            fr.bGloblaControl = true;
            fr.activatorType = ACTIVATOR_TYPE.Sphere;
            fr.dispalceType = DISPLACE_TYPE.Directional;
            point.position = new Vector3(4, 5, 6);
            go.SendMessage("Update");

            Assert.Equal(new Vector4(4, 5, 6, 1), Shader.GetGlobalVector("V_FR_ActivatorSphereObject_Global"));
            Assert.Equal(new Vector4(4, 5, 6, 0), Shader.GetGlobalVector("V_FR_RotateCustomPointPosition_Global"));
            // The renderer's bounds centre is (0.5, 0.5, 0).
            Assert.Equal(new Vector4(3.5f, 4.5f, 6, 0), Shader.GetGlobalVector("V_FR_DisplaceDirectionObjectPosition_Global"));
        }
        finally { Application.isPlaying = true; }
    }
}
