/*
 * Test behaviour whose Start loads SaveData and ends. It also has a coroutine that downloads a URL
 * and shows the result on a UITexture, and small nested types with an event and a dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Model;
using Network;
using Serializer;
using App.Utility;
using UnityEngine.UI;

public class TestBrinetro : MonoBehaviour {

	public UITexture tex;

	public MenuPuzzleResultEvent MenuEventResult;

	public delegate void OnSetValue(object _value);

	private class Test2 {
		public int m_id;
	}

	private class Test{
		public event TestBrinetro.OnSetValue OnSetValue;

		public Dictionary<string, Test2> m_param_dict;
	}

	public string aaa;
	IEnumerator Start () {
		SaveData.Load ();
		yield break;
	}

	IEnumerator WWW( string _url ){
		var www = new WWW (_url);
		// Yielding the WWW waits until the download ends before its texture is read.
		yield return www;
		tex.mainTexture = www.texture;
	}

	void Update () {

	}
}
