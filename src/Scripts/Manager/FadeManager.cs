/*
 * Exposes static fade calls that fill in defaults and forward to the FadeController on the
 * manager's single instance. Unless given other values, FadeIn goes from alpha 1 to 0 and FadeOut
 * from 0 to 1, in black, over UIUtility.ANM_TIME_NORMAL. The status queries read the same
 * controller, so all fades share one state.
 */
using UnityEngine;

//================================================================================
// フェードコントローラ
//================================================================================
public class FadeManager : AbstractManager<FadeManager>
{
	[SerializeField] private FadeController fadeController;
	
    // ソートオーダー登録値を取得する
    public int SortOrder { get { return fadeController.SortOrder; } }


	// フェードイン遷移
	public static void FadeIn(System.Action onFinishedEvent = null)
	{
		FadeIn(UIUtility.ANM_TIME_NORMAL, onFinishedEvent);
	}
	
	public static void FadeIn(float fadeTime, System.Action onFinishedEvent = null)
	{
		FadeIn(fadeTime, Color.black, 1f, 0f, onFinishedEvent);
	}
	
	public static void FadeIn(float fadeTime, Color fadeColor, System.Action onFinishedEvent = null)
	{
		FadeIn(fadeTime, fadeColor, 1f, 0f, onFinishedEvent);
	}
	
	public static void FadeIn(float fadeTime, Color fadeColor, float start, float end, System.Action onFinishedEvent = null)
	{
		// The arguments are reordered here, because the controller takes the color before the
		// time.
		GetInstance().fadeController.FadeIn(fadeColor, fadeTime, start, end, onFinishedEvent);
	}
	
	
	// フェードアウト遷移
	public static void FadeOut(System.Action onFinishedEvent = null)
	{
		FadeOut(UIUtility.ANM_TIME_NORMAL, onFinishedEvent);
	}
	
	public static void FadeOut(float fadeTime, System.Action onFinishedEvent = null)
	{
		// Fading out raises the alpha from 0 to 1 and covers the screen; fading in lowers it from
		// 1 to 0.
		FadeOut(fadeTime, Color.black, 0f, 1f, onFinishedEvent);
	}
	
	public static void FadeOut(float fadeTime, Color fadeColor, System.Action onFinishedEvent = null)
	{
		FadeOut(fadeTime, fadeColor, 0f, 1f, onFinishedEvent);
	}
	
	public static void FadeOut(float fadeTime, Color fadeColor, float start, float end, System.Action onFinishedEvent = null)
	{
		GetInstance().fadeController.FadeOut(fadeColor, fadeTime, start, end, onFinishedEvent);
	}
	
	
	// 状態取得
	public static bool IsFading()
	{
		// True only while a fade is running.
		return GetInstance().fadeController.IsFading;
	}
	
	public static bool IsFadedOut()
	{
		return GetInstance().fadeController.IsFadedOut;
	}
	
	public static bool IsFadedIn()
	{
		return GetInstance().fadeController.IsFadedIn;
	}
}
