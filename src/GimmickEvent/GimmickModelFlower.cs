/*
 * Switches a flower gimmick between its bud object and its bloomed object.
 */
using UnityEngine;

namespace GimmickEvent {
	public class GimmickModelFlower : GimmickModelBase {
        [SerializeField]
        private GameObject ObjBud = null;
        [SerializeField]
        private GameObject ObjFlower = null;
		[SerializeField]
		private Animator m_Animator = null;

		/// <summary>
		/// The animator trigger hash is computed once and shared by all instances.
		/// </summary>
		private static readonly int ANM_KEY_BLOSSOM = Animator.StringToHash("TrgBlossom");


		// =======================================
		// public function

        public void ShowFlower()
        {
            ObjBud.SetActive(false);
            ObjFlower.SetActive(true);
        }
        public void ShowBud()
        {
            ObjBud.SetActive(true);
            ObjFlower.SetActive(false);
			// Only returning to the bud fires the blossom trigger; ShowFlower changes visibility
			// alone.
			m_Animator.SetTrigger(ANM_KEY_BLOSSOM);
        }
	}
}
