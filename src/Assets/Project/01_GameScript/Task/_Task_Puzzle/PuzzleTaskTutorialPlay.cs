/*
 * Runs the scripted tutorial stage and the auto-solver, plus the small guide tasks they use.
 * PuzzleTaskTutorialPlay plays a fixed list of guide tasks one at a time in its own TaskManager
 * once the puzzle is in Play. Each move or turn guide sets a condition on PuzzleManager, clears it
 * when that action begins and finishes when it ends. PuzzleTaskAutoSolve loads solution data or a
 * replay text, blocks touch input and issues one step per Loop call whenever no puzzle task is
 * running.
 */
using UnityEngine;
using System.Linq;

public partial class PuzzleTask
{
	public class PuzzleTaskTutorialPlay : TaskBase
	{
		/// <summary>
		/// Explanation windows, each followed by the move or turn it asks for; the tasks are built
		/// once, so this sequence plays once.
		/// </summary>
		private TaskBase[] m_tutorial_task_array;

		private int m_task_length;
		private int m_cur_idx;
		private TaskManager m_task_manager;

		public PuzzleTaskTutorialPlay()
		{
			m_tutorial_task_array = new TaskBase[]
			{
				// 1コマ目
				new PuzzleTask.PuzzleTaskGuideTutorial(TutorialConfig.TOTORIAL_ID_MOVE_CHARA),
				new PuzzleTask.PuzzleTaskGuideMove(new IntVector2(5, 5)),
				new PuzzleTask.PuzzleTaskGuideMove(new IntVector2(1, 5)),

				// 2コマ目
				new PuzzleTask.PuzzleTaskGuideTutorial(TutorialConfig.TOTORIAL_ID_TURN),
				new PuzzleTask.PuzzleTaskGuideTurn(PuzzleConfig.TurnDirection.Right),
				new PuzzleTask.PuzzleTaskGuideTutorial(TutorialConfig.TOTORIAL_ID_TURN_NUM),

				// 3コマ目
				new PuzzleTask.PuzzleTaskGuideTutorial(TutorialConfig.TOTORIAL_ID_GET_PIECE),
				new PuzzleTask.PuzzleTaskGuideMove(new IntVector2(3, 5)),

				// 4コマ目
				new PuzzleTask.PuzzleTaskGuideTutorial(TutorialConfig.TOTORIAL_ID_STAR_MISSION),

				// 5コマ目
				new PuzzleTask.PuzzleTaskGuideTutorial(TutorialConfig.TOTORIAL_ID_DOOR),
				new PuzzleTask.PuzzleTaskGuideTurn(PuzzleConfig.TurnDirection.Left),
				new PuzzleTask.PuzzleTaskGuideTurn(PuzzleConfig.TurnDirection.Left),
				new PuzzleTask.PuzzleTaskGuideMove(new IntVector2(3, 5)),
			};

			m_task_length = Utility.GetArrayLength(m_tutorial_task_array);
			m_cur_idx = 0;

			m_task_manager = new TaskManager();
		}

		public override bool Begin()
		{
            PuzzleManager pzl_mngr = PuzzleManager.GetInstance();
			// Begin waits until the puzzle reaches Play, which PuzzleTaskTutorial.End sets.
			return pzl_mngr.GetState() == PuzzleManager.State.Play;
		}

		public override bool Loop()
		{
			bool result = false;

			// A guide task is added only when the inner manager is idle, so the tasks run strictly
			// in array order. With the 13 tasks above, the 14th idle check ends Loop.
			if(!m_task_manager.IsRunning)
			{
				// チュートリアル再生
				if(m_cur_idx < m_task_length)
				{
					m_task_manager.AddTask(m_tutorial_task_array[m_cur_idx]);

					m_cur_idx++;
				}
				else
				{
					// 再生終了
					result = true;
				}
			}

			// The inner manager is updated on every call, including the call that adds a task.
			m_task_manager.Update();

			return result;
		}

		public override bool End()
		{
			return true;
		}
	}// class

    public class PuzzleTaskAutoSolve : TaskBase
    {
        private int m_world;
        private int m_stage;

		private PuzzleSolutionConfig.eSolutionDataType m_type;

		private AutoSolveManager m_solve_mngr;

		/// <summary>
		/// Empty selects solution data by world, stage and type; non-empty selects replay mode.
		/// </summary>
		private string m_replay_text;

		/// <summary>
		/// Begin repeats until Play, so loading happens only on the first call.
		/// </summary>
		private bool m_is_first_bgn;

		public PuzzleTaskAutoSolve(
            int _world,
            int _stage,
			PuzzleSolutionConfig.eSolutionDataType _type,
			AutoSolveManager _mngr
        )
        {
			m_world = _world;
			m_stage = _stage;
			m_type = _type;
			m_solve_mngr = _mngr;

			m_replay_text = string.Empty;

			m_is_first_bgn = true;
		}

		public PuzzleTaskAutoSolve(AutoSolveManager _mngr, string _replay_text)
		{
			m_world = 0;
			m_stage = 0;
			m_type = PuzzleSolutionConfig.eSolutionDataType.OTHER_USER;
			m_solve_mngr = _mngr;

			m_replay_text = _replay_text;

			m_is_first_bgn = true;
		}

		public override bool Begin()
        {
			if (m_is_first_bgn)
			{
				m_is_first_bgn = false;

				// 情報をロード
				if (string.IsNullOrEmpty(m_replay_text))
				{
					m_solve_mngr.LoadData(m_world, m_stage, m_type);

					// If loading fails, Begin ends without blocking input, and Loop ends on its
					// first call because IsLoaded is false.
					if (!m_solve_mngr.IsLoaded)
					{
						return true;
					}
				}
				else
				{
					// Replay mode skips the IsLoaded check here; Loop still ends at once if
					// IsLoaded is false.
					m_solve_mngr.SetupReplayData(m_replay_text);
				}

				// タッチを受け付けないように設定
				PuzzleManager.GetInstance().SetActiveInput(false);
			}

			bool result = PuzzleManager.GetInstance().GetState() == PuzzleManager.State.Play;

			return result;
        }

        public override bool Loop()
        {
            PuzzleManager.State cur_pzl_state = PuzzleManager.GetInstance().GetState();
			// The TurnOver and EmptyLife states stop the solver, as does missing data.
			bool is_error = !m_solve_mngr.IsLoaded || (cur_pzl_state == PuzzleManager.State.TurnOver || cur_pzl_state == PuzzleManager.State.EmptyLife);
            if(is_error)
            {
                return true;
            }

			bool result = false;

			// Waits while any puzzle task runs or the manager is paused, so each step finishes
			// before the next is issued.
			bool is_end_control = PuzzleManager.GetInstance().IsRunningPuzzleTask || m_solve_mngr.IsPause;

			if(is_end_control)
			{
				return false;
			}

			PuzzleSolutionConfig.SolutionInfo info = m_solve_mngr.GetNext();
			ExecuteStep(info);
			// A null step marks the end of the solution; ExecuteStep ignores it.
			result = info == null;

			return result;
		}

		public override bool End()
		{
			// 情報をアンロード
			m_solve_mngr.UnloadData();

			// 終了していない場合は、強制的に終了する
			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();
			// Any state other than Clear, including failure or missing data, quits the puzzle.
			if (puzzle_mgr.GetState() != PuzzleManager.State.Clear)
			{
				puzzle_mgr.QuitPuzzle(false, false);
			}

			return true;
		}

		private void ExecuteStep(PuzzleSolutionConfig.SolutionInfo _info)
		{
			if(_info == null)
			{
				return;
			}

			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

			switch(_info.Type)
			{
				case PuzzleSolutionConfig.eInputType.Turn:
				{
					puzzle_mgr.TurnStage(_info.Turn, 0f);
					break;
				}// case

				case PuzzleSolutionConfig.eInputType.Move:
				{
					// Only the first touch area is used for a move.
					puzzle_mgr.MoveChara(_info.TouchAreaArray[0]);
					break;
				}// case

				case PuzzleSolutionConfig.eInputType.Gimmick:
				{
					if(Utility.IsNullOrEmpty(_info.TouchAreaArray))
					{
						break;
					}

					// パラメータに変換
					GimmickEvent.ControlGimmickParam[] ctrl_gmck_params = _info.TouchAreaArray
						.Select(x => new GimmickEvent.ControlGimmickParam(){ cur_touch_area = x })
						.ToArray();

					// ドラッグ式か、一括処理式か
					PuzzleConfig.GimmickEventType type = ctrl_gmck_params.Length == 1
						? PuzzleConfig.GimmickEventType.OnTouch
						: PuzzleConfig.GimmickEventType.AllControll;

					puzzle_mgr.ControlGimmick(type, ctrl_gmck_params);
					break;
				}// case

				default:
				{
					break;
				}// case
			}
		}
	}// class

	/// <summary>
	/// Opens one tutorial window and finishes when it closes; an ID with no tutorial data finishes
	/// at once.
	/// </summary>
	public class PuzzleTaskGuideTutorial : TaskBase
	{
		private int m_tutorial_id;

		private bool m_is_closed;

		public PuzzleTaskGuideTutorial(int _tutorial_id)
		{
			m_tutorial_id = _tutorial_id;
			m_is_closed = false;
		}

		public override bool Begin()
		{
			TutorialConfig.TutorialData data = GameDataManager.TutorialConfig.SearchTutorialData(m_tutorial_id);
			if(data != null)
			{
				MenuUtil.ShowTutorialWindow(
					m_tutorial_id,
					MenuManager.ePriority.IMMEDIATE,
					false,
					() =>
					{
						m_is_closed = true;
					}
				);
			}
			else
			{
				m_is_closed = true;
			}

			return true;
		}

		public override bool Loop()
		{
			return m_is_closed;
		}

		public override bool End()
		{
			return true;
		}// func
	}// class

	/// <summary>
	/// Limits moves with SetMoveCondition and waits for the next move to end. The condition is
	/// cleared as soon as a move starts, and End removes both handlers.
	/// </summary>
	public class PuzzleTaskGuideMove : TaskBase
	{
		private IntVector2 m_target_area;

		private bool m_is_move_end;

		public PuzzleTaskGuideMove(IntVector2 _target_area)
		{
			m_target_area = _target_area;
		}

		public override bool Begin()
		{
			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

			puzzle_mgr.SetMoveCondition(m_target_area);
			puzzle_mgr.MoveCharaBeginEvent += MoveCharaBeginEvent;
			puzzle_mgr.MoveCharaEndEvent += MoveCharaEndEvent;

			return true;
		}

		public override bool Loop()
		{
			return m_is_move_end;
		}

		public override bool End()
		{
			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();
			puzzle_mgr.MoveCharaBeginEvent -= MoveCharaBeginEvent;
			puzzle_mgr.MoveCharaEndEvent -= MoveCharaEndEvent;

			return true;
		}

		private void MoveCharaBeginEvent()
		{
			PuzzleManager.GetInstance().ResetMoveCondition();
		}

		private void MoveCharaEndEvent()
		{
			m_is_move_end = true;
		}
	}// class

	/// <summary>
	/// Works like the move guide, for a required turn direction.
	/// </summary>
	public class PuzzleTaskGuideTurn : TaskBase
	{
		private PuzzleConfig.TurnDirection m_turn_direction;

		private bool m_is_turn_end;

		public PuzzleTaskGuideTurn(PuzzleConfig.TurnDirection _turn_direction)
		{
			m_turn_direction = _turn_direction;
		}

		public override bool Begin()
		{
			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

			puzzle_mgr.SetTurnCondition(m_turn_direction);
			puzzle_mgr.TurnBeginEvent += TurnBeginEvent;
			puzzle_mgr.TurnEndEvent += TurnEndEvent;

			return true;
		}

		public override bool Loop()
		{
			return m_is_turn_end;
		}

		public override bool End()
		{
			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();
			puzzle_mgr.TurnBeginEvent -= TurnBeginEvent;
			puzzle_mgr.TurnEndEvent -= TurnEndEvent;

			return true;
		}

		private void TurnBeginEvent(PuzzleConfig.TurnDirection _turn_dir)
		{
			PuzzleManager.GetInstance().ResetTurnCondition();
		}

		private void TurnEndEvent(PuzzleConfig.TurnDirection _turn_dir)
		{
			m_is_turn_end = true;
		}
	}// class
}// class
