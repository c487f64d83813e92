/*
 * The response model for user creation. ConvertToModel fills the user master id from the
 * "user_masters_id" key and the auth key from "auth_key" in the response body. Both values are
 * read-only outside the class.
 */
using System.Collections;

public class CreateUserReceived : WWWReceivedBaseModel
{
	// --------------------------------------------------------------------------------------------
	// フィールドメンバ
	// --------------------------------------------------------------------------------------------
	private int m_user_master_id;
	/// <summary>
	/// Set only in ConvertToModel.
	/// </summary>
	private string m_auth_key;

	// --------------------------------------------------------------------------------------------
	// プロパティ(get)
	// --------------------------------------------------------------------------------------------
	// ユーザーマスターID
	public int UserMasterID
	{
		get
		{
			return this.m_user_master_id;
		}
	}

	// 認証キー
	public string AuthKey
	{
		get
		{
			return this.m_auth_key;
		}
	}

	/// --------------------------------------------------------------------------------------------
	protected override void ConvertToModel(IDictionary body)
	{
		// The key is plural, "user_masters_id", even though the field name is singular.
		this.m_user_master_id = WWWReceivedBaseModel.GetInteger(body, "user_masters_id");
		this.m_auth_key = WWWReceivedBaseModel.GetString(body, "auth_key");
	}
}
