/*
 * Base class for the buttons placed on the field map. A subclass's Setup stores the ID, category
 * and type, then rebuilds a row of SNS icons with one icon per progress entry. Old icon objects
 * are destroyed, new ones are cloned from a prefab under a fixed anchor, and each icon's texture
 * is filled in later by the SNS connector's callback. A click forwards the stored ID to
 * FieldManager.SelectObject, and PlayerPositionOffset exposes an inspector value for placing the
 * player.
 */
using UnityEngine;

/// <summary>
/// フィールドで使用するボタンの基底クラス.
/// </summary>
public abstract class FieldButtonBase : MonoBehaviour {
	////////////////////////////////////////////////////////////
	// enum.
	
	// カテゴリ.
	// ボタンの見た目とかマップ上の配置を操作する時に使用するかも.
	public enum eCategory {
		NONE = 0,
		STAGE,
		BARRIER,
	}

	// ボタンの種類.
	public enum eType {
		/// <summary>
		/// STAGE_UNOPEN aliases NONE, so the values are NONE and STAGE_UNOPEN 0, STAGE_OPEN 1,
		/// BARRIER_UNOPEN 2 and BARRIER_OPEN 3.
		/// </summary>
		NONE = 0,

		// ここから下は StageButton 参照.
		STAGE_UNOPEN = NONE,
		STAGE_OPEN,

		// ここから下は BarrierButton 参照.
		BARRIER_UNOPEN,	// サイコロ不足で開けないやつ.
		BARRIER_OPEN,	// ボスキャラ倒して開いたやつ.
	}


	////////////////////////////////////////////////////////////
	// public 変数.

	// プロパティ.
	public eCategory Category { get { return m_category; } }	// カテゴリ.
	public eType ButtonType { get { return m_type; } }			// 種類.
	public int ID { get { return m_id; } }						// ボタンの ID.
	public Vector3 PlayerPositionOffset { get { return m_PlayerPositionOffset; } }	// プレイヤーに使われるオフセット値.


	////////////////////////////////////////////////////////////
	// ボタンイベント.
	
	// ボタンを押された時.
	private void OnClickButtonField() {
		FieldManager.GetInstance().SelectObject(this.m_id);
	}


	////////////////////////////////////////////////////////////
	// protected メソッド.
	
	// 初期化.
	// @param _id ボタンの ID.
	// @param _ctgr カテゴリ.
	// @param _type ボタンの種類.
	protected void Setup(int _id, eCategory _ctgr, eType _type, APIStructures.FriendInfo[] _progress_array) {
		m_id		= _id;
		m_category	= _ctgr;
		m_type		= _type;

		this.CreteIcon(_progress_array);
	}


	////////////////////////////////////////////////////////////
	// private メソッド.

	// SNSアイコン生成.
	private void CreteIcon(APIStructures.FriendInfo[] _progress_array) {
		// Destroying the previous icons first lets Setup run again on the same button without
		// stacking icons. Null slots left by failed clones are skipped.
		var arr_length = Utility.GetArrayLength(m_obj_icon_array);
		
		// 再構築用に削除.
		for(int i = 0; i < arr_length; i++) {
			if(m_obj_icon_array[i] == null) {
				continue;
			}
			Destroy(m_obj_icon_array[i]);
		}
		// The array stays null when there are no progress entries.
		m_obj_icon_array = null;

		// 生成するアイコン数取得.
		var icon_num = Utility.GetArrayLength(_progress_array);

		// 生成なし.
		if(icon_num <= 0) {
			return;
		}


		// Depth counts down by 2 per icon from the top, so the first icon gets the highest depth.
		// For example, with prefab depth 10 and 3 entries the icons get depths 16, 14 and 12, at x
		// offsets 0, 10 and 20.
		var depth = m_IconPrefab.Depth + icon_num * 2;
		var offset = Vector3.zero;
		m_obj_icon_array = new GameObject[icon_num];


		for(int i = 0; i < icon_num; i++) {
			var icon = Instantiate(m_IconPrefab) as CommonIcon;
			// A failed clone leaves its slot null and gives that entry no icon. Because of the
			// continue, the x offset advances only for clones that succeed.
			if(icon == null) {
				continue;
			}
			m_obj_icon_array[i] = icon.gameObject;

			var icon_transform = icon.transform;
			icon_transform.Reset(m_TransIcon);
			icon_transform.localPosition += offset;
			icon.Depth = depth - i * 2;

			// SNSアイコンを取得.
			var info = _progress_array[i];
			var provider = SNSStatus.ConvertAccountTypeToProvider(PlayData.SNSStatus.AccountType);
			// The texture arrives asynchronously. The lambda captures this iteration's icon, so
			// each reply fills in its own icon.
			AbstractManager<SNS.SNSConnector>.GetInstance().GetIcon(provider, info.AccountID, PlayData.SNSStatus.CurrentProviderToken, PlayData.SNSStatus.CurrentProviderTokenSecret, SNS.eIconSize.MEDIUM, (p,x,id)=>{
				icon.CreateTexture(x);
			});

			// 次の座標へ.
			offset.x += 10f;
		}
	}


	////////////////////////////////////////////////////////////
	// inspecter 参照用.
	[SerializeField] private Transform		m_TransIcon;
	[SerializeField] private CommonIcon 	m_IconPrefab;		// アイコンプレハブ.
	[SerializeField] private Vector3		m_PlayerPositionOffset;


	////////////////////////////////////////////////////////////
	// private 変数.

	// プロパティ変数.
	private eCategory m_category;	// カテゴリ.
	private eType m_type;			// 種類.
	private int m_id;			// ボタンの ID.

	// メモリ削除用.
	private GameObject[] m_obj_icon_array;
}
