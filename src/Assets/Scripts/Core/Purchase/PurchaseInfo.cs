/*
 * Serializable purchase record that is saved to the temp file while a purchase is in progress.
 * Consumed and IsAdded record whether the store item was consumed and whether the server credited
 * it.
 */
using UnityEngine;

/// <summary>
/// 課金情報
/// </summary>
[System.Serializable]
public class PurchaseInfo
{
    /// <summary>
    /// 課金途中のキャッシュファイル名称.
    /// </summary>
    public const string TempFileName = "purchased.xml";   // 課金途中のデータ保存.

    public string Receipt;
    public string OrderID;
    public string ProductID;
    public string Signature;

    public bool Consumed;
    public bool IsAdded;

    public override string ToString()
    {
        string ret =
            "OrderID:" + this.OrderID +
            "¥nProductID:" + this.ProductID +
            "¥nReceipt:" + this.Receipt + "\n" +
            "Signature:" + this.Signature;

        return ret;
    }
}
