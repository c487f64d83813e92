/*
 * Runs one gimmick event through a fixed phase sequence and holds the data and task that event
 * needs. Callers fill CEventInfo through SetPuzzleObjectData and SetControllParam and store the
 * running task with SetTask. They then call Update on each frame, or use UpdateForCoroutine;
 * Update moves PreBegin to Begin, Loop, End and Finished each time the matching event hook returns
 * true. The controller's own Begin and End are outside that sequence and only forward to
 * OnEventBusy and OnEventIdle. Events call back into the Reserve and Abort methods, which pass
 * m_task on, and into AddGimmickControl, which passes the area to OnGimmickControl.
 */
using System;
using System.Collections;
using Puzzle;

namespace GimmickEvent
{
	/// <summary>
	/// イベントに渡すもろもろの情報
	/// </summary>
	public class CEventInfo
	{
		public PuzzleStageController.PuzzleObjectData running_gimmick_data;
		public PuzzleStageController.PuzzleObjectData effected_pzl_obj_data;
		public ControlGimmickParam ctrl_gmk_param;
	}

	/// <summary>
	/// ギミックのイベントコントローラー
	/// </summary>
	public class GimmickEventController
	{
		public GimmickEventController()
		{
			m_phase = ePhase.PreBegin;
			m_evt_info = new CEventInfo();
			m_event = null;
		}

		/// <summary>
		/// 現在のフェーズ
		/// </summary>
		public ePhase Phase
		{
			get { return m_phase; }
		}

		/// <summary>
		/// イベントファンクター
		/// </summary>
		public Action<IntVector2> OnGimmickControl { get; set; }


		public void SetEvent(GimmickEventBase _event)
		{
			// Every SetEvent restarts from PreBegin, even when _event is null.
			ResetPhase();

			m_event = _event;
			if (m_event == null)
			{
				return;
			}
		}

		/// <summary>
		/// 状態をすべてリセットする
		/// </summary>
		public void ResetPhase()
		{
			m_phase = ePhase.PreBegin;
		}

		/// <summary>
		/// IEventInfoにPuzzleObjectDataを設定
		/// </summary>
		public void SetPuzzleObjectData(PuzzleStageController.PuzzleObjectData _run_pod, PuzzleStageController.PuzzleObjectData _rcv_pod = null)
		{
			m_evt_info.running_gimmick_data = _run_pod;
			m_evt_info.effected_pzl_obj_data = _rcv_pod;
		}

		/// <summary>
		/// IEventInfoにControllGimmickParamを設定
		/// </summary>
		public void SetControllParam(ControlGimmickParam _param)
		{
			m_evt_info.ctrl_gmk_param = _param;
		}

		/// <summary>
		/// タスク動作中に、タスクを登録
		/// </summary>
		public void SetTask(PuzzleTask.PuzzleTaskControlGimmick _task)
		{
			m_task = _task;
		}

		/// <summary>
		/// イベントの更新
		/// </summary>
		public bool Update()
		{
			// With no event set, the run counts as finished at once.
			if (m_event == null)
			{
				return true;
			}

			// 前実行処理
			if (m_phase == ePhase.PreBegin)
			{
				// The phase checks are separate ifs, not else-ifs, so an event whose hooks all
				// return true runs PreBegin to End in a single Update. A hook that returns false
				// holds its phase, and that hook is called again on the next Update.
				m_event.PreBegin(m_evt_info, this);
				m_phase = ePhase.Begin;
			}

			// 開始処理
			if (m_phase == ePhase.Begin)
			{
				if (m_event.Begin(m_evt_info, this))
				{
					m_phase = ePhase.Loop;
				}
			}

			// ループ処理
			if (m_phase == ePhase.Loop)
			{
				if (m_event.Loop(m_evt_info, this))
				{
					m_phase = ePhase.End;
				}
			}

			// 終了処理
			if (m_phase == ePhase.End)
			{
				if (m_event.End(m_evt_info, this))
				{
					m_phase = ePhase.Finished;
				}
			}

			return m_phase == ePhase.Finished;
		}

		/// <summary>
		/// イベント処理をコルーチンとして
		/// </summary>
		public IEnumerator UpdateForCoroutine()
		{
			// Each false result yields null, which in a Unity coroutine waits one frame before the
			// next Update.
			while (!Update())
			{
				yield return null;
			}
		}

		public void Begin()
		{
			if (m_event == null)
			{
				return;
			}

			m_event.OnEventBusy(m_evt_info, this);
		}

		public void End()
		{
			if (m_event == null)
			{
				return;
			}

			m_event.OnEventIdle(m_evt_info, this);
		}


		/// <summary>
		/// 落下予約
		/// </summary>
		public void ReserveFallTask()
		{
			// Uses the task stored by SetTask, so SetTask has to be called before an event
			// reserves anything.
			GimmickEventUtil.ReserveFallTask(m_task);
		}

		/// <summary>
		/// ギミック操作予約
		/// </summary>
		public void ReserveUseGimmick()
		{
			GimmickEventUtil.ReserveUseGimmick(m_task);
		}

		/// <summary>
		/// ドラッグ中のギミックの操作を終了
		/// </summary>
		public void AbortDragGimmick()
		{
			GimmickEventUtil.AbortDragGimmick(m_task);
		}

		/// <summary>
		/// ギミック操作可能場所の追加
		/// </summary>
		public void AddGimmickControl(IntVector2 _area)
		{
			// The area is dropped when no listener is set.
			if (OnGimmickControl == null)
			{
				return;
			}

			OnGimmickControl(_area);
		}


		// フェーズ
		ePhase m_phase;

		/// <summary>
		/// ギミックに渡す情報
		/// </summary>
		CEventInfo m_evt_info;

		/// <summary>
		/// 実行タスク
		/// </summary>
		PuzzleTask.PuzzleTaskControlGimmick m_task;

		/// <summary>
		/// ギミックイベント
		/// </summary>
		GimmickEventBase m_event;
	}
}
