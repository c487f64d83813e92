/// <summary>
/// パズルアイテムの使用を制御する
/// </summary>
public class PuzzleItemController
{
	/// <summary>
	/// Becomes null once use finishes, and stays null from the start for an item type CreateItem
	/// does not handle.
	/// </summary>
	private PuzzleItemBase m_item = null;
	private bool m_is_reserved_fall = false;

	//! アイテムの種類からアイテムを作る
	public PuzzleItemController( PuzzleItemConfig.eItemType _type )
	{
		m_item = CreateItem( _type );
		if( m_item != null )
		{
			m_item.SetController( this );
		}
	}

	//! エリア選択が必要か
	public bool IsNeedAreaSelect{ get{ return m_item != null && m_item.IsNeedAreaSelect; } }

	//! 選択中のエリア
	public IntVector2[] SelectAreaArray{ get{ return m_item != null ? m_item.SelectAreaArray : null; } }

	//! 対象エリアを渡す
	public void SetTargetArea( IntVector2 _area, bool _is_drag )
	{
		if( m_item != null )
		{
			m_item.SetTargetArea( _area, _is_drag );
		}
	}

	//! 使用準備ができているか
	public bool IsReadyUse()
	{
		return m_item != null && m_item.IsReadyUse();
	}

	//! 使用(毎フレーム呼ぶ。終わったら予約された落下を行って true)
	public bool UpdateUseItem()
	{
		// Returns false while the item is still running; a null item counts as finished, so an
		// unknown type completes on the first call.
		if( m_item != null && !m_item.UpdateUseItem() )
		{
			return false;
		}
		// Dropping the item makes later calls return true at once and makes IsReadyUse return
		// false.
		m_item = null;
		if( m_is_reserved_fall )
		{
			m_is_reserved_fall = false;
			// A fall reserved during use runs only here, after the item has finished; the flag is
			// cleared first so the fall happens once.
			PuzzleManager.GetInstance().FallPuzzleObject();
		}
		return true;
	}

	//! 落下処理の予約
	public void ReserveFallTask()
	{
		m_is_reserved_fall = true;
	}

	private static PuzzleItemBase CreateItem( PuzzleItemConfig.eItemType _type )
	{
		switch( _type )
		{
		case PuzzleItemConfig.eItemType.Undo:			return new PuzzleItemUndo();
		case PuzzleItemConfig.eItemType.CreateBlock:	return new PuzzleItemCreateBlock();
		case PuzzleItemConfig.eItemType.WarpHole:		return new PuzzleItemWarpHole();
		case PuzzleItemConfig.eItemType.SpareKey:		return new PuzzleItemSpareKey();
		case PuzzleItemConfig.eItemType.Blossom:		return new PuzzleItemBlossom();
		case PuzzleItemConfig.eItemType.GetApple:		return new PuzzleItemGetApple();
		case PuzzleItemConfig.eItemType.GetNumber:		return new PuzzleItemGetNumber();
		case PuzzleItemConfig.eItemType.BlockChange:	return new PuzzleItemBlockChange();
		// Other types give null, which leaves the controller inert.
		default:										return null;
		}
	}
}
