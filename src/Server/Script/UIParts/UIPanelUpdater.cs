using UnityEngine;

/// <summary>
/// UIPanelをイジるやつ.
/// 通常はパネル配下の更新を行わないが、したい場合は
/// UpdatePanel()を噛ませてほしい.
/// </summary>
public class UIPanelUpdater : MonoBehaviour
{

	UIPanel m_panel;
	UIPanel Panel{
		get
		{
			if (m_panel == null) {
				m_panel = GetComponent<UIPanel>();
			}

			return m_panel;
		}
	}

	int		m_update_frame;

	float	m_update_sec;

	/// <summary>
	/// 更新
	/// </summary>
	public void UpdatePanel()
	{
		// One frame only: the first Update consumes it and stays dynamic, and the next finds
		// nothing left, makes the panel static and disables itself.
		m_update_frame = 1;
		SetDynamic();
		enabled = true;
	}

	/// <summary>
	/// 指定秒間更新
	/// </summary>
	/// <param name="_sec"></param>
	public void UpdatePanel(float _sec)
	{
		// Replaces any remaining time rather than adding to it.
		m_update_sec = _sec;
		SetDynamic();
		enabled = true;
	}

	/// <summary>
	/// 更新オン
	/// </summary>
	void SetDynamic()
	{
		__SetStatic( false );
	}

	/// <summary>
	/// 更新オフ
	/// </summary>
	void SetStatic()
	{
		__SetStatic( true );
	}

	void __SetStatic(bool _is_static )
	{
		if (Panel == null) {
			return ;
		}
		Panel.widgetsAreStatic = _is_static;
	}
	
	// Update is called once per frame
	void Update ()
	{

		bool do_something = UpdateFrame();
		// Compound assignment always evaluates UpdateTimer, so both counters advance every frame.
		do_something |= UpdateTimer();

		if (do_something) {
			SetDynamic();
		} else {
			SetStatic ();
			this.enabled = false;
		}
	}

	/// <summary>
	/// 処理フレーム更新
	/// </summary>
	/// <returns>続行ならtrue</returns>
	bool UpdateFrame()
	{
		if (m_update_frame <= 0) {
			return false;
		}

		m_update_frame--;
		return true;
	}

	/// <summary>
	/// 処理時間更新
	/// </summary>
	/// <returns>続行ならtrue</returns>
	bool UpdateTimer()
	{
		if (m_update_sec <= 0.0f) {
			return false;
		}
		
		// Clamped at 0. The frame that reaches 0 still counts, so the panel turns static one frame
		// later.
		m_update_sec = Mathf.Max(m_update_sec - TimeManager.DeltaTime, 0.0f);

		return true;
	}

}
