/*
 * Result window for event puzzles. SetUp compares this run's total moves with the past total and
 * picks the best-move or plain icons. It fills in the per-type counts, then shows either the
 * reward boxes, when there is no past score, or the past breakdown. It also passes the ranking
 * data to RankingCaller. The retry button and the back interrupt both call OnSelect with no null
 * check, so OnSelect must be assigned before either can fire.
 */
using System;
using UnityEngine;

// パズル結果メニュー.
public class MenuPuzzleResultEvent : MenuPuzzleResultBase
{
	/// <summary>
	/// Indexes both MovesObjects and PastMovesObjects, so each array needs at least three entries.
	/// </summary>
	private enum eSolution
	{
		MOVE,
		TURN,
		GIMMICK,
	}
	private const string MOVE_SPRITE = "Move";
	private const string BESTMOVE_SPRITE = "BestMove";

	public struct Score
	{
		public Score( int _move_num, int _turn_num, int _gimmick_control_num ) : this()
		{
			MoveNum = _move_num;
			TurnNum = _turn_num;
			GimmickControlNum = _gimmick_control_num;
		}

		/// <summary>
		/// Total used for the best comparison. For example, 3 moves, 2 turns and 1 gimmick use give
		/// 6.
		/// </summary>
		public int Moves	{	get { return MoveNum + TurnNum + GimmickControlNum; }	}
		public int MoveNum{ get; private set;}
		public int TurnNum { get; private set; }
		public int GimmickControlNum { get; private set; }
	}

	[Serializable]
	public class MovesObject
	{
		public UISprite MissionIcon = null;
		public UILabel MissionCount = null;
	}

	[Serializable]
	public class Objects
	{
		public GameObject RankingPoint = null;
		public GameObject BestMoveEffect = null;

		public MovesObject MovesCount = null;						// 今回の手数.

		public MovesObject[] MovesObjects = null;						// ミッション別オブジェクトの親.

		public GameObject RewardParent = null;
		public RewardObject[] RewardObjectArray = null;

		public GameObject PastMoveParent = null;

		public MovesObject PastMovesCount = null;					// 今まで最大の手数.

		public MovesObject[] PastMovesObjects = null;
	}

	// Unity側でアタッチしているもの.
	[SerializeField]
	private Objects m_Objects = null;



	private void OnButtonClickRetry(CommonButton.ClickArg _arg)
	{
		bool result = OnSelect(eSelect.PLAY);
		if(!result){ return; }
		Menu.Close(1);
	}

	public override bool OnSelectInterrupt(ref bool _sel)
	{
		// Whether the window closes follows OnSelect's answer for BACK.
		bool result = OnSelect(eSelect.BACK);
		return result;
	}

	// 初期化.
	public void SetUp(SetupInfo _info, RewardData[] _reward_array, Score _past_score, Score _current_score, APIStructures.SimpleEventRankerInfo _player_rank, APIStructures.SimpleEventRankerInfo[] _ranker_array)
	{
		m_info = _info;
		int now = _current_score.Moves;
		int past = _past_score.Moves;

		// A past total of 0 or less means there is no earlier score, so this run counts as best.
		// Example: past 12 and now 10 gives a best move, but past 10 and now 10 does not, because
		// a tie keeps the old best.
		bool is_best = past <= 0;
		bool is_best_move = is_best || now < past;

		SetMoves(is_best_move, now, past);

		MovesObject[] moves_objects = m_Objects.MovesObjects;
		moves_objects[(int)eSolution.MOVE].MissionCount.text = _current_score.TurnNum.ToString();
		moves_objects[(int)eSolution.TURN].MissionCount.text = _current_score.MoveNum.ToString();
		moves_objects[(int)eSolution.GIMMICK].MissionCount.text = _current_score.GimmickControlNum.ToString();

		// With no past score the rewards are shown; otherwise the past score section is shown
		// instead.
		m_Objects.RewardParent.SetActive(is_best);
		m_Objects.PastMoveParent.SetActive(!is_best);

		if(is_best)
		{
			int length = Utility.GetArrayLength(_reward_array);

			if(length > 0)
			{
				for(int i = 0;i < length;++i)
				{
					// One reward object per reward, so RewardObjectArray must be at least as long
					// as _reward_array.
					MenuManager.SetReward(_reward_array[i], m_Objects.RewardObjectArray[i]);
				}
			}
		}
		else
		{
			MovesObject[] past_moves_objects = m_Objects.PastMovesObjects;
			past_moves_objects[(int)eSolution.MOVE].MissionCount.text = _past_score.TurnNum.ToString();
			past_moves_objects[(int)eSolution.TURN].MissionCount.text = _past_score.MoveNum.ToString();
			past_moves_objects[(int)eSolution.GIMMICK].MissionCount.text = _past_score.GimmickControlNum.ToString();
		}

		RankingCaller.SetupRanking(true, _ranker_array, _player_rank, m_Objects.RankingPoint);
	}

	private void SetMoves(bool _best, int _nowMoves, int _pastMoves)
	{
		// On a best run the current count gets the best icon and the past count the plain one.
		// Otherwise the icons swap, marking the past count as the best.
		m_Objects.MovesCount.MissionIcon.spriteName = _best ? BESTMOVE_SPRITE : MOVE_SPRITE;
		// Resizes the sprite to the native size of the newly named image.
		m_Objects.MovesCount.MissionIcon.MakePixelPerfect();
		m_Objects.MovesCount.MissionCount.text = _nowMoves.ToString();

		m_Objects.BestMoveEffect.SetActive(_best);

		m_Objects.PastMovesCount.MissionIcon.spriteName = _best ? MOVE_SPRITE : BESTMOVE_SPRITE;
		m_Objects.PastMovesCount.MissionIcon.MakePixelPerfect();
		m_Objects.PastMovesCount.MissionCount.text = _pastMoves.ToString();
	}
}
