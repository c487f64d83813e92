/*
 * Reply for heart recovery. ConvertToModel reads the current heart count from "now_heart" and
 * builds the user's stones from the whole body through NetworkUtility.ConvertToUserStones.
 */
using UnityEngine;
using System.Collections;

public class HeartRecoveryReceived : WWWReceivedBaseModel
{
	private int m_now_heart = 0;
	private APIStructures.UserStones m_user_stones;

	public int NowHeart { get{ return this.m_now_heart; } }
	public APIStructures.UserStones UserStones { get{ return this.m_user_stones; } }

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.m_now_heart = GetInteger( _body, "now_heart" );
		this.m_user_stones = NetworkUtility.ConvertToUserStones( _body );
	}
}
