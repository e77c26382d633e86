/*
 * Turns a renderer's mesh into triangles that share no vertices and feeds per-triangle data to a
 * per-object copy of its material, so the shader can move each triangle on its own. Awake
 * validates the object with CheckForErrors, then CreateResources copies the material and builds
 * the split mesh in GenerateNewMesh. It then adds per-triangle centers, normals, UVs and random
 * values, either as compute buffers when the material tag contains "DX11" or packed into the
 * mesh's own vertex channels. Each Update pushes activator, rotate-point and displacement
 * transforms into the material, and OnDestroy releases the buffers, material copy and mesh the
 * component created.
 */
using UnityEngine;

namespace VacuumShaders.Fragmentum
{
	[AddComponentMenu("VacuumShaders/Fragmentum/FragmentumController")]
    public class FragmentumController : MonoBehaviour
    {
        #region Fields

        public const string version="Fragmentum v2.3";
        public const string fragmentumTagString="FragmentumTag";

        /// <summary>
        /// Compared with triangles.Length, which counts indices (three per triangle), so 63000
        /// allows 21000 triangles; after splitting, that is also the new vertex count.
        /// </summary>
        public const int maxTrianglesCount=63000;

        public static bool bEditorAutoUpdate=false;
     
        /// <summary>
        /// When bGloblaControl is set, FragmentumHelper writes its edit-mode values to the
        /// "_Global" shader properties instead of this component's material.
        /// </summary>
        [HideInInspector] public bool bGloblaControl, bFragmentsScale;

        [HideInInspector] public ACTIVATOR_TYPE   activatorType;
        [HideInInspector] public ROTATE_TYPE      rotateType;
        [HideInInspector] public bool             bRotateAfterDisplace;
        /// <summary>
        /// Update sends a displacement position only for Directional and Radial, and only with
        /// bUseDirectionalObject set; Normal sends nothing.
        /// </summary>
        [HideInInspector] public DISPLACE_TYPE    dispalceType;
        [HideInInspector] public bool             bLockDisplace;

        [HideInInspector] public bool bRandomizeFragmentum;
        [HideInInspector] public bool bRandomizeDisplaceAmount;
        [HideInInspector] public bool bRandomizeScale;
        [HideInInspector] public bool bRandomizeDisplaceDirection;
        [HideInInspector] public bool bRandomizeInitialRotation;
        [HideInInspector] public bool bRandomizecRotationSpeed;
        [HideInInspector] public bool bRandomizecRotationTimeOffset;
        [HideInInspector] public bool bRandomizeDistanceToActivator;

        [HideInInspector] public bool bIsDoubleSided;     
        [HideInInspector] public bool calcLightPerVertex;

        [HideInInspector] public bool bHasMainColor;
        [HideInInspector] public bool bHasReflectionColor;
        [HideInInspector] public bool bHasTexturePow;       

        [HideInInspector] public Transform activatorPlaneObject;
        [HideInInspector] public Transform activatorSphereObject;    
        [HideInInspector] public Transform displaceDirectionalObject;
        [HideInInspector] public bool bUseDirectionalObject;
        [HideInInspector] public Transform rotatePointObject;
        /// <summary>
        /// Sent as the w component of the sphere activator vector, so the shader receives center
        /// and radius in one Vector4.
        /// </summary>
        [HideInInspector] public float activatorSphereObjectRadius=1;
        
        /// <summary>
        /// These buffers are created only on the DX11 path; ReleaseBuffers frees them before
        /// regeneration and on destroy.
        /// </summary>
        private ComputeBuffer bufferCenters;
        private ComputeBuffer bufferNormals;
        private ComputeBuffer bufferRandomVector;
        private ComputeBuffer bufferUV2;
        private ComputeBuffer bufferUV;

        /// <summary>
        /// Set in Awake from CheckForErrors; any value other than Ok disables the component before
        /// resources are made.
        /// </summary>
        [HideInInspector] public V_FR_ERROR error;
        /// <summary>
        /// Holds the material's FragmentumTag value; the substrings "DX11" and "Mobile" select how
        /// per-triangle data is built and how normals are packed.
        /// </summary>
        public string materialTag=string.Empty;

  
        /// <summary>
        /// Per-object copy of the renderer's shared material, so vectors, buffers and keywords set
        /// here don't reach other renderers using the same asset.
        /// </summary>
        private Material material;

        /// <summary>
        /// Source mesh read from the renderer; GenerateNewMesh may add normals to it and clears
        /// them again before returning.
        /// </summary>
        private Mesh origMesh;
        /// <summary>
        /// Split copy built from origMesh and assigned back to the renderer in CreateResources.
        /// </summary>
        private Mesh newMesh;

        /// <summary>
        /// True only when a SkinnedMeshRenderer supplies the mesh and it has one bone weight per
        /// vertex; decides whether weights and bindposes are copied and which component receives
        /// the new mesh.
        /// </summary>
        private bool bIsSkinned;
        /// <summary>
        /// Set in Awake when the scene has lightmaps, so GenerateNewMesh builds a second UV set for
        /// the split mesh.
        /// </summary>
        private bool bGenerateLightmap;
		
		public static LICENSE_TYPE licenseType=LICENSE_TYPE.Pro;
		
		//================================================================================================

        public enum V_FR_ERROR
        {
            Ok,
            InvalidRenderer,
            InvalidMeshFilter,
            InvalidMesh,
            MaterialIsEmpty,
            MaterialIsNull,
            NotFractumMaterial,
            MoreThan21000Triangles,
        }

        public enum ACTIVATOR_TYPE
        {
            None,
            Plane,
            Sphere
        }

        public enum ROTATE_TYPE
        {
            None,
            AroundFargmentNormal,
            AroundFragmentCenter,
            AroundParentOrigin,
            AroundCustomPoint
        }

        public enum DISPLACE_TYPE
        {
            Normal,
            Directional,
            Radial
        }


        /// <summary>
        /// When false, Update sends nothing and the material keeps whatever values the public
        /// Update methods last set.
        /// </summary>
        public bool useUpdateFunction = true;


        //=================================================================
        #endregion
        #region function Awake()

        public enum LICENSE_TYPE
        {
            Free,
            Pro,
        }
        
        /// <summary>
        /// The order matters: the static check and CheckForErrors must pass before anything is
        /// created, and bGenerateLightmap must be known before CreateResources, which reads it
        /// inside GenerateNewMesh.
        /// </summary>
        void Awake()
        {
            #region Check if not Static 
            if (gameObject.isStatic)
            {
                Debug.LogWarning("Fragmentum warning: " + gameObject.name + " - can not be static.",this);

                enabled = false;
                return;
            }
            #endregion
		
            error = CheckForErrors(this.transform);
            // On an error, CreateResources is never reached, so the renderer keeps its original
            // mesh and shared material.
            if (enabled && error != V_FR_ERROR.Ok )
            {
                Debug.LogError("Fragmentum Error: Fix all errors for - " + gameObject.name, gameObject);
                enabled = false;
                return;
            }

            if (enabled)
            {
                if (LightmapSettings.lightmaps != null && LightmapSettings.lightmaps.Length > 0)
                {
                    bGenerateLightmap = true;
                }

                CreateResources();
            }
        }

        #endregion
        #region function Update()

        /// <summary>
        /// Each missing-object branch returns at once, so later settings for the frame are skipped
        /// too; for example, an unassigned plane activator also stops the rotate-point and
        /// displacement updates.
        /// </summary>
        void Update()
        {
            if (!useUpdateFunction)
            { return; }

            #region getting Fragmentum info

            if (activatorType == ACTIVATOR_TYPE.Plane)
            {
                if (activatorPlaneObject == null)
                {
                    Debug.LogWarning("Fragmentum warning: " + gameObject.name + " - Activator (plane) object is not asigned.", this);
                    return;
                }
                UpdateActivatorPlane(activatorPlaneObject.position,activatorPlaneObject.up);
            }
            else if (activatorType == ACTIVATOR_TYPE.Sphere)
            {
                if (activatorSphereObject == null)
                {
                    Debug.LogWarning("Fragmentum warning: " + gameObject.name + " - Activator (sphere) object is not asigned.", this);
                    return;
                }
                UpdateActivatorSphere(activatorSphereObject.position, activatorSphereObjectRadius);
            }

            if (rotateType == ROTATE_TYPE.AroundCustomPoint)
            {
                if (rotatePointObject == null)
                {
                    Debug.LogWarning("Fragmentum warning: " + gameObject.name + " - Rotate Point object is not asigned.", this);
                    return;
                }
                UpdateRotateCustomPoint(rotatePointObject.position, rotatePointObject.up);
            }

            if (dispalceType == DISPLACE_TYPE.Directional)
            {
                if (bUseDirectionalObject)
                {
                    if (displaceDirectionalObject == null)
                    {
                        Debug.LogWarning("Fragmentum warning: " + gameObject.name + " - Directional object is not asigned.", this);
                        return;
                    }
                    // Directional mode sends the offset from the renderer's world bounds center to
                    // the object, so the direction changes when either one moves.
                    UpdateDisplaceDirectional(displaceDirectionalObject.position - GetComponent<Renderer>().bounds.center);
                }
            }
            else if (dispalceType == DISPLACE_TYPE.Radial)
            {
                if (bUseDirectionalObject)
                {
                    if (displaceDirectionalObject == null)
                    {
                        Debug.LogWarning("Fragmentum warning: " + gameObject.name + " - Spherical Displace object is not asigned.", this);
                        return;
                    }
                    // Radial mode sends the object's world position into the same shader property
                    // that directional mode uses for its offset.
                    UpdateDisplaceRadial(displaceDirectionalObject.position);
                }
            }

            #endregion
        }

        #endregion
        #region function OnDestroy()

        void OnDestroy()
        {
            // Turns off the keyword that CreateResources enabled; the check covers components that
            // were disabled before the material copy was made.
            if(material)
                material.DisableKeyword("V_FR_EDITOR_OFF");

            // Buffers are released before the material that references them is destroyed.
            ReleaseBuffers();

            // The material instance and the fragment mesh belong to this component alone.
            Destroy(material);
            Destroy(newMesh);
        }

        #endregion
        #region function CreateResources()

        /// <summary>
        /// The material copy must exist before GenerateNewMesh, which may bind buf_UV2 to it. The
        /// split mesh is given to the renderer only after its per-triangle data has been added.
        /// </summary>
        void CreateResources()
        {
            //create instance of material
            material = new Material(GetComponent<Renderer>().sharedMaterial);

			materialTag=material.GetTag(fragmentumTagString,false);
          
			if(fragmentumTagString==string.Empty)
			{
				Debug.LogWarning("Fragmentum warning: Material is not - Fragmentum shader.", this);
				enabled=false;
			}
			
            // Assigning through .material makes the renderer draw with the copy instead of the
            // shared asset.
            GetComponent<Renderer>().material = material;

            materialTag = material.GetTag(fragmentumTagString, false);

            //generate new mesh
            ReleaseBuffers();

            // GenerateNewMesh returns false and disables the component when there is no mesh
            // component or too many indices; the renderer then keeps its mesh and the keyword
            // stays off.
            if (GenerateNewMesh())
            {
                //make center point of each triangle and push it to material
                if (materialTag.Contains("DX11"))
                {
                    // DX11 path: per-triangle data goes into compute buffers indexed by triangle,
                    // and GenerateIndexes then writes each vertex's triangle index into uv2 so the
                    // shader can find its entry.
                    GenerateCenterPoint_SM5();

                    GenerateIndexes();
                }
                else
                {
                    // Other tags get the per-triangle data copied onto each of the triangle's
                    // three vertices in the normals, tangents, colors and uv channels.
                    GenerateCenterPoint_Mobile();
                }

                if (bIsSkinned)
                {
                    GetComponent<SkinnedMeshRenderer>().sharedMesh = newMesh;
                }
                else
                {
                    GetComponent<MeshFilter>().mesh = newMesh;
                }

                // The keyword is enabled only once the split mesh and its data are in place.
                material.EnableKeyword("V_FR_EDITOR_OFF");
            }
        }

        #endregion
        #region function GenerateMesh()

        /// <summary>
        /// Builds an unindexed copy: every entry of the source index list gets its own vertex, and
        /// the new index list is 0,1,2,… Example: a cube of 24 vertices and 12 triangles (36
        /// indices) becomes 36 vertices, so no two triangles share a vertex and each can move
        /// alone.
        /// </summary>
        bool GenerateNewMesh()
        {
            // Reset on every call because the skinned test below may have cleared it on an earlier
            // run.
            bIsSkinned = false;

            //get mesh
            if (GetComponent<SkinnedMeshRenderer>())
            {
                origMesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
                bIsSkinned = true;
            }
            else if (GetComponent<MeshFilter>())
            {
                origMesh = GetComponent<MeshFilter>().sharedMesh;
            }
            else
            {
                Debug.LogWarning("Fragmentum warning: " + gameObject.name + " - has no Mesh. Disabling script", this);
                enabled = false;
                return false;
            }


            if (origMesh.triangles.Length > maxTrianglesCount)
            {
                Debug.LogWarning("Fragmentum warning: " + gameObject.name + " - Mesh triangle count is more than 21000. Disabling script", this);
                enabled = false;
                return false;
            }

            // The index count equals the number of vertices in the split mesh.
            int size = origMesh.triangles.Length;

            Vector3[] newVertices = new Vector3[size];
            int[] newTriangles = new int[size];
            Vector2[] newUVs = new Vector2[size];
            Vector2[] newUVs2 = new Vector2[size];
            Vector3[] newNormals = new Vector3[size];
            Vector4[] newTangents = new Vector4[size];
            BoneWeight[] newWeights = new BoneWeight[size];

            #region check for missing normals, uvs, tangents

            Vector3[] a_Vertices = origMesh.vertices;
            int[] a_Triangles = origMesh.triangles;
            Vector2[] a_UVs = origMesh.uv;
            Vector2[] a_UVs2 = origMesh.uv2;
            Vector3[] a_Normals = origMesh.normals;
            Vector4[] a_Tangents = origMesh.tangents;
            BoneWeight[] a_Bw = origMesh.boneWeights;
            Matrix4x4[] a_Bp = origMesh.bindposes;

            bool bIsUvOk = true;
            bool bIsTangentOK = true;

            // Without matching UVs, newUVs stays zero, but the split mesh still receives a full uv
            // array, so later steps can read three UVs per triangle.
            if (origMesh.uv == null || origMesh.uv.Length != origMesh.vertexCount)
            {
                Debug.LogWarning("Fragmentum warning: " + gameObject.name+" - mesh has no UV.", this);
                bIsUvOk = false;
            }

            bool bRestoreNormals = false;
            if (origMesh.normals == null || origMesh.normals.Length != origMesh.vertexCount)
            {
                Debug.LogWarning("Fragmentum warning: " + gameObject.name+" - mesh has no Normals. Manualy recalculating normals.", this);

                origMesh.RecalculateNormals();
                a_Normals = origMesh.normals;

                // Records that normals were added to the shared source mesh, so they are cleared
                // again at the end.
                bRestoreNormals = true;
            }

            // Without matching tangents, the split mesh receives zero tangents.
            if (origMesh.tangents == null || origMesh.tangents.Length != origMesh.vertexCount)
            {
                bIsTangentOK = false;
            }

            // A skinned mesh without one weight per vertex is handled like a plain mesh here, so
            // no weights or bindposes are copied.
            if (origMesh.boneWeights == null || origMesh.boneWeights.Length != origMesh.vertexCount)
            {
                bIsSkinned = false;
            }

            #endregion

            // Vertex i copies the source vertex named by index i. With source indices {0,1,2,
            // 2,1,3}, new vertex 3 copies source vertex 2 and new vertex 5 copies source vertex 3.
            for (int i = 0; i < size; i++)
            {
                newVertices[i] = a_Vertices[a_Triangles[i]];
                newTriangles[i] = i;

                if (bIsUvOk)
                {
                     newUVs[i] = a_UVs[a_Triangles[i]];
                }

                newNormals[i] = a_Normals[a_Triangles[i]];

                if (bIsTangentOK)
                {
                    newTangents[i] = a_Tangents[a_Triangles[i]];
                }
            }

            if (bIsSkinned)
            {
                for (int i = 0; i < size; i++)
                {
                    newWeights[i] = a_Bw[a_Triangles[i]];
                }

                if (bIsTangentOK)
                {
                    for (int i = 0; i < size; i++)
                    {
                        newTangents[i].w = -newTangents[i].w;
                    }
                }
            }

            newMesh = new Mesh();
            newMesh.name = origMesh.name + "_fragmentum";

            newMesh.vertices = newVertices;
            newMesh.triangles = newTriangles;
            newMesh.uv = newUVs;
            newMesh.normals = newNormals;
            newMesh.tangents = newTangents;

            if (bIsSkinned)
            {
                newMesh.boneWeights = newWeights;
                newMesh.bindposes = a_Bp;
            }

            // generate Lightmap UVs
            if (bGenerateLightmap)
            {
                // If the source has no lightmap UVs, the primary UV set is used instead, and
                // without either they stay at zero.
                if (a_UVs2.Length == 0)
                {
                    a_UVs2 = bIsUvOk ? a_UVs : new Vector2[origMesh.vertexCount];
                }

                // Lightmap UVs follow the same per-index copy as positions.
                for (int i = 0; i < size; i++)
                {
                    newUVs2[i] = a_UVs2[a_Triangles[i]];
                }

                // On the DX11 path, lightmap UVs go into a buffer of two floats (8 bytes) per
                // vertex, because GenerateIndexes later overwrites the mesh's uv2 with triangle
                // indexes.
                if (materialTag.Contains("DX11"))
                {
                    bufferUV2 = new ComputeBuffer(newMesh.vertexCount, 8);
                    bufferUV2.SetData(newUVs2);
                    material.SetBuffer("buf_UV2", bufferUV2);
                }
                else
                {
                    newMesh.uv2 = newUVs2;
                }

            }
            if (bRestoreNormals)
            {
                // Sets the normals added above on the shared source mesh to null; the split copy
                // keeps its own normal array.
                origMesh.normals = null;
            }

            return true;
        }

        #endregion       
        #region function GenerateCenterPoint() SM5

        /// <summary>
        /// Makes one entry per triangle, read back from the split mesh: center position, normalized
        /// average normal, average UV, and a random unit direction whose w holds a random value
        /// from 0 to 1. Example: 36 vertices give 12 entries, and entry i belongs to vertices 3i,
        /// 3i+1 and 3i+2.
        /// </summary>
        void GenerateCenterPoint_SM5()
        {
            int size = newMesh.vertexCount / 3;

            Vector3[] newVertices = new Vector3[size];
            Vector3[] newNormals = new Vector3[size];
            Vector4[] newRandom = new Vector4[size];
            Vector2[] newUVs = new Vector2[size];

            Vector3[] a_Vertices = newMesh.vertices;
            int[] a_Triangles = newMesh.triangles;
            Vector2[] a_UVs = newMesh.uv;
            Vector3[] a_Normals = newMesh.normals;

            for (int i = 0; i < size; i++)
            {
                int id = i * 3;

                Vector3 v1 = a_Vertices[(a_Triangles[id])];
                Vector3 v2 = a_Vertices[(a_Triangles[id + 1])];
                Vector3 v3 = a_Vertices[(a_Triangles[id + 2])];

                newVertices[i] = (v1 + v2 + v3) / 3;

                //Normal
                Vector3 n1 = a_Normals[(a_Triangles[id])];
                Vector3 n2 = a_Normals[(a_Triangles[id + 1])];
                Vector3 n3 = a_Normals[(a_Triangles[id + 2])];

                newNormals[i] = (n1 + n2 + n3) / 3;
                // Averaged unit normals come out shorter than 1: (1,0,0), (0,1,0) and (0,1,0)
                // average to (0.333,0.667,0), about 0.745 long, and normalize to about
                // (0.447,0.894,0).
                newNormals[i] = Vector3.Normalize(newNormals[i]);

                //UV                
                //copy UVs - center
                Vector2 uv1 = a_UVs[(a_Triangles[id])];
                Vector2 uv2 = a_UVs[(a_Triangles[id + 1])];
                Vector2 uv3 = a_UVs[(a_Triangles[id + 2])];

                newUVs[i] = (uv1 + uv2 + uv3) / 3;

                //Random4
                newRandom[i] = Random.onUnitSphere;
                newRandom[i].w = Random.value;

            }

            //send centers & random Vector4
            bufferCenters = new ComputeBuffer(size, 12);
            bufferCenters.SetData(newVertices);

            bufferNormals = new ComputeBuffer(size, 12);
            bufferNormals.SetData(newNormals);

            bufferRandomVector = new ComputeBuffer(size, 16);
            bufferRandomVector.SetData(newRandom);

            bufferUV = new ComputeBuffer(size, 8);
            bufferUV.SetData(newUVs);

            // These names must match the buffer names declared in the shader, or the data is never
            // read.
            material.SetBuffer("buf_Center", bufferCenters);
            material.SetBuffer("buf_Normal", bufferNormals);
            material.SetBuffer("buf_RandomVector", bufferRandomVector);
            material.SetBuffer("buf_UV", bufferUV);
        }

        #endregion
        #region function GenerateCenterPoint() Mobile

        /// <summary>
        /// Works per vertex, three at a time, and gives a triangle's three vertices the same center
        /// and random color. It replaces the split mesh's normals, tangents, colors and uv with
        /// packed data, so the mesh's own tangents and plain UVs no longer reach the shader on this
        /// path.
        /// </summary>
        void GenerateCenterPoint_Mobile()
        {
            int size = newMesh.vertexCount;

            Vector4[] newRandom = new Vector4[size];
            Vector3[] newNormals = new Vector3[size];

            Color[] newColors = new Color[size];

            Vector2[] newUVs = new Vector2[size];

            Vector3[] a_Vertices = newMesh.vertices;
            int[] a_Triangles = newMesh.triangles;
            Vector2[] a_UVs = newMesh.uv;
            Vector3[] a_Normals = newMesh.normals;

            // With a "Mobile" tag, each vertex receives only the triangle's averaged normal;
            // otherwise the vertex normal is packed in alongside it.
            bool bIsMobile = materialTag.Contains("Mobile");

            // Stepping by three relies on the split layout, in which indices 0..n-1 point to
            // vertices in order and the count is a multiple of three.
            for (int i = 0; i < size; i += 3)
            {
                //Normal
                Vector3 _n1 = a_Normals[(a_Triangles[i])];
                Vector3 _n2 = a_Normals[(a_Triangles[i + 1])];
                Vector3 _n3 = a_Normals[(a_Triangles[i + 2])];

                Vector3 n1, n2, n3;

                CombineNormals(_n1, _n2, _n3, out n1, out n2, out n3, bIsMobile);

                newNormals[i] = n1;
                newNormals[i + 1] = n2;
                newNormals[i + 2] = n3;

                //Centers
                Vector3 v1 = a_Vertices[(a_Triangles[i])];
                Vector3 v2 = a_Vertices[(a_Triangles[i + 1])];
                Vector3 v3 = a_Vertices[(a_Triangles[i + 2])];

                Vector3 center = (v1 + v2 + v3) / 3;

                // The center goes into xyz and its distance from the mesh origin into w; a center
                // at (3,4,0) gives w = 5.
                newRandom[i] = center;
                newRandom[i].w = center.magnitude;

                newRandom[i + 1] = newRandom[i];
                newRandom[i + 2] = newRandom[i];


                //UV                
                //copy UVs - center
                Vector2 uv1 = a_UVs[(a_Triangles[i])];
                Vector2 uv2 = a_UVs[(a_Triangles[i + 1])];
                Vector2 uv3 = a_UVs[(a_Triangles[i + 2])];

                Vector2 c_uv1, c_uv2, c_uv3;

                CombineUVs(uv1, uv2, uv3, out c_uv1, out c_uv2, out c_uv3);

                newUVs[i] = c_uv1;
                newUVs[i + 1] = c_uv2;
                newUVs[i + 2] = c_uv3;

                // Colors
                newColors[i] = new Color(Random.value, Random.value, Random.value, Random.value);
                newColors[i + 1] = newColors[i];
                newColors[i + 2] = newColors[i];

            }

            newMesh.normals = newNormals;
            newMesh.tangents = newRandom;
            newMesh.colors = newColors;

            newMesh.uv = newUVs;
        }

        #endregion
        #region function GenerateIndexes()

        /// <summary>
        /// Gives each vertex uv2 = (triangle index / devider, vertex index / devider) and sets
        /// V_FR_Devider so the shader can multiply back. Example: 36 vertices give devider 100, and
        /// vertex 7, in triangle 2, gets (0.02, 0.07).
        /// </summary>
        void GenerateIndexes()
        {
            float devider = 1000;

            // Vertex counts are multiples of three, so 3 or 6 vertices give 10, 9–96 give 100,
            // 99–996 give 1000, and 999 or more give 10000.
            if (newMesh.vertexCount < 9)
            { devider = 10; }
            else if (newMesh.vertexCount < 99)
            { devider = 100; }
            else if (newMesh.vertexCount < 999)
            { devider = 1000; }
            else
            { devider = 10000; }


            Vector2[] newUVs = new Vector2[newMesh.vertexCount];

            for (int i = 0; i < newMesh.vertexCount; i += 3)
            {
                // i / 3 is integer division, so it gives the triangle index before the float
                // division.
                float cox = (i / 3) / devider;

                newUVs[i] = new Vector2(cox, i / devider);
                newUVs[i + 1].x = newUVs[i].x;
                newUVs[i + 1].y = (i + 1) / devider;

                newUVs[i + 2].x = newUVs[i].x;
                newUVs[i + 2].y = (i + 2) / devider;
            }

            // Overwrites uv2; on this path any lightmap UVs were already placed in buf_UV2.
            newMesh.uv2 = newUVs;
            material.SetFloat("V_FR_Devider", devider);
        }

        #endregion
        #region function ReleaseBuffers()

        /// <summary>
        /// Each buffer is released and then set to null, so a second call, or a call before any
        /// buffer exists, does nothing.
        /// </summary>
        void ReleaseBuffers()
        {
             //release Buffers
            if (bufferCenters != null)
            { bufferCenters.Release(); }

            if (bufferNormals != null)
            { bufferNormals.Release(); }

            if (bufferRandomVector != null)
            { bufferRandomVector.Release(); }

           if (bufferUV2 != null)
            {bufferUV2.Release();}

            if (bufferUV != null)
            {
                bufferUV.Release();
            }

            bufferCenters = null;
            bufferNormals = null;
            bufferRandomVector = null;
            bufferUV2 = null;
            bufferUV = null;

        }

        #endregion
        #region function GetMaterial()
        public Material GetMaterial()
        {
            // Out of play mode Awake never runs, so the shared material stands in for the instance.
            return material ? material : GetComponent<Renderer>().sharedMaterial;
        }

        #endregion
        #region function Encode Normals()

        /// <summary>
        /// In mobile mode all three outputs are the normalized average normal. Otherwise each
        /// component packs that average and the vertex's own normal into one float through
        /// CodeNormals.
        /// </summary>
        void CombineNormals(Vector3 n1, Vector3 n2, Vector3 n3, out Vector3 v1, out Vector3 v2, out Vector3 v3, bool _bIsMobile)
        {
            Vector3 center = (n1 + n2 + n3) / 3;
            center = Vector3.Normalize(center);

            if (_bIsMobile)
            {
                v1 = center;
                v2 = center;
                v3 = center;
            }
            else
            {
                v1 = new Vector3(CodeNormals(center.x, n1.x), CodeNormals(center.y, n1.y), CodeNormals(center.z, n1.z));
                v2 = new Vector3(CodeNormals(center.x, n2.x), CodeNormals(center.y, n2.y), CodeNormals(center.z, n2.z));
                v3 = new Vector3(CodeNormals(center.x, n3.x), CodeNormals(center.y, n3.y), CodeNormals(center.z, n3.z));
            }
        }

        #endregion
        #region function Encode UVs()

        /// <summary>
        /// Packs the triangle's average UV and each vertex's own UV into one float per component
        /// through CodeUVs.
        /// </summary>
        void CombineUVs(Vector2 uv1, Vector2 uv2, Vector2 uv3, out Vector2 newUV1, out Vector2 newUV2, out Vector2 newUV3)
        {

            Vector2 center = (uv1 + uv2 + uv3) / 3;

            newUV1 = new Vector2(CodeUVs(center.x, uv1.x), CodeUVs(center.y, uv1.y));
            newUV2 = new Vector2(CodeUVs(center.x, uv2.x), CodeUVs(center.y, uv2.y));
            newUV3 = new Vector2(CodeUVs(center.x, uv3.x), CodeUVs(center.y, uv3.y));

        }

        #endregion       
        #region function Encode Helpers()

        /// <summary>
        /// The integer part holds floor(left × 1000); right is mapped from -1..1 to 0..1 and
        /// divided by 10, so it fills 0..0.1. Example: left 0.577 and right -0.2 give 577 + 0.04 =
        /// 577.04.
        /// </summary>
        float CodeNormals(float left, float right)
        {
            float code_left = Mathf.Floor(left * 1000);
            right = (right + 1) * 0.5f;
            float code_right = right / 10;

            return code_left + code_right;
        }

        /// <summary>
        /// Like CodeNormals, but right is not remapped first: left 0.25 and right 0.5 give 250 +
        /// 0.05 = 250.05.
        /// </summary>
        float CodeUVs(float left, float right)
        {
            float c1 = Mathf.Floor(left * 1000);

            float c2 = right / 10;

            return c1 + c2;
        }

        #endregion

        //=================================================================
        #region function CheckForErrors()

        /// <summary>
        /// Return FR_ERROR value
        /// 0-OK
        /// </summary>
        public static V_FR_ERROR CheckForErrors(Transform _transform)
        { 
            // Checks run in order: renderer, material count, skinned mesh, mesh filter. The
            // shader-tag check afterwards can replace an earlier error; for example, a renderer
            // with no mesh component and a non-Fragmentum material reports NotFractumMaterial, not
            // InvalidMeshFilter.
            V_FR_ERROR _error=V_FR_ERROR.Ok;
     
            if (_transform.GetComponent<Renderer>() == null)
            {
                _error = V_FR_ERROR.InvalidRenderer;
            }
            else if (_transform.GetComponent<Renderer>().sharedMaterials.Length == 0)
            {
                _error = V_FR_ERROR.MaterialIsEmpty;
            }
            else if (_transform.GetComponent<SkinnedMeshRenderer>())
            {
                if (_transform.GetComponent<SkinnedMeshRenderer>().sharedMesh == null)
                {
                    _error = V_FR_ERROR.InvalidMesh;
                }
                else if (_transform.GetComponent<SkinnedMeshRenderer>().sharedMesh.triangles.Length > maxTrianglesCount)
                {
                    _error = V_FR_ERROR.MoreThan21000Triangles;
                }
            }
            else if (_transform.GetComponent<MeshFilter>())
            {
                if (_transform.GetComponent<MeshFilter>().sharedMesh == null)
                {
                    _error = V_FR_ERROR.InvalidMesh;
                }
                else if (_transform.GetComponent<MeshFilter>().sharedMesh.triangles.Length > maxTrianglesCount)
                {
                    _error = V_FR_ERROR.MoreThan21000Triangles;
                }
            }
            else
            {
                _error = V_FR_ERROR.InvalidMeshFilter;
            }

            //check shader
            if (_transform.GetComponent<Renderer>() != null && (_transform.GetComponent<Renderer>().sharedMaterial && _transform.GetComponent<Renderer>().sharedMaterial.shader))
            {
                // A material whose shader has no FragmentumTag tag is rejected; false means
                // fallback shaders are not searched.
                if (_transform.GetComponent<Renderer>().sharedMaterial.GetTag(fragmentumTagString, false) == string.Empty)
                {
                    _error = V_FR_ERROR.NotFractumMaterial;
                }
            }
            else if(_error==V_FR_ERROR.Ok)
            {
                // MaterialIsNull is reported only when no earlier error was found.
                _error = V_FR_ERROR.MaterialIsNull;
            }

            return _error;
        }

        #endregion

        /// <summary>
        /// Needs the material copy from CreateResources. The normal is normalized so the shader
        /// receives a unit vector whatever the caller passes.
        /// </summary>
        public void UpdateActivatorPlane(Vector3 _activatorPlanePosition, Vector3 _activatorPlaneNormal)
        {
            material.SetVector("V_FR_ActivatorPlanePosition", _activatorPlanePosition);
            material.SetVector("V_FR_ActivatorPlaneNormal", _activatorPlaneNormal.normalized);
        }

        public void UpdateActivatorSphere(Vector3 _activatorSpherePosition, float _radius)
        {
            // Packs the radius into w to match the layout the edit-mode helper also sends.
            Vector4 position = new Vector4(_activatorSpherePosition.x, _activatorSpherePosition.y, _activatorSpherePosition.z, _radius);

            material.SetVector("V_FR_ActivatorSphereObject", position);
        }

        public void UpdateDisplaceDirectional(Vector3 _direction)
        {
            material.SetVector("V_FR_DisplaceDirectionObjectPosition", _direction);
        }

        /// <summary>
        /// Shares its shader property with UpdateDisplaceDirectional; the displace mode chosen in
        /// the shader decides how the value is read.
        /// </summary>
        public void UpdateDisplaceRadial(Vector3 _pointPosition)
        {
            material.SetVector("V_FR_DisplaceDirectionObjectPosition", _pointPosition);
        }

        public void UpdateRotateCustomPoint(Vector3 _pointPosition, Vector3 _pointNormal)
        {
            material.SetVector("V_FR_RotateCustomPointPosition", _pointPosition);
            // The normal is normalized here, as in UpdateActivatorPlane.
            material.SetVector("V_FR_RotateCustomPointNormal", _pointNormal.normalized);
        }
    }
}
