/*
 * Reply for continuing a puzzle. It carries only the user's stones, which
 * NetworkUtility.ConvertToUserStones builds from the whole body.
 */
using System.Collections.Generic;

public class ContinuePuzzleReceived : WWWReceivedBaseModel
{
	private APIStructures.UserStones m_user_stones;

	public APIStructures.UserStones UserStones { get{ return this.m_user_stones; } }

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.m_user_stones = NetworkUtility.ConvertToUserStones( _body );
	}
}// class ContinuePuzzleReceived
