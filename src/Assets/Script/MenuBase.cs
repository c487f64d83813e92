using System;
using UnityEngine;

[RequireComponent( typeof( UIPanel ) )]
public abstract class MenuBase : MonoBehaviour
{
	#region Enum
	private enum eState
	{
		None = 0,
		Open,
		Close,
		Hide,
	}
	#endregion

	#region Constant
	private static readonly int STATE_ID = Animator.StringToHash( "State" );
	#endregion

	#region Serialize
	[SerializeField] CommonButton m_ButtonClose = null;
	#endregion

    #region Public
    public MenuManager Manager { private get; set; }

	public GameObject RootObject { get; private set; }

	public bool IsAutoDelete { get; set; }

	public Action OnOpen { get; set; }
	public Action OnClose { get; set; }
	public Action OnClosed { get; set; }
	public Action OnDestroyed { get; set; }
	#endregion

	#region Protected
	protected virtual void OnButtonClickClose( CommonButton.ClickArg _arg )
	{
		Close( 1 );
	}

#if UNITY_ANDROID

	public void CloseCallFromAndroidBackKey()
	{
		if( this.m_ButtonClose == null )
			return;

		if( this.m_state != eState.Open )
			return;

		// バックキーが押されて閉じるときは、押されたボタンの SE を鳴らさないようにする。
		// クローズボタンを SendMessage() で呼び出す。
		// →通常のクローズボタンが押された時と同様の処理が流れるので。
		this.m_ButtonClose.SendMessage( "OnClick", SendMessageOptions.DontRequireReceiver );
	}
#endif
	#endregion
	
	#region UnityMethods
	protected virtual void Awake()
	{
		this.m_animator = GetComponent<Animator>();
		Transform root = transform.GetChild( 0 );
		if( root != null )
			this.RootObject = root.gameObject;

		this.IsAutoDelete = true;

		Initialize();
	}
	protected virtual void Initialize() {}
	protected virtual void OnDestroy()
	{
		if( this.OnDestroyed != null )
			this.OnDestroyed();
	}
	#endregion

	#region Private
	private Animator	m_animator				= null;
	private eState		m_state					= eState.None;
	private bool		m_is_opened				= false;
	private Action< MenuBase > m_on_opened_to_mngr	= null;
	private Action< MenuBase > m_on_hided_to_mngr	= null;
	private Action< MenuBase > m_on_revived_to_mngr	= null;
	private Action< MenuBase > m_on_closed_to_mngr	= null;
	#endregion
	
	#region Open処理
	//************************************************
	// Open処理
	//************************************************
	public void Open( Action< MenuBase > _on_opened )
	{
		this.m_on_opened_to_mngr = _on_opened;
		
		this.PreOpen();
		
		this.SetState( eState.Open );

		this.OnStartOpen();
	}
	
	//************************************************
	// Open前処理
	//************************************************
	protected virtual void PreOpen() {}

	//************************************************
	// Open後処理
	//************************************************
	protected virtual void PostOpen() {}

	//************************************************
	// Open開始時処理(この前にAwake, Startが入る事もある)
	//************************************************
	private void OnStartOpen()
	{
		if( !this.m_is_opened )
		{
			this.m_is_opened = true;
			if( this.OnOpen != null )
				this.OnOpen();
		}
	}

	//************************************************
	// Openアニメーション完了時処理
	//************************************************
	private void OnFinishedOpen()
	{
		if( this.m_on_opened_to_mngr != null )
			this.m_on_opened_to_mngr( this );
		
		this.PostOpen();
	}
	#endregion

	#region Close処理
	//************************************************
	// Close処理
	//************************************************
	public void Close( Action< MenuBase > _on_closed, bool _is_immediate )
	{
		this.m_on_closed_to_mngr = _on_closed;
		
		this.PreClose();
		
		if( this.OnClose != null )
			this.OnClose();
		
		if( _is_immediate )
		{
			OnFinishedClose();
		}
		else
		{
			SetState( eState.Close );
		}

		Deactivate3DObject();
	}

	//************************************************
	// 3Dオブジェクト起動
	//************************************************
	private void Activate3DObject()
	{
		Renderer[] renderes = base.GetComponentsInChildren<Renderer>( true );
		for( int i = 0; i < Utility.GetArrayLength( renderes ); i ++ )
		{
			renderes[ i ].gameObject.SetActive( true );
		}
	}

	//************************************************
	// 3Dオブジェクト非起動
	//************************************************
	private void Deactivate3DObject()
	{
		Renderer[] renderes = base.GetComponentsInChildren<Renderer>();
		for( int i = 0; i < Utility.GetArrayLength( renderes ); i ++ )
		{
			renderes[ i ].gameObject.SetActive( false );
		}
	}

	//************************************************
	// Close処理
	//************************************************
	public void Close( int _num = 1 )
	{
		this.Manager.CloseMenu( _num );
	}
	
	//************************************************
	// Close前処理
	//************************************************
	protected virtual void PreClose() {}

	//************************************************
	// Close後処理
	//************************************************
	protected virtual void PostClose() {}
	
	//************************************************
	// Closeアニメーション完了時処理
	//************************************************
	private void OnFinishedClose()
	{
		this.PostClose();
		
		if( this.OnClosed != null )
			this.OnClosed();
		
		if( this.m_on_closed_to_mngr != null )
		    this.m_on_closed_to_mngr( this );

		if( this.IsAutoDelete )
		    Destroy( this.gameObject );
	}
	#endregion

	#region Hide処理
	//************************************************
	// Hide処理
	//************************************************
	public void Hide( Action< MenuBase > _on_hided )
	{
		this.m_on_hided_to_mngr = _on_hided;
		
		this.SetState( eState.Hide );

		Deactivate3DObject();
		RootObject.transform.SetX(9999f);
	}
	
	//************************************************
	// Hideアニメーション完了時処理
	//************************************************
	private void OnFinishedHide()
	{
		if( this.m_on_hided_to_mngr != null )
			this.m_on_hided_to_mngr( this );
	}
	#endregion

	#region Revive処理
	//************************************************
	// Revive処理
	//************************************************
	public void Revive( Action< MenuBase > _on_revived )
	{
		this.m_on_revived_to_mngr = _on_revived;
		
		this.SetState( eState.Open );

		Activate3DObject();
		RootObject.transform.SetX(0f);
	}
	
	//************************************************
	// Reviveアニメーション完了時処理
	//************************************************
	private void OnFinishedRevive()
	{
		if( this.m_on_revived_to_mngr != null )
			this.m_on_revived_to_mngr( this );
	}
	#endregion

    #region StateManagement
	#region SteteManagement
	//************************************************
	// Stete管理
	//************************************************
	private void SetState( eState _state )
	{
		this.m_state = _state;
		
		this.m_animator.SetInteger( STATE_ID, (int)_state );
	}
	#endregion
	#endregion
}
