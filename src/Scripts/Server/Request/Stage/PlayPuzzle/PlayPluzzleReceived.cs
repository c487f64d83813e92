/*
 * Holds the result of starting a puzzle. ConvertToModel reads the stage key, the hearts used and
 * remaining, the coins used, and the free and bought coin balances, all as flat values taken
 * directly from the body.
 */
using System.Collections.Generic;

public class PlayPuzzleReceieved : WWWReceivedBaseModel
{
	private string m_stage_key = null;
	private int m_use_heart = 0;
	private int m_now_heart = 0;
	private int m_use_coin = 0;
	private int m_now_coin_free = 0;
	private int m_now_coin_buy = 0;


	public string StageKey { get{ return this.m_stage_key; } }
	public int UseHeart { get{ return this.m_use_heart; } }
	public int NowHeart { get{ return this.m_now_heart; } }
	public int UseCoin { get{ return this.m_use_coin; } }
	public int NowCoinFree { get{ return this.m_now_coin_free; } }
	public int NowCoinBuy { get{ return this.m_now_coin_buy; } }


	public PlayPuzzleReceieved()
	{
	}// PlayPuzzleReceieved()

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.m_stage_key = GetString( _body, "stage_key" );

		this.m_use_heart = GetInteger( _body, "use_heart" );
		this.m_now_heart = GetInteger( _body, "now_heart" );
		this.m_use_coin = GetInteger( _body, "use_coin" );
		// Key "coin" fills NowCoinFree and "coin_exchanged" fills NowCoinBuy, the same pair of
		// keys BuyCoinReceived reads.
		this.m_now_coin_free = GetInteger( _body, "coin" );
		this.m_now_coin_buy = GetInteger( _body, "coin_exchanged" );
	}// ConvertToModel()
}// class PlayPuzzleReceieved
