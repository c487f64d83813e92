/*
 * Drives the name-entry step of the title flow. Begin skips at once when PlayData reports the
 * network as enabled; otherwise it opens the name window, whose close callback sets the phase.
 * Loop finishes once the phase reaches COMPLETE, CANCEL or SKIP. End maps COMPLETE to
 * SELECT_AVATAR, SKIP to LOGIN and CANCEL to NONE, which restarts from the title.
 */
using UnityEngine;

namespace TitleTask
{
  /// <summary>
  /// 名前入力
  /// </summary>
  public class TitleTask_NameInput : TaskBase
  {
    /// <summary>
    /// Loop tests &gt;= COMPLETE, so COMPLETE, CANCEL and SKIP must stay after NAME_INPUT and
    /// AVATAR_SELECT.
    /// </summary>
    private enum ePhase
    {
      NONE,
      NAME_INPUT,// 名前入力
      AVATAR_SELECT,// アバター選択

      COMPLETE,// 作成完了。次へ。
      CANCEL,// キャンセルした。やり直し。
      SKIP,// スキップ。　※デバッグ用
    }

    private ePhase m_phase;

    public TitleTask_NameInput()
    {
      m_phase = ePhase.NONE;
    }

    /// <summary>
    /// 開始
    /// </summary>
    public override bool Begin()
    {
      // With the network enabled no window opens and Loop finishes on its first call.
      m_phase = PlayData.NetworkStatus.IsEnable ? ePhase.SKIP : ePhase.NAME_INPUT;

      //名前入力
      if (m_phase == ePhase.NAME_INPUT)
      {
        // 名前入力ウィンドウ表示
        ShowNameEntryMenu();
      }
      return true;
    }

    /// <summary>
    /// ループ
    /// </summary>
    public override bool Loop()
    {
      if (m_phase >= ePhase.COMPLETE)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// 終了
    /// </summary>
    public override bool End()
    {
      TitleManager.eEvent out_put_event = TitleManager.eEvent.NONE;
      if (m_phase == ePhase.COMPLETE)
      {
        out_put_event = TitleManager.eEvent.SELECT_AVATAR;
      }
      else if (m_phase == ePhase.SKIP)
      {
        // オフライン時はここまで
        out_put_event = TitleManager.eEvent.LOGIN;
      }
      else
      {
        // タイトルから再スタート
      }
      TitleManager.GetInstance().AddEvent(out_put_event);
      return true;
    }


    /// <summary>
    /// 名前入力
    /// </summary>
    private void ShowNameEntryMenu()
    {
      MenuUtil.CommonWindowSetting menu_data = new MenuUtil.CommonWindowSetting();
      menu_data.win_type = CommonWindow.eWinType.YesClose;
      menu_data.cont_id = "win_cnt_NameEntry";
      menu_data.on_closed = delegate ()
      {
        // お名前を入力させる
        if (!string.IsNullOrEmpty(PlayData.PlayerData.Name))
        {
          // Success is judged only by PlayData.PlayerData.Name being non-empty once the window
          // closes; an empty or null name cancels.
          m_phase = ePhase.AVATAR_SELECT;
          ShowAvatarSelectMenu();
        }
        else
        {
          m_phase = ePhase.CANCEL;
        }
      };
      // 表示
      MenuUtil.ShowMenu(menu_data);

    }

    private void ShowAvatarSelectMenu()
    {
      // Goes straight to COMPLETE without opening a window; avatar choice follows through the
      // SELECT_AVATAR event queued by End.
      m_phase = ePhase.COMPLETE;
    }

  }
}
