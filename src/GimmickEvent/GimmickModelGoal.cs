/*
 * Opens or closes a goal by setting the IsOpen bool on its animator.
 */
using UnityEngine;

namespace GimmickEvent {
	public class GimmickModelGoal : GimmickModelBase
	{
		[SerializeField]
		private Animator m_Animator = null;
		
		
		// =======================================
		// system function

		private static readonly int ANM_KEY_IS_OPEN = Animator.StringToHash("IsOpen");

		
		// =======================================
		// public function

		public void Open() {
			// The parameter hash is computed once and shared by all instances.
			m_Animator.SetBool(ANM_KEY_IS_OPEN, true);
		}
		
		public void Close() {
			m_Animator.SetBool(ANM_KEY_IS_OPEN, false);
		}
	}
}
