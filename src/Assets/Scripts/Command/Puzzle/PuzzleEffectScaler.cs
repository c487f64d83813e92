/*
 * Keeps the particle effects under this object sized to the puzzle area. Start can scale the
 * transform to AREA_LENGTH / 128, multiplied per axis by ScaleFact, and then attaches a
 * ParticleScaler to every child particle system, inactive ones included. Update passes the average
 * of the world-scale x and y to those scalers whenever the world scale changes.
 */
using UnityEngine;

public class PuzzleEffectScaler : CustomMonoBehaviour {

	private ParticleScaler[] m_part_scaler;

	[SerializeField]
	private bool m_IsScaleArea = true;


	private static readonly float DEFAULT_SCALE = PuzzleConfig.AREA_LENGTH / 128f;
	
	private Vector3 m_scale_val = Vector3.one;

	public Vector3 ScaleVal {
		get { return m_scale_val; }
		set { m_scale_val = value; }
	}

	private Vector3 m_scale_fact = Vector3.one;

	public Vector3 ScaleFact {
		get { return m_scale_fact; }
		set { m_scale_fact = value; }
	}


	// 初期化.
	private void Start() {

		if (m_IsScaleArea) {
			// When m_IsScaleArea is set, any ScaleVal assigned before Start is overwritten. A
			// ScaleFact assigned before Start still applies.
			m_scale_val = DEFAULT_SCALE * Vector3.one;

			CachedTransform.localScale = Vector3.Scale(ScaleVal,ScaleFact);
		}

		ParticleSystem[] list = this.GetComponentsInChildren<ParticleSystem>(true);
		if (list != null) {
			int max = list.Length;
			
			m_part_scaler = new ParticleScaler[max];

			for (int i = 0; i < max; i++) {
				var ps = list[i];
				var go = ps.gameObject;
				m_part_scaler[i] = go.AddComponentWithoutDupli<ParticleScaler>();
			}
		}
	}

	private Vector3 m_old_scl = Vector3.one;

	// 更新.
	private void Update() {
		if (m_part_scaler == null)
			return;

		Vector3 scl = this.CachedTransform.lossyScale;

		if (m_old_scl != scl) {
			m_old_scl = scl;

			// For example, a lossy scale of (2, 1, 1) gives a particleScale of 1.5, and z is
			// ignored. Because m_old_scl starts at one, a world scale of exactly (1, 1, 1) sends
			// nothing to the scalers.
			float averageScale = 0.5f * (scl.x + scl.y);

			for (int i = 0, max = m_part_scaler.Length; i < max; i++) {
				var ps = m_part_scaler[i];
				ps.particleScale = averageScale;
			}
		}
	}
}
