using Puzzle;

namespace GimmickEvent
{
	/// <summary>
	/// ギミックイベントベースクラス
	/// </summary>
	public abstract class GimmickEventBase
	{
		public GimmickEventBase()
		{
			m_model = null;
		}

		/// <summary>
		/// オブジェクトごとのパラメータ
		/// </summary>
		protected GimmickParamContainer GrobalSharedParam
		{
			// Both shared parameter properties read m_pzl_obj, which only SetObject assigns, so
			// SetObject must run first.
			get { return m_pzl_obj.GrobalSharedParam; }
		}

		/// <summary>
		/// 同一オブジェクトタイプのパラメータ
		/// </summary>
		protected GimmickParamContainer LocalSharedParam
		{
			get { return m_pzl_obj.LocalSharedParam; }
		}

		/// <summary>
		/// オブジェクトハンドル
		/// </summary>
		protected int ObjectHandle
		{
			get { return m_obj_handle; }
		}

		/// <summary>
		/// 指定した型のモデルを取得する
		/// </summary>
		protected T GetModel<T>() where T : GimmickModelBase
		{
			// Returns null when no model is set or the model is of another type.
			return m_model as T;
		}

		/// <summary>
		/// モデルが存在するか
		/// </summary>
		public bool IsExistsModel
		{
			get { return m_model != null; }
		}

		/// <summary>
		/// モデルを設定
		/// </summary>
		public void SetModel(GimmickModelBase _model)
		{
			m_model = _model;
		}

		/// <summary>
		/// オブジェクトを設定
		/// </summary>
		public void SetObject(PuzzleObjectBase _pzl_obj, int _hdl)
		{
			m_pzl_obj = _pzl_obj;
			// ObjectHandle returns this handle. The apple event, for example, deletes its object
			// by it.
			m_obj_handle = _hdl;
		}

		/// <summary>
		/// イベントが変更された時
		/// </summary>
		public virtual void OnEventBusy(CEventInfo _info, GimmickEventController _ctrl)
		{
		}

		/// <summary>
		/// 実行前処理(何も待たない)
		/// </summary>
		public virtual void PreBegin(CEventInfo _info, GimmickEventController _ctrl)
		{
		}

		/// <summary>
		/// 処理開始
		/// </summary>
		/// <returns>終了するかどうか</returns>
		public virtual bool Begin(CEventInfo _info, GimmickEventController _ctrl)
		{
			// default
			return true;
		}

		/// <summary>
		/// ループ処理
		/// </summary>
		/// <returns>終了するかどうか</returns>
		public virtual bool Loop(CEventInfo _info, GimmickEventController _ctrl)
		{
			// default
			return true;
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		/// <returns>終了するかどうか</returns>
		public virtual bool End(CEventInfo _info, GimmickEventController _ctrl)
		{
			// default
			return true;
		}

		/// <summary>
		/// Called through the controller's End(), paired with OnEventBusy from its Begin().
		/// </summary>
		public virtual void OnEventIdle(CEventInfo _info, GimmickEventController _ctrl)
		{
		}


		/// <summary>
		/// 落下予約
		/// </summary>
		protected void ReserveFallTask(GimmickEventController _ctrl)
		{
			// These helpers act on the task the controller received through SetTask.
			_ctrl.ReserveFallTask();
		}

		/// <summary>
		/// ギミック可能にする予約
		/// </summary>
		protected void ReserveUseGimmick(GimmickEventController _ctrl)
		{
			_ctrl.ReserveUseGimmick();
		}

		/// <summary>
		/// ドラッグ中のギミックの操作を終了
		/// </summary>
		protected void AbortDragGimmick(GimmickEventController _ctrl)
		{
			_ctrl.AbortDragGimmick();
		}

		/// <summary>
		/// ギミック操作可能な場所の登録
		/// </summary>
		protected void AddGimmickMove(GimmickEventController _ctrl, IntVector2 _area)
		{
			_ctrl.AddGimmickControl(_area);
		}

		/// <summary>
		/// ギミックモデル
		/// </summary>
		GimmickModelBase m_model;

		/// <summary>
		/// パズルオブジェクト参照
		/// </summary>
		PuzzleObjectBase m_pzl_obj;

		/// <summary>
		/// オブジェクトハンドル
		/// </summary>
		int m_obj_handle;
	}
}
