/*
 * Response model whose ConvertToModel reads nothing from the body, so it exposes no fields of its
 * own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GetServerDatetimeReceived : WWWReceivedBaseModel
{
	public GetServerDatetimeReceived() : base()
	{}
	
	/*
	** BodyをReceivedクラスのメンバ変数に変換する。
	*/
	override protected void ConvertToModel( IDictionary body ){}
}
