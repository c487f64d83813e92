/*
 * Holds a map prefab's editor-set data: its scrolling layers with per-layer scroll amounts, the
 * index where front layers start, a climate and frame colours. On Start it finds an Animator if
 * none was assigned, then copies the climate and colours into the PuzzleMapEnv singleton for other
 * code to read. PuzzleMapController reads the layer array and front index to build the parallax
 * scrolling and the per-layer cameras.
 */
using UnityEngine;
using System;

public class PuzzleMap : MonoBehaviour
{
	static private int ANIM_PARM_STATE = Animator.StringToHash( "State" );

	// Editor
	[Serializable]
	public class LayerInfo
	{
		public GameObject	LayerObject;
		/// <summary>
		/// The most a layer shifts either way when PuzzleMapController.UpdateScroll treats the
		/// stage tilt as full, since the tilt factor is clamped to -1..1 before this is applied.
		/// </summary>
		public int			ScrollPixel = 30;
	}

	[SerializeField]
	private LayerInfo[]		m_LayerInfo;
	/// <summary>
	/// PuzzleMapController reads this array both to build its scroll state and to decide how many
	/// cameras to make.
	/// </summary>
	public LayerInfo[] LayerInfoArray	{ get { return m_LayerInfo; } }
	[SerializeField]
	private Animator		m_Animator;

	[SerializeField]
	private PuzzleMapEnv.eClimate m_Climate;
	[SerializeField]
	private int				m_FrontLayerIndex = -1;
	public int FrontLayerIndex	{ get { return m_FrontLayerIndex; } }

	[SerializeField]
	private Color[]			m_FrameColorArray = new Color[3];
	public Color[] FrameColorArray	{ get { return m_FrameColorArray; } }

	//==============================================================
	// 公開関数
	//==============================================================

	/// <summary>
	/// アニメーションの状態を設定する
	/// </summary>
	/// <param name="_id">ID</param>
	//--------------------------------------------------------------
	private void OnChangeAnimState( int _id )
	{
		// Both animation helpers do nothing when no Animator was assigned or found in Start.
		if( m_Animator == null ) { return; }

		m_Animator.SetInteger( ANIM_PARM_STATE,_id );
	}

	/// <summary>
	/// アニメーターを設定する
	/// </summary>
	/// <param name="_trigger"></param>
	//--------------------------------------------------------------
	private void OnSetTrigger( string _trigger )
	{
		if( m_Animator == null ) { return; }
		m_Animator.SetTrigger( _trigger );
	}

	//==============================================================
	// イベント(Unity)
	//==============================================================

	/// <summary>
	/// 起動直後
	/// </summary>
	//--------------------------------------------------------------
	private void Start()
	{
		if( m_Animator == null ) {
			m_Animator = GetComponent<Animator>();
		}

		// The environment is skipped when no instance exists, so climate and colours are then
		// never shared.
		var env = PuzzleMapEnv.GetInstance();
		if( env != null ) {
			env.Climate = m_Climate;
			env.FrameColorArray = m_FrameColorArray;
		}
	}
}
