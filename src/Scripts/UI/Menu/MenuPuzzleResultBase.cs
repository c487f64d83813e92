/*
 * Shared base for puzzle result windows. It keeps the SetupInfo supplied by a subclass, labels the
 * buttons for the result mode, and turns the two button clicks into an eSelect passed to the
 * OnSelect callback. The callback's bool decides whether the window closes, and with no callback
 * the window always closes. ConvertPlayModeToResultMode maps how the puzzle was played onto the
 * eMode used here.
 */
using UnityEngine;
using System;

// パズル結果メニューのベース.
public class MenuPuzzleResultBase : MenuContentBase
{
	// パズルの結果.
	public enum eMode
	{
		CLEAR = 0,				// クリア.	
		FAILED,					// 失敗.
		HELP,					// ヘルプ（GET→全ての獲得で失敗時）.
		AUTO_CLEAR,				// AC.
		REPLAY,					// リプレイ成功.
	}

	// パズル選択.
	public enum eSelect
	{
		NONE = 0,	// なし.
		/// <summary>
		/// The mixed-case aliases share values with the uppercase members, so either spelling
		/// compares equal.
		/// </summary>
		None = NONE,
		BACK,		// 戻る.
		PLAY,		// もう一度.
		NEXT,		// 次のパズルへ.
		REPLAY,		// リプレイ.
		CONTINUE,	// ワールド選択へ.
	}

	public enum eMissionState
	{
		UNACHIEVED,		// 未達成.
		Not = UNACHIEVED,
		JUST_ACHIEVED,	// 達成した瞬間.
		ACHIEVED,		// 達成.
		Achived = ACHIEVED,
	}

	[Serializable]
	public class LabelBtnObjects
	{
		public UILabel LabelBtnNext = null;
		public UILabel LabelBtnPlay = null;
		public UILabel LabelBtnContinue = null;
	}

	// 結果ウィンドウ初期化の際に必要な情報.
	public class SetupInfo
	{
		private PuzzleConfig.Mission[] m_missions;
		public PuzzleConfig.Mission[] Missions	{	get{ return m_missions; }	}
		private eMissionState[] m_mission_states;
		public eMissionState[] States	{	get{ return m_mission_states; }	}

		public eMode Mode{ get; set; }					// リザルトウィンドウのモード（クリア or 失敗）.

		public int World;	// ワールド.
		public int Stage;	// ステージ.

		public SetupInfo()
		{
			// Both arrays are sized to MISSION_NUM up front. Slots never set stay null with the
			// UNACHIEVED state.
			m_missions = new PuzzleConfig.Mission[PuzzleConfig.MISSION_NUM];
			m_mission_states = new eMissionState[PuzzleConfig.MISSION_NUM];
		}

		// パズルミッションのデータ.
		public void SetMissionData(int _idx, PuzzleConfig.Mission _mission, eMissionState _state)
		{
			// Out-of-range indices are ignored silently.
			if(_idx < 0 || _idx >= PuzzleConfig.MISSION_NUM)
			{
				return;
			}

			m_missions[_idx] = _mission;
			m_mission_states[_idx] = _state;
		} 
	}

	// Unity側でアタッチしているもの.
	[SerializeField]
	protected LabelBtnObjects m_label = null;

	protected SetupInfo m_info = null;	// 結果ウィンドウ初期化の際に必要な情報.

	// 選択したときに実行する処理の登録.
	public Func<eSelect, bool> OnSelect;

	// ボタン左（メインボタン）.
	protected void OnClickButton01(CommonButton.ClickArg _arg)
	{
		// 選択したときに実行する処理を呼び出す.
		// trueが帰ってきた場合はメニューを閉じる.  
		bool result = true;
		if(OnSelect != null)
		{
			eSelect type = eSelect.NONE;
			// Left button: CLEAR and FAILED ask to play again, while HELP, AUTO_CLEAR and REPLAY
			// ask for REPLAY. m_info must already be set by the subclass when a click arrives.
			switch(m_info.Mode)
			{
				case eMode.CLEAR:
				case eMode.FAILED: 	
						type = eSelect.PLAY; 	
					break;
				default: 				
						type = eSelect.REPLAY; 	
					break;
			}
			result = OnSelect.Invoke(type);
		}

		// 結果ウィンドウを閉じる.
		if(!result){ return; }
		Menu.Close(1);
	}

	// ボタン右（サブボタン）.
	protected void OnClickButton02(CommonButton.ClickArg _arg)
	{
		// 選択したときに実行する処理を呼び出す.
		// trueが帰ってきた場合はメニューを閉じる.  
		bool result = true;
		if(OnSelect != null)
		{
			eSelect type = eSelect.NONE;
			// Right button: CLEAR and AUTO_CLEAR go to the next puzzle, FAILED continues to world
			// select, and HELP and REPLAY play again.
			switch(m_info.Mode)
			{
				case eMode.CLEAR:
				case eMode.AUTO_CLEAR:
						type = eSelect.NEXT; 	
					break;
				case eMode.FAILED: 		
						type = eSelect.CONTINUE; 	
					break;
				default: 				
						type = eSelect.PLAY; 	
					break;
			}
			result = OnSelect.Invoke(type);
		}

		// 結果ウィンドウを閉じる.
		if(!result){ return; }
		Menu.Close(1);
	}

	// モードによってボタンのテキストを変える.
	protected void SetMode(eMode _mode)
	{
		// CLEAR and AUTO_CLEAR label the next button, and every other mode labels the play button.
		// FAILED additionally labels the continue button.
		if(_mode == eMode.CLEAR || (_mode == eMode.AUTO_CLEAR && m_label.LabelBtnNext != null) )
		{
			m_label.LabelBtnNext.text = GameDataManager.SystemText.SearchTextString("pzl_rst_next_btn");
		}
		else
		{
			if(m_label.LabelBtnPlay != null)
			{
				m_label.LabelBtnPlay.text = GameDataManager.SystemText.SearchTextString("pzl_rst_play_btn");
			}
		}

		if(_mode == eMode.FAILED && m_label.LabelBtnContinue != null )
		{
			m_label.LabelBtnContinue.text = GameDataManager.SystemText.SearchTextString("pzl_rst_cnt_btn");
		}


	}

	public static eMode ConvertPlayModeToResultMode(PuzzleConfig.eMode _mode, bool _is_clear = true)
	{
		// Play modes not listed fall back to CLEAR, and _is_clear matters only for normal play.
		// Example: NONE with _is_clear false gives FAILED.
		eMode result_mode = eMode.CLEAR;
		switch(_mode)
		{
			// 通常プレイ.
			case PuzzleConfig.eMode.NONE:
							result_mode = _is_clear ? eMode.CLEAR : eMode.FAILED;
				break;
			// ヘルプ表示.
			case PuzzleConfig.eMode.HELP:
							result_mode = eMode.HELP;
				break;
			// オート操作.
			case PuzzleConfig.eMode.AUTO_CLEAR:
							result_mode = eMode.AUTO_CLEAR;
				break;
			// リプレイ再生.
			case PuzzleConfig.eMode.REPLAY:
							result_mode = eMode.REPLAY;
				break;
		}
		return result_mode;
	}
}
