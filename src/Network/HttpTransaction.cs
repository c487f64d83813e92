/*
 * A value type holding an HTTP exchange's state, reason text and return code, which ToString
 * formats into one string.
 */
using UnityEngine;

public struct HttpTransaction
{
	public eHttpState State;
	public string Reason;
	public string RetCode;

	public override string ToString()
	{
		return string.Format("ResponseCode:{0}  State:{1}\nMessage{2}", RetCode, State, Reason);
	}

};
