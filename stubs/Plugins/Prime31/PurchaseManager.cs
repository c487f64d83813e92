// Stand-in of the Prime31 in-app billing plug-in behind PurchaseManager: the store connects, owns nothing and answers every purchase as cancelled (unpaid), unless a test has asked it to answer paid.
// It uses the game's PurchaseInfo, so it is compiled with the game (src/Game.csproj), not into Stubs.
using System;
using System.Collections.Generic;

public class PurchaseManager : AbstractManager<PurchaseManager>
{
	public enum PurchaseResult
	{
		Succeed,
		Failed,
		Cancel,
		RestoreFailed,
	}

	public Action<PurchaseResult, PurchaseInfo> OnFinishedPurchaseEvent;
	public Action<List<PurchaseInfo>> OnFinishedQueryInvenryEvent;

	// For tests only: true makes the store answer purchases as paid.
	public static bool AnswersPaidForTest { get; set; }

	static int s_order_count;

	List<string> m_product_ids = new List<string>();
	List<PurchaseInfo> m_owned = new List<PurchaseInfo>();	// bought and not consumed yet
	string m_developer_payload = "";
	bool m_is_initialized;

	public void ClearProductID()
	{
		m_product_ids.Clear();
	}

	public void AddProductID(string _product_id)
	{
		if (!m_product_ids.Contains(_product_id)) {
			m_product_ids.Add(_product_id);
		}
	}

	// Connects to the store with the registered product IDs.
	public void Initialize(Action<bool> _on_end)
	{
		m_is_initialized = true;
		if (_on_end != null) {
			_on_end(true);
		}
	}

	public void SetDeveloperPayload(string _payload)
	{
		m_developer_payload = _payload ?? "";
	}

	// Answers OnFinishedQueryInvenryEvent with the owned (not consumed) items of the registered products.
	public void GetPurchasedItemList(string _product_id)
	{
		var list = m_owned.FindAll(x => m_product_ids.Contains(x.ProductID));
		if (OnFinishedQueryInvenryEvent != null) {
			OnFinishedQueryInvenryEvent(list);
		}
	}

	public void Purchase(string _product_id)
	{
		PurchaseResult result = PurchaseResult.Cancel;
		PurchaseInfo info = null;
		if (!m_is_initialized || !m_product_ids.Contains(_product_id) || m_owned.Exists(x => x.ProductID == _product_id)) {
			result = PurchaseResult.Failed;
		} else if (AnswersPaidForTest) {
			result = PurchaseResult.Succeed;
			info = new PurchaseInfo();
			info.ProductID = _product_id;
			info.OrderID = "TEST." + (++s_order_count);
			info.Receipt = "{\"orderId\":\"" + info.OrderID + "\",\"productId\":\"" + _product_id + "\",\"developerPayload\":\"" + m_developer_payload + "\"}";
			info.Signature = "";
			m_owned.Add(info);
		}
		if (OnFinishedPurchaseEvent != null) {
			OnFinishedPurchaseEvent(result, info);
		}
	}

	// Uses up an owned item so that it can be bought again; nothing owned is left either way.
	public void Consume(string _product_id, Action<bool> _on_end)
	{
		m_owned.RemoveAll(x => x.ProductID == _product_id);
		if (_on_end != null) {
			_on_end(true);
		}
	}
}
