/*
 * Shows the daily event stage selection. Setup reuses the base setup for the stage ID and heart
 * cost. It then fills the window title, clear rate, rewards and the player's record from the event
 * info response, and sets up the ranking. A player ranking entry with more than zero moves counts
 * as a cleared stage, which hides the rewards and shows real record numbers. Play posts a DAILY
 * request with no optional items.
 */
using UnityEngine;
using Master;
using Network;
using System;

/// <summary>
/// <see cref="StageContent.MenuStageSelectEvent.cs"/>
/// 
/// WINDOW_ID=win_cnt_sl_event
/// WINDOW_ID=win_cnt_sl
/// 
/// * 0 : Score	Steps
/// * 1 : Ev Stage[000]
/// * 2 : Clear rate	000	percent
/// * 3 : normal	Rotate	000	Move	000	Warp	000
/// * 4 : You have completed this stage!
/// * 5 : [{0}]	You need to clear Stage{1}.
/// * 6 : Not scored yet
/// </summary>
public class MenuStageSelectEvent : MenuStageSelectBase
{
	#region Serialize Members

	[SerializeField]
	private Objects m_Objects = null;

	#endregion


	#region Private Properties

	protected override StageConfig.eCategory Category { get { return StageConfig.eCategory.DAILY; } }

	#endregion


	#region Private Functions

	/// <summary>
	/// プレイボタンが押された
	/// </summary>
	/// <param name="_arg"></param>
	void OnButtonClickPlay(CommonButton.ClickArg _arg)
	{
		// スタミナチェック
		if (PlayData.PlayerData.IsEnoughStamina(SpendHeartNum))
		{
			// Event stages send no item IDs, and the saved return data carries none.
			PostPlayPuzzle(StageConfig.eCategory.DAILY, null);
		}
		else
		{
			MenuUtil.ShowEmptyStamina(null, MenuManager.ePriority.IMMEDIATE);
		}
	}

	#endregion // Private Functions

	#region Public Functions

	/// <summary>
	/// <see cref="StageContent.MenuStageSelectEvent.cs"/>
	/// </summary>
	/// <param name="_stage_id"></param>
	/// <param name="_event_stage_received"></param>
	public void Setup(int _stage_id, PuzzleConfig.ClearInfo _clear_info, GetEventInfoReceived _event_stage_received)
	{
		// 普通のステージをセットアップする
		base.Setup(_stage_id);

		// イベントステージ上書き用のセットアップ
		EventStageMasters event_master = GameDataManager.PuzzleStageConfig.SearchPuzzleStageData(_stage_id, StageConfig.eCategory.DAILY) as EventStageMasters;
		// A positive move count in the player's ranking entry is taken to mean the stage is
		// cleared.
		SetupEventStageInfo(event_master, _event_stage_received.PlayNum, _event_stage_received.ClearNum, _event_stage_received.PlayerRankingInfo.Moves > 0);
		SetupRecord(_event_stage_received.PlayerRankingInfo.Moves, _event_stage_received.RotationCount, _event_stage_received.MoveCount, _event_stage_received.GimmickCount);
		APIStructures.SimpleEventRankerInfo	my_ranking_info	= _event_stage_received.PlayerRankingInfo;
		APIStructures.SimpleEventRankerInfo[] ranking_list		= _event_stage_received.RankingList;
		// The ranking is set up only when both the player's entry and the list are present.
		if (my_ranking_info != null && ranking_list != null)
		{
			RankingCaller.SetupRanking(true, ranking_list, my_ranking_info, m_Objects.m_RankingPoint);
		}
	}


	void SetupEventStageInfo(EventStageMasters _event_stage_master, int _play_num, int _clear_num, bool _is_cleared)
	{
		// A stage ID that is not an event master leaves the title, clear rate and rewards as they
		// are.
		if (_event_stage_master == null)
		{
			return;
		}

		// タイトル表示
		string win_title_text = GameDataManager.SystemText.SearchTextString("win_cnt_sl_event", 1);
		m_Objects.m_LabelWindowTitle.text = string.Format(win_title_text, _event_stage_master.Id);
		// クリア率表示
		string clear_rate_text = GameDataManager.SystemText.SearchTextString("clear_rate", 0);
		// The clear rate is truncated to a whole percent: 3 clears in 8 plays gives 37.5, shown as
		// 37. Zero plays shows 0 instead of dividing by zero.
		int clear_rate = (_play_num > 0) ? (int)(100f * _clear_num / _play_num) : 0;
		m_Objects.m_LabelClearRate.text = string.Format(clear_rate_text, clear_rate);

		// クリアしているかどうか
		if (!_is_cleared)
		{
			MenuManager menu_manager = AbstractManager<MenuManager>.GetInstance();
			if (menu_manager != null)
			{
				string number_format = GameUtility.GetNumberTextFormat();
				// ステージに設定されたReward設定取得
				RewardData[] reward = GameDataManager.StageRewardConfig.SearchReward(_event_stage_master.RewardMastersId);
				// Each reward entry fills the reward object at the same index, so there must be at
				// least as many reward objects as rewards. Unused reward objects are left as they
				// are.
				for (int ii = Utility.GetArrayLength(reward), jj = 0; jj < ii; jj++)
				{
					MenuManager.SetReward(reward[jj], m_Objects.m_RewardObject[jj]);
				}
			}
		}
		else
		{	// クリア済みの場合は非表示
			// Once the stage is cleared, every reward object is hidden.
			for (int ii = Utility.GetArrayLength(m_Objects.m_RewardObject), jj = 0; jj < ii; jj++)
			{
				m_Objects.m_RewardObject[jj].ObjRoot.SetActive(false);
			}
		}
	}

	void SetupRecord(int _moves, int _rotation_count, int _move_count, int _gimmick_count)
	{
		string steps_text = string.Empty;
		string rotates_text = string.Empty;
		string moves_text = string.Empty;
		string gamic_text = string.Empty;
		// With no recorded moves, all four labels get the same placeholder text instead of zeros.
		if (_moves > 0)
		{
			steps_text = _moves.ToString();
			rotates_text = _rotation_count.ToString();
			moves_text = _move_count.ToString();
			gamic_text = _gimmick_count.ToString();
		}
		else
		{
			// スコアに値が押されていない領域を表す値をセット
			string invalid_text = GameUtility.GetInvalidValueText();
			steps_text = invalid_text;
			rotates_text = invalid_text;
			moves_text = invalid_text;
			gamic_text = invalid_text;
		}

		// パネルの効率(手数)
		// ステージのプレイ状況
		// 置いたタイルの数
		// トラップに引っかかった流数

		m_Objects.m_LabelStepCount.text = steps_text;
		// Record objects 0, 1 and 2 hold the rotation, move and gimmick counts, so the array needs
		// three entries.
		m_Objects.m_RecordObject[0].m_Text.text = rotates_text;
		m_Objects.m_RecordObject[1].m_Text.text = moves_text;
		m_Objects.m_RecordObject[2].m_Text.text = gamic_text;
	}

	#endregion // Public Functions

	/// <summary>
	/// スコア・ステップ表示オブジェクト
	/// </summary>
	[Serializable]
	private class RecordObject
	{
		public UISprite		m_Icon		= null;
		public UILabel		m_Text		= null;
	}

	#region ClassDefine

	/// <summary>
	/// Scene references for the event window, grouped so they can be assigned in the inspector.
	/// </summary>
	[Serializable]
	private class Objects
	{
		public GameObject	m_RankingPoint	= null;
		public UILabel		m_LabelWindowTitle	= null;
		public UILabel		m_LabelStepCount	= null;
		public GameObject	m_RecordObjectRoot	= null;

		public RecordObject[]	m_RecordObject = null;
		public RewardObject[]	m_RewardObject = null;
		public UILabel		m_LabelClearRate	= null;
	}
	#endregion
}
