/*
 * Fills a compact event-ranking panel with top rankers and the player's own entry. The static
 * SetupRanking switches a root object on or off and, when showing, finds the RankingCaller beneath
 * it and calls Setup. Setup shows one row per ranker slot that has data and fills the player row;
 * SetInfo writes the rank, crown, name, move count and avatar for one row.
 */
using System;
using UnityEngine;

/// <summary>
/// イベントランキング(上位と自分)の簡易表示.
/// ステージ選択やパズル結果の RankingPoint の下に置く.
/// </summary>
public class RankingCaller : MonoBehaviour
{
	[Serializable]
	private class RankerObject
	{
		public GameObject ObjRoot = null;
		public UILabel LabelRank = null;
		public UISprite SpriteCrown = null;
		public AvatarIcon AvatarIcon = null;
		public UILabel LabelName = null;
		public UILabel LabelMoves = null;
	}

	[SerializeField]
	private RankerObject[] m_Rankers = null;	// 上位から順に.

	[SerializeField]
	private RankerObject m_Player = null;		// 自分.

	/// <summary>
	/// Ranks 1 to 3 use the sprite at index rank minus 1; higher ranks show no crown.
	/// </summary>
	private static readonly string[] CROWN_SPRITE_NAME_ARRAY = new string[3] { "crown", "crown4", "crown3" };

	// ランキングの表示.
	// @param _is_show 表示するか.
	// @param _ranker_array 上位の順位.
	// @param _player_info 自分の順位.
	// @param _root 表示先(RankingCaller を子に持つ).
	public static void SetupRanking(bool _is_show, APIStructures.SimpleEventRankerInfo[] _ranker_array, APIStructures.SimpleEventRankerInfo _player_info, GameObject _root)
	{
		if (_root == null)
		{
			return;
		}
		// The root is switched before the lookup; the true argument lets the lookup find an
		// inactive caller.
		_root.SetActive(_is_show);
		RankingCaller caller = _root.GetComponentInChildren<RankingCaller>(true);
		if (!_is_show || caller == null)
		{
			return;
		}
		caller.Setup(_ranker_array, _player_info);
	}

	private void Setup(APIStructures.SimpleEventRankerInfo[] _ranker_array, APIStructures.SimpleEventRankerInfo _player_info)
	{
		int length = Utility.GetArrayLength(_ranker_array);
		for (int i = 0; i < Utility.GetArrayLength(m_Rankers); i++)
		{
			// Slots past the received array, or holding null, are hidden: 3 rows with 2 rankers
			// hides the third.
			bool is_exist = i < length && _ranker_array[i] != null;
			m_Rankers[i].ObjRoot.SetActive(is_exist);
			if (is_exist)
			{
				SetInfo(m_Rankers[i], _ranker_array[i]);
			}
		}
		if (m_Player != null)
		{
			SetInfo(m_Player, _player_info);
		}
	}

	private static void SetInfo(RankerObject _obj, APIStructures.SimpleEventRankerInfo _info)
	{
		string rank_text = GameDataManager.SystemText.SearchTextString("win_cnt_ranking_event", 5);
		string moves_format = GameDataManager.SystemText.SearchTextString("win_cnt_ranking_event", 4);
		string invalid_text = GameUtility.GetInvalidValueText();
		// An OrderNo of 0 or less counts as unranked and shows the invalid text instead of a
		// number.
		bool is_ranked = _info != null && _info.OrderNo > 0;

		_obj.LabelRank.text = (is_ranked ? _info.OrderNo.ToString() : invalid_text) + rank_text;
		bool is_crown = is_ranked && _info.OrderNo <= CROWN_SPRITE_NAME_ARRAY.Length;
		_obj.SpriteCrown.gameObject.SetActive(is_crown);
		if (is_crown)
		{
			_obj.SpriteCrown.spriteName = CROWN_SPRITE_NAME_ARRAY[_info.OrderNo - 1];
		}
		// A null info falls back to the local player's name and avatar number.
		_obj.LabelName.text = (_info != null) ? _info.PlayerName : PlayData.PlayerData.Name;
		_obj.LabelMoves.text = string.Format(moves_format, (is_ranked && _info.Moves > 0) ? _info.Moves.ToString() : invalid_text);

		if (_obj.AvatarIcon == null)
		{
			return;
		}
		// An account ID selects an SNS icon; otherwise the avatar number is used.
		if (_info == null || string.IsNullOrEmpty(_info.AccountID))
		{
			_obj.AvatarIcon.Setup((_info != null) ? _info.AvatarNo : PlayData.PlayerData.AvaterNo);
		}
		else
		{
			_obj.AvatarIcon.Setup(PlayData.SNSStatus.AccountType, _info.AccountID, SNS.eIconSize.MEDIUM);
		}
	}
}
