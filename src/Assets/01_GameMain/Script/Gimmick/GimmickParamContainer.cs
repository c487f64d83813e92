/*
 * A keyed store of int and bool gimmick parameters, where each entry can notify listeners when its
 * value is set. Every public accessor goes through GetParamInfo, which builds a composite key from
 * the object type's numeric value and the caller's key. GetParamInfo creates an empty entry on
 * first touch, so reads add entries as well as writes. GetParamDictionary and SetParamDictionary
 * export and import the raw values under those composite keys, so state can be saved and restored.
 */
using System.Collections.Generic;

// ギミックの保存データ。ギミック作成、カーソルを当てた、押下したなどのイベントに加工したデータを保存しておく
public class GimmickParamContainer  {

	public delegate void OnSetValue(object _value);

	/// <summary>
	/// Holds one value plus the listeners registered for its key.
	/// </summary>
	private class ParamInfo {
		private CValue m_val;

		public ParamInfo() {
			m_val = null;
			OnSetValue = null;
		}

		public event OnSetValue OnSetValue;
		public CValue Value {
			get {
				return m_val;
			}
			set {
				m_val = value;
				// Listeners fire on every non-null assignment, even when the value is unchanged;
				// assigning null fires nothing.
				if(m_val != null && OnSetValue != null) { OnSetValue(m_val.GetObject()); }
			}
		}
	}

	private Dictionary<string, ParamInfo> m_param_dict;

	public GimmickParamContainer() {
		m_param_dict = new Dictionary<string, ParamInfo>();
	}

	// 全データを削除
	public void Clear() {
		m_param_dict.Clear();
	}

	public void SetParamInt(PuzzleConfig.PuzzleObjectType _type, string _key, int _value) {
		__SetParam(_type, _key, new CValue(_value));
	}
	public void SetParamBool(PuzzleConfig.PuzzleObjectType _type, string _key, bool _value) {
		__SetParam(_type, _key, new CValue(_value));
	}
	private void __SetParam(PuzzleConfig.PuzzleObjectType _type, string _key, CValue _value) {
		ParamInfo p_info = GetParamInfo(_type, _key);
		p_info.Value = _value;
	}
	
	public int GetParamInt(PuzzleConfig.PuzzleObjectType _type, string _key) {
		CValue cv = __GetParam(_type, _key);
		// A missing or never-set key yields 0, and the lookup leaves an empty entry behind.
		return (cv != null ? cv.GetIntValue() : 0);
	}
	public bool GetParamBool(PuzzleConfig.PuzzleObjectType _type, string _key) {
		CValue cv = __GetParam(_type, _key);
		return (cv != null ? cv.GetBoolValue() : false);
	}
	private CValue __GetParam(PuzzleConfig.PuzzleObjectType _type, string _key) {
		ParamInfo p_info = GetParamInfo(_type, _key);
		return p_info.Value;
	}

	public void AddChangeValueEvent(PuzzleConfig.PuzzleObjectType _type, string _key, OnSetValue _on_set_value) {
		ParamInfo p_info = GetParamInfo(_type, _key);
		p_info.OnSetValue += _on_set_value;
	}

	public Dictionary<string, CValue> GetParamDictionary() {
		Dictionary<string, CValue> dict = null;
		if(m_param_dict.Count > 0) {
			dict = new Dictionary<string, CValue>();
			foreach(var item in m_param_dict) {
				dict.Add(item.Key, item.Value.Value);
			}
		}
		// Returns null, not an empty dictionary, when nothing is stored; entries created only by
		// reads appear here with null values.
		return dict;
	}
	
	public void SetParamDictionary(Dictionary<string, CValue> _dict) {
		if(_dict == null || _dict.Count <= 0) {
			return;
		}
		// Null or empty input keeps the current entries. Otherwise every entry is replaced by a
		// new one with no listeners, so handlers added earlier through AddChangeValueEvent are not
		// kept.
		m_param_dict.Clear();
		foreach(var item in _dict) {
			ParamInfo p_info = new ParamInfo();
			p_info.Value = item.Value;
			m_param_dict.Add(item.Key, p_info);
		}
	}

	private ParamInfo GetParamInfo(PuzzleConfig.PuzzleObjectType _type, string _key) {
		string key = GetKey(_type, _key);
		ParamInfo p_info;
		if(m_param_dict.ContainsKey(key)) {
			p_info = m_param_dict[key];
		}
		else {
			p_info = new ParamInfo();
			m_param_dict.Add(key, p_info);
		}
		return p_info;
	}
	
	private string GetKey(PuzzleConfig.PuzzleObjectType _type, string _key) {
		// A type whose numeric value is 3 with key "col" gives "3_col", so equal keys under
		// different types stay apart.
		return string.Format("{0}_{1}", (int)_type, _key);
	}

}
