/*
 * Fills the puzzle result window. Setup stores the info, makes the retry button touchable or not
 * as requested, and sets the button labels through the base SetMode. For any mode except FAILED it
 * also shows the mission stars and reward boxes. SetMission lowers m_IsAllAhcived when any shown
 * mission is unachieved, and Update then uses that flag to freeze the mission animator partway
 * through its clip. m_IsAllAhcived starts as ACHIEVED, so Update only freezes anything after
 * SetMission has run.
 */
using UnityEngine;
using System;

// パズル結果メニュー.
public class MenuPuzzleResult : MenuPuzzleResultBase
{
	[Serializable]
	public class MissionObjects
	{
		public UILabel SubMissionNumber = null;	// ミッション番号.
		public UISprite ClearStarSprite = null;
		public UISprite FailedStarSprite = null;
		public GameObject ClearEffect = null;
		public GameObject StarEfffect = null;
	}

	[Serializable]
	public class Objects
	{
		public GameObject ObjMissionParent = null;		// ミッション別オブジェクトの親.
		public MissionObjects[] Missions = null;

		public UILabel AllClearSprite = null;		// 全クリしている場合のスプライト.

		public RewardObject[] RewardObject = null;	// 報酬表示オブジェクト.

		public CommonButton ButtonRetry = null;		// リトライボタン

	}

	// Unity側でアタッチしているもの.
	[SerializeField]
	private Objects m_Objects = null;

	private RewardData[] m_reward_array = null;
	/// <summary>
	/// Starts as ACHIEVED and can only drop to UNACHIEVED. Skipped mission slots never affect it.
	/// </summary>
	private eMissionState m_IsAllAhcived = eMissionState.ACHIEVED;	// 達成しているのが見えているミッションが達成しているか.

	public MenuPuzzleResult()
	{
	}

	// 初期化.
	public void Setup(SetupInfo _info, RewardData[] _reward, bool _is_enable_retry)
	{
		// A null info leaves the window untouched.
		if(_info == null)
		{
			return;
		}

		m_info = _info;
		m_reward_array = _reward;
		m_Objects.ButtonRetry.IsTouchable = _is_enable_retry;

		SetMode(m_info.Mode);

		// ミッション設定.
		if(m_info.Mode != eMode.FAILED)
		{
			SetMission(m_info.Missions, m_info.States);
			SetReward(m_reward_array);
		}
	}

	// ミッション達成状況設定.
	private void SetMission(PuzzleConfig.Mission[] _missions, eMissionState[] _states)
	{
		if(_missions == null)
		{
			return;
		}

		m_Objects.ObjMissionParent.SetActive(true);
		// The Animator sits on ObjMissionParent itself, so this hides the whole parent until every
		// mission has been set, then shows it again at the end.
		m_Objects.ObjMissionParent.GetComponent<Animator>().gameObject.SetActive(false);

		int mission_num = _missions.Length;
		for(int i = 0; i < mission_num; ++i)
		{
			PuzzleConfig.Mission mission = _missions[i];
			// Empty slots (null or NONE) keep their default sprites and do not count toward the
			// all-clear check.
			if(mission == null || mission.type == PuzzleConfig.eMission.NONE)
			{
				continue;
			}

			eMissionState mission_state = _states[i];
			// _states and m_Objects.Missions share indices with _missions, so both must be at
			// least as long as _missions.
			MissionObjects objs = m_Objects.Missions[i];

			if(mission_state == eMissionState.UNACHIEVED) { m_IsAllAhcived = mission_state; }

			objs.SubMissionNumber.text = PuzzleConfig.CreateMissionText(mission);

			// JUST_ACHIEVED and ACHIEVED both count as cleared and hide the failed star. An
			// unachieved mission hides the clear star and both effects instead.
			if(mission_state != eMissionState.UNACHIEVED)
			{
				objs.FailedStarSprite.gameObject.SetActive(false);
			}
			else
			{
				objs.ClearStarSprite.gameObject.SetActive(false);

				objs.ClearEffect.SetActive(false);
				objs.StarEfffect.SetActive(false);
			}

			// 全クリ表示判定.
			// ACHIEVED == 2 で全クリしている場合のスプライトを表示.
			if(m_IsAllAhcived == eMissionState.UNACHIEVED)
			{
				// Once any mission is unachieved the all-clear label is hidden, and later
				// iterations keep it hidden.
				m_Objects.AllClearSprite.gameObject.SetActive(false);
			}

		}

		m_Objects.ObjMissionParent.GetComponent<Animator>().gameObject.SetActive(true);
	}

	// 報酬表示.
	private void SetReward(RewardData[] _rewards)
	{
		int rewards_length = Utility.GetArrayLength(_rewards);

		// Zero rewards hides every box, one reward uses box 0, and two or more use boxes 1 and 2.
		// Example: rewards [A, B, C] put A in box 1 and B in box 2, and C is not shown.
		// RewardObject needs at least three entries.
		if(rewards_length <= 0)
		{
			// 報酬０個.
			int reward_len = Utility.GetArrayLength(m_Objects.RewardObject);
			for(int i = 0; i < reward_len;++i)
			{
				m_Objects.RewardObject[i].ObjRoot.SetActive(false);
			}
		}
		else if(rewards_length == 1)
		{
			// 報酬１個.
			// 1つ目の箱だけ表示.
			m_Objects.RewardObject[0].ObjRoot.SetActive(true);
			m_Objects.RewardObject[1].ObjRoot.SetActive(false);
			m_Objects.RewardObject[2].ObjRoot.SetActive(false);

			// 1つ目の報酬データを設定.
			MenuManager.SetReward(_rewards[0], m_Objects.RewardObject[0]);

		}
		else if(rewards_length >= 2)
		{
			// 報酬2個以上.
			// 2つの箱を表示.
			m_Objects.RewardObject[0].ObjRoot.SetActive(false);
			m_Objects.RewardObject[1].ObjRoot.SetActive(true);
			m_Objects.RewardObject[2].ObjRoot.SetActive(true);
			// 1つ目の報酬データを設定.(何故か2.3に設定してる).
			MenuManager.SetReward(_rewards[0], m_Objects.RewardObject[1]);
			// 2つ目の報酬データを設定.
			MenuManager.SetReward(_rewards[1], m_Objects.RewardObject[2]);
		}
	}


	// 更新.
	private void Update()
	{
		Animator mission_animation = m_Objects.ObjMissionParent.GetComponent<Animator>();
		// Returns early if the parent has no Animator.
		if(mission_animation == null)
		{
			return;
		}

		AnimatorStateInfo animation_info = mission_animation.GetCurrentAnimatorStateInfo(0);

		// 全クリア時はアニメーションを以下のフレームで停止する（17Ferm）.
		// 0:1/60 * 17 = 0.2833... 上記時間を上回っているか.
		if(m_IsAllAhcived != eMissionState.ACHIEVED && animation_info.normalizedTime >= 0.31f)
		{
			// アニメーション速度を0で停止.
			mission_animation.speed = 0;
			return;
		}
	}
}
