using UnityEngine;

public class MenuInviteContent : MenuContentBase
{
	public MenuInviteContent()
	{
	}

	// ノブ（Twitterボタンの画像）クリック.
	private void OnClickKnobTwitter(CommonButton.ClickArg _arg)
	{
		// Index 0 of the "sns_share" entry feeds the Twitter link and index 1 feeds the LINE link.
		string txt = GameDataManager.SystemText.SearchTextString("sns_share", 0);
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + WWW.EscapeURL(txt));
	}

	// ノブ（LINEボタンの画像）クリック.
	private void OnClickKnobLINE(CommonButton.ClickArg _arg)
	{
		string txt = GameDataManager.SystemText.SearchTextString("sns_share", 1);
		Application.OpenURL("http://line.naver.jp/R/msg/text/?" + WWW.EscapeURL(txt));
	}
}
