/*
 * Holds an ordered list of solution steps for automatic solving or replay and hands them out one
 * at a time. Steps come from the bundled solution data, the player's save, or a text of tagged
 * lines parsed through PuzzleSolutionConfig's tag functions. Every load first clears the previous
 * list and resets the position and the pause flag. GetNext then walks the list until it runs out.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;

//================================================================================
// 自動解答(攻略再生)の手順管理
//================================================================================
public class AutoSolveManager
{
	//============================================================
	// メンバー変数宣言
	//============================================================
	private PuzzleSolutionConfig.SolutionInfo[] m_sln_array = null;
	private int m_index = 0;

	//============================================================
	// プロパティ
	//============================================================
	// 手順を読み込んでいるか
	public bool IsLoaded { get { return m_sln_array != null; } }

	// 一時停止中か
	public bool IsPause { get; set; }

	// 現在の手順番号と手順数
	public int Index { get { return m_index; } }
	public int Count { get { return m_sln_array != null ? m_sln_array.Length : 0; } }

	//============================================================
	// 読み込み
	//============================================================
	// EXAMPLE : エディタの攻略データ、USER_DATA : ユーザーの解法データ
	public void LoadData(int _world, int _stage, PuzzleSolutionConfig.eSolutionDataType _type)
	{
		UnloadData();
		// Any other data type leaves the manager unloaded, since UnloadData has already run.
		if (_type == PuzzleSolutionConfig.eSolutionDataType.EXAMPLE)
		{
			GameDataManager.LoadExtention ext = new GameDataManager.LoadExtention();
			ext.world = _world;
			ext.stage = _stage;
			// The cached solution config is unloaded first, so the synchronous load reads this
			// world and stage.
			GameDataManager.PuzzleSolutionConfig.Unload();
			GameDataManager.LoadSyncGameData(GameDataManager.GameDataType.PuzzleSolution, ext);
			SetSolution(GameDataManager.PuzzleSolutionConfig.SolutionArray);
		}
		else if (_type == PuzzleSolutionConfig.eSolutionDataType.USER_DATA)
		{
			GameSaveData.SolutionStatus status = SaveData.LoadSolutionData(_world, _stage);
			if (status != null && status.SolutionArray != null)
			{
				SetSolution(status.GetSolutionInfo());
			}
		}
	}

	// 他のプレイヤーの解法テキスト(PZL_SLN_DATA_BGN / PZL_SLN_DATA)を読み込む
	public void SetupReplayData(string _text)
	{
		UnloadData();
		if (string.IsNullOrEmpty(_text))
		{
			return;
		}

		PuzzleSolutionConfig config = new PuzzleSolutionConfig();
		foreach (string line in _text.Replace("\r", "").Split('\n'))
		{
			// Words are split on spaces or tabs. The first word picks the tag function and the
			// rest become its arguments.
			string[] words = line.Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (words.Length <= 0)
			{
				continue;
			}
			TagFunc tag_func = PuzzleSolutionConfig.TAG_FUNC.FirstOrDefault(x => x.Tag == words[0]);
			if (tag_func.Func == null)
			{
				continue;
			}
			int val = 0;
			// Each argument is parsed as an invariant-culture integer; anything else, such as 1.5
			// or abc, becomes 0.
			CValue[] args = words.Skip(1).Select(x => new CValue(int.TryParse(x, NumberStyles.Integer, CultureInfo.InvariantCulture, out val) ? val : 0)).ToArray();
			tag_func.Func(args, null, config);
		}
		SetSolution(config.SolutionArray);
	}

	private void SetSolution(PuzzleSolutionConfig.SolutionInfo[] _array)
	{
		// An empty or null array is stored as null, so IsLoaded stays false.
		m_sln_array = Utility.IsNullOrEmpty(_array) ? null : _array;
		m_index = 0;
		IsPause = false;
	}

	//============================================================
	// 手順
	//============================================================
	// 次の手順(最後まで進んだら null)
	public PuzzleSolutionConfig.SolutionInfo GetNext()
	{
		if (m_sln_array == null || m_index >= m_sln_array.Length)
		{
			return null;
		}
		// Returns the current step and then advances. With 3 steps, calls give steps 0, 1 and 2,
		// then null, and Index ends at 3.
		return m_sln_array[m_index++];
	}

	public void UnloadData()
	{
		m_sln_array = null;
		m_index = 0;
		IsPause = false;
	}
}
