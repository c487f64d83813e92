/*
 * Reply with one stage's info, which NetworkUtility.ConvertToStageInfo builds from the whole body;
 * it stays default until then.
 */
using System.Collections.Generic;

public class GetStageInfoReceived : WWWReceivedBaseModel
{
	protected APIStructures.StageInfo m_stage_info;

	public APIStructures.StageInfo StageInfo { get{ return this.m_stage_info; } }

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.m_stage_info = NetworkUtility.ConvertToStageInfo( _body );
	}// ConvertToModel()
}
