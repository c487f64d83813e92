//===================================================
// パズルシーンのタスク
// 各タスクは PuzzleTask*.cs に分けて定義し、PuzzleManager が PuzzleTask.Priority の順に実行する
//===================================================
public partial class PuzzleTask
{
}
