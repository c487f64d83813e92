/*
 * Continue prompt shown during a puzzle. Start fills the question with the number of turns to go
 * back and the coin cost, both read from parameter data. The main button only forwards true to
 * OnMenuSelected. The video button asks for confirmation and shows a rewarded ad. On success it
 * shows a dialog whose close calls PuzzleManager.Retry directly.
 */
using System;

using UnityEngine;


public class MenuPuzzleRetry : MenuContentBase
{
	public enum eContinueType
	{
		NONE = 0,
		SAPPHIRE = 1,		// コンティニューボタンを押した時.
		VIDEO = 2,			// 動画コンティニューを押した時.
	}

	[Serializable]
	public class Objects
	{
		public UILabel LabelQuestion = null;	// 質問.
		public UILabel LabelButton = null;		// ボタンのテキスト.
		public UILabel LabelNeedCoin = null;	// コンティニューに必要なコイン数.


	}

	[SerializeField]
	private Objects m_Objects = null;	// Uniy側でアタッチしているもの.

	public Action<eContinueType> OnClick; // クリック後の処理.

	private void Start()
	{
		int back_num = GameDataManager.ParamData.SearchParameterInt("recov_turn_limit", eParam.VALUE, 5);	// 数値.
		int back_num_video = GameDataManager.ParamData.SearchParameterInt("recov_turn_limit_video", eParam.VALUE, 10);	// 数値.
		int ContinuePrice = GameDataManager.ParamData.SearchParameterInt("continue_coin", eParam.VALUE, 0);	// コンティニューに必要なコイン数.

		SetQuestionText( back_num );
		SetNeedCoinText( ContinuePrice );
	}

	// ハートを使いますボタンをクリック.
	private void OnClickButton(CommonButton.ClickArg _arg)
	{
		if(OnMenuSelected != null)
		{
			OnMenuSelected(true);
		}
	}

	// コンティニューを見るボタンを押した時.
	private void OnClickButtonVideo(CommonButton.ClickArg _arg)
	{
		AdManager ad_mngr = AbstractManager<AdManager>.GetInstance();
		// When ads are unavailable, only a notice is shown and no confirmation is asked.
		if(ad_mngr.IsAvailable)
		{
			// いいえで閉じた時は広告を出さない
			MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting { text_id = "retry_ad", priority = MenuManager.ePriority.IMMEDIATE, win_type = CommonWindow.eWinType.YesClose, on_sel_closed = (bool _sel)=>
			{
				// Declining the confirmation ends here without showing an ad.
				if(!_sel) { return; }
				// The result callback is assigned just before the ad is shown, so its outcome
				// comes back to this window.
				ad_mngr.OnV4VCResult = OnV4VCResult;
				bool show = ad_mngr.ShowV4VC(false);
				if(!show)
				{
					MenuUtil.ShowTextDialog("ad_not_available_video",MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes);
				}
			}});
		}
		else
		{
			MenuUtil.ShowTextDialog("ad_not_available_video", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes);
		}

	}

	private void OnV4VCResult(bool _is_success, string _name, int _amount)
	{
		if(_is_success)
		{
			var setting = new MenuUtil.CommonWindowSetting();
			setting.text_id = "retry_ad_success";
			setting.priority = MenuManager.ePriority.IMMEDIATE;
			setting.win_type = CommonWindow.eWinType.Yes;
			setting.on_setup = (x) => { var win = x.menu as CommonWindow; win.PopNumYes = 2; };
            // The retry starts only after the player closes the success dialog, not when the video
            // ends.
            setting.on_closed = () => { PuzzleManager.GetInstance().Retry(PuzzleConfig.DEFAULT_SUBMISSION_ITEM_SELECT, true); };
			MenuUtil.ShowMenu(setting);
		}
		else
		{
			MenuUtil.ShowTextDialog("ad_play_video_failed", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes);
		}
	}

	// 一つ戻る回数.
	private void SetQuestionText( int _backTurn )
	{
		string txt = GameDataManager.SystemText.SearchTextString("win_cnt_retry", 1);
		// The text entry at index 1 is a format string filled with the turn count, for example 5.
		m_Objects.LabelQuestion.text = string.Format(txt, _backTurn );
	}

	// 必要コイン数.
	private void SetNeedCoinText( int _needCoin )
	{
		string txt = GameDataManager.SystemText.SearchTextString("win_cnt_retry", 3);
		// Index 3 of the same entry is formatted with the coin count.
		m_Objects.LabelNeedCoin.text = string.Format(txt, _needCoin);
	}
}
