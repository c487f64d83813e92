/*
 * Sets a flame gimmick's object sprite from an object id and shows its range as a number sprite.
 */
using UnityEngine;

namespace GimmickEvent {
	public class GimmickModelFlame : GimmickModelBase
	{
		[SerializeField]
		private GameObject m_ObjSprite = null;
		[SerializeField]
		private GameObject m_ObjLabel = null;
		
		public ImageEx Sprite { get; private set; }
		public ImageEx Label { get; private set; }

		// =======================================
		// system function

		private void Awake()
		{
			// Both serialized objects must carry ImageEx components before the setters are used.
			Sprite = m_ObjSprite.GetComponent<ImageEx>();
			Label = m_ObjLabel.GetComponent<ImageEx>();
		}

        // =======================================
        // public function

        public void SetSprite(int _obj_id)
        {
			Sprite.SpriteName = PuzzleConfig.CreateSpriteName(_obj_id);
        }
        public void SetRange(int _range)
        {
			// Ranges below 1 are shown as 1, so 0 or -2 display as 1.
			int range = Mathf.Max(_range, 1);
            Label.SpriteName = PuzzleConfig.CreateNumberSprite(range);
        }
	}
}
