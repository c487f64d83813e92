/*
 * Offers to resume an interrupted puzzle from saved return data, first checking the server's event
 * info unless the data is for a normal stage. The constructor picks the start phase. Begin sends
 * the event request, or at PRE_DOWNLOAD_ASSET downloads any uncached map and BGM assets behind a
 * progress window, and returns true only once the confirm or failure stage is reached. Loop opens
 * the matching dialog, whose callbacks set END through ReturnPuzzle or CancelReturnPuzzle. End
 * returns true only at END.
 */
using System;
using UnityEngine;

namespace TitleTask
{
  /// <summary>
  /// パズル復帰
  /// </summary>
  public class TitleTask_ReturnPuzzle : TaskBase
  {
    /// <summary>
    /// Begin tests &gt;= PRE_SHOW_CONFIRM, so the order matters: the failure stages after it also
    /// count as past the setup that Begin handles.
    /// </summary>
    private enum ePhase {
      PRE_EVENT_CHECK,   // イベント開催チェック
      EVENT_CHECKING,

      PRE_DOWNLOAD_ASSET,// アセットのダウンロード
      DOWNLOADING_ASSET,

      PRE_SHOW_CONFIRM,  // 確認メッセージ表示
      SHOWING_CONFIRM,   // 確認メッセージ表示中

      PRE_SHOW_FAILED,   // 失敗メッセージ表示
      SHOWING_FAILED,    // 失敗メッセージ表示中

      END,
    };

    GameSaveData.PuzzleReturnData           m_return_data  = null;
    /// <summary>
    /// Receives the return data when the player confirms; may be null, in which case nothing is
    /// called.
    /// </summary>
    System.Action<GameSaveData.PuzzleReturnData>  m_on_succeed   = null;
    /// <summary>
    /// Called after the stored return data is cleared, on decline or failure; may be null.
    /// </summary>
    System.Action                           m_on_failed    = null;

    ePhase                                  m_phase              = ePhase.PRE_EVENT_CHECK;

    /// <summary>
    /// タスク作成
    /// </summary>
    public TitleTask_ReturnPuzzle( GameSaveData.PuzzleReturnData _return_data, System.Action<GameSaveData.PuzzleReturnData> _on_succeed, System.Action _on_failed)
    {
      // _return_data must not be null, because its category is read below.
      m_return_data = _return_data;
      m_on_succeed = _on_succeed;
      m_on_failed = _on_failed;

      // 通常ステージに戻る場合はチェック不要
      m_phase = (_return_data.category == StageConfig.eCategory.NORMAL) ? ePhase.PRE_DOWNLOAD_ASSET : ePhase.PRE_EVENT_CHECK;
    }

    /// <summary>
    /// タスク開始
    /// </summary>
    public override bool Begin()
    {
      // Only the call made in PRE_EVENT_CHECK sends the request; in EVENT_CHECKING neither branch
      // runs, so a Begin call while waiting just returns false.
      if( m_phase == ePhase.PRE_EVENT_CHECK ) {
        m_phase = ePhase.EVENT_CHECKING;

        // ゲストのイベントデータをロード
        PostGetEventInfo();
      }
      else if (m_phase == ePhase.PRE_DOWNLOAD_ASSET) {
        // Set before the lookups, so a stage that is not found, or has nothing left to download,
        // goes straight to the confirm dialog.
        m_phase = ePhase.PRE_SHOW_CONFIRM;

        // アセットのダウンロードが残っていればダウンロードする
        StageMastersBase stage_date = GameDataManager.PuzzleStageConfig.SearchPuzzleStageData( m_return_data.stage_masters_id, m_return_data.category);
        if( stage_date != null )
        {
          // Exactly two assets are checked: the stage's map and its BGM.
          AssetVersionMasters[] asset_version_masters = new AssetVersionMasters[2];
          asset_version_masters[0] = GameDataManager.AssetVersionConfig.Search( AssetVersionConfig.eAssetType.PUZZLE_MAP, stage_date.MapId );
          asset_version_masters[1] = GameDataManager.AssetVersionConfig.Search(AssetVersionConfig.eAssetType.PUZZLE_BGM, stage_date.BGMAssetId);

          // まだキャッシュしていないアセットを抜き出す
          asset_version_masters = GameResourceManager.ExtractNotCachedAssets(asset_version_masters);

          // For example, with the map cached and the BGM not, one entry remains and the progress
          // window opens.
          int cache_couter = Utility.GetArrayLength(asset_version_masters);

          // キャッシュアセットが0はスキップする
          if (cache_couter > 0)
          {
            m_phase = ePhase.DOWNLOADING_ASSET;

            // ダウンロードする
            MenuUtil.CommonWindowSetting win_data = new MenuUtil.CommonWindowSetting();
            win_data.win_type = CommonWindow.eWinType.CantTouch;
            win_data.cont_id = "win_cnt_ProgressBar";

            win_data.on_setup = (delegate(MenuManager.MenuInfo x)
            {
              MenuDownloadContent download_content = x.window_content.GetComponent<MenuDownloadContent>();
              download_content.Setup(asset_version_masters);
            });

            // Only closing the progress window moves the phase on, so Begin returns false while
            // DOWNLOADING_ASSET.
            win_data.on_closed = delegate ()
            {
              m_phase = ePhase.PRE_SHOW_CONFIRM;
            };

            MenuUtil.ShowMenu(win_data);
          }
        }
      }

      // 指定フェーズに遷移した場合は終了
      return (m_phase >= ePhase.PRE_SHOW_CONFIRM);
    }

    /// <summary>
    /// タスク動作
    /// </summary>
    public override bool Loop()
    {
      // Each dialog opens once: the phase moves to its SHOWING state before the window is shown,
      // and only the dialog callbacks move it to END.
      if (m_phase == ePhase.PRE_SHOW_CONFIRM)
      {
        // パズル画面へ戻る確認をする
        m_phase = ePhase.SHOWING_CONFIRM;

        MenuUtil.CommonWindowSetting win_data = new MenuUtil.CommonWindowSetting();
        // The yes/no choice arrives through on_sel_closed: yes resumes the puzzle, no clears the
        // return data.
        win_data.text_id = "win_pzl_return_confirm";
        win_data.on_sel_closed = delegate (bool _is_ok)
            {
              if( _is_ok )
              {
                ReturnPuzzle();
              }
              else
              {
                CancelReturnPuzzle();
              }
            };

        MenuUtil.ShowMenu(win_data);
      }
      else if( m_phase == ePhase.PRE_SHOW_FAILED ) {
        // パズル戻りが失敗した事を警告する
        m_phase = ePhase.SHOWING_FAILED;

        MenuUtil.CommonWindowSetting win_data = new MenuUtil.CommonWindowSetting();
        win_data.win_type = CommonWindow.eWinType.Yes;
        win_data.text_id = "win_pzl_return_failed_expired";
        // Closing the failure notice takes the same path as declining, so the stored return data
        // is cleared here too.
        win_data.on_closed = CancelReturnPuzzle;

        MenuUtil.ShowMenu(win_data);
      }

      // Loop always returns true; End returns true only after a dialog callback has set END.
      return true;
    }

    /// <summary>
    /// タスク終了
    /// </summary>
    public override bool End()
    {
      return m_phase == ePhase.END;
    }

    /// <summary>
    /// パズルへ戻る
    /// </summary>
    private void ReturnPuzzle()
    {
      m_phase = ePhase.END;

      if (m_on_succeed != null) {
        m_on_succeed(m_return_data);
      }
    }

    /// <summary>
    /// パズルへ戻るのを止める
    /// </summary>
    private void CancelReturnPuzzle()
    {
      m_phase = ePhase.END;

      // A fresh record with phase NONE is saved over the stored return data before the failure
      // callback runs.
      GameSaveData.PuzzleReturnData no_return_data = new GameSaveData.PuzzleReturnData();
      no_return_data.phase = GameSaveData.ePuzzlePhase.NONE;
      SaveData.SavePuzzleReturnData(no_return_data);

      if (m_on_failed != null)
      {
        m_on_failed();
      }
    }


    /// <summary>
    /// イベント情報チェック
    /// </summary>
    private void PostGetEventInfo()
    {
      // ゲストのイベント情報を取得する
      ConnectionClient client = new ConnectionClient();
      GetEventInfoPost post = new GetEventInfoPost();
      post.OnReceivedResponseEvent = client.OnReceivedPostResult;

      // 通信関数のイベントにセット
      client.OnSuccessEvent = this.OnSuccessGetEventInfo;
      client.OnCancelEvent = this.OnCancelGetEventInfo;

      client.WWWPost(post, post, enableProgress: true);
    }

    /// <summary>
    /// 汎用result正常時処理
    /// </summary>
    /// <param name="_receive"></param>
    private void OnSuccessGetEventInfo(WWWReceivedBaseModel _receive)
    {
      GetEventInfoReceived receive = _receive as GetEventInfoReceived;
      if (receive == null)
      {
        return;
      }

      // Only the stage ID is compared; any other difference in the received info is not checked.
      if(receive.StageInfo.StageMastersID == m_return_data.stage_masters_id ) {
        // 復帰用イベントIDが取得したイベントと一致した場合、アセットダウンロードフェーズに遷移する
        m_phase = ePhase.PRE_DOWNLOAD_ASSET;

        // 取得したイベント状況を反映する
        PlayData.StageStatus.EventInfo = receive;
      }
      else {
        // イベント入手に失敗したため、失敗を表示する
        m_phase = ePhase.PRE_SHOW_FAILED;
      }
    }

    /// <summary>
    /// 汎用キャンセル時処理
    /// </summary>
    /// <param name="_receive"></param>
    private void OnCancelGetEventInfo(WWWReceivedBaseModel _receive)
    {
      // A cancel carrying an event-info response leads to the same failure notice as a stage
      // mismatch.
      GetEventInfoReceived receive = _receive as GetEventInfoReceived;
      if (receive == null)
      {
        return;
      }

      // イベント入手に失敗したため、イベント終了か、開催無しになったことを表示する
      m_phase = ePhase.PRE_SHOW_FAILED;
    }

    /// <summary>
    /// オフライン時
    /// </summary>
    private void OnOfflineGetEventInfo()
    {
      // イベント入手に失敗したため、イベント終了か、開催無しになったことを表示する
      m_phase = ePhase.PRE_SHOW_FAILED;
    }
  }
}
