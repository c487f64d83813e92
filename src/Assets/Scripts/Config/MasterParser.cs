/*
 * Turns a JSON master-data download into typed arrays, one per master kind, and hands them on.
 * ParseTask deserializes the text with MiniJSON and starts a coroutine that fills the fields group
 * by group across several frames. The coroutine then passes the whole parser to
 * GameDataManager.SaveMasters and calls the caller's callback with a transaction it builds itself,
 * marked successful. The component sits on a GameObject tracked in a static field, and the
 * coroutine destroys that object at its end.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MasterParser : MonoBehaviour {
	/// <summary>
	/// Holds the host GameObject, not the component; GetInstance creates it on demand and the
	/// static Destroy clears it.
	/// </summary>
	private static GameObject instance;

	/// <summary>
	/// Each array below stays null until ConvertToModel runs its Parse step, and the properties
	/// hand out these same array references, so a caller's change to an element shows up here.
	/// </summary>
	CoinExchangeRateMasters[]			m_coin_exchange_rate_master;
	InfinityHeartTimeMasters[]			m_infinity_heart_time_master;
	LoginBonusMasters[]					m_login_bonus_masters;
	EventLoginBonusMasters[]			m_event_login_bonus_masters;
	EventLoginBonusTermMasters[]		m_event_login_bonus_term_masters;
	RewardMasters[]						m_reward_masters;
	RewardGroupMasters[]				m_reward_group_masters;
	RankingEventRewardMasters[]			m_ranking_event_reward_masters;
	WorldMasters[]						m_world_masters;
	NormalStageMasters[]				m_normal_stage_masters;
	EventStageMasters[]					m_event_stage_masters;
	GateMasters[] 						m_gate_masters;
	PuzzleItemMasters[]					m_puzzle_item_masters;
	SubmissionItemMasters[]				m_submission_item_masters;
	AssetVersionMasters[]				m_asset_version_masters;

	/// <summary>
	/// Creates the host GameObject only when none exists, but adds a new MasterParser component on
	/// every call and returns that component.
	/// </summary>
	public static MasterParser GetInstance()
	{
		if ( instance == null )
		{
			instance = new GameObject("MasterParser");
		}

		MasterParser parser = instance.AddComponent<MasterParser>();
		return parser;
	}

	/// <summary>
	/// Destroying the GameObject also removes the components on it; nulling the field lets the next
	/// GetInstance build a fresh host. With no host it does nothing.
	/// </summary>
	public static void Destroy()
	{
		if ( instance != null )
		{
			UnityEngine.Object.Destroy(instance);
			instance = null;
		}
	}

	public CoinExchangeRateMasters[] CoinExchangeRateMaster
	{
		get{ return this.m_coin_exchange_rate_master;}
	}

	public InfinityHeartTimeMasters[] InfinityHeartTimeMaster
	{
		get{ return this.m_infinity_heart_time_master;}
	}

	public LoginBonusMasters[] LoginBonusMaster
	{
		get{ return this.m_login_bonus_masters;}
	}

	public EventLoginBonusMasters[] EventLoginBonusMaster
	{
		get{ return this.m_event_login_bonus_masters;}
	}

	public EventLoginBonusTermMasters[] EventLoginBonusTermMaster
	{
		get{ return this.m_event_login_bonus_term_masters;}
	}

	public RewardMasters[] RewardMaster
	{
		get{ return this.m_reward_masters;}
	}

	public RewardGroupMasters[] RewardGroupMaster
	{
		get{ return this.m_reward_group_masters;}
	}

	public RankingEventRewardMasters[] RankingEventRewardMaster
	{
		get{ return this.m_ranking_event_reward_masters;}
	}

	public WorldMasters[] WorldMaster
	{
		get{ return this.m_world_masters;}
	}

	public NormalStageMasters[] NomalStageMaster
	{
		get{ return this.m_normal_stage_masters;}
	}

	public EventStageMasters[] EventStageMaster
	{
		get{ return this.m_event_stage_masters;}
	}

	public GateMasters[] GateMaster
	{
		get{ return this.m_gate_masters;}
	}

	public PuzzleItemMasters[] PuzzleItemMaster
	{
		get{ return this.m_puzzle_item_masters;}
	}

	public SubmissionItemMasters[] SubmissionItemMaster
	{
		get{ return this.m_submission_item_masters;}
	}

	public AssetVersionMasters[] AssetVersionMaster
	{
		get{ return this.m_asset_version_masters;}
	}

	/// <summary>
	/// The cast yields null when the top-level JSON is not an object. Conversion runs later inside
	/// the coroutine, so this returns before any field is set.
	/// </summary>
	public void ParseTask( string dict, System.Action<HttpTransaction, WWWReceivedBaseModel > callback)
	{
		IDictionary body = MiniJSON.Json.Deserialize( dict ) as IDictionary;
		this.StartCoroutine( this.ConvertToModel( body, callback) );
	}

	private IEnumerator ConvertToModel( IDictionary body, System.Action< HttpTransaction, WWWReceivedBaseModel > callback )
	{
		// Yielding first moves all parsing to the next frame, and the later yields spread the
		// groups so no single frame carries the whole conversion.
		yield return null;
		this.ParseShop	( body );
		this.ParseReward( body );
		this.ParseStage	( body );
		yield return null;
		this.ParseItem	( body );
		this.ParseOther	( body );
		yield return null;

		// Runs only after all five groups are parsed, so SaveMasters sees every array assigned.
		GameDataManager.SaveMasters( this );
		yield return null;

		//Receivedが無いので、ここで処理
		HttpTransaction dummy	= new HttpTransaction();
		// Success with an empty RetCode and Reason is what the callback receives, since no
		// network-layer received step exists for this path.
		dummy.State		= eHttpState.Success;
		dummy.RetCode	= string.Empty;
		dummy.Reason	= string.Empty;
		MasterDownloadReceived r	= new MasterDownloadReceived();
		// MasterDownloadReceived carries no parsed data; the results stay on this parser.
		callback( dummy, r );

		// Resolves to the static Destroy and runs only after the callback returns, so the arrays
		// stay readable during SaveMasters and the callback.
		Destroy();
	}

	/// <summary>
	/// ショップ系マスタを変換する
	/// </summary>
	private void ParseShop( IDictionary _body )
	{
		// Every Parse helper passes the same whole body to each master type's CovertToModel and
		// stores the returned array in that type's field.
		this.m_coin_exchange_rate_master	= CoinExchangeRateMasters.CovertToModel( _body );
		this.m_infinity_heart_time_master	= InfinityHeartTimeMasters.CovertToModel( _body );
	}

	/// <summary>
	/// 報酬系マスタを変換する
	/// </summary>
	private void ParseReward( IDictionary _body )
	{
		this.m_reward_masters				= RewardMasters.CovertToModel( _body );
		this.m_reward_group_masters			= RewardGroupMasters.CovertToModel( _body );
		this.m_ranking_event_reward_masters	= RankingEventRewardMasters.CovertToModel( _body );
	}

	/// <summary>
	/// ステージ系マスタを変換する
	/// </summary>
	private void ParseStage( IDictionary _body )
	{
		this.m_world_masters		= WorldMasters.CovertToModel( _body );
		this.m_normal_stage_masters	= NormalStageMasters.CovertToModel( _body );
		this.m_event_stage_masters	= EventStageMasters.CovertToModel( _body );
		this.m_gate_masters			= GateMasters.CovertToModel( _body );
	}

	/// <summary>
	/// アイテム系マスタを変換する
	/// </summary>
	private void ParseItem( IDictionary _body )
	{
		this.m_puzzle_item_masters		= PuzzleItemMasters.CovertToModel( _body );
		this.m_submission_item_masters	= SubmissionItemMasters.CovertToModel( _body );
	}

	/// <summary>
	/// その他系マスタを変換する
	/// </summary>
	private void ParseOther( IDictionary _body )
	{
		this.m_login_bonus_masters  		= LoginBonusMasters.CovertToModel( _body );
		this.m_event_login_bonus_masters	= EventLoginBonusMasters.CovertToModel( _body );
		this.m_event_login_bonus_term_masters = EventLoginBonusTermMasters.CovertToModel( _body );
		this.m_asset_version_masters		= AssetVersionMasters.CovertToModel( _body );
	}
}
