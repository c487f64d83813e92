/// <summary>
/// タスク基底
/// TaskManagerが Begin → Loop → End の順に、それぞれtrueを返すまで毎フレーム呼び出す
/// </summary>
public abstract class TaskBase
{
	/// <summary>
	/// 開始処理
	/// </summary>
	/// <returns>true : 開始処理終了</returns>
	public abstract bool Begin();

	/// <summary>
	/// 更新処理
	/// </summary>
	/// <returns>true : 更新処理終了</returns>
	public abstract bool Loop();

	/// <summary>
	/// 終了処理
	/// </summary>
	/// <returns>true : 終了処理終了(タスク破棄)</returns>
	public abstract bool End();
}
