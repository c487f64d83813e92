using UnityEngine;

/// <summary>
/// プレイヤーデータ
/// </summary>
namespace GameSaveData{
	/// <summary>
	/// Public fields go into the basic save file as they are. A missing instance is replaced with a
	/// default by BasicData.CheckInvalid.
	/// </summary>
	public class PlayerData{
		//プレイヤー名
		public string name;

		//最大スタミナ値
		public int max_stamina;
		
		//現在の回数スタミナ値
		public int now_stamina;
		
		//スタミナの最後に回復させた時間
		public long last_stamina_recovery_at;

		//スタミナを回復するまでの時間
		public int recovery_time;
		
		//アバター情報(見た目)
		public int avater_no;  
		
		//プレイヤーの所持金(王冠)
		public int crown_num;

		//プレイヤーの"待った"の回数
		public int undo_num;
		
		//プレイヤーの所持しているアバターIDリスト
		public System.Collections.Generic.List<int> possess_avatar_id_list;
	}
}
