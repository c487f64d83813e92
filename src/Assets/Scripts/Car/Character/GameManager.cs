/*
 * Boots the game and handles quitting on Android. Start runs as a coroutine: it initializes the
 * SNS connector, requests the resident sounds, menus and character, waits until the Resident group
 * is loaded, then switches to the Title scene if m_IsSceneLaunch is set. Update watches the
 * Android back key. If the menu manager returns false for the press and quitting is allowed, a
 * countdown is stored in m_past_frame_until_quit_reserve. The quit dialog opens only after the
 * quit conditions have held for GAME_QUIT_WAIT_FRAME frames in a row.
 */
using UnityEngine;
using System.Collections;

public class GameManager : AbstractManager<GameManager> {
	#region: field and property

	/// <summary>開始時にタイトルシーンへ遷移するか</summary>
	[SerializeField] private bool m_IsSceneLaunch = true;

	/// <summary>アプリケーションの終了を予約するまでのフレーム数</summary>
	private static readonly int GAME_QUIT_WAIT_FRAME = 5;

	/// <summary>ゲーム終了予約済みか</summary>
	private bool IsReservedQuitGame
	{
		// A counter of zero means no quit is pending; ReserveQuitGame and CancelQuitGame move it
		// between the two states.
		get{ return (m_past_frame_until_quit_reserve>0); }
	}

	/// <summary>終了予約が発動するまでの残りフレーム数</summary>
	private int m_past_frame_until_quit_reserve = 0;

	#endregion //{property}{field}

	#region: public method
	
	/// <summary>開始</summary>
	private IEnumerator Start()
	{
		AbstractManager<SNS.SNSConnector>.GetInstance().Initialize();

		LoadResidentData();

		// The scene change waits until IsLoadedGroup reports the whole Resident group loaded,
		// including the character c_0001 requested last in LoadResidentData.
		while(!GameResourceManager.IsLoadedGroup(eResGroup.Resident))
        {
            yield return null;
        }

		if (m_IsSceneLaunch) {
			SceneManager scene_mngr = AbstractManager<SceneManager>.GetInstance();
			if (scene_mngr != null) {
				scene_mngr.ChangeScene(SceneManager.eSceneType.Title);
			}
		}
	}
	

    /// <summary>
    /// 常駐データロード
    /// </summary>
    public void LoadResidentData() {
        {
            SoundManager sound_mngr = AbstractManager<SoundManager>.GetInstance();
            sound_mngr.RegisterSubBus(GameDataManager.SoundConfig.Buses);
            sound_mngr.Load("resident");
        }
        // 画面に絶対ある系統。
        MenuConfig.MenuInfo[] a_ary = GameDataManager.MenuConfig.MenuInfoList;
        foreach(MenuConfig.MenuInfo a in a_ary) {
            if(!a.is_resident) continue;
            // eResType.None falls to the default case of GetFullPath, so a.path is used unchanged
            // as the resource path.
            GameResourceManager.Load(eResType.None, a.path, eResGroup.Resident);
        }
		// 主人公は、即日送り系の時に人数合わせから表示されるように。
		GameResourceManager.Load(eResType.Chara, "c_0001", eResGroup.Resident);
    }

    void Update() {
        // 終了遅延キャンセル
        if(IsReservedQuitGame) {
            // While a quit is pending the back key is not read, so repeated presses do not restart
            // the countdown.
            UpdateQuit();

        // Androidの戻るボタン判定
        } else if(InputManager.IsJustDownAndroidBackKey()) {
            bool is_pasted = AbstractManager<MenuManager>.GetInstance().CloseCallFromAndroidBackKey();
            if(!is_pasted) {
                if(CanQuitGame()) {
                    ReserveQuitGame();
                }
            }
        }
    }

    /// <summary>
    ///  終了更新
    /// </summary>
    void UpdateQuit() {
        if(CanQuitGame()) {
            // Example: ReserveQuitGame sets 5 on the back-key frame. The next five frames count 4,
            // 3, 2, 1, 0, and the fifth opens the dialog. That also ends the reservation, because
            // the counter is no longer above zero.
            m_past_frame_until_quit_reserve--;
            Debug.Log("quit");
            if(m_past_frame_until_quit_reserve <= 0) {
                ShowQuitDialog();
            }
        } else {
            // A single frame where quitting is not allowed, for example during a fade or while
            // WWWManager is running, drops the whole reservation.
            CancelQuitGame();
        }
    }

    /// <summary>
    ///  ゲーム終了可能か
    /// </summary>
    private bool CanQuitGame() {
        SceneManager.eSceneType cs = AbstractManager<SceneManager>.GetInstance().CurrentScene;
        UIStateController uis_mngr = AbstractManager<UIStateController>.GetInstance();

        return (
            ((cs == SceneManager.eSceneType.Title)||(cs == SceneManager.eSceneType.Field))
            && (!AbstractManager<WWWManager>.GetInstance().IsRunning)
            && (FadeManager.IsFadedIn())
            && (uis_mngr.IsPastClickInterval())
            && (!uis_mngr.IsForceIgnoreAllUI)
        );
    }

    // ゲーム終了予約
    void ReserveQuitGame() {
        m_past_frame_until_quit_reserve = GAME_QUIT_WAIT_FRAME;
    }

    // ゲーム終了キャンセル
    void CancelQuitGame() {
        m_past_frame_until_quit_reserve = 0;
    }

    // ゲーム終了表示
    void ShowQuitDialog() {
        MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting{
            text_id = "game_quit",
            on_sel_closed = ( (bool x) => { if(x) Application.Quit(); }),
        });
    }

	#endregion	// method: public method
}
