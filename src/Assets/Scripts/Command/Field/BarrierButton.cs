/*
 * Builds the barrier button on the field map. Setup passes the shared fields to the base class,
 * shows the door sprite only for BARRIER_UNOPEN and sets whether the button can be touched. Unlock
 * later hides the door and disables touch.
 */
using UnityEngine;

public class BarrierButton : FieldButtonBase{
	
	[SerializeField] private CommonButton	m_Button;
	[SerializeField] private UISprite		m_SpriteDoor;

	// @param _is_touhable タッチ可能かどうか.
	public void Setup(int _id, FieldButtonBase.eType _type, bool _is_touhable, APIStructures.FriendInfo[] _progress_array) {
		base.Setup(_id, eCategory.BARRIER, _type, _progress_array);

		this.SetupButton(_type);

		m_Button.IsTouchable = _is_touhable;
	}

	// ボタンの見た目を新しいタイプにする
	private void SetupButton(FieldButtonBase.eType _type) {
		var is_unopen = _type == eType.BARRIER_UNOPEN;

		m_SpriteDoor.gameObject.SetActive(is_unopen); // 扉がないと開いている.
	}

	// ロック解除.解除したら二度とロックしない.
	public void Unlock() {
		this.SetupButton(FieldButtonBase.eType.BARRIER_OPEN);

		m_Button.IsTouchable = false;	// ボタンはタッチ禁止.
	}
}
