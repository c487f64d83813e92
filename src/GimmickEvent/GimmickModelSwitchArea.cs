/*
 * Sets a switch area's sprite by filling the inspector format string with a color id.
 */
using UnityEngine;

namespace GimmickEvent {
	public class GimmickModelSwitchArea : GimmickModelBase
	{
		[SerializeField]
		private GameObject m_ObjSprite = null;

		[SerializeField]
		private string m_SpriteNameFormat = "";
		
		public ImageEx Sprite { get; private set; }
		
		// =======================================
		// system function
		
		private void Awake()
		{
			Sprite = m_ObjSprite.GetComponent<ImageEx>();
		}

		// =======================================
		// public function

		public void SetColorID(int _id) {
			// A format of area_{0} with id 3 gives area_3.
			Sprite.SpriteName = string.Format(m_SpriteNameFormat, _id);
		}
	}
}
