/*
 * Base class for puzzle gimmick objects; it adds nothing to PuzzleObjectBase.
 */
using UnityEngine;
using Puzzle;

// ギミック
public class GimmickBase : PuzzleObjectBase {
	public GimmickBase() : base() {
	}
}
