/*
 * Shared UI constants and helpers: animation durations, the 640x1136 NGUI reference screen and how
 * the real screen maps onto it, a drag threshold, a disabled-button color, and two helpers that
 * turn a screen point into a transform's local space and recolor every widget under an object.
 */
using UnityEngine;

//================================================================================
// UI共通定義と処理
//================================================================================
public static class UIUtility
{
	//============================================================
	// アニメーション時間(秒)
	//============================================================
	public const float ANM_TIME_VERY_FAST	= 0.1f;
	public const float ANM_TIME_FAST		= 0.2f;
	public const float ANM_TIME_NORMAL		= 0.3f;
	public const float ANM_TIME_SLOW		= 0.5f;
	public const float ANM_TIME_VERY_SLOW	= 1.0f;

	//============================================================
	// 画面
	//============================================================
	// NGUIの基準画面サイズ
	public const int	NGUI_SCREEN_WIDTH	= 640;
	public const int	NGUI_SCREEN_HEIGHT	= 1136;
	/// <summary>
	/// 640 / 1136 ≈ 0.563; the cast keeps this from being integer division, which would give 0.
	/// </summary>
	public const float	NGUI_SCREEN_ASPECT	= (float)NGUI_SCREEN_WIDTH / NGUI_SCREEN_HEIGHT;

	// 実画面のアスペクト比(幅/高さ)
	public static float ScreenAspect
	{
		get { return (float)Screen.width / (float)Screen.height; }
	}

	// 基準より横長の画面か
	public static bool IsLandscape
	{
		get { return ScreenAspect > NGUI_SCREEN_ASPECT; }
	}

	// NGUI座標系での現在の画面サイズ
	public static Vector2 CurrentScreenSize
	{
		// Height stays at 1136 and width follows the device aspect: a 1920x1080 screen gives about
		// 2020 x 1136.
		get { return new Vector2(NGUI_SCREEN_HEIGHT * ScreenAspect, NGUI_SCREEN_HEIGHT); }
	}

	//============================================================
	// 操作
	//============================================================
	// ドラッグ開始とみなす移動量
	public const float DragThreshould = 10.0f;

	// 無効ボタンの色
	public static readonly Color DisableButtonColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

	//============================================================
	// 処理
	//============================================================
	// スクリーン座標を指定Transformのローカル座標へ変換
	public static Vector3 ConvertScreenToLocalPos(Vector2 _screen_pos, Transform _trans, Camera _camera)
	{
		// The z of 0 is the distance from the camera, so x and y follow the screen point only when
		// the camera is orthographic.
		Vector3 world_pos = _camera.ScreenToWorldPoint(new Vector3(_screen_pos.x, _screen_pos.y, 0.0f));
		return _trans.InverseTransformPoint(world_pos);
	}

	// 子供も含めてUIの色を設定
	public static void SetUIColorChildren(GameObject _go, Color _color)
	{
		if(_go == null) return;

		// Passing true also gathers widgets on inactive children, so they already have the color
		// when they are shown later.
		UIWidget[] widgets = _go.GetComponentsInChildren<UIWidget>(true);
		foreach(UIWidget w in widgets)
		{
			w.color = _color;
		}
	}
}
