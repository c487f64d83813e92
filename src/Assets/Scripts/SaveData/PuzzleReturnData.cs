/*
 * Snapshot of a puzzle in progress, held in public fields: phase, stage identity, play time,
 * mission and undo state, extensions, solution steps, rule-ignoring flags and board geometry.
 * SaveData.SavePuzzleReturnData writes the whole object to its own file. LoadPuzzleReturnData
 * returns it, or null when nothing could be read, so callers must check for null before resuming.
 */
using UnityEngine;


namespace GameSaveData
{
	public class PuzzleReturnData
	{
		//現在実行しているフェーズ
		public ePuzzlePhase phase;
		
		//ステージカテゴリ
		public StageConfig.eCategory category;

		//実行中のステージID
		public int stage_masters_id;
		
		//ステージ情報
		public int world;
		public int stage;
		
		//クリア時間
		public float play_time;

		//ピースの揃った数(達成ミッション)
		public PuzzleManager.ClearElement clear_info;
		public PuzzleManager.ClearElement progress;

		//延長したターン数
		public int turn_limit_extension;
		
		//追加ミッションの状態
		public CValue[] mission_status_value;

		//追加枠数
		public int extend_undo_num;

		//数値調整アイテムmasterのID
		public int[] submission_item_id_array;
		
		//数値調整したかどうかを表すフラグ
		public bool is_refrected_submission_item;
		
		//残りライフ数
		public int remain_life_num;

		//UNDOの情報
		public UndoManager.UndoInfo[] undo_info_array;

		//初手なし、白線表示のフラグ
		public bool is_act_pre_first_turn;
		
		//解法情報
		public PuzzleSolutionConfig.SolutionInfo[] solution_info_array;

		//ターン無視
		public bool is_ignore_turn;
		
		//手数無視
		public bool is_ignore_move;

		////復帰時に盤面を情報通りに動かす為に必要な情報
		public IntVector2 origin_stage_size;
		public IntVector2 cur_stage_size;
		public Vector3 center_pivot_area_origin;
		public Vector3 center_pivot_area_current;
		public IntVector2 cur_table_blank;
		
		//不明オブジェクトハンドル(パズルネクスト用パズルオブジェクトハンドル)
		public int obj_hdl;
	}
}
