/*
 * Turns one layout entry into a live puzzle object. Build reads the object's config, fills generic
 * parameters and creates one event instance per configured event type, then makes the visual
 * either at once from an atlas sprite or later from an asynchronously loaded prefab. Once the
 * visual exists, GimmickObject is set, a prefab model is handed to the events, a NoRotation
 * control may be attached, and queued model callbacks fire. Events share the global and local
 * parameter containers kept here, which SetUndoData replaces. The shake methods tween the created
 * visual.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class PuzzleObjectBase : CustomMonoBehaviour 
{
	protected Transform m_trans_center = null;
	public GameObject GimmickObject { get ; protected set; }

	protected PuzzleConfig.PuzzleObjectType m_obj_type = PuzzleConfig.PuzzleObjectType.None;
	public GimmickEvent.GimmickEventBase GetEvent(PuzzleConfig.GimmickEventType _type)	{ return m_event_info.GetEvent(_type); }

	private event System.Action<PuzzleObjectBase> m_on_created_model_evt = null;

	/// <summary>
	/// Event table indexed by the integer value of GimmickEventType; a set outside the array is
	/// ignored, and a get outside it or before Setup returns null.
	/// </summary>
	struct EventInfo
	{
		private GimmickEvent.GimmickEventBase[] m_events;

		public void Setup(int _num)
		{
			m_events = new GimmickEvent.GimmickEventBase[_num];
		}

		public void SetEvent(GimmickEvent.GimmickEventBase _evt, PuzzleConfig.GimmickEventType _type)
		{
			int idx = (int)_type;
			if (m_events == null || m_events.Length <= idx)
				return;

			m_events[idx] = _evt;
		}

		public GimmickEvent.GimmickEventBase GetEvent(PuzzleConfig.GimmickEventType _type)
		{
			int idx = (int)_type;
			return (m_events != null && m_events.Length > idx) ? m_events[idx] : null;
		}
	}
	private EventInfo m_event_info;

	protected CValue[] m_generic_param = null;
	/// <summary>
	/// Each getter returns its type's default (false, 0, 0f, null) when the array is null or the
	/// index is out of range, e.g. index 3 on a 3-slot array.
	/// </summary>
	public bool   GetGenericParamBool(int _idx)	{ return IsEnableGenericParam(_idx) ? m_generic_param[_idx].GetBoolValue() : false; }
	public int    GetGenericParamInt(int _idx)	{ return IsEnableGenericParam(_idx) ? m_generic_param[_idx].GetIntValue()  : 0; }
	public float  GetGenericParamFloat(int _idx){ return IsEnableGenericParam(_idx) ? m_generic_param[_idx].GetFloatValue(): 0f; }
	public object GetGenericParamObject(int _idx){return IsEnableGenericParam(_idx) ? m_generic_param[_idx].GetObject()   : null; }
	private bool IsEnableGenericParam(int _idx)
	{
		return (m_generic_param != null && 0 <= _idx && _idx < m_generic_param.Length);
	}

	public GimmickEvent.GimmickModelBase Model { get { return m_model; } }
	private GimmickEvent.GimmickModelBase m_model = null;

	public NoRotation RotCtrl { get { return m_rot_ctrl; } }
	private NoRotation m_rot_ctrl = null;

	protected bool m_enable_turn = true;

	private GimmickParamContainer m_grobal_shared_param = null;
	private GimmickParamContainer m_local_shared_param = null;
	public GimmickParamContainer GrobalSharedParam { get { return m_grobal_shared_param; } }
	public GimmickParamContainer LocalSharedParam { get { return m_local_shared_param; } }

	/// <summary>
	/// Calls back at once if the visual already exists, otherwise queues until creation finishes;
	/// prefab visuals arrive in a load callback, so the call may come frames later.
	/// </summary>
	public void AddCreateModelEvent(System.Action<PuzzleObjectBase> _on_craeted_model)
	{
		if (_on_craeted_model == null)
			return;

		if (GimmickObject != null)
		{
			_on_craeted_model(this);
		}
		else 
		{
			m_on_created_model_evt += _on_craeted_model;
		}
	}

	protected PuzzleObjectBase()
		: base(){}
	
	/// <summary>
	/// Returns false only for missing data or layout, otherwise true even when no visual is made
	/// for the resource type. Two config lookups are made: one by the data ID for parameters and
	/// events, one by the layout's object ID for the resource.
	/// </summary>
	public virtual bool Build(PuzzleStageController.PuzzleObjectData _pod, GimmickParamContainer _shared_param, UGUIAtlas _atlas = null)
	{
		if (_pod == null || _pod.LayoutInfo == null)
			return false;

		PuzzleConfig.LayoutInfo info = _pod.LayoutInfo;
		m_obj_type = info.PuzzleObjectType;

		var poi = GameDataManager.PuzzleConfig.SearchPuzzleObjectInfo(_pod.ID);

	    SetupGenericParam(poi.generic_param_num, _pod.LayoutInfo.generic_param);
		m_enable_turn = poi.is_turn;
		// Default center, which a subclass may replace in PostCreateObjectFromPrefab; events are
		// built next because SetModelForEvent walks them once the prefab instance exists.
		m_trans_center = transform;
	    SetGimmickEvents(_pod.ObjectHandle, poi, _shared_param);
		var info_ = GameDataManager.PuzzleConfig.SearchPuzzleObjectInfo(info.pzl_obj_id);
		switch (info_.res_type)
		{
			case PuzzleConfig.ResourceType.Sprite: CreateBlockSpriteObj(info, info_, _atlas); break;
			case PuzzleConfig.ResourceType.Prefab: CreateObjectFromPrefab(info_.res_name, info); break;
		}
		return true;
	}

	/// <summary>
	/// Every slot first gets a fresh CValue, then the leading slots are overwritten by the layout
	/// values; e.g. 3 slots with 2 layout values leave slot 2 at its default.
	/// </summary>
	private void SetupGenericParam(int _num, CValue[] _init_param_ary)
	{
		m_generic_param = new CValue[_num];
		for( int i = 0; i < _num; ++i )
			m_generic_param[i] = new CValue();

		if( _init_param_ary != null )
		{
			for( int i = 0, imax = _init_param_ary.Length; i < imax; ++i )
			{
				m_generic_param[i] = _init_param_ary[i];
			}
		}
	}
	
	/// <summary>
	/// Does nothing without an atlas or info, which is how a build with a null atlas skips sprites.
	/// Unlike the prefab path it neither hands a model to the events nor calls
	/// PostCreateObjectFromPrefab.
	/// </summary>
	private void CreateBlockSpriteObj(PuzzleConfig.LayoutInfo _layout_info, PuzzleConfig.PuzzleObjectInfo _info, UGUIAtlas _atlas)
	{
		if (_atlas == null || _info == null )
			return;

		ImageEx image = UGUIUtil.CreateImageEx(CachedTransform);
		if (image != null)
		{
			// 名前参照で画像取得.
			string spr_name = _info.GetSpriteName();

			// レイヤー設定.
			image.gameObject.layer = LayerMask.NameToLayer("PuzzleObject");

			// アトラス＋画像セット＋サイズ調整.
			image.Atlas = _atlas;
			image.SpriteName = spr_name;

			// ドット絵なので指定サイズに縮小
			// 元画像のQualityによって画像サイズが変更されるので調整.
			Sprite spr = _atlas.GetSprite(spr_name);
			// The area size fits a 128-pixel sprite and other sizes scale in proportion, e.g. a
			// 64x128 sprite gives half the area width and the full height; without a sprite the
			// area size is used.
			Vector2 resize = PuzzleConfig.AREA_SIZE;
			if (spr != null)
			{
				resize.x = PuzzleConfig.AREA_SIZE.x * spr.rect.width  / 128;
				resize.y = PuzzleConfig.AREA_SIZE.y * spr.rect.height / 128;
			}

			image.CachedRectTransform.sizeDelta = resize;
			image.CachedTransform.localEulerAngles = new Vector3(0,0,PuzzleConfig.ConvertDirectToRotation(_layout_info.direction));

			GimmickObject = image.gameObject;

			AttachRotCtrl();

			if (m_on_created_model_evt != null)
			{
				m_on_created_model_evt(this);
			}
		}
	}

	private void CreateObjectFromPrefab(string _name, PuzzleConfig.LayoutInfo _layout_info)
	{
		GameResourceManager.Load(eResType.Gimmick, _name, eResGroup.None, (Object x) =>
		{
			// The cast filters out non-GameObject results, and this != null uses Unity's
			// destroyed-object check, so a component destroyed while loading skips setup.
			if (x as GameObject != null && this != null)
			{
				GameObject holder = Utility.CreateGameObject("GimmickObject", transform);

				GameObject go = Object.Instantiate(x) as GameObject;
				// ギミックはサイズ調整にRectTransformつかっている
				// よって、別途強制的にRectTransformを付けて代用.
				var tf = go.transform;
				if( go.GetComponentInParent<RectTransform>() != null )
					tf = go.AddComponentWithoutDupli<RectTransform>();

				if (go == null)
				{
					Debug.Log(_name);
				}

				tf.Reset(holder.transform);
				// 等比拡縮を行う（z軸は限りなく0.0f近い数値にしているので調整しない)
				// 画像基準サイズは100x100なので、PuzzleConfig.AREA_LENGTHが100の場合は調整なし.
				float adjust_size = PuzzleConfig.AREA_LENGTH / GameDataManager.ParamData.SearchParameterFloat(
					"pzl_obj_img_size", 0, 1.0f);
				tf.localScale = new Vector3(adjust_size, adjust_size, 1f);
				tf.localEulerAngles = new Vector3(0,0,PuzzleConfig.ConvertDirectToRotation(_layout_info.direction));

				// Order matters: events get the model, then the subclass hook may change
				// m_trans_center, then rotation control attaches to it, and only then do queued
				// callbacks see the finished object.
				GimmickObject = go;
				SetModelForEvent(go);
				PostCreateObjectFromPrefab(go);
				AttachRotCtrl();

				if (m_on_created_model_evt != null)
				{
					m_on_created_model_evt(this);
				}
			}
			// Unload runs whether or not the load produced a GameObject.
			GameResourceManager.Unload(eResType.Gimmick, _name);
		} );
	}

	
	protected virtual void PostCreateObjectFromPrefab(GameObject _go)
	{
	}
    
	/// <summary>
	/// Makes a fresh local container per object and keeps the global one by reference. Each event
	/// class comes from the config type, is built through its parameterless constructor and is
	/// bound to this object and its handle.
	/// </summary>
	private void SetGimmickEvents(int _obj_hdl, PuzzleConfig.PuzzleObjectInfo _poi, GimmickParamContainer _gbl_shared_param)
	{
		m_local_shared_param = new GimmickParamContainer();
		m_grobal_shared_param = _gbl_shared_param;

		m_event_info.Setup((int)PuzzleConfig.GimmickEventType.Max);
		for( PuzzleConfig.GimmickEventType i = PuzzleConfig.GimmickEventType.OnCreate; i<PuzzleConfig.GimmickEventType.Max; ++i)
		{
			var type = _poi.GetEventType(i);
			if(type == null)
				continue;

			GimmickEvent.GimmickEventBase evt = (GimmickEvent.GimmickEventBase)System.Activator.CreateInstance(type);
			evt.SetObject(this, _obj_hdl);
			m_event_info.SetEvent(evt, i);
		}
	}

	/// <summary>
	/// Looks for the model component only on the instance root; without one, events receive no
	/// model.
	/// </summary>
	private void SetModelForEvent(GameObject _obj)
	{
		if (_obj == null)
			return;

		m_model = _obj.GetComponent<GimmickEvent.GimmickModelBase>();
		if (m_model == null)
			return;

		for( PuzzleConfig.GimmickEventType i = PuzzleConfig.GimmickEventType.OnCreate; i<PuzzleConfig.GimmickEventType.Max; ++i)
		{
			var evt = m_event_info.GetEvent(i);
			if(evt == null)
				continue;
			evt.SetModel(m_model);
		}
	}

	private void AttachRotCtrl()
	{
		if (!m_enable_turn)
			return;

		m_rot_ctrl = m_trans_center.gameObject.AddComponent<NoRotation>();
	}


	#region Shake Motion
	/// <summary>
	/// Ping-pongs rotation between zero and the shake rotation until EndShakeMotion starts a
	/// one-shot tween back to identity.
	/// </summary>
	public void StartShakeMotion()
	{
		if (GimmickObject == null)
			return;

		var tween = TweenRotation.Begin(GimmickObject, UIUtility.ANM_TIME_NORMAL, PuzzleConfig.OBJ_SHAKE_QUAT);
		tween.from = Vector3.zero;
		tween.method = UITweener.Method.EaseInOut;
		tween.style = UITweener.Style.PingPong;
		tween.PlayForward();
	}

	public void EndShakeMotion()
	{
		if (GimmickObject == null)
			return;

		var tween = TweenRotation.Begin(GimmickObject, UIUtility.ANM_TIME_NORMAL, Quaternion.identity);
		tween.method = UITweener.Method.EaseIn;
		tween.style =  UITweener.Style.Once;
		tween.PlayForward();
	}
	#endregion


	#region UndoDataControl
	/// <summary>
	/// Needs Build to have run first, since the local container is only created in
	/// SetGimmickEvents; the global container is swapped by reference while the local one keeps its
	/// instance and takes the dictionary.
	/// </summary>
	public void SetUndoData(GimmickParamContainer _grobal_param, Dictionary<string, CValue> _local_param)
	{
		m_grobal_shared_param	= _grobal_param;
		m_local_shared_param.SetParamDictionary(_local_param);
	}
	#endregion
}
