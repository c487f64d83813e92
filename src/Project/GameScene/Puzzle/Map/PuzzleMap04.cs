/*
 * Shows or hides groups of map objects by water height, each group standing for one level. Only
 * levels below the water line stay active. PuzzleMapController calls SetWater after loading world
 * 4's map.
 */
using UnityEngine;
using System;

public class PuzzleMap04 : MonoBehaviour
{
	//==============================================================
	// 定義
	//==============================================================
	[Serializable]
	public class DeactiveWaterObjects
	{
		public GameObject[]	Objects;
	}

	//==============================================================
	// 状態
	//==============================================================
	[SerializeField]
	private DeactiveWaterObjects[] m_DeactiveObjects;

	//==============================================================
	// 公開関数
	//==============================================================

	/// <summary>
	/// 水面を設定する
	/// </summary>
	/// <param name="_water_height">水面の高さ</param>
	//--------------------------------------------------------------
	public void SetWater( int _water_height )
	{
		// Levels whose index is below _water_height - 1 stay active. Example: _water_height 3
		// keeps levels 0 and 1 on and turns level 2 and up off; a height of 1 or less turns every
		// level off.
		int water_height = _water_height - 1;

		int layer_num = Utility.GetArrayLength( m_DeactiveObjects );

		for( int i = 0; i < layer_num; ++i ) {

			bool active_flag = (i < water_height);

			DeactiveWaterObjects deactive_objects = m_DeactiveObjects[i];

			int obj_num = Utility.GetArrayLength( deactive_objects.Objects );

			for( int j = 0; j < obj_num; ++j ) {

				GameObject obj = deactive_objects.Objects[j];

				// Empty slots in a group are skipped.
				if( obj == null ) { continue; }

				obj.SetActive( active_flag );
			}
		}
	}
}
