/*
 * Turns a button click into a new CommonWindowSetting built from Inspector fields, wrapped with
 * the click data in an AgentArg. The setting is sent through SendMessage to the named method on a
 * receiver, or opened directly with MenuUtil.ShowMenu when no receiver or method name is set.
 */
using UnityEngine;

//=========================================================================================
//  メニュー起動ボタン
//  同じオブジェクトの CommonButton の送信先をこのオブジェクト(OnClickButton)にしておくと、
//  押された時にインスペクタで設定したウィンドウ設定を作り、m_Receiver の m_FuncName に送る(送信先が無ければ自分で開く)。
//=========================================================================================
public class MenuLauncher : MonoBehaviour
{
	#region Define
	//  送信する引数
	public class AgentArg : CommonButton.ClickArg
	{
		public MenuUtil.CommonWindowSetting Setting;
	}
	#endregion

	#region Serialize
	[SerializeField] private GameObject					m_Receiver	= null;
	[SerializeField] private string						m_FuncName	= null;
	[SerializeField] private MenuManager.ePriority		m_Priority	= MenuManager.ePriority.LAST;
	[SerializeField] private CommonWindow.eWinType		m_WinType	= CommonWindow.eWinType.YesClose;
	[SerializeField] private string						m_MenuID	= null;
	[SerializeField] private string						m_ContID	= null;
	[SerializeField] private string						m_TextID	= null;
	#endregion

	#region Private
	//-----------------------------------------------------------------------------------------
	//  ボタンが押された
	//-----------------------------------------------------------------------------------------
	private void OnClickButton( CommonButton.ClickArg _arg )
	{
		AgentArg arg = new AgentArg();
		// A null click argument still produces an AgentArg, with the click fields left at their
		// defaults.
		if( _arg != null )
		{
			arg.Button			= _arg.Button;
			arg.MouseButton		= _arg.MouseButton;
			arg.ScreenPosition	= _arg.ScreenPosition;
		}

		//  押される度に新しい設定を作る(受け取り側が書き換えてよい)
		arg.Setting = new MenuUtil.CommonWindowSetting()
		{
			priority	= this.m_Priority,
			win_type	= this.m_WinType,
			menu_id		= this.m_MenuID,
			cont_id		= this.m_ContID,
			text_id		= this.m_TextID,
		};

		//  送信先が無ければ設定のウィンドウを自分で開く
		if( this.m_Receiver == null || string.IsNullOrEmpty( this.m_FuncName ) )
		{
			MenuUtil.ShowMenu( arg.Setting );
			return;
		}
		// With DontRequireReceiver, a receiver without the named method does nothing and no window
		// opens.
		this.m_Receiver.SendMessage( this.m_FuncName, arg, SendMessageOptions.DontRequireReceiver );
	}
	#endregion
}
