/*
 * Puts a content prefab into the window, matches its layer and window settings to the window, and
 * connects its menu-selection callback to the window's Select so the content can close the window
 * itself.
 */
using UnityEngine;

//=========================================================================================
//  共通コンテンツウィンドウ("cmn_cnt_win")
//  コンテンツのプレハブを m_TransContent の下に載せる
//=========================================================================================
public class CommonContentWindow : CommonWindow
{
	#region Serialize
	[SerializeField] private Transform m_TransContent = null;
	#endregion

	#region Public
	//-----------------------------------------------------------------------------------------
	//  コンテンツを載せる(ボタンのレイヤー登録より前に呼ばれるので、ここで即座に子にする)
	//-----------------------------------------------------------------------------------------
	public override void SetContent( GameObject _content )
	{
		if( _content == null )
		{
			return;
		}

		// Without a serialized container, the content goes under the window root object.
		Transform parent = ( this.m_TransContent != null ) ? this.m_TransContent : this.RootObject.transform;
		_content.transform.Reset( parent );
		_content.SetLayerAllChildren( this.gameObject.layer );
		// Applies the stored sort order and fade-touch setting again, because these children did
		// not exist when SetSortOrder or SetTouchInFading ran.
		ApplySetting( _content );

		MenuContentBase content = _content.GetComponent<MenuContentBase>();
		this.Content = content;
		// An OnMenuSelected handler that is already set is kept.
		if( content != null && content.OnMenuSelected == null )
		{
			content.OnMenuSelected = Select;
		}
	}
	#endregion
}
