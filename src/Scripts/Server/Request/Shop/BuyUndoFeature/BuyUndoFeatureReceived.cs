/*
 * Reply for buying the undo feature. ConvertToModel reads "undo_num" and builds the user's stones
 * from the whole body; the stones are exposed through UsetStones.
 */
using UnityEngine;
using System.Collections;

public class BuyUndoFeatureReceived : WWWReceivedBaseModel
{
	protected int undo_num = 0;
	protected APIStructures.UserStones user_stones;

	public int UndoNum { get{ return this.undo_num; } }
	public APIStructures.UserStones UsetStones { get{ return this.user_stones; } }

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.undo_num = GetInteger( _body, "undo_num" );
		this.user_stones = NetworkUtility.ConvertToUserStones( _body );
	}
}
