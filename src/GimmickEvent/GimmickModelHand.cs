/*
 * Shows or hides a hand gimmick's grab effect and caches its hand sprite on wake.
 */
using UnityEngine;

namespace GimmickEvent {
    public class GimmickModelHand : GimmickModelBase
    {
        [SerializeField]
        private GameObject m_ObjHandSprite = null;
        [SerializeField]
        private GameObject m_ObjGrabEffect = null;

        public ImageEx SpriteHand { get; private set; }


        // =======================================
        // system function

        private void Awake()
        {
            SpriteHand = m_ObjHandSprite.GetComponent<ImageEx>();
        }


        // =======================================
        // public function

        public void Grab(bool _is_grab)
        {
            // The effect object's active state follows the flag directly: true shows it, and false
            // hides it.
            m_ObjGrabEffect.SetActive(_is_grab);
        }
    }
}
