/*
 * Builds event login bonus periods from the "event_login_bonus_term_masters" list of a received
 * dictionary. The static IsOpening then decides whether a given moment lies inside any of them.
 * CovertToModel fills the array that IsOpening later scans, and neither method keeps state between
 * calls.
 */
using System.Collections;
using System.Collections.Generic;
using System;

// ユーザーイベントログインボーナス期間マスタラッパー
public class EventLoginBonusTermMasters : IIDHolder, IMaster<EventLoginBonusTermMasters>
{
	private int					m_id;
	private string				m_description;
	/// <summary>
	/// Together with m_close_datetime this bounds the period, and IsOpening treats both limits as
	/// exclusive.
	/// </summary>
	private DateTime			m_open_datetime;
	private DateTime			m_close_datetime;
	
	// constructor
	public EventLoginBonusTermMasters()
	{
	}
	
	public int Id{
		get{
			return m_id;
		}
	}
	
	public string Description{
		get{
			return m_description;
		}
	}
	
	public DateTime OpenDatetime{
		get{
			return m_open_datetime;
		}
	}
	
	public DateTime CloseDatetime{
		get{
			return m_close_datetime;
		}
	}
	
	public static string FilePath{
		get{
			return "event_login_bonus_term";
		}
    }
	
	// 変換
	public static EventLoginBonusTermMasters[] CovertToModel( IDictionary dict )
	{
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "event_login_bonus_term_masters")as IList;
		int reward_masters_num = reward_masters_list.Count;
		EventLoginBonusTermMasters[] reward_masters_model = new EventLoginBonusTermMasters[ reward_masters_num ];

		for(int i = 0; i < reward_masters_num; i++)
		{
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			EventLoginBonusTermMasters model = new EventLoginBonusTermMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_description = WWWReceivedBaseModel.GetString( d, "description" );
			model.m_open_datetime = WWWReceivedBaseModel.GetDateTime( d, "open_datetime" );
			model.m_close_datetime = WWWReceivedBaseModel.GetDateTime( d, "close_datetime" );
			reward_masters_model[ i ] = model;
		}		


		return reward_masters_model;
    }

	// 開催中か
	public static bool IsOpening(EventLoginBonusTermMasters[] _masters , DateTime _now_datetime)
	{
		int loop_num = Utility.GetArrayLength( _masters );

		// A non-positive length means no period can be open, so the check ends early with false.
		if(loop_num <= 0)
		{
			return false;
		}
		
		bool eventLoginBonusFlag = false;

		for(int i = 0; i < loop_num; i++ )
		{
			EventLoginBonusTermMasters masters = _masters[i];
			// Both comparisons are strict. With open 10:00 and close 12:00, a time of 10:00 or
			// 12:00 gives false and 11:00 gives true.
			if( DateTime.Compare(_now_datetime , masters.OpenDatetime ) > 0 &&
				DateTime.Compare(masters.CloseDatetime , _now_datetime) > 0 )
			{
				eventLoginBonusFlag = true;
				// One matching period is enough, so the order of the array does not change the
				// result.
				break;
			}				
		}

		return eventLoginBonusFlag;
	}
}
