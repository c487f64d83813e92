/*
 * Reply for the user check; ConvertToModel reads the integer "user_masters_id" and the string
 * "auth_key" into UserMasterID and AuthKey.
 */
using UnityEngine;
using System.Collections;

public class CheckUserReceived : WWWReceivedBaseModel
{
	private int m_user_master_id = 0;
	private string m_auth_key = null;

	public int UserMasterID { get{ return this.m_user_master_id; } }
	public string AuthKey { get{ return this.m_auth_key; } }


	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.m_user_master_id = GetInteger( _body, "user_masters_id" );
		this.m_auth_key = GetString( _body, "auth_key" );
	}// ConvertToModel()
}
