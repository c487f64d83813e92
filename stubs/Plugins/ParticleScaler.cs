// Stand-in of the ParticleScaler plug-in: holds the scale set for the particle system on its object.
using UnityEngine;

public class ParticleScaler : MonoBehaviour
{
	public float particleScale = 1f;
}
