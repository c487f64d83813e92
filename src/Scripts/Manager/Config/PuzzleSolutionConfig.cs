using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// 攻略ルートデータ.CSV格納Configクラス
/// </summary>
public class PuzzleSolutionConfig : IConfig
{
	private List<SolutionInfo>	m_sln_list = new List<SolutionInfo>();

	/// <summary>
	/// 攻略自動再生時の攻略データファイルパス情報
	/// </summary>
	static readonly string[] FILE_PATHS = new string[]
	{
		GameDataManager.PATH_PUZZLE_LAYOUT_EDITOR,
		GameDataManager.PATH_USER_SOLVE,
	};

	/// <summary>
	/// テーブル出力用タグ関数配列
	/// </summary>
#pragma warning disable
	public static new TagFunc[] TAG_FUNC = new TagFunc[]
	{
		new TagFunc("PZL_SLN_DATA_BGN",	PZL_SLN_DATA_BGN),
		new TagFunc("PZL_SLN_DATA",		PZL_SLN_DATA),
	};
#pragma warning restore

	/// <summary>
	/// 攻略データの配列
	/// </summary>
	public SolutionInfo[]	SolutionArray
	{
		get
		{
			return m_sln_list.ToArray();
		}
	}

	/// <summary>
	/// 攻略データ検索
	/// </summary>
	/// <param name="_id">検索ID(攻略順序)</param>
	/// <returns>検索結果データ</returns>
	public SolutionInfo SearchSolutionInfo(int _id)
	{
		// The ID is the position in input order from 0. An ID at or beyond the count returns null.
		return (m_sln_list.Count > _id) ? m_sln_list[_id] : null;
	}

	/// <summary>
	/// 攻略用の入力回数の取得
	/// </summary>
	/// <returns>入力回数</returns>
	public int GetSolutionNum()
	{
		int	num	= m_sln_list.Count;
		// No steps returns -1 rather than 0, so callers can tell that no solution is loaded.
		return	(num > 0) ? num : -1;
	}

	/// <summary>
	/// 必要ターン数の取得
	/// </summary>
	/// <returns>ターン数</returns>
	public int GetTurnNum()
	{
		int	turn_num	= m_sln_list.Count(x => (x.Type == eInputType.Turn));

		return	turn_num;
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public void Unload()
	{
		m_sln_list.Clear();
	}

	/// <summary>
	/// 解法の生成開始
	/// </summary>
	/// <param name="_args">引数配列</param>
	/// <param name="_owner">出力結果格納先スクリプトインタープリタ</param>
	/// <param name="_generic">出力結果格納先オブジェクト</param>
	/// <returns>実行結果</returns>
	private static bool PZL_SLN_DATA_BGN(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 1)
		{
			return false;
		}

		PuzzleSolutionConfig	data	= (PuzzleSolutionConfig)_generic;
		// A new list is made with the first argument as capacity, discarding earlier entries.
		data.m_sln_list	= new List<SolutionInfo>(_args[0].GetIntValue());

		return true;
	}

	/// <summary>
	/// 解法の生成
	/// </summary>
	/// <param name="_args">引数配列</param>
	/// <param name="_owner">出力結果格納先スクリプトインタープリタ</param>
	/// <param name="_generic">出力結果格納先オブジェクト</param>
	/// <returns>実行結果</returns>
	private static bool PZL_SLN_DATA(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 2)
		{
			return false;
		}

		int	arg_idx = 0;

		SolutionInfo	data	= new SolutionInfo();

		// The first argument picks the layout of the rest: Turn takes one direction, Move takes
		// one x,y pair, and Gimmick takes x,y pairs up to the end.
		data.Type = (eInputType)_args[arg_idx++].GetIntValue();
		switch (data.Type)
		{
			case eInputType.Turn:
				data.Turn = (PuzzleConfig.TurnDirection)_args[arg_idx++].GetIntValue();
				break;

			case eInputType.Move:
				int	x	= _args[arg_idx++].GetIntValue();
				int	y	= _args[arg_idx++].GetIntValue();

				data.TouchAreaArray = new IntVector2[]{new IntVector2(x, y)};
				break;

			case eInputType.Gimmick:
				int	total_cnt	= _args.Length;
				// The type argument is excluded and the rest are counted in pairs, e.g. 7
				// arguments give 3 touch points.
				data.TouchAreaArray = new IntVector2[(total_cnt - 1) / 2];
				int	index	= 0;

				while (arg_idx < total_cnt)
				{
					int	x1	= _args[arg_idx++].GetIntValue();
					int	y1	= _args[arg_idx++].GetIntValue();

					data.TouchAreaArray[index] = new IntVector2(x1, y1);

					index++;
				}
				break;
		}

		PuzzleSolutionConfig	_data	= (PuzzleSolutionConfig)_generic;
		_data.m_sln_list.Add(data);

		return true;
	}

	/// <summary>
	/// ファイル名の生成
	/// </summary>
	/// <param name="_world">ワールドID</param>
	/// <param name="_stage">ステージID</param>
	/// <param name="_with_ext">拡張子含む</param>
	/// <returns>対象ステージの攻略ファイル名</returns>
	public static string CreateFileName(int _world, int _stage, bool _with_ext = false)
	{
		// For example, world 2, stage 15 gives "sln_data_002_0015", plus ".bytes" when requested.
		string	name	= "sln_data_" + _world.ToString("D3")
						+ "_" + _stage.ToString("D4");
		if (_with_ext)
		{
			name	+= ".bytes";
		}

		return	name;
	}

	/// <summary>
	/// ディレクトリ文字列の取得
	/// </summary>
	/// <param name="_type">攻略データ種別</param>
	/// <returns>パス文字列</returns>
	public static string GetDirectoryPath(eSolutionDataType _type)
	{
		// Data types start at 1, so EXAMPLE maps to index 0 (the layout editor path) and USER_DATA
		// to index 1 (the user solve path).
		return	FILE_PATHS[(int)_type - 1];
	}

	/// <summary>
	/// 攻略データ
	/// </summary>
	public class SolutionInfo
	{
		public eInputType	Type;					// 入力の種別（ターン、移動、ギミック）
		public PuzzleConfig.TurnDirection	Turn;	// ターンの方向
		public IntVector2[]	TouchAreaArray;			// ターン以外の時：入力エリア

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SolutionInfo()
		{}
	}

	public enum eInputType
	{
		None = 0,		// 指定なし
		/// <summary>
		/// Alias with the same value as None.
		/// </summary>
		NONE = None,
		Turn,			// ターン + 回転方向
		Move,			// 足から X 移動
		Gimmick,		// ギミックタッチエリア
	}

	/// <summary>
	/// 攻略データ保存場所
	/// </summary>
	public enum eSolutionDataType
	{
		NONE = 0,			// 指定無し
		EXAMPLE = 1,		// エディタ製作用
		USER_DATA = 2,		// ユーザデータ
		OTHER_USER = 3,		// 他プレイヤーデータ
	}
}
