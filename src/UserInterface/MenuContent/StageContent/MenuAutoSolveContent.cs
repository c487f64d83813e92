/*
 * A two-choice menu: watch the example for free, or clear automatically for pay. Both buttons go
 * through Select, which reports the choice to OnSelect and then closes m_pop_num_select menus, 1
 * unless MenuPopNumSelect is set.
 */
using UnityEngine;
using System;

/// <summary>
/// <see cref="StageContent.MenuAutoSolveContent"/>
/// 
/// WINDOW_ID=win_cnt_auto_solve
/// 
/// お手本の選択(無料:お手本を見る / 有料:自動でクリア)
/// </summary>
public class MenuAutoSolveContent : MenuContentBase
{
	public enum eSelect
	{
		FREE,		//!< お手本を見る
		PAY,		//!< 自動でクリア
	}

	#region Member Variables

	private int m_pop_num_select = 1;		//!< 選んだ時に閉じるメニューの数

	#endregion

	#region Public Properties

	public int				MenuPopNumSelect	{	set { m_pop_num_select = value; }	}
	public Action<eSelect>	OnSelect			{	get;	set;	}		//!< 選ばれた時(閉じる前)

	#endregion

	#region Private Functions

	private void OnButtonClickFree(CommonButton.ClickArg _arg)
	{
		Select(eSelect.FREE);
	}

	private void OnButtonClickPay(CommonButton.ClickArg _arg)
	{
		Select(eSelect.PAY);
	}

	private void Select(eSelect _select)
	{
		if (OnSelect != null)
		{
			// The handler runs before Close, while this menu is still open.
			OnSelect(_select);
		}
		Close(m_pop_num_select);
	}

	#endregion
}
