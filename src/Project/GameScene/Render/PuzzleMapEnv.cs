/*
 * Shared holder for the current map's climate and frame colours. Awake resets them to None and
 * null, and PuzzleMap.Start then writes its own values. Readers therefore see map values only
 * after a map has started, and those values last until the next write or Awake.
 */
using UnityEngine;

public class PuzzleMapEnv : AbstractManager<PuzzleMapEnv>
{
	//==============================================================
	// 定義
	//==============================================================
	// 環境
	public enum eClimate
	{
		/// <summary>
		/// None is also the value after Awake, before any map sets one.
		/// </summary>
		None = 0,
		Hot,
		Cold,
	}

	//==============================================================
	// 状態
	//==============================================================
	// 気候
	private eClimate	m_climate;
	// 色
	private Color[] m_frame_color_array;

	//==============================================================
	// 公開変数
	//==============================================================
	public eClimate Climate
	{
		get { return m_climate; }
		set { m_climate = value; }
	}

	public Color[] FrameColorArray
	{
		get { return m_frame_color_array; }
		set { m_frame_color_array = value; }
	}

	//==============================================================
	// プライベート関数
	//==============================================================

	/// <summary>
	/// ゲーム開始直後
	/// </summary>
	//--------------------------------------------------------------
	void Awake()
	{
		m_climate = eClimate.None;
		m_frame_color_array = null;
	}
}
