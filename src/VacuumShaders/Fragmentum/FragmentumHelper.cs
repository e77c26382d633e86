using UnityEngine;

namespace VacuumShaders.Fragmentum
{
	[AddComponentMenu("VacuumShaders/Fragmentum/Helper")]
	[ExecuteInEditMode]
	public class FragmentumHelper : MonoBehaviour 
	{
        #if UNITY_EDITOR
		void Update () 
		{
            #region editor functions

            if (!Application.isPlaying)
            {
                FragmentumController fr = (FragmentumController)GetComponent(typeof(FragmentumController));

                if (fr && (UnityEditor.PrefabUtility.GetPrefabType(fr.gameObject) != UnityEditor.PrefabType.Prefab))
                {

                    if (fr.enabled)
                    {
                        if (fr.activatorType == FragmentumController.ACTIVATOR_TYPE.Plane)
                        {
                            if (fr.activatorPlaneObject != null)
                            {
                                if (fr.bGloblaControl)
                                {
                                    Shader.SetGlobalVector("V_FR_ActivatorPlanePosition_Global", fr.activatorPlaneObject.position);
                                    Shader.SetGlobalVector("V_FR_ActivatorPlaneNormal_Global", fr.activatorPlaneObject.up.normalized);
                                }
                                else
                                {
                                    fr.GetMaterial().SetVector("V_FR_ActivatorPlanePosition", fr.activatorPlaneObject.position);
                                    fr.GetMaterial().SetVector("V_FR_ActivatorPlaneNormal", fr.activatorPlaneObject.up.normalized);
                                }
                            }
                        }
                        else if (fr.activatorType == FragmentumController.ACTIVATOR_TYPE.Sphere)
                        {
                            if (fr.activatorSphereObject != null)
                            {
                                Vector4 position = new Vector4(fr.activatorSphereObject.position.x, fr.activatorSphereObject.position.y,
                                                               fr.activatorSphereObject.position.z, fr.activatorSphereObjectRadius);
                                if (fr.bGloblaControl)
                                {
                                    Shader.SetGlobalVector("V_FR_ActivatorSphereObject_Global", position);
                                }
                                else
                                {
                                    fr.GetMaterial().SetVector("V_FR_ActivatorSphereObject", position);
                                }
                            }
                        }

                        if (fr.rotateType == FragmentumController.ROTATE_TYPE.AroundCustomPoint)
                        {
                            if (fr.rotatePointObject != null)
                            {
                                if (fr.bGloblaControl)
                                {
                                    Shader.SetGlobalVector("V_FR_RotateCustomPointPosition_Global", fr.rotatePointObject.position);
                                    Shader.SetGlobalVector("V_FR_RotateCustomPointNormal_Global", fr.rotatePointObject.up.normalized);
                                }
                                else
                                {
                                    fr.GetMaterial().SetVector("V_FR_RotateCustomPointPosition", fr.rotatePointObject.position);
                                    fr.GetMaterial().SetVector("V_FR_RotateCustomPointNormal", fr.rotatePointObject.up.normalized);
                                }
                            }
                        }

                        if (fr.dispalceType == FragmentumController.DISPLACE_TYPE.Directional)
                        {
                            if (fr.bUseDirectionalObject)
                            {
                                if (fr.displaceDirectionalObject != null)
                                {
                                    if (fr.bGloblaControl)
                                    {
                                        Shader.SetGlobalVector("V_FR_DisplaceDirectionObjectPosition_Global", fr.displaceDirectionalObject.position - fr.GetComponent<Renderer>().bounds.center);
                                    }
                                    else
                                    {
                                        fr.GetMaterial().SetVector("V_FR_DisplaceDirectionObjectPosition", fr.displaceDirectionalObject.position - fr.GetComponent<Renderer>().bounds.center);
                                    }
                                }
                            }
                        }
                        else if (fr.dispalceType == FragmentumController.DISPLACE_TYPE.Radial)
                        {
                            if (fr.bUseDirectionalObject)
                            {
                                if (fr.displaceDirectionalObject != null)
                                {
                                    if (fr.bGloblaControl)
                                    {
                                        Shader.SetGlobalVector("V_FR_DisplaceDirectionObjectPosition_Global", fr.displaceDirectionalObject.position);
                                    }
                                    else
                                    {
                                        fr.GetMaterial().SetVector("V_FR_DisplaceDirectionObjectPosition", fr.displaceDirectionalObject.position);
                                    }
                                }
                            }
                        }
                    }
                 }
            }
            #endregion
		}   
        #endif
	}

}
