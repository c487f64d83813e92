/*
 * Thin static wrappers over Unity's Input class. They report mouse or touch buttons as a
 * MouseButton value, give the pointer's screen position, and read the Escape key as Android's back
 * button.
 */
using UnityEngine;

//================================================================================
// 入力管理(マウス/タッチとAndroidの戻るボタン)
//================================================================================
public static class InputManager
{
	//============================================================
	// 定義
	//============================================================
	// マウスボタン
	public enum MouseButton
	{
		/// <summary>
		/// None is -1, so it never equals a real button index returned by the loops below.
		/// </summary>
		None	= -1,
		Left	= 0,
		Right	= 1,
		Middle	= 2,
	}

	private const int MOUSE_BUTTON_NUM = 3;

	//============================================================
	// ゲッター
	//============================================================
	// 押されているマウスボタン
	public static MouseButton GetMouseButton()
	{
		// Buttons are checked from index 0 upward, so when several are held, Left wins over Right
		// and Middle.
		for(int i = 0; i < MOUSE_BUTTON_NUM; ++i)
		{
			if(Input.GetMouseButton(i)) return (MouseButton)i;
		}
		return MouseButton.None;
	}

	// 離されたマウスボタン
	public static MouseButton GetMouseButtonUp()
	{
		for(int i = 0; i < MOUSE_BUTTON_NUM; ++i)
		{
			if(Input.GetMouseButtonUp(i)) return (MouseButton)i;
		}
		return MouseButton.None;
	}

	// マウス(タッチ)のスクリーン座標
	public static Vector2 GetMousePosition()
	{
		Vector3 pos = Input.mousePosition;
		// The z component of Input.mousePosition is dropped.
		return new Vector2(pos.x, pos.y);
	}

	// ボタンが押されているか
	public static bool IsButtonDown(int _button)
	{
		// Takes a raw Unity button index rather than a MouseButton value.
		return Input.GetMouseButton(_button);
	}

	// ボタンが押された瞬間か
	public static bool IsJustButtonDown(int _button)
	{
		return Input.GetMouseButtonDown(_button);
	}

	// Androidの戻るボタンが押された瞬間か
	public static bool IsJustDownAndroidBackKey()
	{
		return Input.GetKeyDown(KeyCode.Escape);
	}
}
