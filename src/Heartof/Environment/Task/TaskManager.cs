/*
 * Runs queued tasks one at a time, each passing through Begin, Loop and End, where a step is
 * called again on each Update until it returns true. When idle, Update takes the waiting task with
 * the smallest priority value. A step that returns true falls through to the next one within the
 * same Update. Tasks added while another runs wait in the list and are considered only after the
 * current one has finished.
 */
using System.Collections.Generic;

/// <summary>
/// タスク管理
/// タスクは1つずつ直列に実行する(優先度の値が小さいもの、同じなら先に追加したものから)
/// </summary>
public class TaskManager
{
	/// <summary>
	/// タスクの実行段階
	/// </summary>
	private enum ePhase
	{
		BEGIN,
		LOOP,
		END,
	}

	/// <summary>
	/// 登録タスク情報
	/// </summary>
	private class TaskInfo
	{
		public TaskBase	task;
		public int		prio;
		public ePhase	phase;
	}

	/// <summary>待機中のタスク(追加順)</summary>
	private List<TaskInfo>	m_wait_list	= new List<TaskInfo>();
	/// <summary>実行中のタスク</summary>
	private TaskInfo		m_cur_task	= null;

	/// <summary>
	/// 実行中または待機中のタスクがあるか
	/// </summary>
	public bool IsRunning
	{
		get { return (m_cur_task != null) || (m_wait_list.Count > 0); }
	}

	/// <summary>
	/// 直列タスクが存在するか(実行中のタスクの後に待機しているもの)
	/// </summary>
	public bool IsExistSeriesTask
	{
		get { return m_wait_list.Count > 0; }
	}

	/// <summary>
	/// タスクの追加(タスクの処理中からも追加可)
	/// </summary>
	/// <param name="_task">タスク</param>
	/// <param name="_prio">優先度(小さいほど先に実行)</param>
	public void AddTask(TaskBase _task, int _prio = 0)
	{
		if (_task == null)
		{
			return;
		}
		m_wait_list.Add(new TaskInfo() { task = _task, prio = _prio, phase = ePhase.BEGIN });
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void Update()
	{
		if (m_cur_task == null)
		{
			m_cur_task = PopNextTask();
			if (m_cur_task == null)
			{
				return;
			}
		}

		TaskInfo info = m_cur_task;
		if (info.phase == ePhase.BEGIN)
		{
			// A false return leaves the phase at BEGIN, so Begin is called again next Update.
			if (!info.task.Begin())
			{
				return;
			}
			info.phase = ePhase.LOOP;
		}
		if (info.phase == ePhase.LOOP)
		{
			if (!info.task.Loop())
			{
				return;
			}
			info.phase = ePhase.END;
		}
		// End is polled each Update until it returns true; the phase stays END meanwhile.
		if (info.task.End())
		{
			// 終了したので破棄
			if (m_cur_task == info)
			{
				m_cur_task = null;
			}
		}
	}

	/// <summary>
	/// 次に実行するタスクを取り出す
	/// </summary>
	private TaskInfo PopNextTask()
	{
		int idx = -1;
		for (int i = 0, size = m_wait_list.Count; i < size; ++i)
		{
			// The strict < keeps the first of equal priorities, e.g. prios [2, 1, 1] picks index
			// 1, which gives first-added order on ties.
			if (idx < 0 || m_wait_list[i].prio < m_wait_list[idx].prio)
			{
				idx = i;
			}
		}
		if (idx < 0)
		{
			return null;
		}
		TaskInfo info = m_wait_list[idx];
		m_wait_list.RemoveAt(idx);
		return info;
	}
}
