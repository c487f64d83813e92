/*
 * Opens or closes a gorgon's eyes by resizing its top and bottom eyelid images.
 */
using UnityEngine;

namespace GimmickEvent {
	public class GimmickModelGorgon : GimmickModelBase
	{
		[SerializeField]
		private GameObject m_ObjEyelidTop = null;
		[SerializeField]
		private GameObject m_ObjEyelidBottom = null;

		public ImageEx SpriteEyelidTop { get; private set; }
		public ImageEx SpriteEyelidBottom { get; private set; }

		// =======================================
		// system function

		private void Awake()
		{
			// Both eyelid objects must carry ImageEx components.
			SpriteEyelidTop = m_ObjEyelidTop.GetComponent<ImageEx>();
			SpriteEyelidBottom = m_ObjEyelidBottom.GetComponent<ImageEx>();
		}

        // =======================================
        // public function

        public void SetAnime(bool _is_open)
        {
			// Open collapses both eyelids to zero size; closed restores each eyelid image to its
			// sprite's native size.
			if(_is_open) {
				SpriteEyelidTop.Image.rectTransform.sizeDelta = Vector2.zero;
				SpriteEyelidBottom.Image.rectTransform.sizeDelta = Vector2.zero;
			}
			else {
                SpriteEyelidTop.Image.SetNativeSize();
                SpriteEyelidBottom.Image.SetNativeSize();
			}
        }
	}
}
