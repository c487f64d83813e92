using UnityEngine;

/// <summary>
/// 通信に必要なデータ
/// </summary>
namespace GameSaveData
{
	/// <summary>
	/// Stored by SaveNetworkData with a backup copy. LoadNetworkData falls back to that copy when
	/// the main file fails.
	/// </summary>
	public class NetworkData
	{
		///<summary>
		///ユーザのID
		///</summary>
		private int m_user_id;
		
		///<summary>
		///アカウント認証キー
		///</summary>
		private string m_auth_key;

		///<summary>
		///ユーザのID
		///</summary>
		public int UserID{
			get{return m_user_id;}
			set{m_user_id = value;}
		}
		
		///<summary>
		///アカウント認証キー
		///</summary>
		public string Authkey{
			get{ return m_auth_key;}
			set{ m_auth_key = value;}
		}
	}
}
