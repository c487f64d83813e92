/*
 * Offers a retry after a miss, either by spending a heart or by watching a rewarded video, and
 * reports the choice through OnSelected. A close without a selection reports NONE. The heart
 * button reports HEART and closes. The video path reports VIDEO and closes only when the ad result
 * is a success.
 */
using System;
using UnityEngine;

public class MenuPuzzleResultMiss : MenuContentBase
{
	public enum eSelectType
	{
		NONE = 0,
		HEART,
		VIDEO,
	}

    // 選択時通知受け取り.
    public Action<eSelectType> OnSelected { get; set; }

    // キャンセル時通知受け取り.
    public override bool OnSelectInterrupt(ref bool _sel)
    {
        // NONE is reported only for a close that was not a selection. The return value is left to
        // the base class.
        if(!_sel)
        {
            if(OnSelected != null)
            {
                OnSelected(eSelectType.NONE);
            }
        }
        return base.OnSelectInterrupt(ref _sel);
    }

    // ボタンクリック時.
    private void OnClickButtonRetry(CommonButton.ClickArg _arg)
    {
        if(OnSelected != null)
        {
            OnSelected(eSelectType.HEART);
        }
        Close(1);
    }

    // ビデオボタンクリック時.
    private void OnClickButtonRetryVideo(CommonButton.ClickArg _arg)
    {
        AdManager ad_mngr = AbstractManager<AdManager>.GetInstance();
        ad_mngr.OnV4VCResult = OnV4VCResult;
        // If no ad can be shown, a notice appears and the window stays open.
        bool show = ad_mngr.ShowV4VC(false);
        if(!show)
        {
            MenuUtil.ShowTextDialog("ad_not_available_video",MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes);
        }
    }

    // ビデオ終了通知.
    private void OnV4VCResult(bool _is_success, string _name, int _amount)
    {
        if(_is_success)
        {
            if(OnSelected != null)
            {
                OnSelected(eSelectType.VIDEO);
            }
            Close(1);
        }
        else
        {
            // A failed video leaves the window open, so the player can still pick another option.
            MenuUtil.ShowTextDialog("ad_play_video_failed", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes);
        }
    }

    // セットアップ.
    public void Setup()
    {
    }

    // イベント用.
    public void SetupForEvent()
    {
    }
}
