/*
 * Fills a share window with fixed report and explanation text and makes both the Twitter and
 * Facebook buttons visible.
 */
using UnityEngine;

public class MenuSNSContent : MenuContentBase
{

	#region 内部クラス/列挙定数
	[System.Serializable]
	public class Objects
	{
		public UILabel LabelReport;
		public UILabel LabelExplain;
		public UISprite Sprite;
		public GameObject ButtonTwitter;
		public GameObject ButtonFacebook;
	}
	#endregion

	#region public変数
	[SerializeField] Objects m_Object;
	#endregion

	#region プライベート関数
	private void Setup()
	{
		m_Object.LabelReport.text = "フレイムマウンテンをクリアしました";
		m_Object.LabelExplain.text = "友達に知らせるとアイテムを貰えるよ";
		m_Object.ButtonTwitter.SetActive(true);
		m_Object.ButtonFacebook.SetActive(true);
	}

	private void OnClickButtonTwitter(CommonButton.ClickArg _arg)
	{
	}
	private void OnClickButtonFacebook(CommonButton.ClickArg _arg)
	{
	}

	#endregion
}
