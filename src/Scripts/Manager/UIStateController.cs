/*
 * Keeps, for six UI types, whether each one is enabled, as a stack of state arrays whose top is
 * the live one. SetUIState edits the top in place, and PushState copies it so that a later
 * PopState restores the earlier values. SetUIState and PopState mark a change flag, which Update
 * shifts into a previous-frame flag so IsChangedUIState stays true across two frames. A short
 * click cooldown and a separate ignore-all-UI flag are kept alongside.
 */
using System.Collections.Generic;
using UnityEngine;

//================================================================================
// UIステート管理(UIタイプ毎の有効/無効をスタックで管理する)
//================================================================================
public class UIStateController : AbstractManager<UIStateController>
{
	//============================================================
	// 定義
	//============================================================
	// UIタイプ(ビットの組み合わせで複数指定)
	[System.Flags]
	public enum UIType
	{
		TitleUI				= 1 << 0,
		FieldAll			= 1 << 1,
		PuzzleMenu			= 1 << 2,
		PuzzleButton		= 1 << 3,
		PuzzleMenuButton	= 1 << 4,
		PuzzleItem			= 1 << 5,
		PuzzleAll			= PuzzleMenu | PuzzleButton | PuzzleMenuButton | PuzzleItem,
		All					= TitleUI | FieldAll | PuzzleAll,
	}

	// UIステート
	public enum UIState
	{
		Enable,
		Disable,
	}

	// UIタイプの数
	private const int UI_TYPE_NUM = 6;

	// クリック間隔(秒)
	private const float CLICK_INTERVAL_SEC = 0.2f;

	//============================================================
	// メンバー変数宣言
	//============================================================
	private List<UIState[]>	m_state_stack		= new List<UIState[]>();
	private bool			m_is_changed		= false;	// 今フレームの変化
	private bool			m_is_changed_prev	= false;	// 前フレームの変化
	private float			m_click_wait_sec	= 0.0f;
	private bool			m_is_force_ignore_all_ui = false;

	// UIを全て無視しているか
	public bool IsForceIgnoreAllUI { get { return m_is_force_ignore_all_ui; } }

	//============================================================
	// 初期化処理
	//============================================================
	public UIStateController() : base()
	{
		// The stack starts with one all-enabled state that PopState never removes, so CurrentState
		// always has a top.
		m_state_stack.Add(CreateState(UIState.Enable));
	}

	//============================================================
	// ステート操作
	//============================================================
	// 現在のステートを積む
	public static void PushState()
	{
		UIStateController inst = GetInstance();
		if(inst == null) return;

		UIState[] cur = inst.CurrentState;
		// A copy is pushed, so edits to the new top leave the saved state intact. PushState alone
		// doesn't set the change flag.
		inst.m_state_stack.Add((UIState[])cur.Clone());
	}

	// 積んだステートを戻す
	public static void PopState()
	{
		UIStateController inst = GetInstance();
		if(inst == null) return;

		int cnt = inst.m_state_stack.Count;
		// The bottom state is never popped.
		if(cnt <= 1) return;

		inst.m_state_stack.RemoveAt(cnt - 1);
		inst.m_is_changed = true;
	}

	// 積んでから全て無効
	public static void PushAndDisable()
	{
		PushState();
		SetUIState(UIType.All, UIState.Disable);
	}

	// 積んでから全て有効
	public static void PushAndEnable()
	{
		PushState();
		SetUIState(UIType.All, UIState.Enable);
	}

	// 指定タイプのステートを設定
	public static void SetUIState(UIType _type, UIState _state)
	{
		UIStateController inst = GetInstance();
		if(inst == null) return;

		UIState[] cur = inst.CurrentState;
		for(int i = 0; i < UI_TYPE_NUM; ++i)
		{
			// Each set bit of _type picks one slot, for bits 0 to 5 only. PuzzleAll sets slots 2
			// to 5 and leaves TitleUI and FieldAll alone.
			if(((int)_type & (1 << i)) != 0)
			{
				cur[i] = _state;
			}
		}
		inst.m_is_changed = true;
	}

	// ステートが変化したか(変化したフレームと次のフレーム)
	public static bool IsChangedUIState()
	{
		UIStateController inst = GetInstance();
		return (inst != null) && (inst.m_is_changed || inst.m_is_changed_prev);
	}

	// 指定タイプのいずれかが指定ステートか
	public static bool IsContainsUIState(UIType _type, UIState _state)
	{
		UIStateController inst = GetInstance();
		if(inst == null) return false;

		UIState[] cur = inst.CurrentState;
		for(int i = 0; i < UI_TYPE_NUM; ++i)
		{
			// True if any selected type matches, not all of them: with only PuzzleItem disabled,
			// asking PuzzleAll for Disable gives true.
			if((((int)_type & (1 << i)) != 0) && (cur[i] == _state))
			{
				return true;
			}
		}
		return false;
	}

	//============================================================
	// クリック間隔
	//============================================================
	// 前回のクリックから間隔が空いたか
	public bool IsPastClickInterval()
	{
		return m_click_wait_sec <= 0.0f;
	}

	// クリック間隔の計測を再開
	public void ReSetClickInterval()
	{
		m_click_wait_sec = CLICK_INTERVAL_SEC;
	}

	//============================================================
	// 全UI無視
	//============================================================
	public void SetEnableIgnoreAllUI()
	{
		m_is_force_ignore_all_ui = true;
	}

	public void SetDisableIgnoreAllUI()
	{
		m_is_force_ignore_all_ui = false;
	}

	//============================================================
	// Update( モノビヘイビア )
	//============================================================
	private void Update()
	{
		// A change made this frame stays visible through the next Update, so readers on the
		// following frame still see it.
		m_is_changed_prev = m_is_changed;
		m_is_changed = false;

		// The wait counts down with unscaled delta and may end slightly below zero;
		// IsPastClickInterval treats that as elapsed.
		if(m_click_wait_sec > 0.0f)
		{
			m_click_wait_sec -= TimeManager.DeltaRealTime;
		}
	}

	//============================================================
	// 内部処理
	//============================================================
	private UIState[] CurrentState
	{
		get { return m_state_stack[m_state_stack.Count - 1]; }
	}

	private static UIState[] CreateState(UIState _state)
	{
		UIState[] state = new UIState[UI_TYPE_NUM];
		for(int i = 0; i < UI_TYPE_NUM; ++i)
		{
			state[i] = _state;
		}
		return state;
	}
}
