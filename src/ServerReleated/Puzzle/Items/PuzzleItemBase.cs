/*
 * Base for puzzle items. Each item holds a fixed number of selected cells, set by eSelectType and
 * initialised to INVALID_AREA. SetTargetArea writes a cell into the slot chosen by
 * GetCurrentAreaIndex and recomputes whether every slot is filled. IsReadyUse also re-validates
 * each slot through the overridable CheckSelectedArea, and subclasses perform the effect in
 * UpdateUseItem. ReserveFallTask forwards to the controller set by SetController.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// パズルのアイテム使用の基底クラス
/// </summary>
public abstract class PuzzleItemBase
{
	/// <summary>
	/// 指定エリア数の型
	/// </summary>
	public enum eSelectType : int
	{
		NONE     = 0,		// 必要なし
		ONE_AREA = 1,		// エリア指定1つ
		TWO_AREA = 2,		// エリア指定2つ
	}
	
	// エリア指定INVALID
	public static readonly IntVector2 INVALID_AREA = new IntVector2( -1, -1 );
	
	/// <summary>
	/// Must be set through SetController before ReserveFallTask is called.
	/// </summary>
	private PuzzleItemController m_item_ctrl = null;

	//! 継承先で呼べるように一枚かます
	protected bool IsSelectedArea{ get{ return m_is_selected_area; } set{ m_is_selected_area = value; } }
	
	//! エリア選択要否
	public bool IsNeedAreaSelect{ get{ return m_select_type != eSelectType.NONE; } }

	//! 選択エリア指定取得(1つまで指定)
	protected IntVector2 SelectAreaOne{ get{ return Utility.GetArrayLength( m_select_area_array ) > 0 ? m_select_area_array[ 0 ] : INVALID_AREA; } }
	
	//! 選択エリア指定の取得
	public IntVector2[] SelectAreaArray{ get{ return m_select_area_array; } protected set{ m_select_area_array = value; } }

	private eSelectType m_select_type = eSelectType.NONE;
	
	private bool m_is_selected_area = false;
	private IntVector2[] m_select_area_array = null;


	//! コンストラクタ
	public PuzzleItemBase( eSelectType _select_type )
	{
		m_select_type = _select_type;
		m_is_selected_area = false;
		
		// The enum value is the slot count: 0, 1 or 2.
		m_select_area_array = new IntVector2[ ( int )_select_type ];
		for( int i = 0, max = Utility.GetArrayLength( m_select_area_array ); i < max; ++i )
		{
			m_select_area_array[ i ] = INVALID_AREA;
		}
	}

	//! アイテムのコントローラのセット
	public void SetController( PuzzleItemController _ctrl )
	{
		m_item_ctrl = _ctrl;
	}



	//! 対象エリア設定
	public virtual void SetTargetArea( IntVector2 _area, bool _is_drag )
	{
		if( !IsNeedAreaSelect )
		{
			return;
		}

		int idx = GetCurrentAreaIndex();
		if( Utility.GetArrayLength( m_select_area_array ) <= idx )
		{
			return;
		}

		// 現在のタッチを指定するエリアにする
		m_select_area_array[ idx ] = _area;
		// 全エリアが指定済みか
		m_is_selected_area = !m_select_area_array.Any( x => x == INVALID_AREA );
	}



	//! 指定できるエリアがあるか
	protected int GetCurrentAreaIndex()
	{
		// Returns the first slot whose value fails CheckSelectedArea, or 0 if all pass. With the
		// base check, which always passes, a new selection always overwrites slot 0.
		int idx = 0;
		
		for( int i = 0, max = Utility.GetArrayLength( m_select_area_array ); i < max; ++i )
		{
			if( !CheckSelectedArea( m_select_area_array[ i ] ) )
			{
				idx = i;
				break;
			}
		}
		
		return idx;
	}

	//! アイテムが使用準備できているか
	public bool IsReadyUse()
	{
		// Items that need no selection are ready at once, since their array is empty. Otherwise
		// every slot must still pass CheckSelectedArea, so stage changes after selection can make
		// the item not ready.
		bool is_ready = !IsNeedAreaSelect || m_is_selected_area;
		if( is_ready )
		{
			for( int i = 0, max = Utility.GetArrayLength( m_select_area_array ); i < max; ++i )
			{
				is_ready &= CheckSelectedArea( m_select_area_array[ i ] );
			}
		}
		
		return is_ready;
	}
	
	protected virtual bool CheckSelectedArea( IntVector2 _area )
	{
		return true;
	}


	//! アイテム使用
	public abstract bool UpdateUseItem();



	/////////////////////////////////////////////////////////////////////////////
	// 継承先で使う
	/////////////////////////////////////////////////////////////////////////////
	
	protected void ReserveFallTask()
	{
		m_item_ctrl.ReserveFallTask();
	}
}
