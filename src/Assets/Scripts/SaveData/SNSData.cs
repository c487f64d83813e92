/*
 * Holds the linked account type and, for Facebook and Twitter, the ID, token and name, plus the
 * Twitter token secret. SaveData.SaveSNSData writes the instance kept in PlayData.SNSStatus.Data.
 * LoadSNSData replaces that instance only when a file loads. The unlink task sets the type to NONE
 * and then saves.
 */
using UnityEngine;

namespace GameSaveData
{
	public class SNSData
	{
		private SNSStatus.eAccountType m_account_type;

		private string m_facebook_id;
		private string m_facebook_token;
		private string m_facebook_name;

		private string m_twitter_id;
		private string m_twitter_token;
		private string m_twitter_token_secret;
		private string m_twitter_name;

		public SNSStatus.eAccountType AccountType
		{
			get{ return m_account_type;}
			set{ m_account_type = value;}
		}
		
		public string FacebookID
		{
			get{ return m_facebook_id;}
			set{ m_facebook_id = value;}
		}

		public string FacebookToken
		{
			get{ return m_facebook_token;}
			set{ m_facebook_token = value;}
		}

		public string FacebookName
		{
			get{ return m_facebook_name;}
			set{ m_facebook_name = value;}
		}

		public string TwitterID
		{
			get{ return m_twitter_id;}
			set{ m_twitter_id = value;}
		}
		
		public string TwitterToken
		{
			get{ return m_twitter_token;}
			set{ m_twitter_token = value;}
		}

		public string TwitterTokenSecret
		{
			get{ return m_twitter_token_secret;}
			set{ m_twitter_token_secret = value;}
		}

		public string TwitterName
		{
			get{ return m_twitter_name;}
			set{ m_twitter_name = value;}
		}
	}
}
