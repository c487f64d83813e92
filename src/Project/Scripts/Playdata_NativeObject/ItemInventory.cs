using GameSaveData;

/// <summary>
/// アイテム所持.
/// </summary>
public class ItemInventory : IPlayData
{
	/// <summary>
	/// プロパティ
	/// </summary>
	private InventoryData m_data;
	public InventoryData Data
	{
		get { return m_data; }
		set { m_data = value; }
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize()
	{
		m_data = new InventoryData();
	}

	/// <summary>
	/// データを投入.
	/// </summary>
	/// <param name="_dat"></param>
	public void SetData(InventoryData _dat)
	{
		m_data = _dat;
	}

	/// <summary>
	/// アイテム所持数を変化させた時.
	/// </summary>
	/// <param name="_id">Item ID.</param>
	/// <param name="_num">Num.</param>
	public delegate void OnChangeItemNum(int _id, int _num);

	/// <summary>アイテム所持数変更時コールバック</summary>
	event OnChangeItemNum m_change_item_num;

	/// <summary>
	/// アイテム所持数を取得.
	/// </summary>
	/// <param name="_id">Item ID.</param>
	public int GetItemNum(int _id)
	{
		// A missing item reads as 0 and no entry is added.
		var item_data = m_data.ItemList.Find(x => x.ItemID == _id);
		return item_data != null ? item_data.Num : 0;
	}

	/// <summary>
	/// アイテム一覧をすべて消滅させます
	/// </summary>
	public void Clear()
	{
		m_data.ItemList.Clear ();
	}

#region Event

	/// <summary>
	/// アイテム所持数変化時に呼ばれる処理を一つ登録
	/// </summary>
	/// <param name="_evt"></param>
	public void AddChangeItemNumEvent(OnChangeItemNum _evt)
	{
		m_change_item_num += _evt;
	}

	/// <summary>
	/// アイテム所持数変化時に呼ばれる処理を一つ削除
	/// </summary>
	/// <param name="_evt"></param>
	public void RemoveChangeItemNumEvent(OnChangeItemNum _evt)
	{
		m_change_item_num -= _evt;
	}

	/// <summary>
	/// アイテム所持数変化時に呼ばれる処理を実行
	/// </summary>
	void ExecuteChangeItemNumEvent(int _id, int _num)
	{
		// With no subscribers the event is null, so invoking it directly would throw.
		if (m_change_item_num != null) {
			m_change_item_num(_id, _num); // 関数を実行する
		}
	}

#endregion

	/// <summary>
	/// 全アイテム数設定
	/// </summary>
	/// <param name="_all_item"></param>
	public void SetItemAll(ItemData[] _all_item)
	{
		// Clearing first makes every item new to SetItem, so the event fires for each one, even
		// for unchanged counts. Clear itself notifies nothing.
		Clear();
		for (int i = 0, imax = Utility.GetArrayLength(_all_item); i < imax; i++) {
			ItemData item_data = _all_item[i];
			SetItem(item_data.ItemID, item_data.Num);
		}
	}

	/// <summary>
	/// アイテム数設定
	/// </summary>
	/// <param name="_id"> id</param>
	/// <param name="_num">int</param>
	public void SetItem(int _id, int _num)
	{
		bool is_notify_change = false;

		var list = m_data.ItemList;
		var item_data = list.Find(x => x.ItemID == _id);

		// A new item notifies even when _num is 0. Entries are never removed when a count reaches
		// 0.
		if (item_data == null) {
			var new_item_data = new ItemData();
			new_item_data.ItemID = _id;
			new_item_data.Num = _num;
			list.Add(new_item_data);
			
			is_notify_change = true;
		} else {
			// Existing items notify only when the count actually changes.
			is_notify_change = !( item_data.Num == _num );
			item_data.Num = _num;
		}

		if (is_notify_change) {
			ExecuteChangeItemNumEvent(_id, _num);
		}
	}

	/// <summary>
	/// アイテムを増やす.
	/// </summary>
	/// <param name="_id"> id</param>
	/// <param name="_num">int</param>
	public void Add(int _id, int _num)
	{
		int now_num = GetItemNum(_id);
		// There is no bound or overflow check, so the sum is stored as is.
		SetItem(_id, now_num + _num);
	}

	/// <summary>
	/// アイテムを減らす.
	/// </summary>
	/// <param name="_id"> id</param>
	/// <param name="_num">int</param>
	public void Consume(int _id, int _num)
	{
		int now_num = GetItemNum(_id);
		// There is no clamp: consuming 5 from 3 stores -2.
		SetItem(_id, now_num - _num);
	}
}
