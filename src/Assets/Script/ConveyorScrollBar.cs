/*
 * Each LateUpdate moves the thumb along negative Y to the conveyor's Rate times m_Length, keeping
 * X and Z; for example, Rate 0.5 with length 200 puts it at y = -100.
 */
using UnityEngine;

//=========================================================================================
//  コンベアのスクロールバー(つまみをスクロール率の位置に置く)
//  表示・非表示は MenuConveyor.Setup() が決める
//=========================================================================================
public class ConveyorScrollBar : MonoBehaviour
{
	#region Serialize
	[SerializeField] private MenuConveyor	m_Conveyor		= null;
	[SerializeField] private Transform		m_TransThumb	= null;
	[SerializeField] private float			m_Length		= 0;	//  つまみの移動量
	#endregion

	#region UnityMethods
	private void LateUpdate()
	{
		if( this.m_Conveyor == null || this.m_TransThumb == null )
		{
			return;
		}

		Vector3 pos = this.m_TransThumb.localPosition;
		pos.y = -this.m_Conveyor.Rate * this.m_Length;
		this.m_TransThumb.localPosition = pos;
	}
	#endregion
}
