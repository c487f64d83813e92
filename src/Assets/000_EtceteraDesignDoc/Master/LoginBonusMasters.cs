/*
 * Converts the "login_bonus_masters" list of a received dictionary into read-only rows of a day
 * number, a mail message id and a reward id, one per entry in list order. It has the same shape as
 * EventLoginBonusMasters minus the term id, and no time checks are made here.
 */
using System.Collections;
using System.Collections.Generic;

// ユーザーログインボーナスマスタラッパー
public class LoginBonusMasters : IIDHolder, IMaster<LoginBonusMasters>
{
	private int					m_id;
	/// <summary>
	/// Stored as received; conversion does not detect duplicates or gaps between rows.
	/// </summary>
	private int					m_date_number;
	private int					m_mail_message_masters_id;
	private int					m_reward_masters_id;
	
	// constructor
	public LoginBonusMasters()
	{
	}
	
	public int Id{
		get{
			return m_id;
		}
	}
	
	public int DateNumber{
		get{
			return m_date_number;
		}
	}
	
	public int MailMessageMastersId{
		get{
			return m_mail_message_masters_id;
		}
	}	
	
	public int RewardMastersId{
		get{
			return m_reward_masters_id;
		}
	}	
	
	public static string FilePath{
		get{
			return "login_bonus";
		}
    }
	
	// 変換
	public static LoginBonusMasters[] CovertToModel( IDictionary dict )
	{
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "login_bonus_masters")as IList;
		int reward_masters_num = reward_masters_list.Count;
		LoginBonusMasters[] reward_masters_model = new LoginBonusMasters[ reward_masters_num ];

		for(int i = 0; i < reward_masters_num; i++)
		{
			// The as-cast turns a non-dictionary entry into null instead of raising an error here.
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			LoginBonusMasters model = new LoginBonusMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_date_number = WWWReceivedBaseModel.GetInteger( d, "date_number" );
			model.m_mail_message_masters_id = WWWReceivedBaseModel.GetInteger( d, "mail_message_masters_id" );
			model.m_reward_masters_id = WWWReceivedBaseModel.GetInteger( d, "reward_masters_id" );
			reward_masters_model[ i ] = model;
		}		


		return reward_masters_model;
    }
}
