/*
 * Test MonoBehaviour whose Start coroutine only waits one frame. OnSuccessEvent accepts a received
 * model and logs it only when it is a CreateUserReceived, and a nested class holds an integer id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ApiTester : MonoBehaviour {
	[SerializeField]
	UILabel m_uilabel;
	public UITexture texture;

	IEnumerator Start () 
	{
		yield return null;
	}

	private void OnSuccessEvent( WWWReceivedBaseModel _receive )
	{
		// The as-cast yields null for any other model type, so those responses log "null" and stop
		// here.
		var v = _receive as CreateUserReceived;
		if(v == null)
		{
			Debug.Log("null");
			return;
		}
		Debug.Log("success : " + v.ToString());
	}

	class Test{
		private int m_id;
		public Test(int _id)
		{
			m_id = _id;
		}

		public int ID{get{return m_id;}
			set{
				m_id = value;
			}
		}
	}
}
