/*
 * Fills a small map panel shown before a stage is chosen. Setup shows the world name, stage number
 * and earned stars for a normal stage, while SetupEvent shows a formatted event title and the best
 * move count instead. The select button and the close button set m_is_selected, and PreClose
 * passes it to OnSeleted as the close begins.
 */
using UnityEngine;
using System;
using Master;

/// <summary>
/// <see cref="StageContent.MenuStageSelectMap"/>
/// 
/// MENU_ID=win_stg_map
/// 
/// ステージ選択前に出すミニマップ(ステージ名・獲得星・イベントの最高手数)
/// </summary>
public class MenuStageSelectMap : MenuBase
{
	#region Serialize Members

	[SerializeField]
	private Objects m_Objects = null;

	#endregion

	#region Member Variables

	/// <summary>
	/// Stays false for any close other than the select button.
	/// </summary>
	private bool m_is_selected = false;		//!< 選択ボタンで閉じたか

	#endregion

	#region Public Properties

	public Action<bool> OnSeleted	{	get;	set;	}		//!< 閉じ始めの通知(true:選択した)。次のメニューは閉じ終わる前に予約され、呼んだメニューより先に開く

	#endregion

	#region Private Functions

	/// <summary>
	/// 選択ボタンが押された
	/// </summary>
	/// <param name="_arg"></param>
	private void OnButtonClickSelect(CommonButton.ClickArg _arg)
	{
		// Set before Close so that PreClose reports true.
		m_is_selected = true;
		Close(1);
	}

	/// <summary>
	/// 閉じるボタンが押された
	/// </summary>
	/// <param name="_arg"></param>
	protected override void OnButtonClickClose(CommonButton.ClickArg _arg)
	{
		// Reset so that this close reports false.
		m_is_selected = false;
		base.OnButtonClickClose(_arg);
	}

	/// <summary>
	/// 閉じ始め
	/// </summary>
	protected override void PreClose()
	{
		base.PreClose();

		if (OnSeleted != null)
		{
			OnSeleted(m_is_selected);
		}
	}

	/// <summary>
	/// 獲得星の表示
	/// </summary>
	private void SetStar(bool _is_show, byte _clear_bit)
	{
		m_Objects.ObjStarRoot.SetActive(_is_show);
		for (int ii = 0; ii < Utility.GetArrayLength(m_Objects.SpriteStar); ii++)
		{
			// Star ii shows when bit ii is set: a clear_bit of 5 (binary 101) shows stars 0 and 2
			// and hides star 1.
			byte bit = (byte)(1 << ii);
			m_Objects.SpriteStar[ii].gameObject.SetActive((_clear_bit & bit) == bit);
		}
	}

	#endregion

	#region Public Functions

	/// <summary>
	/// 通常ステージのセットアップ
	/// </summary>
	/// <param name="_stage_masters_id">ステージマスタID</param>
	/// <param name="_clear_bit">達成済みミッションのビット</param>
	public void Setup(int _stage_masters_id, byte _clear_bit)
	{
		StageConfig stage_config = GameDataManager.StageConfig;
		WorldMasters world_master = stage_config.SeachStageDataFromNormalStageMastersID(_stage_masters_id);
		// With no world match, world 0's name is shown and the raw master ID stands in as the
		// stage number.
		int world_no = (world_master != null) ? world_master.WorldNo : 0;
		int stage_no = (world_master != null) ? stage_config.SearchNumber(world_master.Id) : _stage_masters_id;

		m_Objects.LabelTitle.text = stage_config.GetWorldName(world_no);
		m_Objects.LabelStageNo.text = stage_no.ToString();
		SetStar(true, _clear_bit);
		m_Objects.ObjBestMovesRoot.SetActive(false);
	}

	/// <summary>
	/// イベントステージのセットアップ
	/// </summary>
	/// <param name="_stage_masters_id">イベントステージマスタID</param>
	/// <param name="_best_moves">最高記録の手数(0以下なら未記録)</param>
	public void SetupEvent(int _stage_masters_id, int _best_moves)
	{
		string title_text = GameDataManager.SystemText.SearchTextString("win_cnt_sl_event", 1);
		// The event stage master ID is passed as the format argument of the looked-up text.
		m_Objects.LabelTitle.text = string.Format(title_text, _stage_masters_id);
		m_Objects.LabelStageNo.text = string.Empty;
		SetStar(false, 0);
		m_Objects.ObjBestMovesRoot.SetActive(true);
		// 0 or less means no record and is shown with the invalid-value text.
		m_Objects.LabelBestMoves.text = (_best_moves > 0) ? _best_moves.ToString() : GameUtility.GetInvalidValueText();
	}

	#endregion

	#region ClassDefine

	[Serializable]
	private class Objects
	{
		public UILabel		LabelTitle		= null;		//!< ワールド名 / イベント名
		public UILabel		LabelStageNo	= null;		//!< ステージ表記番号
		public GameObject	ObjStarRoot		= null;
		public UISprite[]	SpriteStar		= null;		//!< 獲得星(ミッション順)
		public GameObject	ObjBestMovesRoot	= null;
		public UILabel		LabelBestMoves	= null;		//!< 最高記録の手数
	}

	#endregion
}
