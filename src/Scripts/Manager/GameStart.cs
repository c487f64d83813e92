/*
 * Builds the persistent manager object when the game loads. A new GameObject named Manager gets
 * every manager component, added in a fixed order. Then two prefabs loaded from Resources are
 * instantiated and parented under it.
 */
using UnityEngine;

//================================================================================
// 起動クラス
// :ゲーム唯一のシーンにある "Manager" オブジェクトとマネージャー群を作る
//================================================================================
public static class GameStart
{
	//============================================================
	// 起動時に呼ばれる
	//============================================================
	[RuntimeInitializeOnLoadMethod]
	private static void OnLoad()
	{
		// Unity calls this once on load through the attribute, so no scene object is needed to
		// start the managers.
		GameObject manager = new GameObject("Manager");
		// Startの順: GameDataManager は GameManager より前
		manager.AddComponent<ApplicationManager>();
		manager.AddComponent<TimeManager>();
		manager.AddComponent<GameDataManager>();
		manager.AddComponent<UIStateController>();
		manager.AddComponent<WWWManager>();
		manager.AddComponent<GameResourceManager>();
		manager.AddComponent<SoundManager>();
		manager.AddComponent<SNS.SNSConnector>();
		manager.AddComponent<PlayData>();
		manager.AddComponent<AdManager>();
		manager.AddComponent<PurchaseManager>();
		manager.AddComponent<SceneManager>();
		manager.AddComponent<GameManager>();

		// インスペクタで子を設定するマネージャーはプレハブから
		CreateChild("System/Fade", manager);
		CreateChild("System/MenuManager", manager);
	}

	private static void CreateChild(string _path, GameObject _parent)
	{
		// The prefab is loaded by its Resources path and instantiated; parenting places it under
		// the Manager object.
		GameObject obj = (GameObject)Object.Instantiate(Resources.Load(_path));
		obj.transform.SetParent(_parent.transform);
	}
}
