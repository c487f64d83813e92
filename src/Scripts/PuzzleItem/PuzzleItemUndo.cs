/// <summary>
/// Item that calls PuzzleManager's Undo and finishes in the same call.
/// </summary>
public class PuzzleItemUndo : PuzzleItemBase
{
	public PuzzleItemUndo()
		: base(eSelectType.NONE)
	{
	}

	// 処理
	public override bool UpdateUseItem()
	{
		PuzzleManager.GetInstance().Undo(false);
		return true;
	}
}
