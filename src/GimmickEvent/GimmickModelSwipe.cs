/*
 * Exposes the swipe gimmick's inspector-assigned sprite as a read-only property.
 */
using UnityEngine;

namespace GimmickEvent {
    public class GimmickModelSwipe : GimmickModelBase
    {
        [SerializeField]
        private UISprite m_SpriteSwipe = null;

		public UISprite SpriteSwipe {
			get {
				return m_SpriteSwipe;
			}
		}
	}
}
