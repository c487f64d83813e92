/*
 * Save data shapes: per-file version records, an integer vector, stage clear states and puzzle
 * phases.
 */
namespace GameSaveData
{
	public struct FileVersionData
	{
		public int file_name_hash;
		public int version;
	}

	public struct IntVector2_Save
	{
		public int x;
		public int y;
	}

	public enum StageState
	{
		UNCLEARED,
		CLEARED_HELP,
		CLEARED,
		CLEARED_PERFECT,
		/// <summary>
		/// The aliases share values with the states above them. CROWN_CLEAR and CLEARED_NO_CONTINUE
		/// both equal CLEARED_PERFECT, so code cannot tell them apart.
		/// </summary>
		UNKNOWN = UNCLEARED,
		CLEAR = CLEARED,
		CROWN_CLEAR = CLEARED_PERFECT,
		CLEARED_NO_CONTINUE = CLEARED_PERFECT,
	}

	public enum ePuzzlePhase
	{
		NONE,
		PLAYING,
		TURN_OVER,
		EMPTY_LIFE,
		CLEARED,
	}
}
