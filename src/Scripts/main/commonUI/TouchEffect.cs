/*
 * Makes a looping particle system follow the touch. Each frame that InputManager reports button 0
 * as held, the particles are moved to the touch point and emit at m_EmissionRate; otherwise
 * emission is set to 0, so no new particles spawn and existing ones fade out.
 */
using UnityEngine;

public class TouchEffect : MonoBehaviour 
{
	
	//----------------------------------------------------------
	// Param
	//----------------------------------------------------------	
	#region SerializeField
	[SerializeField]
	private Transform m_TransRoot;
	[SerializeField]
	private Camera m_Camera;
	[SerializeField]
	private ParticleSystem m_LoopParticleSystem = null;
	[SerializeField]
	private float m_EmissionRate = 37.5f;
	#endregion

	//----------------------------------------------------------
	// Function
	//----------------------------------------------------------
	#region MonoBehaviour Function

	void Start () 
	{
		// Starts silent so nothing is emitted before the first touch.
		this.m_LoopParticleSystem.emissionRate	= 0.0f;
	}
 	
	void Update () 
	{
		this.UpdatePosition();
	}

	#endregion

	private void UpdatePosition()
	{
		if( InputManager.IsButtonDown( 0 ) )
		{
			// The screen position is converted into m_TransRoot's local space using m_Camera, so
			// the particles must sit under that root for the position to line up.
			Vector3		localPosition	= UIUtility.ConvertScreenToLocalPos(InputManager.GetMousePosition(), this.m_TransRoot, this.m_Camera);
			this.m_LoopParticleSystem.gameObject.transform.localPosition	= localPosition;
			this.m_LoopParticleSystem.emissionRate	= this.m_EmissionRate;
		}
		else
		{
			this.m_LoopParticleSystem.emissionRate	= 0.0f;
		}
	}
}
