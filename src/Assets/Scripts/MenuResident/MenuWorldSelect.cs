/*
 * World list that stays in the field, opens and closes over a menu layer, and warps the field to a
 * chosen world. Setup stores the world count and friend list and starts closed. Open rebuilds each
 * row from stage progress, shows the list, pushes a layer and fires the open listeners; Close
 * hides the list, pops the layer and fires the close listeners. Only rows up to the world count
 * are shown, and only opened worlds can be pressed or warped to.
 */
using System;
using UnityEngine;

/// <summary>
/// ワールド選択メニュー(フィールド常駐 "wld_sel")
/// 開いたワールド一覧から選ぶと、フィールドをそのワールドへワープさせる
/// </summary>
public class MenuWorldSelect : MonoBehaviour
{
	#region ClassDefine
	[Serializable]
	public class WorldObject
	{
		public GameObject	ObjRoot;
		public CommonButton	Button;
		public UILabel		LabelWorldNo;
		public UILabel		LabelWorldName;
		public GameObject	ObjLock;		//!< 未開放
		public AvatarIcon	FriendIcon;		//!< このワールドにいるフレンド
	}

	[Serializable]
	public class Objects
	{
		public GameObject		ObjList;	//!< 開いている時に出す一覧
		public WorldObject[]	Worlds;		//!< ワールド1から順に
	}
	#endregion

	#region Serialize
	[SerializeField]
	private Objects m_Objects = null;
	#endregion

	#region Private
	private int m_world_num = 0;
	private APIStructures.FriendInfo[] m_friend_array = null;
	private bool m_is_open = false;
	/// <summary>
	/// Multicast delegates built up by AddEventOpen and AddEventClose; adding the same handler
	/// twice makes it fire twice.
	/// </summary>
	private Action m_on_open = null;
	private Action m_on_close = null;
	#endregion

	#region Public
	public bool IsOpen { get { return m_is_open; } }

	//------------------------------------------------------------
	// 初期化
	//------------------------------------------------------------
	public void Setup(int _world_num, APIStructures.FriendInfo[] _friend_array)
	{
		m_world_num = _world_num;
		m_friend_array = _friend_array;
		m_is_open = false;
		// Hides the list directly, without PopLayer or close listeners, even if it was open.
		m_Objects.ObjList.SetActive(false);
	}

	public void AddEventOpen(Action _on_open)
	{
		m_on_open += _on_open;
	}

	public void AddEventClose(Action _on_close)
	{
		m_on_close += _on_close;
	}

	//------------------------------------------------------------
	// 一覧を開く
	//------------------------------------------------------------
	public void Open()
	{
		// The guards keep the layer push and pop paired; repeated Open or Close calls do nothing.
		if (m_is_open) { return; }
		m_is_open = true;

		UpdateWorldList();
		m_Objects.ObjList.SetActive(true);

		MenuManager menu_mngr = AbstractManager<MenuManager>.GetInstance();
		menu_mngr.PushLayer(false);
		menu_mngr.SetLayerMenu(gameObject);

		if (m_on_open != null) { m_on_open(); }
	}

	//------------------------------------------------------------
	// 一覧を閉じる
	//------------------------------------------------------------
	public void Close()
	{
		if (!m_is_open) { return; }
		m_is_open = false;

		m_Objects.ObjList.SetActive(false);

		MenuManager menu_mngr = AbstractManager<MenuManager>.GetInstance();
		menu_mngr.PopLayer();
		menu_mngr.SetLayerMenu(gameObject);

		if (m_on_close != null) { m_on_close(); }
	}

	//------------------------------------------------------------
	// ワールドが開放済みか(雲がかかっていないか)
	//------------------------------------------------------------
	public static bool IsOpenedWorld(int _world_no)
	{
		int cur_world_no = GameDataManager.StageConfig.SearchWorldNo(PlayData.StageStatus.ClampedCurPhase);
		// A world is open when its number is not past the world of the current clamped phase and
		// is not OpenWorldNo. For example, current world 3 with OpenWorldNo 3 allows worlds 1 and
		// 2.
		return _world_no <= cur_world_no && _world_no != PlayData.StageStatus.OpenWorldNo;
	}
	#endregion

	#region Button
	private void OnClickButtonOpen(CommonButton.ClickArg _arg)
	{
		if (m_is_open) { Close(); } else { Open(); }
	}

	private void OnClickButtonClose(CommonButton.ClickArg _arg)
	{
		Close();
	}

	private void OnClickButtonWorld(CommonButton.ClickArg _arg)
	{
		// The row index plus 1 gives the world number; a button not in the list gives -1 and is
		// ignored.
		int idx = Array.FindIndex(m_Objects.Worlds, (x) => x.Button == _arg.Button);
		int world_no = idx + 1;
		if (idx < 0 || world_no > m_world_num || !IsOpenedWorld(world_no))
		{
			return;
		}

		// Closes first, so the layer is popped before WarpWorld is called.
		Close();
		FieldManager.GetInstance().WarpWorld(world_no, null);
	}
	#endregion

	#region Private
	private void UpdateWorldList()
	{
		StageConfig stage_config = GameDataManager.StageConfig;
		for (int i = 0; i < Utility.GetArrayLength(m_Objects.Worlds); i++)
		{
			WorldObject obj = m_Objects.Worlds[i];
			int world_no = i + 1;
			bool is_exist = world_no <= m_world_num;
			obj.ObjRoot.SetActive(is_exist);
			if (!is_exist) { continue; }

			bool is_opened = IsOpenedWorld(world_no);
			obj.LabelWorldNo.text = world_no.ToString();
			// Locked worlds show the invalid text instead of a name and cannot be touched.
			obj.LabelWorldName.text = is_opened ? stage_config.GetWorldName(world_no) : GameUtility.GetInvalidValueText();
			obj.ObjLock.SetActive(!is_opened);
			obj.Button.IsTouchable = is_opened;

			// そのワールドにいるフレンド(先頭の一人)
			int friend_idx = (m_friend_array == null) ? -1 :
				Array.FindIndex(m_friend_array, (x) => stage_config.SearchWorldNo(x.WorldMastersID) == world_no);
			// A world with no friend there hides the icon; a row with no icon reference skips this
			// step.
			if (obj.FriendIcon != null)
			{
				obj.FriendIcon.gameObject.SetActive(friend_idx >= 0);
				if (friend_idx >= 0)
				{
					obj.FriendIcon.Setup(PlayData.SNSStatus.AccountType, m_friend_array[friend_idx].AccountID, SNS.eIconSize.SMALL);
				}
			}
		}
	}
	#endregion
}
