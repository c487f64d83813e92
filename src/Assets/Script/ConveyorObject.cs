/*
 * Passes CommonButton press and drag arguments to an assigned ConveyorReceiver, so a touch on this
 * object also scrolls the conveyor. The receiver can be set in the Inspector or through the
 * property at runtime; when none is set, input is dropped.
 */
using UnityEngine;

//=========================================================================================
//  コンベアに載るボタン(プレス・ドラッグを ConveyorReceiver へ送り、ボタンの上からもスクロールさせる)
//=========================================================================================
public class ConveyorObject : MonoBehaviour
{
	#region Serialize
	[SerializeField] private ConveyorReceiver m_ConveyorReceiver = null;
	#endregion

	#region Public
	public ConveyorReceiver ConveyorReceiver
	{
		get { return this.m_ConveyorReceiver; }
		set { this.m_ConveyorReceiver = value; }
	}
	#endregion

	#region Private
	private void OnPressButton( CommonButton.PressArg _arg )
	{
		if( this.m_ConveyorReceiver != null )
		{
			this.m_ConveyorReceiver.Press( _arg.IsPress );
		}
	}

	private void OnDragButton( CommonButton.DragArg _arg )
	{
		if( this.m_ConveyorReceiver != null )
		{
			this.m_ConveyorReceiver.Drag( _arg.DragVector );
		}
	}
	#endregion
}
