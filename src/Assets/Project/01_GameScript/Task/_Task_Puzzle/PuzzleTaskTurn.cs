/*
 * Holds the tasks for play and its outcome: stage turning, character moves, the pause after death,
 * the turn-over continue flow, goal, result menu, scene exit and gimmick control. Most of them
 * disable the puzzle UI in Begin, poll the stage controller or a phase field in Loop, and restore
 * UI and decide what follows in End. The phase fields are set by menu, ad and network callbacks.
 * Turn and move tasks refresh the return data only when the action did not end the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class PuzzleTask
{
    /// <summary>
    /// Rotates the stage frame and moves free objects once the stage starts falling. It finishes
    /// when the stage is idle and every object has stopped.
    /// </summary>
    public class PuzzleTaskTurn : TaskBase
    {
        private PuzzleStageController m_pzl_stg_ctrl;
        private PuzzleConfig.TurnDirection m_turn_dir;

        private float m_tilt_rot;
        /// <summary>
        /// Makes the fall follow-up in Loop run once per turn, even if Loop sees Falling on many
        /// calls.
        /// </summary>
        private bool m_is_bgn_drop;

		private System.Action<PuzzleConfig.TurnDirection> m_on_bgn;
		private System.Action<PuzzleConfig.TurnDirection> m_on_end;

        public PuzzleTaskTurn(
			PuzzleStageController _pzl_stg_ctrl,
			PuzzleConfig.TurnDirection _turn_dir,
			float _tilt_rot,
			System.Action<PuzzleConfig.TurnDirection> _on_bgn,
			System.Action<PuzzleConfig.TurnDirection> _on_end
		)
        {
            m_pzl_stg_ctrl = _pzl_stg_ctrl;
            m_turn_dir = _turn_dir;
            m_tilt_rot = _tilt_rot;
			m_on_bgn = _on_bgn;
			m_on_end = _on_end;
        }

        public override bool Begin()
        {
            UIStateController.PushState();
            UIStateController.SetUIState(UIStateController.UIType.PuzzleAll, UIStateController.UIState.Disable);

            m_pzl_stg_ctrl.HideReachableArea(true);
            m_pzl_stg_ctrl.TurnFrame(m_turn_dir, m_tilt_rot);

            //☆ミッション達成状況更新
            PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();
			// A NONE direction still turns the frame but is not counted toward the turn-limit
			// mission.
			if (m_turn_dir != PuzzleConfig.TurnDirection.NONE) {
				puzzle_mgr.UpdateMission(PuzzleConfig.MissionType.TurnLimit);
			}

			if (m_on_bgn != null) {
				m_on_bgn(m_turn_dir);
			}

			return true;
        }

        public override bool Loop()
        {
            //一番下のチップオブジェクトが落ち始めたら残りのフリーオブジェクトを動かす
            PuzzleStageController.State s = m_pzl_stg_ctrl.GetState();
            if (!m_is_bgn_drop && s == PuzzleStageController.State.Falling) {
                m_is_bgn_drop = true;

                PuzzleStageController.PuzzleObjectData pod = m_pzl_stg_ctrl.GetPlayerData();
                if (pod != null)
                {
                    // The cast gives null when the player's controller is not a CharaController,
                    // and the area check is then skipped.
                    CharaController chara = pod.Controller as CharaController;
                    if (chara != null) { chara.CheckCurrentArea( pod.CurrentArea ); }
                }

                m_pzl_stg_ctrl.MoveFreePuzzleObject();
            }

            // Loop only waits for Idle; End then waits separately until all objects have stopped.
            return m_pzl_stg_ctrl.GetState() == PuzzleStageController.State.Idle;
        }

        public override bool End()
        {
            // Returning false here delays the origin update, UI pop and callbacks until all motion
            // has ended.
            if(!m_pzl_stg_ctrl.IsStoppedObjectAll())
            {
                return false;
            }

            // マップの基準位置を更新
            AbstractManager<PuzzleMapController>.GetInstance().UpdateOrigin();

            UIStateController.PopState();

            // ゲームオーバー、ゲームクリアの判定
            PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();
            // Death or goal ends the game on this turn, so return data is saved only from states
            // where play can go on.
            bool is_not_reachable = puzzle_mgr.IsDeath() || puzzle_mgr.IsGoal();

            //回転後すぐゲームが終わる場合は停止可能エリアを表示をやめる
            if (!is_not_reachable)
            { 
                m_pzl_stg_ctrl.ShowReachableAreaGuide();
                //戻る情報を保存するタイミングのひとつです
                puzzle_mgr.UpdatePuzzleReturnData();
            }

			// The end callback gets the same direction the begin callback got, after the UI state
			// is restored.
			if (m_on_end != null) {
				m_on_end(m_turn_dir);
			}

            return true;
        }
    }// class

    /// <summary>
    /// Walks the player character to a target area and can let a press stop it midway. On arrival
    /// it records the reached area with AddSolveMove.
    /// </summary>
    public class PuzzleTaskMoveChara	: TaskBase
    {
		private IntVector2 m_area = IntVector2.zero;

		private PuzzleStageController m_pzl_stg_ctrl;

		/// <summary>
		/// When true, a button press during the walk calls StopChara, except while auto-solve is
		/// running.
		/// </summary>
		private bool m_is_cancelable;
		private System.Action m_on_bgn;
		private System.Action m_on_end;

		public PuzzleTaskMoveChara(PuzzleStageController _pzl_stg_ctrl, IntVector2 _area, bool _is_cancelable, System.Action _on_bgn, System.Action _on_end)
		{
			m_pzl_stg_ctrl = _pzl_stg_ctrl;
			m_area = _area;
			m_is_cancelable = _is_cancelable;
			m_on_bgn = _on_bgn;
			m_on_end = _on_end;
		}

		public override bool Begin()
		{
			// UIを無効にする
			UIStateController.PushState();
			UIStateController.SetUIState(UIStateController.UIType.PuzzleAll, UIStateController.UIState.Disable);

			// 停止可能位置を非表示
			m_pzl_stg_ctrl.HideReachableArea(true);

			// 移動先にガイドを表示
			AbstractManager<UIInputGuide>.GetInstance().ShowCircle(m_area, UIInputGuide.Circle.DESTINATION);

			// キャラ移動開始
			m_pzl_stg_ctrl.MoveChara(m_area);

			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

			// 蜘蛛の巣などを動作させる
			puzzle_mgr.ActWalkOrGimmick();

			if(m_on_bgn != null)
			{
				m_on_bgn.Invoke();
			}

			return true;
		}

		public override bool Loop()
		{
			// 移動途中キャンセル
			if(m_is_cancelable)
			{
				if(InputManager.IsJustButtonDown(0) && !PuzzleManager.GetInstance().IsAutoSolve)
				{
					// 移動中断
					m_pzl_stg_ctrl.StopChara();
                }
			}

            PuzzleStageController.State cur_stg_state = m_pzl_stg_ctrl.GetState();

			return cur_stg_state == PuzzleStageController.State.Idle;
		}

		public override bool End()
		{
			// ガイド非表示
			AbstractManager<UIInputGuide>.GetInstance().HideCircle();

			UIStateController.PopState();

			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

			// 最短手順の更新
			PuzzleStageController.PuzzleObjectData player_data = m_pzl_stg_ctrl.GetPlayerData();
			// The recorded area is read from the player data rather than m_area; nothing is
			// recorded when there is no player data.
			if (player_data != null)
			{
				puzzle_mgr.AddSolveMove(player_data.CurrentArea);
			}

			// ゲームオーバー、ゲームクリアの判定
			bool is_not_reachable = puzzle_mgr.IsDeath() || puzzle_mgr.IsGoal();

			//動かすと失敗する可能性あるので停止可能箇所は失敗がなくなってから表示
			if (!is_not_reachable)
			{
				m_pzl_stg_ctrl.ShowReachableAreaGuide();
				// 戻る情報を保存するタイミングのひとつ
				puzzle_mgr.UpdatePuzzleReturnData();
			}

			if(m_on_end != null)
			{
				m_on_end.Invoke();
			}

			return true;
		}// func
	}// class

	/// <summary>
	/// Keeps the UI disabled for 1.5 seconds of frame time after a death, then restores it and
	/// invokes the end callback.
	/// </summary>
	public class PuzzleTaskDeath : TaskBase
	{
		private float m_wait_time;

		private System.Action m_on_end;

		public PuzzleTaskDeath(System.Action _on_end)
		{
			m_wait_time = 1.5f;

			m_on_end = _on_end;
		}

		public override bool Begin()
		{
			// 操作不可能にする
			UIStateController.PushAndDisable();

			return true;
		}

		public override bool Loop()
		{
			// Counts down by frame time; Loop ends on the first call where the remainder reaches
			// zero or below.
			m_wait_time -= Time.deltaTime;

			return m_wait_time <= 0f;
		}

		public override bool End()
		{
			UIStateController.PopState();

			if(m_on_end != null)
			{
				m_on_end.Invoke();
			}

			return true;
		}
	}// class

	/// <summary>
	/// Handles running out of turns or life. After the failure plate, a turn-out offers a continue
	/// paid with sapphires or earned by a video, or the option to give up. Running out of life goes
	/// straight to the game-over menu. Callbacks move m_phase, Loop acts once on each PRE_ phase,
	/// and End acts on whichever SEL_ phase was reached.
	/// </summary>
	public class PuzzleTaskTurnOver : TaskBase
    {
        /// <summary>
        /// Each PRE_ phase is replaced by its in-progress partner when Loop acts on it; only the
        /// three SEL_ phases end Loop.
        /// </summary>
        private enum ePhase
        {
			PRE_SHOW_PLATE,
			SHOWING_PLATE,
            PRE_SHOW_MESSAGE,
            SHOWING_MESSAGE,
            PRE_COMMUNICATE,
            COMMUNICATING,
            PRE_WATCH_VIDEO,
            WATCHING_VIDEO,
            PRE_SHOW_GAMEOVER,
            SHOWING_GAMEOVER,
            SEL_CONTINUE,
            SEL_RETRY,
            SEL_GIVE_UP,
        }

		/// <summary>
		/// TURN_OVER leads to the continue offer and EMPTY_LIFE to game over; any other value
		/// leaves the phase at SHOWING_PLATE after the plate closes.
		/// </summary>
		private PuzzleManager.IncompleteType m_type;

        private ePhase m_phase;
        /// <summary>
        /// Sapphire price of a continue, read from the parameter table and compared with the held
        /// count in OnSelect.
        /// </summary>
        private int m_need_sapphire;
        private int[] m_submission_item_id_array;
        /// <summary>
        /// Turns passed to Continue. The sapphire and video paths set it before SEL_CONTINUE; the
        /// offline path reaches SEL_CONTINUE with it unchanged.
        /// </summary>
        private int m_recovery_num;

		/// <summary>
		/// Set only by the game-over video retry and passed on to Retry.
		/// </summary>
		private bool m_showed_video;

		public PuzzleTaskTurnOver(PuzzleManager.IncompleteType _type)
        {
			m_type = _type;
            
			m_phase = ePhase.PRE_SHOW_PLATE;
			m_need_sapphire = GameDataManager.ParamData.SearchParameterInt("continue_coin", 0, 0);
            m_submission_item_id_array = PuzzleConfig.DEFAULT_SUBMISSION_ITEM_SELECT;
            m_recovery_num = 0;
			m_showed_video = false;
        }

        public override bool Begin()
        {
            // Only disables the puzzle UI; no state is pushed here and End pops none.
            UIStateController.SetUIState(UIStateController.UIType.PuzzleAll, UIStateController.UIState.Disable);

			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

			// ドラッグ情報保存前に、内部情報を更新するために必要
			puzzle_mgr.UpdatePuzzleReturnData();

			// ターンオーバーの場合ドラッグ情報を保存し回転で戻れないようにする
			puzzle_mgr.SavePuzzleReturnData(true);

            return true;
        }

        public override bool Loop()
        {
			if(m_phase == ePhase.PRE_SHOW_PLATE)
			{
				m_phase = ePhase.SHOWING_PLATE;


				PuzzleManager.GetInstance().PuzzleUI.OpenFailedPlate(
					() =>
					{
						if (m_type == PuzzleManager.IncompleteType.TURN_OVER)
						{
							m_phase = ePhase.PRE_SHOW_MESSAGE;
						}
						else if (m_type == PuzzleManager.IncompleteType.EMPTY_LIFE)
						{
							m_phase = ePhase.PRE_SHOW_GAMEOVER;
						}
					}
				);
			}
			else if(m_phase == ePhase.PRE_SHOW_MESSAGE)
			{
				m_phase = ePhase.SHOWING_MESSAGE;

				ShowSelectMenu(MenuManager.ePriority.IMMEDIATE);
			}
			else if(m_phase == ePhase.PRE_WATCH_VIDEO)
			{
				m_phase = ePhase.WATCHING_VIDEO;

				ShowVideo();
            } else if (m_phase == ePhase.PRE_COMMUNICATE)
            {
                m_phase = ePhase.COMMUNICATING;

                PostContinue();
            }
			else if(m_phase == ePhase.PRE_SHOW_GAMEOVER)
            {
                m_phase = ePhase.SHOWING_GAMEOVER;

                ShowGameOver();
            }

            bool is_end = m_phase == ePhase.SEL_CONTINUE
                || m_phase == ePhase.SEL_RETRY
                || m_phase == ePhase.SEL_GIVE_UP;

            return is_end;
        }

        public override bool End()
        {
            PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

            if (m_phase == ePhase.SEL_CONTINUE)
            {
                puzzle_mgr.Continue(m_recovery_num);

				// 同じ手数でリトライ可能
				puzzle_mgr.SavePuzzleReturnData(true);
			}
            else if (m_phase == ePhase.SEL_RETRY)
            {
				RetryStage();
            }
            else if (m_phase == ePhase.SEL_GIVE_UP)
            {
                puzzle_mgr.Giveup();
            }

			return true;
		}

		// 継続確認メニュー表示
		private void ShowSelectMenu(MenuManager.ePriority _prio)
		{
			// Re-enables the puzzle UI that Begin disabled, then opens the continue confirm, whose
			// choice arrives in OnSelect.
			UIStateController.SetUIState(UIStateController.UIType.PuzzleAll, UIStateController.UIState.Enable);

			PuzzleManager.GetInstance().PuzzleUI.OpenContinueConfirm(
				true,
				OnSelect
			);
		}

		private void OnSelect(UIContinueConfirm.eContinueType _sel)
		{
			// With too few sapphires the shortage dialog returns to PRE_SHOW_MESSAGE, which
			// reopens the confirm; with enough, the request goes to the server. For example, with
			// a price of 5, holding 3 shows the dialog and holding 5 proceeds.
			if (_sel == UIContinueConfirm.eContinueType.SAPPHIRE)
			{
				// サファイアを使用する
				if(PlayData.PurchaseStatus.SapphireNum < m_need_sapphire)
				{
					// サファイアが足りない場合は電池切れダイアログ
					MenuUtil.ShowEmptySapphire(
						() =>
						{
							m_phase = ePhase.PRE_SHOW_MESSAGE;
						},
                        MenuManager.ePriority.IMMEDIATE
					);
				}
				else
				{
					m_phase = ePhase.PRE_COMMUNICATE;
				}
			}
			else if (_sel == UIContinueConfirm.eContinueType.VIDEO)
			{
				// 動画を見る
				m_phase = ePhase.PRE_WATCH_VIDEO;
			}
			else
			{
				// あきらめる
				m_phase = ePhase.PRE_SHOW_GAMEOVER;
			}
		}//UIContinueConfirmの選択肢で動くメソッドです、続けるが選択されると電池切れチェックして動画かサファイアかゲームオーバーへという内容

		/// <summary>
		/// Sends the continue request; the result arrives through OnSuccess, OnCancel or OnOffline.
		/// </summary>
		private void PostContinue()
		{
			// サーバに通信して、サファイアを消費
			ConnectionClient http_client = new ConnectionClient();
			ContinuePuzzlePost request = new ContinuePuzzlePost();

			http_client.DontCheckMasterVersion = true;
			request.OnReceivedResponseEvent = http_client.OnReceivedPostResult;
			http_client.OnSuccessEvent = OnSuccess;
			http_client.OnCancelEvent = OnCancel;
			http_client.SetOfflineEvent(OnOffline);
            http_client.WWWPost(request, request, true, 1.0f);
		}

		private void OnSuccess(WWWReceivedBaseModel _receive)
		{
			// A reply of another type returns without changing m_phase, so the task stays in
			// COMMUNICATING.
			ContinuePuzzleReceived received_data = _receive as ContinuePuzzleReceived;
			if (received_data == null)
			{
				return;
			}

			// The sapphire count is taken from the reply rather than reduced locally.
			PlayData.PurchaseStatus.SetSapphire(received_data.UserStones);
			
			m_recovery_num = GameDataManager.ParamData.SearchParameterInt("recov_turn_limit", 0, 30);

			MenuUtil.ShowTextDialog(
				"win_continue_success",
				MenuManager.ePriority.IMMEDIATE,
				CommonWindow.eWinType.Yes,
				() =>
				{
					m_phase = ePhase.SEL_CONTINUE;
				}
			);
		}

		/// <summary>
		/// After the shop closes, the confirm menu opens again; m_phase stays COMMUNICATING until
		/// OnSelect moves it.
		/// </summary>
		private void OnCancel(WWWReceivedBaseModel _receive)
		{
			// サファイア購入
			MenuUtil.ShowSapphireShopMenu(
				() =>
				{
					ShowSelectMenu(MenuManager.ePriority.NEXT);
				},
                MenuManager.ePriority.IMMEDIATE
			);
		}

		/// <summary>
		/// Without a connection, the continue goes ahead with m_recovery_num as it stands.
		/// </summary>
		private void OnOffline()
		{
			m_phase = ePhase.SEL_CONTINUE;
		}

		/// <summary>
		/// If ShowV4VC returns false, a dialog is shown and the confirm reopens through
		/// PRE_SHOW_MESSAGE; otherwise the result arrives in OnV4VCResult.
		/// </summary>
		private void ShowVideo()
		{
			AdManager ad_mgr = AbstractManager<AdManager>.GetInstance();
			ad_mgr.OnV4VCResult = OnV4VCResult;
			bool is_success = AbstractManager<AdManager>.GetInstance().ShowV4VC();

			if(!is_success)
			{
				MenuUtil.ShowTextDialog(
					"ad_not_available_video",
					MenuManager.ePriority.IMMEDIATE,
					CommonWindow.eWinType.Yes,
					() =>
					{
						m_phase = ePhase.PRE_SHOW_MESSAGE;
					}
				);
			}
		}

		/// <summary>
		/// On success, turns are restored from the video parameter and the task continues; on
		/// failure, the continue confirm reopens.
		/// </summary>
		private void OnV4VCResult(bool _is_success, string _name, int _amount)
		{
			if(_is_success)
			{
				// 10手回復
				m_recovery_num = GameDataManager.ParamData.SearchParameterInt("recov_turn_limit_video", 0, 10);

				MenuUtil.ShowTextDialog(
					"win_continue_success",
					MenuManager.ePriority.IMMEDIATE,
					CommonWindow.eWinType.Yes,
					() =>
					{
                        m_phase = ePhase.SEL_CONTINUE;
					}
				);
			}
			else
			{
				MenuUtil.ShowTextDialog(
					"ad_play_video_failed",
					MenuManager.ePriority.IMMEDIATE,
					CommonWindow.eWinType.Yes,
					() =>
					{
						m_phase = ePhase.PRE_SHOW_MESSAGE;
					}
				);
			}
		}

        /// <summary>
        /// Opens the game-over window and hooks its selection to OnSelectGameOver; nothing is
        /// hooked if the content has no MenuPuzzleResultMiss.
        /// </summary>
        private void ShowGameOver()
        {
            MenuUtil.CommonWindowSetting set_win = new MenuUtil.CommonWindowSetting();
            set_win.priority = MenuManager.ePriority.IMMEDIATE;
            set_win.cont_id = "win_cnt_GameOver";
            set_win.win_type = CommonWindow.eWinType.Close;
            set_win.on_setup = x =>
			{
				MenuPuzzleResultMiss menu_pzl_res_miss = x.window_content.GetComponent<MenuPuzzleResultMiss>();

				if(menu_pzl_res_miss != null)
				{
					menu_pzl_res_miss.OnSelected = OnSelectGameOver;
				}

			};


            MenuUtil.ShowMenu(set_win);
        }

        /// <summary>
        /// HEART opens the stage select for the current category, and its result picks retry or
        /// give up; a null result counts as give up. VIDEO confirms a retry with the default items
        /// and marks the video as watched. Any other choice gives up.
        /// </summary>
        private void OnSelectGameOver(MenuPuzzleResultMiss.eSelectType _sel)
        {
            if (_sel == MenuPuzzleResultMiss.eSelectType.HEART)
            {
                // ステージ選択
                PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();
                if (puzzle_mgr.StageCategory == StageConfig.eCategory.NORMAL)
                {
                    MenuUtil.ShowNormalStageSelectMenu(
						puzzle_mgr.StageMastersID,
                        x =>
                        {
                            m_phase = (x != null && x.IsSelectedPlay) ? ePhase.SEL_RETRY : ePhase.SEL_GIVE_UP;
                            // Submission items come from the stage select only for normal stages;
                            // the daily path clears them.
                            m_submission_item_id_array = x != null ? x.SelectedSubmissionIDArray : null;
                        },
						null,
						MenuManager.ePriority.LAST
                    );
                }
                else if (puzzle_mgr.StageCategory == StageConfig.eCategory.DAILY)
                {
                    MenuUtil.ShowEventStageSelectMenu(
                        PlayData.StageStatus.EventInfo,
                        x =>
                        {
                            m_phase = (x != null && x.IsSelectedPlay) ? ePhase.SEL_RETRY : ePhase.SEL_GIVE_UP;
                            m_submission_item_id_array = null;
                        },
						null,
						MenuManager.ePriority.LAST
                    );
                }
            } else if (_sel == MenuPuzzleResultMiss.eSelectType.VIDEO) {
				//動画見る
				MenuUtil.CommonWindowSetting set_win_miss = new MenuUtil.CommonWindowSetting();
				set_win_miss.text_id = "retry_ad_success";
				set_win_miss.priority = MenuManager.ePriority.IMMEDIATE;
				set_win_miss.win_type = CommonWindow.eWinType.Yes;
				set_win_miss.on_closed = () =>
				{
					m_phase = ePhase.SEL_RETRY;
					m_submission_item_id_array = PuzzleConfig.DEFAULT_SUBMISSION_ITEM_SELECT;
					m_showed_video = true;
				};

				MenuUtil.ShowMenu(set_win_miss);
			}
			else
            {
                m_phase = ePhase.SEL_GIVE_UP;
            }
        }

        /// <summary>
        /// Retry receives the items picked in the menu, or the defaults set in the constructor,
        /// together with the video flag.
        /// </summary>
        private void RetryStage()
        {
            AbstractManager<MenuStatusBar>.GetInstance().Close();

            PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();
            puzzle_mgr.Retry(m_submission_item_id_array,m_showed_video);
		}
    }// class

    /// <summary>
    /// Plays the goal animation while posting the result. It then shows the clear plate, and the
    /// ranking plate when one applies, and queues the result task.
    /// </summary>
    public class PuzzleTaskGoal   : TaskBase
    {
        private PuzzleConfig.eMode m_mode;
        private int m_need_stamina_cache;

        /// <summary>
        /// The clear plate waits at least 3 seconds of frame time, even if the server answers
        /// sooner.
        /// </summary>
        private float m_wait_sec;
        private bool m_is_end_communicate;
        private bool m_is_end_show_plate;

		private bool m_is_show_ranking;

		private RewardData[] m_reward_array;

		private MenuPuzzleResultEvent.Score m_past_score;
		private int m_ranking_order_no;

        public PuzzleTaskGoal(PuzzleConfig.eMode _mode, int _need_stamina, bool _is_show_ranking)
        {
            m_mode = _mode;
            m_need_stamina_cache = _need_stamina;

            m_wait_sec = 3f;
            m_is_end_communicate = false;

            m_reward_array = null;

            m_ranking_order_no = 0;

			m_is_show_ranking = _is_show_ranking;
		}

        public override bool Begin()
        {
			// 操作不可能にする
			UIStateController.SetUIState(UIStateController.UIType.PuzzleAll, UIStateController.UIState.Disable);

			UIStateController.PushAndDisable();

			// 結果を通信
			CommunicatePuzzleResult(
				true,
				OnSuccess,
				OnCancel,
				Offline
			);

			// ゴールアニメーション開始
			PuzzleStageController puzzle_stage_ctrl = AbstractManager<PuzzleStageController>.GetInstance();
            CharaController chara_ctrl = puzzle_stage_ctrl.GetCharaController();
			if (chara_ctrl != null) {
				chara_ctrl.PlayGoalAnim();
			}

			return true;
		}

		public override bool Loop()
		{
			bool result = false;

			m_wait_sec -= Time.deltaTime;

			// Both the wait and the reply (or the offline callback) are needed; OnCancel never
			// sets the flag and goes to the title instead.
			result = m_wait_sec <= 0f && m_is_end_communicate;
			
			// Loop returns true on the same call that opens the plate, so End is polled until the
			// plate callbacks set m_is_end_show_plate.
			if (result)
			{
				// クリア表示
				PuzzleManager.GetInstance().PuzzleUI.OpenClearedPlate(
					() =>
					{
						// The ranking plate appears only when ranking display was requested and
						// OnSuccess stored a positive order number.
						if(m_is_show_ranking && m_ranking_order_no > 0)
						{
							PuzzleManager.GetInstance().PuzzleUI.OpenRankingPlate(
								m_ranking_order_no,
								() =>
								{
									m_is_end_show_plate = true;
								}
							);
						}
						else
						{
							m_is_end_show_plate = true;
						}
					}
				);

                // パズル操作不可状態を解除
                UIStateController.PopState();
            }

			return result;
		}

		public override bool End()
		{
			if (m_is_end_show_plate)
			{
				PuzzleManager.GetInstance().AddTask(new PuzzleTask.PuzzleTaskResult(m_need_stamina_cache, m_mode, m_reward_array, m_past_score));
            }

			return m_is_end_show_plate;
		}

		/// <summary>
		/// Builds the result post from the manager's counters and the stage master; is_perfect is
		/// true only when the cleared mission bits equal MISSION_PERFECT_BIT exactly.
		/// </summary>
		private static void CommunicatePuzzleResult(bool _stage_clear_flag, System.Action<WWWReceivedBaseModel> _on_success, System.Action<WWWReceivedBaseModel> _on_cancel, System.Action _on_offline)
		{
			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

			ConnectionClient http_client = new ConnectionClient();

			PuzzleResultPost post = new PuzzleResultPost();
			post.SetStageType(puzzle_mgr.StageCategory);
			StageMastersBase stage_mst = GameDataManager.PuzzleStageConfig.SearchPuzzleStageData(puzzle_mgr.StageMastersID, puzzle_mgr.StageCategory);
			post.SetStageMastersID(stage_mst.Id);
			post.SetStageKey(PlayData.StageStatus.StageKey);
			post.SetMoves(puzzle_mgr.CountMoves);
			// Play time is cut to whole seconds; for example, 12.9 becomes 12.
			post.SetPlayTimeSec((int)puzzle_mgr.PlayTime);
			post.SetStageClearFlag(_stage_clear_flag);

			byte mission_clear_bit = puzzle_mgr.GetClearedMissionBit();
			bool is_perfect = mission_clear_bit == PuzzleConfig.MISSION_PERFECT_BIT;
			post.SetCrownClearFlag(is_perfect);

            post.SetSubmissionClearBitFlag(mission_clear_bit);
            post.SetRotationCount(puzzle_mgr.CountTurn);
            post.SetMoveCount(puzzle_mgr.CountMove);
            post.SetGimmickCount(puzzle_mgr.CountGimmick);

            post.SetPlayHistorytext(puzzle_mgr.ConvertSolutionInfoToText());

            post.OnReceivedResponseEvent = http_client.OnReceivedPostResult;

			http_client.OnSuccessEvent = _on_success;
			http_client.OnCancelEvent = _on_cancel;
			http_client.SetOfflineEvent(_on_offline);
            http_client.DontCheckMasterVersion = true;
            http_client.WWWPost(post, post, true, 1.0f);
		}

		private void OnSuccess(WWWReceivedBaseModel _receive)
        {
			PuzzleResultReceived received_data = _receive as PuzzleResultReceived;
			if (received_data == null)
			{
				return;
			}

			// Stars and crowns from the reply are added to the local totals rather than replacing
			// them.
			PlayData.StageStatus.StarNum += received_data.StarNum;
			PlayData.PlayerData.CrownNum += received_data.CrownNum;
			PlayData.PlayerData.SetAvatarList(received_data.UserAvatarList);
            m_reward_array = received_data.RewardDataArray;

			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

			// イベントの場合はランキングの更新
			if (puzzle_mgr.StageCategory == StageConfig.eCategory.DAILY)
			{
				GetEventInfoReceived event_info = PlayData.StageStatus.EventInfo;
				// The previous event score is captured before UpdateRankerInfo below and is later
				// handed to the result task.
				m_past_score = new MenuPuzzleResultEvent.Score(event_info.MoveCount, event_info.RotationCount, event_info.GimmickCount);

				int moves = 0;
				int move_num = 0;
				int turn_num = 0;
				int gimmick_ctrl_num = 0;

				// The new counts replace the stored best only when fewer total moves were used or
				// no best exists yet (Moves <= 0). For example, with a best of 12, a run of 10
				// updates it, while a run of 14 keeps 12 and its breakdown.
				if (puzzle_mgr.CountMoves < PlayData.StageStatus.EventInfo.Moves || PlayData.StageStatus.EventInfo.Moves <= 0)
				{
					// 更新
					moves = puzzle_mgr.CountMoves;
					move_num = puzzle_mgr.CountMove;
					turn_num = puzzle_mgr.CountTurn;
					gimmick_ctrl_num = puzzle_mgr.CountGimmick;
				}
				else
				{
					// 既存のスコア
					moves = m_past_score.Moves;
					move_num = m_past_score.MoveNum;
					turn_num = m_past_score.TurnNum;
					gimmick_ctrl_num = m_past_score.GimmickControlNum;
				}
				PlayData.StageStatus.EventInfo.UpdateRankerInfo(received_data.OrderNo, moves, move_num, turn_num, gimmick_ctrl_num, received_data.RankingList);
			}

			StageConfig.eCategory cur_stg_ctgr = puzzle_mgr.StageCategory;
			if (cur_stg_ctgr == StageConfig.eCategory.NORMAL)
			{
				// For normal stages, an order number is kept only when the reply awards crowns.
				m_ranking_order_no = received_data.CrownNum > 0 ? received_data.OrderNo : 0;
			}
			else if (cur_stg_ctgr == StageConfig.eCategory.DAILY)
			{
				GetEventInfoReceived event_data = PlayData.StageStatus.EventInfo;

				// For daily stages, it is kept only when this run's moves are below the player's
				// ranking moves as read at this point.
				if (event_data != null && puzzle_mgr.CountMoves < event_data.PlayerRankingInfo.Moves)
				{
					m_ranking_order_no = received_data.OrderNo;
				}
			}

			puzzle_mgr.IsEnableAutoSave = false;

			// 戻る情報を削除
			puzzle_mgr.SavePuzzleReturnData(false);
			
			m_is_end_communicate = true;
        }

        private void OnCancel(WWWReceivedBaseModel _receive)
        {
            // 戻る情報を削除
			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

			puzzle_mgr.IsEnableAutoSave = false;

			puzzle_mgr.SavePuzzleReturnData(false);

            // タイトルへ戻ってもらう
            NetworkUtility.BackToTitleScene();
        }

        /// <summary>
        /// Offline counts as finished communication, so the clear flow goes on with m_reward_array
        /// still null.
        /// </summary>
        private void Offline()
        {
            m_is_end_communicate = true;
        }
    }// class

    /// <summary>
    /// Shows the result menu and applies progress and rewards in NORMAL and AUTO_CLEAR modes. On
    /// PLAY it opens the stage select before End acts on the final choice.
    /// </summary>
    public class PuzzleTaskResult : TaskBase
    {
        private enum ePhaseBegin
        {
            START,
            WAIT_SELECT,
            SELECTED,
        }

        private int m_retry_cns_stamina;
		private MenuPuzzleResultBase.eSelect m_select;
        private PuzzleConfig.eMode m_mode;

        private RewardData[] m_reward_ary;

		private ePhaseBegin m_phase_bgn;

        private bool m_is_loop_bgn;
        private bool m_is_looping;

		private MenuPuzzleResultEvent.Score m_past_score;

		//送信するアイテムID配列
		private int[] m_submission_item_id_array;

        public PuzzleTaskResult(int _retry_need_stamina, PuzzleConfig.eMode _mode, RewardData[] _reward_ary, MenuPuzzleResultEvent.Score _past_score)
        {
            m_retry_cns_stamina = _retry_need_stamina;
            m_mode = _mode;
            m_reward_ary = _reward_ary;
			m_past_score = _past_score;
		}

		public override bool Begin()
		{
            // 結果表示
            if (m_phase_bgn == ePhaseBegin.START)
            {
                m_phase_bgn = ePhaseBegin.WAIT_SELECT;

				// 進捗を保存（仮、次は手数を保存）
				if (m_mode == PuzzleConfig.eMode.NORMAL || m_mode == PuzzleConfig.eMode.AUTO_CLEAR)
				{
					UpdatePhase();
				}

				// 結果表示
				switch(PuzzleManager.GetInstance().StageCategory)
                {
                    case StageConfig.eCategory.NORMAL:   ShowResultMenu(); break;
                    case StageConfig.eCategory.DAILY: ShowEventResultMenu(); break;
                }
            }

			return (m_phase_bgn == ePhaseBegin.SELECTED);
		}

		private void UpdatePhase()
		{
			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

			int stage_masters_id = puzzle_mgr.StageMastersID;

			GameSaveData.StageClearStatus stage_cs = PlayData.StageStatus.SearchClearStatus(stage_masters_id);
			
			// The stage phase advances only the first time a stage is cleared.
			if(!stage_cs.IsCleared)
			{
				PlayData.StageStatus.UpdatePhase(puzzle_mgr.StageCategory);
			}
			

			RewardData.GetReward(m_reward_ary);

			if (puzzle_mgr.StageCategory == StageConfig.eCategory.NORMAL)
			{
				// AUTO_CLEAR records the perfect mission bits whatever missions were actually
				// cleared.
				byte mission_clear_bit = m_mode == PuzzleConfig.eMode.AUTO_CLEAR ? PuzzleConfig.MISSION_PERFECT_BIT : puzzle_mgr.GetClearedMissionBit();
				PlayData.StageStatus.UpdataStageStatus(stage_masters_id, puzzle_mgr.CountMoves, (int)puzzle_mgr.PlayTime, mission_clear_bit);
			}
		}

		private void ShowResultMenu()
        {
            PuzzleManager pzl_mngr = PuzzleManager.GetInstance();

            MenuUtil.CommonWindowSetting set_win = new MenuUtil.CommonWindowSetting();
            set_win.cont_id = "win_cnt_pzl_rst";
			// In tutorial play the window uses Close instead of Close2, and Setup receives false.
			bool is_enable_except_next = !pzl_mngr.IsTutorialPlay;
			set_win.win_type = is_enable_except_next
                ? CommonWindow.eWinType.Close2
                : CommonWindow.eWinType.Close;

			set_win.on_setup = x =>
            {
                MenuPuzzleResult pzl_rslt_pt = x.window_content.GetComponent<MenuPuzzleResult>();
				
                // 説明
				MenuPuzzleResultBase.SetupInfo setup_info = new MenuPuzzleResultBase.SetupInfo();
				setup_info.World = pzl_mngr.World;
				setup_info.Stage = pzl_mngr.Stage;
				setup_info.Mode = MenuPuzzleResultBase.ConvertPlayModeToResultMode(m_mode);

                // ミッション
                for (int i = 0; i < PuzzleConfig.MISSION_NUM; ++i)
                {
                    PuzzleConfig.Mission mission = pzl_mngr.GetMission(i);
                    if(mission == null) { continue; }
                    
                    MenuPuzzleResultBase.eMissionState mission_state = pzl_mngr.IsAchievedMission(i)
                        ? MenuPuzzleResultBase.eMissionState.Achived
                        : MenuPuzzleResultBase.eMissionState.Not;

                    setup_info.SetMissionData(i, mission, mission_state);
                }

				pzl_rslt_pt.OnSelect =
					(MenuPuzzleResultBase.eSelect _sel) =>
					{
						m_select = _sel;

						return true;
					};

				// 成績
				pzl_rslt_pt.Setup(setup_info, m_reward_ary, is_enable_except_next);
            };

			set_win.on_closed = () =>
			{
				// Closing without a choice counts as BACK.
				if (m_select == MenuPuzzleResultBase.eSelect.None)
				{
					m_select = MenuPuzzleResultBase.eSelect.BACK;
				}
				m_phase_bgn = ePhaseBegin.SELECTED;
			};

            MenuUtil.ShowMenu(set_win);
        }

		/// <summary>
		/// イベント用の結果メニューを表示
		/// </summary>
		private void ShowEventResultMenu()
		{
			MenuUtil.ShowMenu(
				new MenuUtil.CommonWindowSetting()
				{
					cont_id = "win_cnt_pzl_eve_rst",
					win_type = CommonWindow.eWinType.Close,
					on_setup =
						x =>
						{
							MenuPuzzleResultEvent menu_pzl_rslt_evnt = x.window_content.GetComponent<MenuPuzzleResultEvent>();
							MenuPuzzleResultBase.SetupInfo setup_info = new MenuPuzzleResultBase.SetupInfo();

							PuzzleManager pzl_mngr = PuzzleManager.GetInstance();

							setup_info.World = pzl_mngr.World;
							setup_info.Stage = pzl_mngr.Stage;
							setup_info.Mode = MenuPuzzleResultBase.ConvertPlayModeToResultMode(m_mode);

							menu_pzl_rslt_evnt.OnSelect =
								(MenuPuzzleResultBase.eSelect _sel) =>
								{
									m_select = _sel;

									return true;
								};

							// 獲得情報
							MenuPuzzleResultEvent.Score new_score = new MenuPuzzleResultEvent.Score(pzl_mngr.CountMove, pzl_mngr.CountTurn, pzl_mngr.CountGimmick);
							GetEventInfoReceived event_info = PlayData.StageStatus.EventInfo;
							menu_pzl_rslt_evnt.SetUp(setup_info, m_reward_ary, m_past_score, new_score, event_info.PlayerRankingInfo, event_info.RankingList);
						},

					on_closed = () =>
					{
						if (m_select == MenuPuzzleResultBase.eSelect.None)
						{
							m_select = MenuPuzzleResultBase.eSelect.BACK;
						}
						m_phase_bgn = ePhaseBegin.SELECTED;
					},
				});
		}

		public override bool Loop()
        {
            // メニューで選んだ後の処理
            if (!m_is_loop_bgn)
            {
                m_is_loop_bgn = true;

                // Only PLAY needs extra work: the stage select keeps PLAY with newly chosen items
                // or turns it into BACK. Any other choice ends Loop at once.
                if (m_select == MenuPuzzleResultBase.eSelect.PLAY)
                {
					//ゲームクリア時に「また遊ぶ」を押した場合ステージ選択メニュー表示
					m_is_looping = true;

                    PuzzleManager pzl_mngr = PuzzleManager.GetInstance();
                    if (pzl_mngr.StageCategory == StageConfig.eCategory.NORMAL)
                    {
                        MenuUtil.ShowNormalStageSelectMenu(
							pzl_mngr.StageMastersID,
                            x =>
                            {
                                m_is_looping = false;

                                m_select = (x != null && x.IsSelectedPlay)
                                    ? MenuPuzzleResultBase.eSelect.PLAY
                                    : MenuPuzzleResultBase.eSelect.BACK;

                                m_submission_item_id_array = x != null ? x.SelectedSubmissionIDArray : null;
							},
							null,
							MenuManager.ePriority.LAST
						);
                    }
                    else
                    {
                        MenuUtil.ShowEventStageSelectMenu(
                            PlayData.StageStatus.EventInfo,
                            x =>
                            {
                                m_is_looping = false;

                                m_select = (x != null && x.IsSelectedPlay)
                                    ? MenuPuzzleResultBase.eSelect.PLAY
                                    : MenuPuzzleResultBase.eSelect.BACK;

                                m_submission_item_id_array = null;
							},
							null,
							MenuManager.ePriority.LAST
						);

					}
                }
            }

            // Stays false until the stage select's callback clears m_is_looping.
            return !m_is_looping;
        }

		public override bool End()
        {
            // Any choice not listed, such as None, leaves for the field.
            switch (m_select)
            {
                case MenuPuzzleResultBase.eSelect.BACK:      ChangeSceneField(false); break; // 戻る
                case MenuPuzzleResultBase.eSelect.NEXT:      ChangeSceneField(true);  break; // 次へ
                case MenuPuzzleResultBase.eSelect.PLAY:      PlayStage();             break; // プレイ
                case MenuPuzzleResultBase.eSelect.REPLAY:    ReplayStage();           break; // また遊ぶ
                default:        ChangeSceneField(false);         break;
            }

            return true;
        }


		private void ChangeSceneField(bool _is_sel_next)
        {
            PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();
            puzzle_mgr.QuitPuzzle(true, m_select == MenuPuzzleResultBase.eSelect.NEXT);
        }

        private void PlayStage()
        {
            PuzzleManager.GetInstance().Retry(m_submission_item_id_array);
        }

        private void ReplayStage()
        {
            PuzzleManager.GetInstance().ReloadStage(m_submission_item_id_array);
        }
    }// class

    /// <summary>
    /// Clears the return data with auto-save off, then changes to the field scene with the clear
    /// flag and the selected world ID.
    /// </summary>
    public class PuzzleTaskEnd : TaskBase
    {
        private bool m_is_cleared;
		private int m_select_world_masters_id;

		public PuzzleTaskEnd(bool _is_cleared, int _sel_world_masters_id)
		{
			m_is_cleared = _is_cleared;
			m_select_world_masters_id = _sel_world_masters_id;
		}

		public override bool Begin()
		{
			// 戻る情報を削除
			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

			puzzle_mgr.IsEnableAutoSave = false;

			puzzle_mgr.SavePuzzleReturnData(false);

			return true;
		}

        public override bool Loop()
        {
            return true;
        }

        public override bool End()
        {
			ChangeSceneParamPuzzle param = new ChangeSceneParamPuzzle();
			param.sel_fld_obj_id = m_select_world_masters_id;
			param.is_clear = m_is_cleared;

			AbstractManager<SceneManager>.GetInstance().ChangeScene(SceneManager.eSceneType.Field, param);

			return true;
        }
    }// class

    /// <summary>
    /// Drives a gimmick from a touch, a drag or a batch of areas through a GimmickEventController.
    /// During a drag, Loop replays the event for each queued parameter or while the button stays
    /// down. Areas touched by the player (not the auto-solver) are collected and, if there are
    /// enough, recorded as one control step. End counts gimmick use for missions, updates guides,
    /// and then either triggers a fall or saves return data.
    /// </summary>
    public class PuzzleTaskControlGimmick : TaskBase
    {
        private PuzzleConfig.GimmickEventType m_evt_type;

        private GimmickEvent.ControlGimmickParam m_cur_param;
        /// <summary>
        /// Pending parameters for batch or drag control; the array constructor fills it and takes
        /// the first one as m_cur_param.
        /// </summary>
        private Queue<GimmickEvent.ControlGimmickParam> m_param_que = new Queue<GimmickEvent.ControlGimmickParam>();

        private PuzzleStageController.PuzzleObjectData m_pzl_obj_dat;
        private GimmickEvent.GimmickEventController m_evt_ctrl;

        /// <summary>
        /// Set by AbortTask; Loop stops repeating the drag once it is set.
        /// </summary>
        private bool m_is_abort_task;

        private bool m_is_reserve_fall_task;

        //ターゲットしたギミックオブジェクトを制御したらtrue
        private bool m_is_use_gimmick;

        // このタスクで操作したギミック
        private List<IntVector2> m_gmk_ctrl_list = new List<IntVector2>();

        // 開始
        public PuzzleTaskControlGimmick(GimmickEvent.ControlGimmickParam _param, PuzzleConfig.GimmickEventType _type)
        {
            m_evt_ctrl = new GimmickEvent.GimmickEventController();

            SetParameter(_param, _type);
        }

        // 一括開始
        public PuzzleTaskControlGimmick(GimmickEvent.ControlGimmickParam[] _param, PuzzleConfig.GimmickEventType _type)
        {
            m_evt_ctrl = new GimmickEvent.GimmickEventController();

            SetParameter(_param, _type);
        }


        //パズルオブジェクト動作中断プロパティ
        public bool IsAbortTask
        {
            get{ return m_is_abort_task;  }
        }

        //フォールタスク動作予約フラグ
        public bool IsReserveFallTask
        {
            get{ return m_is_reserve_fall_task;  }
            set{ m_is_reserve_fall_task = value;  }
        }

        /// <summary>
        /// When true, End updates the gimmick-use mission and count and, unless a fall is reserved,
        /// saves return data.
        /// </summary>
        public bool IsReserveUseGimmick {
            get;
            set;
        }

        public override bool Begin()
        {
            PuzzleStageController stg_ctrl = AbstractManager<PuzzleStageController>.GetInstance();

            // When no gimmick is focused at the touched area, Begin returns without starting an
            // event.
            m_pzl_obj_dat = stg_ctrl.FocusGimmick(m_cur_param.cur_touch_area);
            if (m_pzl_obj_dat == null)
            {
                return true;
            }


            //----ドラッグガイド表示
            bool is_valid_drag = m_evt_type == PuzzleConfig.GimmickEventType.OnDrag;
            if (is_valid_drag)
            {
                // Dequeues the next parameter only when the queue is not empty; with the
                // single-parameter constructor nothing changes.
                AdvancePatameter();
                // ドラッグでギミックを制御する場合、移動させるギミックにガイドを表示する
                AbstractManager<UIInputGuide>.GetInstance().ShowArrow(
                    m_pzl_obj_dat.PuzzleObject.transform,
                    UIInputGuide.eArrow.NONE
                    );

                stg_ctrl.HideReachableArea(true);
            }

            SetEvent(m_pzl_obj_dat, m_cur_param, m_evt_type);

            PuzzleManager pzl_mngr = PuzzleManager.GetInstance();
            if (!pzl_mngr.IsAutoSolve)
            {
                // For player input the touched area is recorded first; in a drag, each further
                // area is added through OnGimmickControl.
                AddControlGimmickArea(m_cur_param.cur_touch_area);

                if (is_valid_drag)
                {
                    // ギミックを制御するイベント
                    m_evt_ctrl.OnGimmickControl =
                        (area) =>
                        {
                            AddControlGimmickArea(area);
                        };
                }
            }

            return true;
        }

        public override bool Loop()
        {
            bool result = m_evt_ctrl.Update();


            if (m_evt_type == PuzzleConfig.GimmickEventType.OnDrag)
            {
                // A drag continues while queued parameters remain or the button is held.
                bool is_drag = m_param_que.Count > 0 || InputManager.IsButtonDown(0);

                // When the current event is done and the drag goes on, the next parameter is
                // taken, the event phase is reset and Loop keeps running. Otherwise Loop ends if
                // no drag has begun, or whenever the task was aborted, since && binds before ||.
                if (is_drag && result && !IsAbortTask)
                {
                    if (m_param_que.Count > 0)
                    {
                        AdvancePatameter();
                    }
                    // ドラッグが継続しているかつ、TaskControllGimmickが完了したので次のイベント再生
                    ResetEvent();
                    result = false;
                }
                else if (!is_drag && m_evt_ctrl.Phase == GimmickEvent.ePhase.Begin || IsAbortTask)
                {
                    // 開始していないのにドラッグしていなければ、おそらく最初にタッチした瞬間
                    result = true;
                }
            }

            return result;
        }

        public override bool End()
        {
            m_evt_ctrl.End();

            PuzzleManager pzl_mngr = PuzzleManager.GetInstance();

            // 実際にギミックを操作していた場合、手数を増やす
            if (IsReserveUseGimmick)
            {   
                PuzzleConfig.PuzzleObjectInfo pzl_obj_inf = GameDataManager.PuzzleConfig.SearchPuzzleObjectInfo(m_pzl_obj_dat.ID);
                pzl_mngr.UpdateMission(PuzzleConfig.MissionType.UseGimmickLimit, new object[]{(int)pzl_obj_inf.pzl_obj_type});
                pzl_mngr.AddGimmickNum();
            }

            PuzzleStageController stg_ctrl = AbstractManager<PuzzleStageController>.GetInstance();

            stg_ctrl.UnFocusGimmick();
            bool is_valid_drag = m_evt_type == PuzzleConfig.GimmickEventType.OnDrag;
            if (is_valid_drag)
            {
                // ドラッグが終了した場合はガイド非表示
                AbstractManager<UIInputGuide>.GetInstance().HideArrow();

                if (!IsReserveFallTask)
                {
                    stg_ctrl.ShowReachableAreaGuide();
                }
            }

            // 複数の場所を触った時はマスに戻る情報も記録する
            int gmk_ctrl_num = m_gmk_ctrl_list.Count;
            // A drag needs at least two areas because its first entry is the start point; a touch
            // or batch needs one. For example, a drag over A then B records [A, B], while a drag
            // that never moved records only A and is skipped.
            bool is_add_gimmick = is_valid_drag ? gmk_ctrl_num >= 2 : gmk_ctrl_num >= 1;
            if (is_add_gimmick)
            {
                pzl_mngr.AddControlGimmick(m_gmk_ctrl_list.ToArray());
				pzl_mngr.FixControlGimmick();            
                PuzzleManager.GetInstance().ActWalkOrGimmick();
            }

            // A reserved fall hands off to FallPuzzleObject instead of saving return data here.
            if (IsReserveFallTask)
            {
                pzl_mngr.FallPuzzleObject();
            }
            else if (IsReserveUseGimmick)
            {
                pzl_mngr.UpdatePuzzleReturnData();
            }

            return true;
        }

        /// <summary>
        /// Also passes the parameter to the event controller, which both constructors create before
        /// calling here.
        /// </summary>
        public void SetParameter(GimmickEvent.ControlGimmickParam _param, PuzzleConfig.GimmickEventType _type)
        {
            m_evt_type = _type;
            m_cur_param = _param;

            if (m_evt_ctrl != null) {
                m_evt_ctrl.SetControllParam(m_cur_param);
            }
        }

        public void SetParameter(GimmickEvent.ControlGimmickParam[] _params, PuzzleConfig.GimmickEventType _type)
        {
            // A null or empty array leaves m_cur_param unset and the queue as its initializer
            // created it.
            if (Utility.IsNullOrEmpty(_params)) { return; }

            m_param_que  = new Queue<GimmickEvent.ControlGimmickParam>(_params);
            SetParameter( m_param_que.Dequeue(), _type );
        }

        private void AdvancePatameter()
        {
            if (m_param_que.Count <= 0) { return; }

            m_cur_param = m_param_que.Dequeue();
            SetParameter( m_cur_param, m_evt_type );
        }

        /// <summary>
        /// Takes the object's event for the given type and starts it with the object data, the
        /// parameter and this task.
        /// </summary>
        private void SetEvent(
            PuzzleStageController.PuzzleObjectData _pod,
            GimmickEvent.ControlGimmickParam _param,
            PuzzleConfig.GimmickEventType _type)
        {
            GimmickEvent.GimmickEventBase pzl_obj_evt = _pod.PuzzleObject.GetEvent(_type);

            m_evt_ctrl.SetEvent(pzl_obj_evt);
            m_evt_ctrl.SetPuzzleObjectData(_pod);
            m_evt_ctrl.SetControllParam(_param);
            m_evt_ctrl.SetTask(this);

            m_evt_ctrl.Begin();
        }

        private void ResetEvent()
        {
            m_evt_ctrl.ResetPhase();
        }

        // ギミックを制御した際に記憶する
        private void AddControlGimmickArea(IntVector2 _area)
        {
            m_gmk_ctrl_list.Add(_area);
        }

        /// <summary>
        /// Only sets the flag that Loop reads; it does not stop the event itself.
        /// </summary>
        public void AbortTask()
        {
            m_is_abort_task = true;
        }
    }
}// class
