/*
 * Fills the UILabel on the same object with the system text found by TextID and SubID through
 * GameDataManager.SystemText, then removes itself at the end of Start. If there is no label,
 * nothing is written. The getters expose the configured IDs.
 */
using UnityEngine;

public class TextSetupper : MonoBehaviour
{
	/********************************************//**
	* @name         データメンバ
	************************************************/
	#region DataMember
	/********************************************//**
	* @name         パブリックメンバ
	************************************************/
	#region PublicMethod
	public string TextID
	{
		get
		{
			return this.m_TextID;
		}
	}

	public int SubID
	{
		get
		{
			return this.m_SubID;
		}
	}
	#endregion PublicMethod

	/********************************************//**
	* @name         SerializedField
	************************************************/
	#region SerializeField
	[SerializeField]
	private int m_SubID;	//!< SubID
	[SerializeField]
	private string m_TextID = string.Empty;	//!< TextID
	#endregion SerializeField
	#endregion DataMember

	/********************************************//**
	* @name         プライベートメソッド
	************************************************/
	#region PrivateDataMemebr
	private void Start()
	{
		this.Setup(this.m_TextID, this.m_SubID);

		// Removes only this component, not the GameObject, and does so even when no label was
		// found.
		Destroy(this);
	}
	#endregion PrivateDataMemebr

	private void Setup(string _text_id, int _sub_id)
	{
		UILabel label = this.GetComponent<UILabel>();

		// No UILabel on this object means there is nowhere to write the text, so the lookup is
		// skipped.
		if(label == null)
		{
			return;
		}

		// テキスト設定
		label.text = GameDataManager.SystemText.SearchTextString(_text_id, _sub_id);
	}
}
