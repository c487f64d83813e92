/*
 * Runs the normal-stage selection window. Setup fills the title, the three mission slots with
 * their optional item prices, and the star conditions. The Left, Center and Right buttons then
 * toggle those items on and off. Each toggle reserves or releases the item's coin price in
 * PlayData.PurchaseStatus, and OnDestroy clears any reservation still held. Pressing Play checks
 * stamina, turns the toggles into a list of item IDs and hands it to the base class's play
 * request. Setup must run before the toggle buttons are used, because they read the ID and mission
 * arrays that SetMission stores.
 */
using UnityEngine;
using System;
using System.Linq;
using Master;
using Network;

/// <summary>
/// <see cref="StageContent.MenuStageSelect"/>
/// 
/// WINDOW_ID=win_cnt_sl
/// 
/// * 0 : Stage Selection
/// * 1 : Select an item and play	Buy more
/// </summary>
public class MenuStageSelect : MenuStageSelectBase
{
	#region Serialize Members

	[SerializeField]
	private UILabel m_label_world_title = null;		//!< ステージ名ラベル

	[SerializeField]
	private UILabel m_label_item_title = null;		//!< オプションタイトルラベル

	[SerializeField]
	public GameObject m_ObjPlayButton = null;

	[SerializeField]
	public GameObject m_ObjScreenButton = null;

	[Serializable]
	public class MissionObject
	{
		public UISprite	SpriteIcon		= null;
		public UILabel	LabelMission	= null;
		public UISprite	LabelMissionFilter = null;	//!< ミッション内容(使用不可)
	}
	[SerializeField]
	private MissionObject[] m_MissionObj = null;


	[Serializable]
	public class StarObject
	{
		public UISprite	SpriteStar			 = null;
		public UISprite SpriteStarEffect	 = null;
		public UILabel	LabelCondition	 = null;	//!< 星獲得条件テキスト
	}
	[SerializeField]
	private StarObject[] m_StarObj = null;

	[Serializable]
	public class PriceObject
	{
		public UILabel	LabelPrice	 = null;	//!< アイテム消費コイン数テキスト
	}
	[SerializeField]
	private PriceObject[] m_PriceObj = null;
	
	[SerializeField]
	private GameObject 	m_ObjTutorial;

	#endregion


	#region Private Properties

	protected override StageConfig.eCategory Category { get { return StageConfig.eCategory.NORMAL; } }

	#endregion


	#region Member Variables

	/// <summary>
	/// One flag per optional item slot. Indexes 0, 1 and 2 match the Left, Center and Right
	/// buttons, and a true flag means that slot's price is currently reserved.
	/// </summary>
	private bool[] m_SelectedSubMission = null;	//!< 任意補助アイテムの選択状態

	#endregion


	#region Private Functions

	void OnButtonClickPlay(CommonButton.ClickArg _arg)
	{
		// Stamina is checked against the heart cost that base.Setup read for this stage. If
		// stamina is short, no request is sent.
		if (PlayData.PlayerData.IsEnoughStamina(SpendHeartNum))
		{
			// Kept in the inherited field so the base class can record the chosen items in the
			// puzzle return data once the play request succeeds.
			m_SelectedSubmissionIDArray = GetUseSubmissionItemIDArray();
			PostPlayPuzzle(StageConfig.eCategory.NORMAL, m_SelectedSubmissionIDArray);
		}
		else
		{
			MenuUtil.ShowEmptyStamina(null, MenuManager.ePriority.IMMEDIATE);
		}
	}


	void OnButtonClickSelectSubMissionItemLeft(CommonButton.ClickArg _arg)
	{
		UpdateSubMissionDisplay(0);
	}

	void OnButtonClickSelectSubMissionItemCenter(CommonButton.ClickArg _arg)
	{
		UpdateSubMissionDisplay(1);
	}

	
	void OnButtonClickSubMissionItemRight(CommonButton.ClickArg _arg)
	{
		UpdateSubMissionDisplay(2);
	}

	private void OnClickButtonBaloon( CommonButton.ClickArg _arg ){
		
		// Shrinks the tutorial balloon to zero scale and deactivates it only when the tween
		// finishes, so the shrink stays visible.
		TweenScale _tween = TweenScale.Begin(m_ObjTutorial, UIUtility.ANM_TIME_FAST, Vector3.zero);
		_tween.method = UITweener.Method.EaseIn;
		_tween.SetOnFinished( delegate(){
			m_ObjTutorial.SetActive(false);
		});
	}

	#endregion

	protected override void Awake()
	{
		base.Awake();

		// Three slots, all unselected, no matter how many missions the stage later supplies.
		m_SelectedSubMission	= new bool[3];
		for (int ii = 0; ii < m_SelectedSubMission.Length; ii++)
		{
			m_SelectedSubMission[ii] = false;
		}
	}

	protected override void OnDestroy()
	{
		// Drops the coin reservations made by toggling items, so an item chosen but never played
		// does not keep coins reserved after the window is gone.
		PlayData.PurchaseStatus.ClearReserveCoin();
		base.OnDestroy();
	}

	public void Setup(int _stage_id, PuzzleConfig.ClearInfo _clear_info, byte _clear_submission, bool _is_show_tutorial)
	{
		// Without clear info nothing is set up, not even the base stage ID and heart cost.
		if (_clear_info == null)
		{
			return;
		}

		// 元のステージSetup
		base.Setup(_stage_id);

		// ステージ名Label設定
		m_label_world_title.text = GameDataManager.SystemText.SearchTextString("win_cnt_sl", 0);	// Stage Selectionという文言

		// ミッションLabel設定
		SetMission(_clear_info.mission_array);

		// オプションLabel設定
		m_label_item_title.text = GameDataManager.SystemText.SearchTextString("win_cnt_sl", 1);	// Select an item and play	Buy more という文言
																								// 達成星設定
		SetStar(_clear_info.mission_array, _clear_submission);
		m_ObjPlayButton.SetActive(true);
		// The tutorial balloon is shown only when the caller asks for it; OnClickButtonBaloon
		// hides it again.
		m_ObjTutorial.SetActive(_is_show_tutorial);
	}

	/// <summary>
	/// 世界名テキストの変更
	/// </summary>
	/// <param name="worldNumber"></param>
	private void SetWorldTitle(int worldNumber)
	{
	}

	/// <summary>
	/// 星達成条件表示
	/// </summary>
	/// <param name="_mission_ary"></param>
	/// <param name="_clear_mission_bit"></param>
	private void SetStar(PuzzleConfig.Mission[] _mission_ary, byte _clear_mission_bit)
	{
		// 星獲得条件質問の通信で達成状況が最新の状態にならない可能性があるのでクライアント側で計算して表示
		byte[] mission_bit_array = new byte[] { 1, 2, 4 };
		// Each star i tests bit 1 << i of the clear mask. For a mask of 5 (binary 101), stars 0
		// and 2 and their effects show while star 1 stays hidden. The loop reads three missions
		// and three star objects, so both arrays need at least three entries.
		for (int count = 0; count < mission_bit_array.Length; ++count)
		{
			if (mission_bit_array[count] == (_clear_mission_bit & mission_bit_array[count]))
			{
				m_StarObj[count].SpriteStar.gameObject.SetActive(true);
				m_StarObj[count].SpriteStarEffect.gameObject.SetActive(true);
			}
			else
			{
				m_StarObj[count].SpriteStar.gameObject.SetActive(false);
				m_StarObj[count].SpriteStarEffect.gameObject.SetActive(false);

			}

			PuzzleConfig.Mission mission = _mission_ary[count];
			m_StarObj[count].LabelCondition.text = PuzzleConfig.CreateMissionText(mission);
		}
	}

	/// <summary>
	/// ミッション表示
	/// </summary>
	/// <param name="_mission_ary"></param>
	private void SetMission(PuzzleConfig.Mission[] _mission_ary)
	{
		// A null mission list leaves the ID array, the prices and the labels untouched.
		if (_mission_ary == null)
		{
			return;
		}

		m_Mission = _mission_ary;
		// Maps each mission to its optional item ID. The resulting array shares the missions'
		// indexes and is later read by the toggle buttons and GetUseSubmissionItemIDArray.
		m_submission_item_id_array = _mission_ary.Select((m, i) =>
		{
			int submission_item_no = SubmissionItemConfig.CreateSubmissionItemNo(m);
			int submission_item_id = GameDataManager.SubmissionItemConfig.ConvertNoToID(submission_item_no);
			return submission_item_id;
		}).ToArray();

        int[] submission_item_price = m_submission_item_id_array.Select((x) => 
        {
            SubmissionItemMasters item = GameDataManager.SubmissionItemConfig.SearchItemID(x);
            // An item ID with no master entry shows a price of 0.
            return (item != null) ? item.SpendCoinNumber : 0;
        }).ToArray();
        
		SetItemPrice(submission_item_price);

		// ミッションの数だけ回してSpriteとミッション名とアイテム名を変更する
		// Spriteは星のアイコン、ミッション名とアイテム名はミッション種類と色(+補助アイテム種類)
		int length = _mission_ary.Length;
		for (int ii = 0; ii < length; ii++)
		{
			PuzzleConfig.Mission mission = _mission_ary[ii];
			var obj = m_MissionObj[ii];
			// A null mission or null slot is skipped, and that slot keeps its previous display.
			if (mission == null || obj == null)
			{
				continue;
			}

			// アイコン
			obj.SpriteIcon.spriteName = PuzzleConfig.GetMissionSpriteName(mission.type, mission.sprite_id);	// Missionごとに使われるSprite番号が違う片方の数値だけの対応だと1が他と被る
																												// ミッション内容
			obj.LabelMissionFilter.gameObject.SetActive(true);
			// The filter starts active on every filled slot; this is the unselected look that
			// UpdateSubMissionDisplay switches off when the item is chosen. The description text
			// is looked up by item ID, not by mission type.
			obj.LabelMission.text = GameDataManager.SystemText.SearchTextString("mission_item_explain_en", m_submission_item_id_array[ii]);
		}
	}

	/// <summary>
	/// アイテムの値段設定
	/// </summary>
	/// <param name="_price"></param>
	private void SetItemPrice(int[] _price)
	{
		// Loops over the price labels, so the price array must be at least as long as m_PriceObj.
		for (int ii = 0; ii < m_PriceObj.Length; ii++)
		{
			m_PriceObj[ii].LabelPrice.text = _price[ii].ToString();
		}
	}

	/// <summary>
	/// 任意補助アイテムの説明文取得
	/// </summary>
	/// <param name="_mission"></param>
	/// <returns></returns>
	private string GetSubMissionItemExplain(PuzzleConfig.Mission _mission, int value)
	{
		// The format arguments depend on the mission type. For UseGimmickLimit, {0} is the name of
		// the blocked gimmick type and {1} is the item value; for other types, {0} is the value.
		string text = GameDataManager.SystemText.SearchTextString("mission_item_explain", (int)_mission.type);
		switch (_mission.type)
		{
			case PuzzleConfig.MissionType.UseGimmickLimit:
				// 使用不可Gimmickがある場合は種類も取得してformatに送る
				text = string.Format(text,
						GameDataManager.SystemText.SearchTextString("unuse_gimmick_type",
						_mission.object_type), value);
				break;
			default:
				text = string.Format(text, value);
				break;
		}

		return text;
	}

	/// <summary>
	/// 任意補助アイテム選択切り替わりの更新
	/// </summary>
	/// <param name="_index"></param>
	private void UpdateSubMissionDisplay(int _index)
	{
		// 今回押された任意補助アイテムの値段
		int submission_item_id = m_submission_item_id_array[_index];
		SubmissionItemMasters pack = GameDataManager.SubmissionItemConfig.SearchItemID(submission_item_id);
		int spend_coin = (pack != null) ? pack.SpendCoinNumber : 0;

		// 今回押された任意補助アイテムを選択状態にするか
		bool is_select = !m_SelectedSubMission[_index];
		
		if (is_select )
		{
			// Only selecting is gated by coins. For example, with 20 coins left after earlier
			// reservations, a 30-coin item opens the not-enough-coins window and the slot stays
			// unselected. Deselecting is always allowed.
			if( PlayData.PurchaseStatus.CoinNumIncludeUseReserved < spend_coin )
			{
				// コインの持っている数が足りないならウィンドウ出して終わり
				MenuUtil.ShowEmptyCoin(null, MenuManager.ePriority.IMMEDIATE);
				return;
			}
		}

		// ここに来てる時点でコインの持っている数は足りている
		// 選択状態なら値段を消費予定に加える
		if (is_select)
		{
			// オブジェクトの選択状態表示を行う
			m_MissionObj[_index].LabelMissionFilter.gameObject.SetActive(false);

			// 人らないためマイナス
			PlayData.PurchaseStatus.AddReserveCoin(spend_coin);
		}
		// 非選択なら値段を消費予定から除く
		else
		{
			// オブジェクトの選択状態表示を行う
			m_MissionObj[_index].LabelMissionFilter.gameObject.SetActive(true);

			// 要らなくなったためプラス
			PlayData.PurchaseStatus.AddReserveCoin(-spend_coin);
		}

		// アイテム説明表示の書き換え
		m_label_item_title.text = GetSubMissionItemExplain(m_Mission[_index], (pack != null) ? pack.Value : 0);
		// 選択状態の切り替え
		m_SelectedSubMission[_index] = !m_SelectedSubMission[_index];
	}

	private int[] GetUseSubmissionItemIDArray()
	{
		// Unselected slots become 0 rather than being dropped, so the result has one entry per
		// slot. With flags true, false, true and IDs 11, 12, 13, the result is 11, 0, 13.
		int [] result = m_SelectedSubMission.Select((b, i) => { return b ? m_submission_item_id_array[i] : 0; }).ToArray();

		return result;
	}
}
