// The host's part, which Unity itself would do: make the objects, add the components and send
// them their messages, here on the stand-in in stubs/.
using System;
using System.Collections.Generic;
using UnityEngine;
using VacuumShaders.Fragmentum;

// A cube: six faces of four vertices and two triangles each.
List<Vector3> vertices = new List<Vector3>(), normals = new List<Vector3>();
List<Vector2> uvs = new List<Vector2>();
List<int> triangles = new List<int>();
for (int face = 0; face < 6; face++)
{
    // Faces 0 to 2 lie on the +x, +y and +z sides, and faces 3 to 5 on the opposite sides. Face 4,
    // for example, has axis 1 and side -0.5, the bottom.
    int axis = face % 3;
    float side = face < 3 ? 0.5f : -0.5f;
    for (int corner = 0; corner < 4; corner++)
    {
        float[] p = new float[3], n = new float[3];
        p[axis] = side;
        // Corners 0 to 3 set the other two coordinates to (corner % 2, corner / 2) minus 0.5, so
        // corner 3 of face 0 is (0.5, 0.5, 0.5).
        p[(axis + 1) % 3] = corner % 2 - 0.5f;
        p[(axis + 2) % 3] = corner / 2 - 0.5f;
        n[axis] = side * 2;
        vertices.Add(new Vector3(p[0], p[1], p[2]));
        normals.Add(new Vector3(n[0], n[1], n[2]));
        uvs.Add(new Vector2(corner % 2, corner / 2));
    }
    int first = face * 4;
    // Corners 0 and 3 are opposite, so the two triangles share that diagonal.
    triangles.AddRange(new[] { first, first + 1, first + 3, first, first + 3, first + 2 });
}
Mesh cube = new Mesh { name = "Cube", vertices = vertices.ToArray(), triangles = triangles.ToArray(), uv = uvs.ToArray(), normals = normals.ToArray() };

GameObject cubeObject = new GameObject("Cube");
cubeObject.AddComponent<MeshFilter>().sharedMesh = cube;
Material material = new Material(Shader.Find("Fragmentum"));
material.SetOverrideTag(FragmentumController.fragmentumTagString, "Fragmentum");
MeshRenderer renderer = cubeObject.AddComponent<MeshRenderer>();
renderer.sharedMaterial = material;
GameObject activator = new GameObject("Activator");

// Adding the controller sends Awake, and the tests read a fragmented mesh right after
// AddComponent. The activator is needed only later, by Update.
FragmentumController controller = cubeObject.AddComponent<FragmentumController>();
controller.activatorType = FragmentumController.ACTIVATOR_TYPE.Plane;
controller.activatorPlaneObject = activator.transform;

GameObject globalObject = new GameObject("Global");
FragmentumGlobalController global = globalObject.AddComponent<FragmentumGlobalController>();
globalObject.SendMessage("Reset");
globalObject.SendMessage("Start");

Mesh fragments = cubeObject.GetComponent<MeshFilter>().sharedMesh;
Console.WriteLine("error value: " + controller.error);
Console.WriteLine("mesh: " + fragments.name + ", " + fragments.vertexCount + " vertices");
Console.WriteLine("first triangle's tangent: " + fragments.tangents[0]);

for (int frame = 0; frame < 4; frame++)
{
    // The plane rises 0.25 a frame: y is -0.5, -0.25, 0 and 0.25.
    activator.transform.position = new Vector3(0, frame * 0.25f - 0.5f, 0);
    // Influence runs 0, 1/3, 2/3 and 1, so the printed global reads 0.00, 0.33, 0.67 and 1.00.
    global.fragmentumGlobalInfluence = frame / 3f;
    cubeObject.SendMessage("Update");
    globalObject.SendMessage("Update");
    Console.WriteLine("frame " + frame + ": V_FR_ActivatorPlanePosition " + renderer.sharedMaterial.GetVector("V_FR_ActivatorPlanePosition")
        + ", V_FR_Global_Control " + Shader.GetGlobalFloat("V_FR_Global_Control").ToString("F2"));
}

// The renderer goes with the object, so the material is kept first. The stub's Destroy sends
// OnDestroy at once, and the tests show that this clears the keyword.
Material instance = renderer.sharedMaterial;
UnityEngine.Object.Destroy(cubeObject);
Console.WriteLine("V_FR_EDITOR_OFF after destroy: " + instance.IsKeywordEnabled("V_FR_EDITOR_OFF"));
