/*
 * Reply for opening a gate. The user's stones are built from the top-level body. The latest
 * cleared world ID and the stage clear status array both come from the nested
 * "user_stage_progress" dictionary.
 */
using System.Collections;
using System.Collections.Generic;

public class OpenGateReceived : WWWReceivedBaseModel
{
	protected APIStructures.UserStones m_user_stones;
	protected int m_lastest_clear_world_masters_id = 0;
	private GameSaveData.StageClearStatus[] m_stage_clear_status_array;

	public APIStructures.UserStones UserStones { get{ return this.m_user_stones; } }
	public int LastestWorldMastersID { get{ return this.m_lastest_clear_world_masters_id; } }
	public GameSaveData.StageClearStatus[] StageClearStatusArray { get{ return this.m_stage_clear_status_array; } }

	protected override void ConvertToModel( IDictionary _body )
	{
		this.m_user_stones = NetworkUtility.ConvertToUserStones( _body );
		
		IDictionary progress = GetDictionary( _body, "user_stage_progress" );
		// Key "latest_clear_world_masters_id" fills m_lastest_clear_world_masters_id, exposed as
		// LastestWorldMastersID.
		this.m_lastest_clear_world_masters_id = GetInteger( progress, "latest_clear_world_masters_id" );
		this.m_stage_clear_status_array = NetworkUtility.ConvertToStageClearStatusArray( progress );
	}
}// class OpenGateReceived
