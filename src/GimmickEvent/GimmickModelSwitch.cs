/*
 * Sets a switch's background sprite from a color id and toggles its button image.
 */
using UnityEngine;

namespace GimmickEvent {
	public class GimmickModelSwitch : GimmickModelBase
	{
		[SerializeField]
		private GameObject m_ObjSpriteBG = null;
		[SerializeField]
		private GameObject m_ObjSpriteButton = null;

		[SerializeField]
		private string m_SpriteNameFormat = "";

		public ImageEx SpriteBG { get; private set; }
		public ImageEx SpriteButton { get; private set; }

		// =======================================
		// system function

		private void Awake()
		{
			SpriteBG = m_ObjSpriteBG.GetComponent<ImageEx>();
			SpriteButton = m_ObjSpriteButton.GetComponent<ImageEx>();
		}

		public void SetColorID(int _id) {
			// The sprite name is m_SpriteNameFormat filled with the id; for example, a format of
			// sw_{0} with id 2 gives sw_2.
			SpriteBG.SpriteName = string.Format(m_SpriteNameFormat, _id);
		}
		
		public bool SwitchButton() {
			// The toggle reads activeInHierarchy, so a button under an inactive parent reads as
			// off and is set active; the new state is returned.
			bool active = !m_ObjSpriteButton.activeInHierarchy;
			m_ObjSpriteButton.SetActive(active);
			return active;
		}
	}
}
