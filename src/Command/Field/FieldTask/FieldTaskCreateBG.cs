/*
 * Task that loads a world's background asset. Begin disables UI, reports the world number to the
 * begin callback and starts loading the WORLD_MAP asset for that number, and Loop waits for the
 * load callback. End passes the world number, parent object and loaded asset to the loaded
 * callback, then releases the resource handle and restores UI state.
 */
using UnityEngine;
using System;

namespace FieldTask{
/// <summary>
/// 背景作成タスク.
/// </summary>
public class FieldTaskCreateBG : TaskBase {
	private int m_world_no;
	private GameObject m_parent;

	private Action<int> m_on_begin;									// 開始コールバック.
	private Action<int, GameObject, UnityEngine.Object> m_on_loaded;	// 終了コールバック.

	private string m_res_name;
	private int m_res_hdl;
	
	private bool m_is_load_end;
	private UnityEngine.Object m_object;


	public FieldTaskCreateBG(int _world_no, GameObject _parent, Action<int> _on_begin, Action<int, GameObject, UnityEngine.Object> _on_loaded) {
		m_world_no		= _world_no;
		m_parent		= _parent;
		m_res_name		= FieldManager.GetBGName(_world_no);
		m_on_begin		= _on_begin;
		m_on_loaded		= _on_loaded;
	}


	public override bool Begin() {
		// in.
		UIStateController.PushAndDisable();

		// 開始通知.
		if (m_on_begin != null) {
			m_on_begin(m_world_no);
		}

		// ロード開始.
		m_res_hdl = GameResourceManager.LoadFromCacheOrDownload<UnityEngine.Object>(AssetVersionConfig.eAssetType.WORLD_MAP, m_world_no, eResGroup.Field, (x)=>{
			m_is_load_end = true;
			m_object = x;
		});

		return true;
	}

	public override bool Loop() {
		return m_is_load_end;
	}

	public override bool End() {
		// 終了通知.
		if (m_on_loaded != null) {
			m_on_loaded(m_world_no, m_parent, m_object);
		}

		// リソース解放.
		GameResourceManager.Unload(m_res_hdl);

		// out.
		UIStateController.PopState();

		return true;
	}
}

}	// FieldTask.
