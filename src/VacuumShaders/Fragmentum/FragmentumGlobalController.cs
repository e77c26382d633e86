/*
 * Sends one scene-wide value from 0 to 1 to all shaders as the global float V_FR_Global_Control.
 * Start records the first instance and sends the value once, and Update resends it only when the
 * inspector value changes.
 */
using UnityEngine;

namespace VacuumShaders.Fragmentum
{
	[AddComponentMenu("VacuumShaders/Fragmentum/Global Controller")]
	public class FragmentumGlobalController : MonoBehaviour 
	{
		#region Fields

		[Range(0,1)]
		public float fragmentumGlobalInfluence;

		private float currentValue;
		
		private static FragmentumGlobalController instance;

		//===========================================
		#endregion

		void Reset()
		{
			fragmentumGlobalInfluence=0.5f;
		}

		void Start () 
		{
			if(instance==null)
			{
				instance=this;
			}
			else
			{
				Debug.LogError("Fragmentum Error: More than one FragmentumGlobalControllers are used.");
			}
			
			currentValue=fragmentumGlobalInfluence;
			
			Shader.SetGlobalFloat("V_FR_Global_Control",currentValue);
		}
		
		void Update () 
		{
			// Comparing with the last sent value avoids setting the global every frame.
			if(currentValue!=fragmentumGlobalInfluence)
			{
				currentValue=fragmentumGlobalInfluence;
				Shader.SetGlobalFloat("V_FR_Global_Control",currentValue);
			}
		}
	}
}
