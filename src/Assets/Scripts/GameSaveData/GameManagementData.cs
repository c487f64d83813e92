/*
 * Holds the master version number; SaveData saves and loads this object whole.
 */
using UnityEngine;

/// <summary>
/// ゲーム全体の情報管理用データクラス
/// </summary>
namespace GameSaveData
{
	public class GameManagementData {
		private int m_master_version;
		public int MasterVersion
		{
			get{ return m_master_version;}
			set{ m_master_version = value;}
		}
	}
}
