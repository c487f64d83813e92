/*
 * Tracks time for the game. A static elapsed clock is advanced in Update by Unity's frame delta,
 * and a game-speed scale applies only to DeltaTime. A stack saves and restores that scale. A
 * server clock is extrapolated from the last value it was given, using the elapsed clock.
 */
using System.Collections.Generic;
using UnityEngine;

//================================================================================
// 時間管理
//================================================================================
public class TimeManager : AbstractManager<TimeManager>
{
	//============================================================
	// メンバー変数宣言
	//============================================================
	private static double	sm_elapsed_time	= 0.0;			// 起動からの経過時間(スケールなし)

	private float			m_time_scale	= 1.0f;			// ゲーム内の時間スケール
	private Stack<float>	m_setting_stack	= new Stack<float>();
	private long			m_server_time	= System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	private double			m_server_time_received_at = 0.0;	// サーバー時間を受け取った時の経過時間

	//============================================================
	// ゲッター
	//============================================================
	// スケールを掛けたフレームの経過時間
	public static float DeltaTime
	{
		get
		{
			TimeManager inst = GetInstance();
			// When no instance exists, the scale falls back to 1, so callers get Unity's own
			// delta.
			return Time.deltaTime * ((inst != null) ? inst.m_time_scale : 1.0f);
		}
	}

	// スケールを掛けないフレームの経過時間
	public static float DeltaRealTime { get { return Time.deltaTime; } }

	// 起動からの経過時間(スケールなし)
	public static float ElapsedTime { get { return (float)sm_elapsed_time; } }

	// 時間スケール
	public float TimeScale
	{
		get { return m_time_scale; }
		set { m_time_scale = value; }
	}

	// サーバー時間(UNIX時間)。受け取ってからの経過分を進めて返す
	public long ServerTime
	{
		// Adds the whole seconds elapsed since the last set: set to 1000 at elapsed 10.0 and read
		// at 25.7 gives 1000 + 15 = 1015. Before any set, it counts from the device's UTC time at
		// creation, with the received mark at 0.
		get { return m_server_time + (long)(sm_elapsed_time - m_server_time_received_at); }
		set
		{
			m_server_time = value;
			m_server_time_received_at = sm_elapsed_time;
		}
	}

	//============================================================
	// 設定の退避/復帰
	//============================================================
	public void PushSetting()
	{
		m_setting_stack.Push(m_time_scale);
	}

	public void PopSetting()
	{
		// Popping an empty stack keeps the current scale.
		if(m_setting_stack.Count > 0)
		{
			m_time_scale = m_setting_stack.Pop();
		}
	}

	//============================================================
	// Update( モノビヘイビア )
	//============================================================
	private void Update()
	{
		sm_elapsed_time += Time.deltaTime;
	}
}
