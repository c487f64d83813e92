/*
 * Response model exposing the reply's notices as a NoticeInfo array, built by NetworkUtility from
 * the whole body.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GetNoticeReceived : WWWReceivedBaseModel
{
	private APIStructures.NoticeInfo[] m_notice_info_array;

	public GetNoticeReceived() : base()
	{}

	public APIStructures.NoticeInfo[] NoticeInfoArray
	{
		get{ return this.m_notice_info_array; }
	}
	
	/*
	** BodyをReceivedクラスのメンバ変数に変換する。
	*/
	override protected void ConvertToModel( IDictionary body )
	{
		this.m_notice_info_array            = NetworkUtility.ConvertToNoticeInfoArray( body );
	}
}
