/*
 * Response model for the data base request. ConvertToModel reads master_var and master_url from
 * the body into MasterVersion and MasterUrl. ToString lists all four values, one per line, for
 * logging.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GetDataBaseReceived : WWWReceivedBaseModel
{
	private int master_var;
	private string master_url;
	private int daily_var;
	private string daily_url;

	public GetDataBaseReceived() : base()
	{}
	
	public int	MasterVersion	{get{ return this.master_var;}}
	public string MasterUrl		{get{ return this.master_url;}}
	public int	DailyVersion	{get{ return this.daily_var;}}
	public string DailyUrl		{get{ return this.daily_url;}}

	/// <summary>
	/// The extra inner braces form a plain block and change nothing.
	/// </summary>
	override protected void ConvertToModel ( IDictionary body){
	{
		this.master_var	= GetInteger( body, "master_var" );
		this.master_url	= GetString	( body, "master_url" );
	}
	}

	public override string ToString(){
		string result = string.Empty;
		result +="MasterVersion:" + this.master_var + "\n";
		result +="MasterURL:" + this.master_url + "\n";
		result +="DailyVersion:" + this.daily_var + "\n";
		result +="DailyURL:" + this.daily_url + "\n";
		return result;
	}
}
