/*
 * MenuConveyor scrolls a transform along one axis from press and drag input, with momentum after
 * release. It keeps a small pool of content objects alive only around the current position, so a
 * long list of ObjectNum items needs just a few objects. Setup builds that pool; when
 * m_IsAutoSetup is set it only measures the scroll content instead. Press and Drag store input,
 * and LateUpdate turns it each frame into a clamped position. Any position change raises a flag,
 * so UpdateObject then returns out-of-range indices to the pool and places new ones. Each swap is
 * reported through OnActivate and OnDeactivate, and content appears only after Setup has filled
 * the pool.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MenuConveyor : CustomMonoBehaviour
{
	public enum eMovement
	{
		VERTICAL,
		HORIZON,
	}

	public enum eOrigin
	{
		TOP,
		LEFT,
		RIGHT,
		BOTTOM,
	}

	public enum eViewType
	{
		SCREEN_SIZE,
		CUSTOM,
	}

	/// <summary>
	/// Per-frame momentum multipliers at the FPS base; for example 0.9 leaves about 0.9^60 ≈ 0.0018
	/// of the speed after sixty frames.
	/// </summary>
	public static readonly float SCROLL_DEC_RATE_FAST	= 0.8f;
	public static readonly float SCROLL_DEC_RATE_NORMAL	= 0.9f;
	public static readonly float SCROLL_DEC_RATE_SLOW	= 0.95f;

	/// <summary>
	/// While held with no drag, momentum is cleared once the still-frame count exceeds this, that
	/// is on the fourth frame, so a finger that stops before release leaves no fling.
	/// </summary>
	private static readonly int MOMENTUM_RESET_FRAME	= 3;

	public System.Action< int, GameObject > OnActivate { get; set; }
	public System.Action< int, GameObject > OnDeactivate { get; set; }

	#region Parameters
	/// <summary>
	/// Length along the axis within which content objects are kept active; it also sizes the pool
	/// in CreateConveyorContent.
	/// </summary>
	public float ActiveRange
	{
		get { return this.m_ActiveRange; }
		set { this.m_ActiveRange = value; }
	}

	public float ObjectSize
	{
		get { return this.m_ObjectSize; }
		set { this.m_ObjectSize = value; }
	}

	public float BlankSize
	{
		get { return this.m_BlankSize; }
		set { this.m_BlankSize = value; }
	}

	public int ObjectNum { get; set; }

	public eViewType ViewType
	{
		get { return this.m_ViewType; }
		set { this.m_ViewType = value; }
	}

	/// <summary>
	/// z is read as the view width and w as the view height by GetViewSize and UpdateObject; Setup
	/// compares only against w.
	/// </summary>
	public Vector4 ViewRange
	{
		get { return this.m_ViewRange; }
		set { this.m_ViewRange = value; }
	}

	//	前フレームからの慣性移動量に乗算する補正率
	public float DecelerationRate
	{
		get { return this.m_DecelerationRate; }
		set { this.m_DecelerationRate = value; }
	}
	#endregion

	public GameObject ObjContentTemplate { get { return this.m_ObjContentTemplate; } }

	public eOrigin Origin { get { return this.m_Origin; } }
	public float Rate { get { return this.m_rate; } }
	public Vector2 Position { get { return this.m_position; } }
	public Transform TransScroll { get { return this.m_TransScroll; } }

	/// <summary>
	/// IDLE when released, PRE_DRAG after a press, DRAGGING from the first Drag on.
	/// </summary>
	private eState State { get; set; }

	class ConveyorContent
	{
		public int Index { get; set; }
		public GameObject GameObject { get; set; }
	}

	private bool IsTouching
	{
		get { return this.State != eState.IDLE; }
	}

	//	スクロールパラメータ
	[HeaderAttribute( "オブジェクト参照" )]
	[SerializeField]
	private Transform m_TransScroll		= null;
	[SerializeField]
	private GameObject m_ObjContentTemplate;
	[SerializeField]
	private ConveyorScrollBar m_ScrollBar;
	[SerializeField, HeaderAttribute( "向き・表示タイプ設定" )]
	private eOrigin m_Origin			= eOrigin.TOP;
	[SerializeField]
	private eMovement m_Movement		= eMovement.VERTICAL;
	[SerializeField]
	private eViewType m_ViewType		= eViewType.CUSTOM;
	[SerializeField]
	private float m_ActiveRange			= 0;
	[SerializeField]
	private float m_ObjectSize			= 0;
	[SerializeField]
	private float m_BlankSize			= 0;
	[SerializeField]
	private float m_ExtraLength			= 0;
	[SerializeField, HeaderAttribute( "表示範囲・オブジェクト配置設定" )]
	private Vector4 m_ViewRange			= Vector4.zero;
	[SerializeField, Range( 0, 1 ), HeaderAttribute( "スクロールパラメータ" )]
	private float m_DecelerationRate	= SCROLL_DEC_RATE_NORMAL;
	[SerializeField, HeaderAttribute( "スクロールのみ行いたい時はココをチェック" )]
	private bool m_IsAutoSetup			= false;

	/// <summary>
	/// Index range activated by the last UpdateObject, scanned next time to find objects to
	/// deactivate.
	/// </summary>
	private int m_actv_idx_min				= 0;
	private int m_actv_idx_max				= 0;
	private int m_touching_stop_frame		= 0;
	/// <summary>
	/// Set by SetConveyorPos and cleared in LateUpdate, so objects are refreshed at most once per
	/// frame.
	/// </summary>
	private bool m_is_update				= false;

	private Vector3 m_position			= Vector3.zero;
	private Vector2 m_drag_vec			= Vector2.zero;
	private	Vector3 m_momentum			= Vector3.zero;

	private float m_rate				= 0;
	private bool m_is_pause				= false;

	private List< ConveyorContent > m_actv_idx_list	= new List< ConveyorContent >();
	private PoolManager< GameObject > m_obj_pool	= new PoolManager< GameObject >();

	protected override void Awake()
	{
		base.Awake();
		
		if( this.m_ObjContentTemplate != null )
		{
			this.m_ObjContentTemplate.SetActive( false );
		}
	}

	void Start()
	{
		if( this.m_IsAutoSetup == true )
		{
			this.Setup();
		}
	}
	
	/// <summary>
	/// Outside scroll-only mode the loop relies on DeactiveContent removing the first entry each
	/// pass. Every active object goes back to the pool, so Dispose can destroy all of them before
	/// new ones are made. The scroll bar shows when ObjectNum times the slot size, truncated to
	/// int, exceeds ViewRange.w; for example 10 × (100 + 10) = 1100 &gt; 960 shows it.
	/// </summary>
	public void Setup()
	{
		if( this.IsScrollOnly == true )
		{
			CalculateScrollRange();
		}
		else
		{
			while( 0 < this.m_actv_idx_list.Count )
			{
				DeactiveContent( this.m_actv_idx_list[ 0 ].Index );
			}
			//	作り直す前に前回の分を破棄(呼ぶ度にプールが増えないように)
			Dispose();
			CreateConveyorContent();
		}

		if( this.m_ScrollBar != null )
		{
			int m_total_size = this.ObjectNum * (int)( this.ObjectSize + this.BlankSize );
			if( m_total_size > this.ViewRange.w )
			{
				m_ScrollBar.gameObject.SetActive( true );
			}
			else
			{
				m_ScrollBar.gameObject.SetActive( false );
			}
		}

		UpdateObject();
	}
	
	/// <summary>
	/// The whole content is treated as one object measured along the movement axis, so
	/// CalculateMaxSize becomes content length minus view size plus m_ExtraLength.
	/// </summary>
	public void CalculateScrollRange()
	{
		Bounds bound = NGUIMath.CalculateRelativeWidgetBounds( this.m_TransScroll );
		if( this.m_Movement == eMovement.HORIZON )
		{
			this.ObjectSize = bound.size.x;
		}
		else 
		{
			this.ObjectSize = bound.size.y;
		}

		this.ObjectNum		= 1;
	}
	
	/// <summary>
	/// Only pooled objects are destroyed, which is why Setup deactivates the active ones first.
	/// </summary>
	public void Dispose()
	{
		GameObject releaseObj = m_obj_pool.ReleaseObjectFromPool();
		while( releaseObj != null )
		{
			if( releaseObj == null )
			{
				continue;
			}

			Destroy( releaseObj );
			releaseObj = m_obj_pool.ReleaseObjectFromPool();
		}
	}

	private void CreateConveyorContent()
	{
		float full_size		= ( this.ObjectSize + this.BlankSize );
		// Pool size is the slots that fit in ActiveRange plus one, truncated and capped at
		// ObjectNum; for example ActiveRange 500 and slot 110 give (int)5.54 = 5 objects.
		int max_content_num	= Mathf.Min( this.ObjectNum, (int)( this.ActiveRange / full_size + 1.0f ) );

		bool is_template = ( this.m_ObjContentTemplate != null );
		
		for( int i = 0; i < max_content_num; ++i )
		{
			string obj_name = String.Format( "ConvObj{0:00}", i );
			GameObject obj_cont = null;
			if( is_template == true )
			{
				obj_cont = GameObject.Instantiate<GameObject>( this.m_ObjContentTemplate );
				obj_cont.name = obj_name;
			}
			else
			{
				obj_cont = Utility.CreateGameObject( obj_name, m_TransScroll );
			}
			obj_cont.transform.Reset( this.m_TransScroll );
			obj_cont.layer = this.m_TransScroll.gameObject.layer;

			AddContentToPool( obj_cont );
		}
	}

	/// <summary>
	/// Release clears the pending drag but keeps m_momentum, so UpdateMove carries the fling on.
	/// </summary>
	public void Press( bool _is_press )
	{
		if( _is_press == true )
		{
			this.State = eState.PRE_DRAG;
		}
		else
		{
			this.State = eState.IDLE;
			this.m_drag_vec = Vector3.zero;
		}
	}
	
	public void Drag( Vector2 _vec )
	{
		Vector2 vec = _vec;
		// The first drag after a press is shortened by the drag threshold, keeping its direction;
		// for example length 30 with threshold 10 becomes 20.
		if( this.State == eState.PRE_DRAG )
		{
			//	ドラッグ移動量は最初に少しだけ補正入れないと、移動量が大きすぎて反応が良すぎる
			vec = vec.normalized * ( vec.magnitude - UIUtility.DragThreshould );
		}
		this.State = eState.DRAGGING;

		DragConveyor( vec );
	}
	
	private void DragConveyor( Vector2 _vec )
	{
		Vector2 vec = _vec;

		if( this.m_Movement == eMovement.VERTICAL )
		{
			vec.x = 0;
		}
		else if( this.m_Movement == eMovement.HORIZON )
		{
			vec.y = 0;
		}

		// The stored vector is overwritten rather than added to, so only the last Drag before
		// LateUpdate counts.
		this.m_drag_vec = vec;
	}

	public void SetConveyorPos( float _rat )
	{
		// TOP and RIGHT scroll toward positive values, LEFT and BOTTOM toward negative ones,
		// matching ClampPosition; ratio 0.5 with max 1000 under BOTTOM gives -500. Both components
		// are set and ClampPosition zeroes the unused one.
		float org_sign = ( this.m_Origin == eOrigin.TOP || this.m_Origin == eOrigin.RIGHT ? 1 : -1 );
		float pos = org_sign * _rat * CalculateMaxSize();
		
		SetConveyorPos( new Vector2( pos, pos ) );
		m_momentum = Vector3.zero;
	}

	public void SetConveyorPos( Vector2 _pos )
	{
		this.m_position = _pos;
		// ClampPosition clamps the position in place and returns its 0 to 1 ratio, exposed as
		// Rate.
		this.m_rate		= ClampPosition( ref this.m_position );
		m_TransScroll.localPosition = this.m_position;
		this.m_is_update = true;
	}

	public void Pause( bool _is_pause )
	{
		this.m_is_pause = _is_pause;
	}

	void LateUpdate()
	{
		// While paused, movement stops and a pending refresh waits until unpaused.
		if( this.m_is_pause == true )
		{
			return;
		}

		UpdateMove();
		
		if( this.m_is_update == true )
		{
			this.m_is_update = false;
			UpdateObject();
		}
	}
	
	private void UpdateMove()
	{
		Vector3 move_amt = Vector3.zero;
		bool is_touching = this.IsTouching;

		// While touching, the content follows this frame's drag, and a non-zero drag becomes the
		// momentum used after release.
		if( is_touching == true )
		{
			move_amt = this.m_drag_vec;

			//	低速ドラッグ対策
			if( this.m_drag_vec == Vector2.zero )
			{
				m_touching_stop_frame ++;

				if( MOMENTUM_RESET_FRAME < m_touching_stop_frame )
				{
					m_momentum = Vector2.zero;
				}
			}
			else
			{
				m_momentum = this.m_drag_vec;
				m_touching_stop_frame = 0;
			}

			this.m_drag_vec = Vector2.zero;
		}
		else if( m_momentum != Vector3.zero )
		{
			move_amt = m_momentum;

			//	FPS60基準の角減衰率にdeltatimeに定数分上乗せして計算していく
			float time				= ( TimeManager.DeltaRealTime * ApplicationManager.FPS );
			float offs				= Mathf.Pow( m_DecelerationRate, time );
			m_momentum				= ( m_momentum * offs );

			// One momentum component is always zero after DragConveyor, so the sum is the moving
			// component.
			if( Mathf.Abs( m_momentum.x + m_momentum.y ) < 0.0001f )
			{
				m_momentum = Vector3.zero;
			}
		}

		if( move_amt != Vector3.zero )
		{
			SetConveyorPos( this.m_position + move_amt );
		}
	}

	/// <summary>
	/// Example with slot 110, ActiveRange 500, vertical ViewRange.w 960, ObjectNum 20 and
	/// ScrollLength 1000: last_pos = 1480, half_range = 250, five active and fifteen spare. The
	/// minimum index is (int)(1230 / 110) = 11, so indices 11 to 15 stay active.
	/// </summary>
	private void UpdateObject()
	{
		if( this.IsScrollOnly == true )
		{
			return;
		}

		//	オブジェクトの間隔を整理する
		float full_size		= ( this.ObjectSize + this.BlankSize );

		float view_range	= ( this.m_Movement == eMovement.HORIZON ? 0.5f * this.ViewRange.z : 0.5f * this.ViewRange.w );
		float last_pos		= this.ScrollLength + view_range;

		//	起動中のオブジェクト数を保存
		float half_range	= 0.5f * this.ActiveRange;
		int acv_cont_num	= Mathf.CeilToInt( this.ActiveRange / full_size );
		int over_cont_num	= Mathf.Max( this.ObjectNum - acv_cont_num, 0 );

		//	オバーフロー防止で値を丸める
		int actv_idx_min	= Mathf.Clamp( (int)( ( last_pos - half_range ) / full_size ), 0, over_cont_num );
		int actv_idx_max	= actv_idx_min + ( acv_cont_num - 1 );
		actv_idx_max		= Mathf.Min( actv_idx_max, this.ObjectNum - 1 );

		//	リサイクルしていくのでもう存在していない場合はDeactiveさせていく
		//	ループ回すのは全体じゃなく起動中のオブジェクト数だけでいい
		for( int i = this.m_actv_idx_min; i <= this.m_actv_idx_max; ++i )
		{
			if( i < actv_idx_min || actv_idx_max < i )
			{
				DeactiveContent( i );
			}
		}

		//	全てのオブジェクトが満たされているようにチェック
		for( int i = actv_idx_min; i <= actv_idx_max; ++i )
		{
			if( IsExistContent( i ) == false )
			{
				//	配置が無い で あれば、Active
				ActiveContent( i );
			}
		}

		this.m_actv_idx_min	= actv_idx_min;
		this.m_actv_idx_max	= actv_idx_max;
	}

	private void ActiveContent( int _idx )
	{
		GameObject obj_cont = GetContentFromPool();
		if( obj_cont == null )
		{
			return;
		}
		
		// Under TOP, index 3 with slot 110 sits at y = -330, and scrolling toward positive y
		// brings it into view.
		obj_cont.transform.localPosition = _idx * ( this.ObjectSize + this.BlankSize ) * GetConveyorVec();

		ConveyorContent cont = new ConveyorContent();
		cont.Index = _idx;
		cont.GameObject = obj_cont;

		this.m_actv_idx_list.Add( cont );

		if( this.OnActivate != null )
		{
			this.OnActivate( _idx, obj_cont );
		}
	}
	
	/// <summary>
	/// An index that isn't active is ignored; otherwise OnDeactivate sees the object before it is
	/// pooled and disabled.
	/// </summary>
	private void DeactiveContent( int _idx )
	{
		ConveyorContent cont = this.m_actv_idx_list.Find( x => x.Index == _idx );
		if( cont == null )
		{
			return;
		}
		
		this.m_actv_idx_list.Remove( cont );

		if( this.OnDeactivate != null )
		{
			this.OnDeactivate( _idx, cont.GameObject );
		}

		AddContentToPool( cont.GameObject );
	}

	private void AddContentToPool( GameObject _obj_cont )
	{
		if( _obj_cont == null )
		{
			return;
		}

		this.m_obj_pool.AddObjectToPool( _obj_cont );
		
		_obj_cont.SetActive( false );
	}

	private GameObject GetContentFromPool()
	{
		GameObject obj = this.m_obj_pool.ReleaseObjectFromPool();
		if( obj == null )
		{
			return null;
		}

		obj.SetActive( true );

		return obj;
	}

	/// <summary>
	/// Example: 20 items of 100 with blank 10 and view 960 give 2000 + 190 - 960 = 1230; it is 0
	/// when everything fits.
	/// </summary>
	public float CalculateMaxSize()
	{
		float whole_size			= this.ObjectNum * this.m_ObjectSize;
		float whole_blank_size		= ( this.ObjectNum - 1 ) * this.m_BlankSize;
		float view_size				= this.GetViewSize();
		float extra_length			= this.m_ExtraLength;

		return Mathf.Max( whole_size + whole_blank_size - view_size + extra_length, 0 );
	}

	/// <summary>
	/// SCREEN_SIZE derives the length from the NGUI reference height scaled by the two aspect
	/// values; otherwise vertical origins use w and horizontal ones use z.
	/// </summary>
	private float GetViewSize()
	{
		if( this.ViewType == eViewType.SCREEN_SIZE )
		{
			return ( UIUtility.NGUI_SCREEN_ASPECT / UIUtility.ScreenAspect ) * UIUtility.NGUI_SCREEN_HEIGHT;
		}

		return ( this.Origin == eOrigin.TOP || this.Origin == eOrigin.BOTTOM ? this.ViewRange.w : this.ViewRange.z );
	}

	/// <summary>
	/// Only matching pairs of movement and origin clamp the value; any other pair leaves the axis
	/// value as given.
	/// </summary>
	private float ClampPosition( ref Vector3 _pos )
	{
		Vector3 clamp_pos = _pos;

		float max_pos = CalculateMaxSize();
		float pos_val = 0;
		float pos_ratio = 0;
		if( this.m_Movement == eMovement.VERTICAL )
		{
			clamp_pos.x = 0;

			//	TOP左上基準点
			if( this.m_Origin == eOrigin.TOP )
			{
				clamp_pos.y = Mathf.Clamp( clamp_pos.y, 0, max_pos );
			}
			else if( this.m_Origin == eOrigin.BOTTOM )
			{
				clamp_pos.y = Mathf.Clamp( clamp_pos.y, -max_pos, 0 );
			}

			pos_val = clamp_pos.y;
		}
		else if( this.m_Movement == eMovement.HORIZON )
		{
			clamp_pos.y = 0;
			
			if( this.m_Origin == eOrigin.LEFT )
			{
				clamp_pos.x = Mathf.Clamp( clamp_pos.x, -max_pos, 0 );
			}
			else if( this.m_Origin == eOrigin.RIGHT )
			{
				clamp_pos.x = Mathf.Clamp( clamp_pos.x, 0, max_pos );
			}

			pos_val = clamp_pos.x;
		}
		
		//	座標からの比率を算出する(0〜1)
		if( max_pos != 0 )
		{
			pos_ratio = Mathf.Abs( pos_val / max_pos );
		}
		
		_pos = clamp_pos;
			
		return pos_ratio;
	}

	private Vector2 GetConveyorVec()
	{
		Vector2 vec = Vector2.zero;

		//	ベクトルの向き算出
		switch( this.m_Origin )
		{
		case eOrigin.TOP: vec.y = -1;break;
		case eOrigin.LEFT: vec.x = 1;break;
		case eOrigin.RIGHT : vec.x = -1;break;
		case eOrigin.BOTTOM: vec.y = 1;break;
		}

		return vec;
	}

	private bool IsExistContent( int _idx )
	{
		return this.m_actv_idx_list.Exists( x => x.Index == _idx );
	}

	private enum eState
	{
		IDLE,
		PRE_DRAG,
		DRAGGING,
	}

	#region プロパティ
	/// <summary>
	/// One component is zero after clamping, so the sum's absolute value is the distance from the
	/// origin in either direction.
	/// </summary>
	public float ScrollLength
	{
		get { return Mathf.Abs( m_position.x + m_position.y ); }
	}

	/// <summary>
	/// The same flag makes Start call Setup and turns off all content pooling.
	/// </summary>
	private bool IsScrollOnly
	{
		get { return this.m_IsAutoSetup; }
	}
	#endregion
}
