using System.Collections;

/// <summary>
/// パズルアイテムの使用を制御する
/// </summary>
public class PuzzleItemController
{
	private PuzzleItemBase m_item = null;
	private bool m_is_reserved_fall = false;
	private bool m_is_using = false;

	//! 使用中のアイテムがあるか
	public bool IsSetupItem{ get{ return m_item != null; } }

	//! 使用中(UpdateUseItem実行中)か
	public bool IsUsing{ get{ return m_is_using; } }

	//! エリア選択が必要か
	public bool IsNeedAreaSelect{ get{ return m_item != null && m_item.IsNeedAreaSelect; } }

	//! 選択中のエリア
	public IntVector2[] SelectAreaArray{ get{ return m_item != null ? m_item.SelectAreaArray : null; } }

	//! アイテムの種類からアイテムを作る
	public bool SetupItem( PuzzleItemConfig.eItemType _type )
	{
		m_item = CreateItem( _type );
		m_is_reserved_fall = false;
		m_is_using = false;
		if( m_item != null )
		{
			m_item.SetController( this );
		}
		return m_item != null;
	}

	//! アイテムをやめる
	public void Cancel()
	{
		m_item = null;
		m_is_using = false;
	}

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

	//! 使用開始(終わるまで毎フレーム実行し、予約された落下を行ってから _on_end を呼ぶ)
	public bool Use( System.Action _on_end )
	{
		if( !IsReadyUse() || m_is_using )
		{
			return false;
		}
		m_is_using = true;
		AbstractManager<PuzzleStageController>.GetInstance().StartCoroutine( UpdateUse( _on_end ) );
		return true;
	}

	private IEnumerator UpdateUse( System.Action _on_end )
	{
		PuzzleItemBase item = m_item;
		while( !item.UpdateUseItem() )
		{
			yield return null;
		}

		m_is_using = false;
		m_item = null;
		if( m_is_reserved_fall )
		{
			m_is_reserved_fall = false;
			PuzzleManager.GetInstance().FallPuzzleObject();
		}
		if( _on_end != null )
		{
			_on_end();
		}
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
		default:										return null;
		}
	}
}
