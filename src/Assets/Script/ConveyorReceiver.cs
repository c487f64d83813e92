/*
 * Relays press state and drag vectors to a MenuConveyor, either from its own button handlers or
 * from ConveyorObject instances that call Press and Drag directly. When no conveyor is set, all
 * input is dropped.
 */
using UnityEngine;

//=========================================================================================
//  コンベアへの入力受け取り
//  CommonButton のプレス・ドラッグ(送信先をこのオブジェクトにする)をコンベアへ送る
//=========================================================================================
public class ConveyorReceiver : MonoBehaviour
{
	#region Serialize
	[SerializeField] private MenuConveyor m_Conveyor = null;
	#endregion

	#region Public
	public void Press( bool _is_press )
	{
		if( this.m_Conveyor != null )
		{
			this.m_Conveyor.Press( _is_press );
		}
	}

	public void Drag( Vector2 _vec )
	{
		if( this.m_Conveyor != null )
		{
			this.m_Conveyor.Drag( _vec );
		}
	}
	#endregion

	#region Private
	private void OnPressButton( CommonButton.PressArg _arg )
	{
		Press( _arg.IsPress );
	}

	private void OnDragButton( CommonButton.DragArg _arg )
	{
		Drag( _arg.DragVector );
	}
	#endregion
}
