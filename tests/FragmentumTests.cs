/*
 * Tests for FragmentumController, FragmentumGlobalController and FragmentumHelper, run on the stub
 * engine. Small helpers build a quad or repeated-triangle mesh, a material with or without the tag
 * named by fragmentumTagString, and an object that holds both. Each test then adds a controller
 * and checks the resulting mesh, material values, compute buffers, shader globals or console log.
 * Results are read right after AddComponent, which in the stub sends only Awake, so the work must
 * be done by then. Tests that change a static, such as the lightmaps or Application.isPlaying, put
 * it back in a finally block.
 */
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
            // UVs copy each vertex's x and y, so they are (0,0), (1,0), (1,1) and (0,1), and every
            // normal faces +z.
            mesh.uv = mesh.vertices.Select(v => new Vector2(v.x, v.y)).ToArray();
            mesh.normals = Enumerable.Repeat(new Vector3(0, 0, 1), 4).ToArray();
        }
        return mesh;
    }

    static Mesh Triangles(int count)
    {
        Mesh mesh = Quad();
        // Every triangle reuses vertices 0, 1 and 2 of the quad, so count triangles make 3 × count
        // indices; 21000 give 63000.
        mesh.triangles = Enumerable.Repeat(new[] { 0, 1, 2 }, count).SelectMany(t => t).ToArray();
        return mesh;
    }

    static Material Tagged(string tag)
    {
        Material material = new Material(Shader.Find("Test"));
        // A null tag sets no override, so the stub's GetTag finds nothing and returns an empty
        // string.
        if (tag != null) material.SetOverrideTag(fragmentumTagString, tag);
        return material;
    }

    /// <summary>
    /// Builds the object without a controller, so each test decides when the controller is added
    /// and thus when the work runs.
    /// </summary>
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
        // The point sits at (1, 2, 3) and keeps the stub transform's default up of (0, 1, 0).
        Transform point = new GameObject("Point").transform;
        point.position = new Vector3(1, 2, 3);
        fr.activatorType = ACTIVATOR_TYPE.Plane;
        fr.activatorPlaneObject = fr.activatorSphereObject = fr.rotatePointObject = fr.displaceDirectionalObject = point;
        fr.rotateType = ROTATE_TYPE.AroundCustomPoint;
        fr.dispalceType = displace;
        fr.bUseDirectionalObject = true;
        return point;
    }

    static string Logged(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        // The finally restores Console.Out even when the action throws, so a failing test cannot
        // swallow the output of later ones.
        try { action(); } finally { Console.SetOut(console); }
        return log.ToString();
    }

    /// <summary>
    /// Compares to four decimal places because values such as thirds are computed in float; a
    /// Vector3 argument converts with w = 0.
    /// </summary>
    static void Close(Vector4 expected, Vector4 actual)
    {
        Assert.Equal(expected.x, actual.x, 4);
        Assert.Equal(expected.y, actual.y, 4);
        Assert.Equal(expected.z, actual.z, 4);
        Assert.Equal(expected.w, actual.w, 4);
    }

    static T[] Data<T>(Material material, string buffer, int stride)
    {
        ComputeBuffer data = material.GetBuffer(buffer);
        // Strides are bytes per element: 12 for three floats, 16 for four, 8 for two.
        Assert.Equal(stride, data.stride);
        T[] values = new T[data.count];
        data.GetData(values);
        return values;
    }

    [Fact]
    public void Job1_FragmentsAMeshAtStart()
    {
        Mesh quad = Quad();
        GameObject go = Fragmentable("Mobile", quad);
        Material shared = go.GetComponent<Renderer>().sharedMaterial;

        FragmentumController fr = go.AddComponent<FragmentumController>();

        // After the controller is added, the renderer holds a different material from the one it
        // had.
        Material instance = go.GetComponent<Renderer>().sharedMaterial;
        Assert.NotSame(shared, instance);
        Assert.True(instance.IsKeywordEnabled("V_FR_EDITOR_OFF"));
        Assert.Equal(V_FR_ERROR.Ok, fr.error);
        Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal("Quad_fragmentum", mesh.name);
        // Indices 0 to 5 show that each triangle got its own three vertices, so the four-vertex
        // quad becomes six.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
        // Each tangent holds its triangle's centre in xyz and that centre's length in w. (2/3,
        // 1/3, 0) has length √(4/9 + 1/9) = √5 / 3, and so does (1/3, 2/3, 0).
        float length = MathF.Sqrt(5) / 3;
        for (int i = 0; i < 3; i++)
        {
            Close(new Vector4(2 / 3f, 1 / 3f, 0, length), mesh.tangents[i]);
            Close(new Vector4(1 / 3f, 2 / 3f, 0, length), mesh.tangents[i + 3]);
            // The colour is the same on all three vertices of a triangle.
            Assert.Equal(mesh.colors[0], mesh.colors[i]);
            Assert.Equal(mesh.colors[3], mesh.colors[i + 3]);
            Assert.Equal(new Vector3(0, 0, 1), mesh.normals[i]);
        }
        // The source mesh is unchanged: it still has four vertices and no tangents.
        Assert.Equal(4, quad.vertexCount);
        Assert.Empty(quad.tangents);
    }

    [Fact]
    public void Job2_Dx11PathFillsBuffersAndIndexes()
    {
        GameObject go = Fragmentable("DX11", Quad());
        go.AddComponent<FragmentumController>();

        Material material = go.GetComponent<Renderer>().sharedMaterial;
        // There is one centre per triangle. The second triangle uses vertices 0, 2 and 3, so its
        // centre is ((0+1+0)/3, (0+1+1)/3, 0) = (1/3, 2/3, 0).
        Vector3[] centres = Data<Vector3>(material, "buf_Center", 12);
        Assert.Equal(2, centres.Length);
        Close(new Vector3(1 / 3f, 2 / 3f, 0), centres[1]);
        Assert.Equal(new Vector3(0, 0, 1), Data<Vector3>(material, "buf_Normal", 12)[0]);
        Assert.Equal(2, Data<Vector4>(material, "buf_RandomVector", 16).Length);
        // The first triangle's UVs (0,0), (1,0) and (1,1) average to (2/3, 1/3).
        Assert.Equal(new Vector2(2 / 3f, 1 / 3f), Data<Vector2>(material, "buf_UV", 8)[0]);
        // With six vertices the divider is 10, and each uv2 is (triangle index, vertex index) over
        // it. Vertex 2 is in triangle 0, giving (0, 0.2); vertex 4 is in triangle 1, giving (0.1,
        // 0.4).
        Assert.Equal(10, material.GetFloat("V_FR_Devider"));
        Vector2[] indexes = go.GetComponent<MeshFilter>().sharedMesh.uv2;
        Assert.Equal(new Vector2(0, 0.2f), indexes[2]);
        Assert.Equal(new Vector2(0.1f, 0.4f), indexes[4]);
    }

    [Fact]
    public void Job3_SkinnedMeshKeepsWeightsAndBindposes()
    {
        Mesh quad = Quad();
        quad.tangents = Enumerable.Repeat(new Vector4(1, 0, 0, 1), 4).ToArray();
        quad.boneWeights = Enumerable.Range(0, 4).Select(i => new BoneWeight { boneIndex0 = i, weight0 = 1 }).ToArray();
        quad.bindposes = new[] { Matrix4x4.identity };
        GameObject go = new GameObject("Skinned");
        // A skinned renderer holds its mesh itself, with no MeshFilter, so the result is read from
        // skin.sharedMesh.
        SkinnedMeshRenderer skin = go.AddComponent<SkinnedMeshRenderer>();
        skin.sharedMesh = quad;
        skin.sharedMaterial = Tagged("DX11");

        go.AddComponent<FragmentumController>();

        Mesh mesh = skin.sharedMesh;
        Assert.Equal("Quad_fragmentum", mesh.name);
        // Each source vertex's bone index equals its own index, so the split vertices carry the
        // weights of the source vertices they were copied from, in triangle order 0, 1, 2, 0, 2,
        // 3.
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, mesh.boneWeights.Select(w => w.boneIndex0));
        Assert.Equal(quad.bindposes, mesh.bindposes);
        // The source tangents had w = 1, yet every output tangent is expected to have w = -1.
        Assert.All(mesh.tangents, t => Assert.Equal(-1, t.w));
    }

    [Fact]
    public void Job4_LightmapUVsComeFromUv2OrUv()
    {
        // The lightmap list is a static shared by every test, so the finally resets it.
        LightmapSettings.lightmaps = new[] { new LightmapData() };
        try
        {
            Mesh withUv2 = Quad();
            withUv2.uv2 = Enumerable.Repeat(new Vector2(0.5f, 0.25f), 4).ToArray();
            GameObject plain = Fragmentable("Mobile", withUv2);
            plain.AddComponent<FragmentumController>();
            // The Mobile result copies the source's own uv2 to every split vertex.
            Assert.All(plain.GetComponent<MeshFilter>().sharedMesh.uv2, uv => Assert.Equal(new Vector2(0.5f, 0.25f), uv));

            GameObject dx11 = Fragmentable("DX11", Quad());
            dx11.AddComponent<FragmentumController>();
            // Without uv2, the DX11 lightmap UVs come from uv. Split vertex 2 is source vertex 2,
            // with uv (1, 1); split vertex 5 is source vertex 3, with uv (0, 1).
            Vector2[] lightmapUVs = Data<Vector2>(dx11.GetComponent<Renderer>().sharedMaterial, "buf_UV2", 8);
            Assert.Equal(new Vector2(1, 1), lightmapUVs[2]);
            Assert.Equal(new Vector2(0, 1), lightmapUVs[5]);
        }
        finally { LightmapSettings.lightmaps = new LightmapData[0]; }
    }

    [Fact]
    public void Job5_RefusedObjectsKeepTheirMeshAndMaterial()
    {
        // Records the mesh and material first, so the asserts can prove the same instances are
        // still in place after the controller refuses and is disabled.
        void Refused(GameObject go, string message, V_FR_ERROR error)
        {
            Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
            Material material = go.GetComponent<Renderer>().sharedMaterial;
            FragmentumController fr = null;
            Assert.Contains(message, Logged(() => fr = go.AddComponent<FragmentumController>()));
            Assert.Equal(error, fr.error);
            Assert.False(fr.enabled);
            Assert.Same(mesh, go.GetComponent<MeshFilter>().sharedMesh);
            Assert.Same(material, go.GetComponent<Renderer>().sharedMaterial);
        }

        GameObject staticObject = Fragmentable("Mobile", Quad());
        staticObject.isStatic = true;
        // A static object is refused while its error stays Ok, so this check is separate from the
        // error codes.
        Refused(staticObject, "can not be static", V_FR_ERROR.Ok);
        Refused(Fragmentable(null, Quad()), "Fragmentum Error: Fix all errors", V_FR_ERROR.NotFractumMaterial);
    }

    [Fact]
    public void CheckForErrors_CasesAndPrecedence()
    {
        V_FR_ERROR Check(GameObject go) => CheckForErrors(go.transform);
        GameObject With(string tag, Mesh mesh, params Material[] materials)
        {
            GameObject go = Fragmentable(tag, mesh);
            go.GetComponent<Renderer>().sharedMaterials = materials;
            return go;
        }

        // A missing renderer gives InvalidRenderer even though a filter and a mesh are present.
        GameObject noRenderer = new GameObject("NoRenderer");
        noRenderer.AddComponent<MeshFilter>().sharedMesh = Quad();
        Assert.Equal(V_FR_ERROR.InvalidRenderer, Check(noRenderer));
        GameObject noFilter = new GameObject("NoFilter");
        noFilter.AddComponent<MeshRenderer>().sharedMaterial = Tagged("Mobile");
        Assert.Equal(V_FR_ERROR.InvalidMeshFilter, Check(noFilter));
        // A skinned renderer needs no MeshFilter; without its own sharedMesh it gives InvalidMesh.
        GameObject noSkinnedMesh = new GameObject("NoSkinnedMesh");
        noSkinnedMesh.AddComponent<SkinnedMeshRenderer>().sharedMaterial = Tagged("Mobile");
        Assert.Equal(V_FR_ERROR.InvalidMesh, Check(noSkinnedMesh));
        Assert.Equal(V_FR_ERROR.InvalidMesh, Check(Fragmentable("Mobile", null)));
        // With passes an empty array here, which gives MaterialIsEmpty. A null entry and a
        // material whose shader is null both give MaterialIsNull.
        Assert.Equal(V_FR_ERROR.MaterialIsEmpty, Check(With("Mobile", Quad())));
        Assert.Equal(V_FR_ERROR.MaterialIsNull, Check(With("Mobile", Quad(), (Material)null)));
        Assert.Equal(V_FR_ERROR.MaterialIsNull, Check(With("Mobile", Quad(), new Material((Shader)null))));
        Assert.Equal(V_FR_ERROR.NotFractumMaterial, Check(Fragmentable(null, Quad())));
        // 63000 indices, 21000 triangles, are the most that is allowed.
        Assert.Equal(V_FR_ERROR.Ok, Check(Fragmentable("Mobile", Triangles(21000))));
        Assert.Equal(V_FR_ERROR.MoreThan21000Triangles, Check(Fragmentable("Mobile", Triangles(21001))));
        // An untagged material replaces a mesh error; a null material does not.
        Assert.Equal(V_FR_ERROR.NotFractumMaterial, Check(Fragmentable(null, Triangles(21001))));
        Assert.Equal(V_FR_ERROR.InvalidMesh, Check(With("Mobile", null, (Material)null)));
    }

    [Fact]
    public void Job6_SourceWithoutNormalsOrUVs()
    {
        Mesh bare = Quad(false);
        GameObject go = Fragmentable("Mobile", bare);

        // The source has neither normals nor UVs, so both warnings are expected in the log.
        string log = Logged(() => go.AddComponent<FragmentumController>());

        Assert.Contains("mesh has no UV", log);
        Assert.Contains("mesh has no Normals", log);
        Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
        // (0, 0, 1) is the cross product of the first triangle's edges (1, 0, 0) and (1, 1, 0),
        // which is what the stub's RecalculateNormals gives for this flat quad. The missing UVs
        // become zero.
        Assert.All(mesh.normals, n => Assert.Equal(new Vector3(0, 0, 1), n));
        Assert.All(mesh.uv, uv => Assert.Equal(new Vector2(), uv));
        // The source still has no normals; they are made only on the copy.
        Assert.Empty(bare.normals);
    }

    [Fact]
    public void OtherTagsPackNormalsAndUVs()
    {
        GameObject go = Fragmentable("Standard", Quad());
        go.AddComponent<FragmentumController>();

        // Integer part: the triangle's average times 1000; fraction: the vertex's own value over
        // 10, a normal's remapped from [-1,1] to [0,1] first.
        Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
        // For normal (0, 0, 1), x averages 0, giving 0, plus (0 + 1) / 2 / 10 = 0.05. z averages
        // 1, giving 1000, plus (1 + 1) / 2 / 10 = 0.1.
        Assert.Equal(new Vector3(0.05f, 0.05f, 1000.1f), mesh.normals[0]);
        // The first triangle's UV average times 1000 is (666.67, 333.33), which is cut to 666 and
        // 333. Vertex 0's UV (0, 0) adds nothing and vertex 2's (1, 1) adds 0.1. Split vertex 4 is
        // source vertex 2 in the second triangle, so it adds 0.1 to 333 and 666.
        Assert.Equal(new Vector2(666, 333), mesh.uv[0]);
        Assert.Equal(new Vector2(666.1f, 333.1f), mesh.uv[2]);
        Assert.Equal(new Vector2(333.1f, 666.1f), mesh.uv[4]);
    }

    [Fact]
    public void IndexDeviderGrowsWithTheMesh()
    {
        // Forty triangles split into 120 vertices, and the divider becomes 1000 where six vertices
        // gave 10. The last vertex, 119, is in triangle 39.
        GameObject go = Fragmentable("DX11", Triangles(40));
        go.AddComponent<FragmentumController>();

        Assert.Equal(1000, go.GetComponent<Renderer>().sharedMaterial.GetFloat("V_FR_Devider"));
        Assert.Equal(new Vector2(39 / 1000f, 119 / 1000f), go.GetComponent<MeshFilter>().sharedMesh.uv2[119]);
    }

    [Fact]
    public void Job7_UpdateSendsTheObjectsValues()
    {
        GameObject go = Fragmentable("Mobile", Quad());
        go.transform.position = new Vector3(10, 0, 0);
        FragmentumController fr = go.AddComponent<FragmentumController>();
        Material material = fr.GetMaterial();
        Transform point = Aim(fr, DISPLACE_TYPE.Directional);
        // Up has length 2, yet the normals below come out as (0, 1, 0), so they are normalised.
        point.up = new Vector3(0, 2, 0);

        go.SendMessage("Update");

        Assert.Equal(new Vector4(1, 2, 3, 0), material.GetVector("V_FR_ActivatorPlanePosition"));
        Assert.Equal(new Vector4(0, 1, 0, 0), material.GetVector("V_FR_ActivatorPlaneNormal"));
        Assert.Equal(new Vector4(1, 2, 3, 0), material.GetVector("V_FR_RotateCustomPointPosition"));
        Assert.Equal(new Vector4(0, 1, 0, 0), material.GetVector("V_FR_RotateCustomPointNormal"));
        // The renderer's bounds centre is (10.5, 0.5, 0).
        Assert.Equal(new Vector4(-9.5f, 1.5f, 3, 0), material.GetVector("V_FR_DisplaceDirectionObjectPosition"));

        fr.activatorType = ACTIVATOR_TYPE.Sphere;
        fr.activatorSphereObjectRadius = 2;
        fr.dispalceType = DISPLACE_TYPE.Radial;
        go.SendMessage("Update");
        // The sphere is sent as its position in xyz and its radius in w. Radial displacement sends
        // the point itself.
        Assert.Equal(new Vector4(1, 2, 3, 2), material.GetVector("V_FR_ActivatorSphereObject"));
        Assert.Equal(new Vector4(1, 2, 3, 0), material.GetVector("V_FR_DisplaceDirectionObjectPosition"));

        // With useUpdateFunction off, Update sends nothing, so the old sphere stays until
        // UpdateActivatorSphere is called directly.
        fr.useUpdateFunction = false;
        point.position = new Vector3(4, 5, 6);
        go.SendMessage("Update");
        Assert.Equal(new Vector4(1, 2, 3, 2), material.GetVector("V_FR_ActivatorSphereObject"));
        fr.UpdateActivatorSphere(point.position, 3);
        Assert.Equal(new Vector4(4, 5, 6, 3), material.GetVector("V_FR_ActivatorSphereObject"));
    }

    [Fact]
    public void MissingActivatorWarnsAndStopsTheFrame()
    {
        GameObject go = Fragmentable("Mobile", Quad());
        FragmentumController fr = go.AddComponent<FragmentumController>();
        Aim(fr, DISPLACE_TYPE.Normal);
        fr.activatorPlaneObject = null;

        // With the plane activator missing, Update logs a warning and stops before the custom
        // rotate point is sent, so that value stays zero.
        Assert.Contains("Activator (plane) object is not asigned", Logged(() => go.SendMessage("Update")));
        Assert.Equal(new Vector4(), fr.GetMaterial().GetVector("V_FR_RotateCustomPointPosition"));
    }

    [Fact]
    public void Job8_DestroyReleasesBuffersAndClearsKeyword()
    {
        // Lightmaps are set as in Job4, where buf_UV2 is filled, so all five buffers can be
        // fetched.
        LightmapSettings.lightmaps = new[] { new LightmapData() };
        try
        {
            GameObject go = Fragmentable("DX11", Quad());
            go.AddComponent<FragmentumController>();
            Material material = go.GetComponent<Renderer>().sharedMaterial;
            ComputeBuffer[] buffers = new[] { "buf_Center", "buf_Normal", "buf_RandomVector", "buf_UV", "buf_UV2" }.Select(material.GetBuffer).ToArray();
            Assert.All(buffers, b => Assert.True(b.IsValid()));

            // The stub destroys at once and sends OnDestroy to each component. That must release
            // every buffer and remove the keyword from the material captured above.
            Object.Destroy(go);

            Assert.All(buffers, b => Assert.False(b.IsValid()));
            Assert.False(material.IsKeywordEnabled("V_FR_EDITOR_OFF"));
        }
        finally { LightmapSettings.lightmaps = new LightmapData[0]; }
    }

    [Fact]
    public void Job9_GlobalInfluence()
    {
        GameObject first = new GameObject("Global"), second = new GameObject("Second");
        FragmentumGlobalController global = first.AddComponent<FragmentumGlobalController>();
        // A second global controller exists from the start, so its own Start is expected to warn.
        second.AddComponent<FragmentumGlobalController>();
        try
        {
            // Reset sets the influence to 0.5, and Start writes it to the global without logging.
            first.SendMessage("Reset");
            Assert.Equal(0.5f, global.fragmentumGlobalInfluence);
            Assert.Equal("", Logged(() => first.SendMessage("Start")));
            Assert.Equal(0.5f, Shader.GetGlobalFloat("V_FR_Global_Control"));

            // The global is cleared directly. Update leaves it at 0 while the influence is still
            // 0.5, and writes it once the influence changes to 0.25.
            Shader.SetGlobalFloat("V_FR_Global_Control", 0);
            first.SendMessage("Update");
            Assert.Equal(0, Shader.GetGlobalFloat("V_FR_Global_Control"));
            global.fragmentumGlobalInfluence = 0.25f;
            first.SendMessage("Update");
            Assert.Equal(0.25f, Shader.GetGlobalFloat("V_FR_Global_Control"));

            Assert.Contains("More than one FragmentumGlobalControllers", Logged(() => second.SendMessage("Start")));
        }
        finally
        {
            // Both controllers are destroyed so that the first global controller, which is shared
            // across tests, does not remain for later tests.
            Object.Destroy(first);
            Object.Destroy(second);
        }
    }

    [Fact]
    public void Job10_HelperPreviewsInEditMode()
    {
        // Out of play mode the stub sends messages only to [ExecuteInEditMode] scripts. isPlaying
        // is static, so the finally restores it.
        Application.isPlaying = false;
        try
        {
            GameObject go = Fragmentable("Mobile", Quad());
            FragmentumController fr = go.AddComponent<FragmentumController>();
            go.AddComponent<FragmentumHelper>();
            Transform point = Aim(fr, DISPLACE_TYPE.Radial);

            go.SendMessage("Update");

            Material shared = go.GetComponent<Renderer>().sharedMaterial;
            // The mesh keeps its source name, so no fragmenting ran, and the values land on the
            // shared material.
            Assert.Equal("Quad", go.GetComponent<MeshFilter>().sharedMesh.name);
            Assert.Equal(new Vector4(1, 2, 3, 0), shared.GetVector("V_FR_ActivatorPlanePosition"));
            Assert.Equal(new Vector4(0, 1, 0, 0), shared.GetVector("V_FR_RotateCustomPointNormal"));
            Assert.Equal(new Vector4(1, 2, 3, 0), shared.GetVector("V_FR_DisplaceDirectionObjectPosition"));

            // With global control on, the values go to shader globals with a _Global suffix
            // instead.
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
