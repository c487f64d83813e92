/*
 * Shows the player's free and purchased coin and crystal counts. Setup first zeroes every label,
 * then requests the purchase history from the server. On success, the coin values come from the
 * locally held purchase status and the crystal values from the server's FreeTotal and BuyTotal. A
 * cancelled request closes the content with code 1.
 */
using System;
using UnityEngine;

//! 課金情報
public class MenuPurchaseInfoContent : MenuContentBase
{
	//------------------------------------------------------------------------------
	#region コールバック
	//------------------------------------------------------------------------------
	//! OKボタンが押された
	public void OnClickButtonOK()
	{
		Close(1);
	}

	//! セットアップ
	public void Setup()
	{
		// 初期化
		SetParameter(0, 0, 0, 0);
		// 通信
		PostGetPurchaseHistory();
	}
	#endregion
	
	//------------------------------------------------------------------------------
	#region プライベートメソッド
	//------------------------------------------------------------------------------
	private void SetParameter(int _coin_free, int _coin_purchase, int _sapphire_free, int _sapphire_purchase)
	{
		// The arguments map, in order, to the free coin, bought coin, free crystal and bought
		// crystal labels.
		m_Objects.CoinFree.text = string.Format("{0}", _coin_free);
		m_Objects.CoinPurchase.text = string.Format("{0}", _coin_purchase);
		m_Objects.CrystalFree.text = string.Format("{0}", _sapphire_free);
		m_Objects.CrystalPurchase.text = string.Format("{0}", _sapphire_purchase);
	}
	#endregion


	#region 通信処理
	private void PostGetPurchaseHistory()
	{
		ConnectionClient client = new ConnectionClient();

		GetPurchaseHistoryPost post = new GetPurchaseHistoryPost();
		post.OnReceivedResponseEvent = client.OnReceivedPostResult;

		client.OnSuccessEvent = OnSuccessGetPurchaseHistory;
		client.OnCancelEvent = OnCancelGetPurchaseHistory;

		client.WWWPost(post, post, true);
	}


	private void OnSuccessGetPurchaseHistory(WWWReceivedBaseModel _receive)
	{
		GetPurchaseHistoryReceived receive = _receive as GetPurchaseHistoryReceived;

		// A response of another type leaves the labels at the zeros set in Setup.
		if (receive == null)
		{
			return;
		}

		SetParameter(
			 PlayData.PurchaseStatus.FreeCoin,
			PlayData.PurchaseStatus.BuyCoin,
			receive.FreeTotal,
			receive.BuyTotal
		);
	}

	private void OnCancelGetPurchaseHistory(WWWReceivedBaseModel _receive)
	{
		Close(1);
	}

	private void OnOfflineGetPurchaseHistory()
	{
		// Fills all four labels from the local purchase status without a server call.
		SetParameter(
			PlayData.PurchaseStatus.FreeCoin,
			PlayData.PurchaseStatus.BuyCoin,
			PlayData.PurchaseStatus.FreeSapphire,
			PlayData.PurchaseStatus.BuySapphire
		);
	}
	#endregion

	[System.Serializable]
	private class Objects
	{
		public UILabel CoinFree;
		public UILabel CoinPurchase;
		public UILabel CrystalFree;
		public UILabel CrystalPurchase;
	}
	[SerializeField] private Objects m_Objects;
}
