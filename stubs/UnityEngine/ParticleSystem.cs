// Stand-in of the Unity engine: ParticleSystem (its settings only; no particles are simulated).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public float startLifetime = 5f;
		public float duration { get; internal set; } = 5f;
	}
}
