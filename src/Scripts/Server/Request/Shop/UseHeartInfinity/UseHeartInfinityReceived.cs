/*
 * Reply for using infinite hearts. ConvertToModel reads "finish_datetime" as a DateTime and
 * rebuilds the user's stones from the whole body; both hold default values until the reply is
 * converted.
 */
using UnityEngine;
using System.Collections;

public class UseHeartInfinityReceived : WWWReceivedBaseModel
{
	protected System.DateTime finish_datetime;
	protected APIStructures.UserStones user_stones;

	public System.DateTime FinishDatetime { get{ return this.finish_datetime; } }
	public APIStructures.UserStones UserStones { get{ return this.user_stones; } }

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.finish_datetime = GetDateTime( _body, "finish_datetime" );
		this.user_stones = NetworkUtility.ConvertToUserStones( _body );
	}
}// class UseHeartInfinityReceived
