/*
 * Holds one App Store stone sale row with the same shape as the Android row, but with an App Store
 * product id and an Apple price. Fields are private and have getters only, so CovertToModel fills
 * every instance. Id meets IIDHolder, which lets these rows be stored and searched by
 * SimpleMasterData.
 */
using System;
using System.Collections;

public class AppStoneSaleMasters : IIDHolder, IMaster<AppStoneSaleMasters>
{
	/// <summary>
	/// Key read by Id; with duplicate ids, SearchData returns whichever row comes first in the
	/// array.
	/// </summary>
	private int m_id;

	/// <summary>ディスカウント種別</summary>
	private int m_discount_type;

	/// <summary>ディスカウント設定フラグ</summary>
	private int m_discount_flag;

	/// <summary>商品名</summary>
	private string m_name;

	/// <summary>AppstoreProductID</summary>
	private string m_appstore_product_id;

	/// <summary>設定個数</summary>
	private int m_set_num;

	/// <summary>価格(Apple)</summary>
	private int m_app_price;

	/// <summary>コメント</summary>
	private string m_comment;

	/// <summary>制限回数</summary>
	private string m_limit_count;

	/// <summary>説明文</summary>
	private string m_description;

	/// <summary>オープン日時</summary>
	private DateTime m_open_datetime;

	/// <summary>クローズ日時</summary>
	private DateTime m_close_datetime;


	public int Id
	{
		get
		{
			return m_id;
		}
	}

	public int DiscountType
	{
		get
		{
			return m_discount_type;
		}
	}

	public int DiscountFlag
	{
		get
		{
			return m_discount_flag;
		}
	}

	public string Name
	{
		get
		{
			return m_name;
		}
	}

	public string AppstoreProductId
	{
		get
		{
			return m_appstore_product_id;
		}
	}

	public int SetNum
	{
		get
		{
			return m_set_num;
		}
	}

	public int AppPrice
	{
		get
		{
			return m_app_price;
		}
	}

	public string Comment
	{
		get
		{
			return m_comment;
		}
	}

	public string LimitCount
	{
		get
		{
			return m_limit_count;
        }
	}

	public string Description
	{
		get
		{
			return m_description;
		}
	}

	public DateTime OpenDatetime
	{
		get
		{
			return m_open_datetime;
		}
	}

	public DateTime CloseDatetime
	{
		get
		{
			return m_close_datetime;
		}
	}



    // ------------------------------------------
    // 読み込みや保存に必要な定数や値

    public static string FilePath { get { return "app_stone_sale"; } }



	/// <summary>
	/// Reads the list under app_stone_sale_masters and builds a same-length array in list order;
	/// for example, a list of two gives ret[0] and ret[1]. An empty list gives an empty array.
	/// </summary>
	public static AppStoneSaleMasters[] CovertToModel(IDictionary dict)
	{
		var list = WWWReceivedBaseModel.GetList(dict, "app_stone_sale_masters");

		int num = list.Count;

		var ret = new AppStoneSaleMasters[num];

		for(int i=0;i<num;i++)
		{
			// Elements that are not dictionaries become null here and are still handed to each
			// getter call.
			var data = list[i] as IDictionary;

			var model = new AppStoneSaleMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger(data, "id");
			model.m_discount_type = WWWReceivedBaseModel.GetInteger(data, "discount_type");
			model.m_discount_flag = WWWReceivedBaseModel.GetInteger(data, "discount_flag");
			model.m_name = WWWReceivedBaseModel.GetString(data, "name");
			model.m_appstore_product_id = WWWReceivedBaseModel.GetString(data, "appstore_product_id");
			model.m_set_num = WWWReceivedBaseModel.GetInteger(data, "set_num");
			model.m_app_price = WWWReceivedBaseModel.GetInteger(data, "app_price");
			model.m_comment = WWWReceivedBaseModel.GetString(data, "comment");
			// Stored as a string even though it names a count, so callers must parse it before
			// doing arithmetic.
			model.m_limit_count = WWWReceivedBaseModel.GetString(data, "limit_count");
			model.m_description = WWWReceivedBaseModel.GetString(data, "description");
			model.m_open_datetime = WWWReceivedBaseModel.GetDateTime(data, "open_datetime");
			model.m_close_datetime = WWWReceivedBaseModel.GetDateTime(data, "close_datetime");

			ret[i] = model;
		}

		return ret;
	}
}
