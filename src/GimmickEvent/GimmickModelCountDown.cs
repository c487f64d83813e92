/*
 * Shows a countdown number as a sprite and hides it once the count reaches zero or below.
 */
using UnityEngine;

namespace GimmickEvent {
    public class GimmickModelCountDown : GimmickModelBase
    {
        [SerializeField]
        private GameObject m_ObjSpriteNumber = null;


        public ImageEx SpriteNumber { get; private set; }


        // =======================================
        // system function

        private void Awake()
        {
            SpriteNumber = m_ObjSpriteNumber.GetComponent<ImageEx>();
        }


        // =======================================
        // public function
        public void SetNumber(int _num)
        {
            // Zero and negative values hide the number object instead of choosing a sprite.
            if(_num <= 0) {
                m_ObjSpriteNumber.SetActive(false);
            }
            else {
                m_ObjSpriteNumber.SetActive(true);
	
                int num = Mathf.Max(_num, 0);
                // The number is zero-padded to at least two digits, so 7 selects the sprite ending
                // in _07.
                SpriteNumber.SpriteName = string.Format("pzl_obj_0090_{0:D2}", num);
            }
        }
    }
}
