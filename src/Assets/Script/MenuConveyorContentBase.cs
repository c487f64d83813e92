/*
 * Drives a list content on a MenuConveyor found among its children. Init gives the conveyor the
 * length of the info array and registers activate and deactivate callbacks. When the conveyor
 * activates a slot, the item component under it is recorded by index and given its info;
 * deactivation removes that index again. Item button clicks are traced back to their item and
 * index, then passed with the matching info to the subclass's OnSelectItem. Only items currently
 * in the dictionary can be looked up or selected.
 */
using System.Collections.Generic;
using UnityEngine;

//=========================================================================================
//  コンベア(スクロールリスト)を持つコンテンツの基底クラス
//  TInfo : 1項目分の情報 / TItem : 項目のコンポーネント(コンベアのテンプレートに付ける)
//=========================================================================================
public abstract class MenuConveyorContentBase<TInfo, TItem> : MenuContentBase where TItem : ConveyorItemBase<TInfo>
{
	#region Private
	private MenuConveyor m_conveyor = null;
	private TInfo[] m_info_array = new TInfo[0];
	/// <summary>
	/// Maps a conveyor index to the item currently active there; an entry exists only between
	/// activate and deactivate.
	/// </summary>
	private Dictionary<int, TItem> m_item_dict = new Dictionary<int, TItem>();
	/// <summary>
	/// Set after the first Init, so later calls tear down the old list and keep the scroll position
	/// in range.
	/// </summary>
	private bool m_is_setup = false;
	#endregion

	#region Property
	private MenuConveyor Conveyor
	{
		get
		{
			// Stays null when no MenuConveyor exists, so each later access searches again; the
			// search includes inactive children.
			if( this.m_conveyor == null )
			{
				this.m_conveyor = GetComponentInChildren<MenuConveyor>( true );
			}
			return this.m_conveyor;
		}
	}
	#endregion

	#region Protected
	//-----------------------------------------------------------------------------------------
	//  項目が選択された時の処理
	//-----------------------------------------------------------------------------------------
	protected abstract void OnSelectItem( TInfo _info, TItem _item );

	//-----------------------------------------------------------------------------------------
	//  リストの初期化(呼ぶ度に作り直す、null は空リスト)
	//-----------------------------------------------------------------------------------------
	protected void Init( TInfo[] _items )
	{
		MenuConveyor conveyor = this.Conveyor;
		if( conveyor == null )
		{
			return;
		}

		//  作り直しの場合は起動中の項目を全てプールへ戻してから破棄する
		if( this.m_is_setup )
		{
			// The active range is saved and restored around the teardown so the rebuilt list keeps
			// its original value.
			float active_range = conveyor.ActiveRange;
			conveyor.ObjectNum = 0;
			conveyor.ActiveRange = 0;
			conveyor.Setup();
			conveyor.Dispose();
			conveyor.ActiveRange = active_range;
		}

		// Null becomes an empty array, so the conveyor is set up with zero objects.
		this.m_info_array = ( _items != null ) ? _items : new TInfo[0];
		// Old index mappings are dropped before Setup can activate new slots.
		this.m_item_dict.Clear();

		// Callbacks are assigned before Setup, so any slot activated from Setup onward reaches
		// OnActivateItem.
		conveyor.OnActivate = OnActivateItem;
		conveyor.OnDeactivate = OnDeactivateItem;
		conveyor.ObjectNum = this.m_info_array.Length;
		conveyor.Setup();

		//  スクロール位置を新しいリストの範囲に収める
		if( this.m_is_setup )
		{
			conveyor.SetConveyorPos( conveyor.Position );
		}
		this.m_is_setup = true;
	}

	//-----------------------------------------------------------------------------------------
	//  項目の情報
	//-----------------------------------------------------------------------------------------
	protected TInfo GetInfo( TItem _item )
	{
		int idx = GetIndex( _item );
		// An item that is no longer active gives index -1 and therefore default(TInfo).
		return ( idx >= 0 && idx < this.m_info_array.Length ) ? this.m_info_array[ idx ] : default( TInfo );
	}

	//-----------------------------------------------------------------------------------------
	//  インデックスの項目(起動していなければ null)
	//-----------------------------------------------------------------------------------------
	protected TItem GetItem( int _idx )
	{
		TItem item;
		return this.m_item_dict.TryGetValue( _idx, out item ) ? item : null;
	}

	//-----------------------------------------------------------------------------------------
	//  項目のインデックス(無ければ -1)
	//-----------------------------------------------------------------------------------------
	protected int GetIndex( TItem _item )
	{
		if( _item == null )
		{
			return -1;
		}
		// Linear search over the active items only, not the whole info list.
		foreach( var pair in this.m_item_dict )
		{
			if( pair.Value == _item )
			{
				return pair.Key;
			}
		}
		return -1;
	}

	//-----------------------------------------------------------------------------------------
	//  項目のボタンが押された(項目ボタンの送信先はこのコンテンツ)
	//-----------------------------------------------------------------------------------------
	protected void OnClickButtonItem( CommonButton.ClickArg _arg )
	{
		if( _arg == null || _arg.Button == null )
		{
			return;
		}

		// Searches upward from the pressed button, so the button may sit anywhere inside the
		// item's hierarchy.
		TItem item = _arg.Button.GetComponentInParent<TItem>();
		// An item that is no longer in the dictionary is ignored.
		if( item == null || GetIndex( item ) < 0 )
		{
			return;
		}

		OnSelectItem( GetInfo( item ), item );
	}
	#endregion

	#region Private
	//-----------------------------------------------------------------------------------------
	//  コンベアの項目が起動した
	//-----------------------------------------------------------------------------------------
	private void OnActivateItem( int _idx, GameObject _obj )
	{
		// Indices outside the current info array are ignored.
		if( _obj == null || _idx < 0 || _idx >= this.m_info_array.Length )
		{
			return;
		}

		TItem item = _obj.GetComponentInChildren<TItem>( true );
		if( item == null )
		{
			return;
		}

		// Indexer assignment replaces an earlier entry for the same index instead of throwing.
		this.m_item_dict[ _idx ] = item;
		item.SetInfo( this.m_info_array[ _idx ] );
	}

	//-----------------------------------------------------------------------------------------
	//  コンベアの項目が停止した
	//-----------------------------------------------------------------------------------------
	private void OnDeactivateItem( int _idx, GameObject _obj )
	{
		// Removing an index that was never added does nothing; the object is not checked.
		this.m_item_dict.Remove( _idx );
	}
	#endregion
}
