/*
 * Holds the BGM, sound-effect and notification switches, all false by default, and a set of
 * information IDs the user chose not to see again. A private helper creates the ID list lazily,
 * and both public methods call it first, so the list can be null until it is first used.
 */
using System.Collections.Generic;

namespace GameSaveData
{
    public class SettingData
    {
        private bool m_is_play_bgm = false;
        private bool m_is_play_se = false;
        
        /// <summary>
        /// 通知ON/OFF
        /// プッシュ、ゲーム内情報通知、ともに連動する(仕様決定済み)
		/// プッシュ通知" 以外 "も含む。(ここでの"通知"は全通知のことを指す)
        /// </summary>
        private bool m_is_notify = false;

        /// <summary>
        /// Stays null until CheckIgnoreInformationMastersIDList runs, because no constructor sets
        /// it.
        /// </summary>
        private List<int> m_ignore_information_masters_id = null;

        public bool IsPlayBGM
        {
            get{ return m_is_play_bgm;}
            set{ m_is_play_bgm = value;}
        }
        
        public bool IsPlaySE
        {
            get{ return m_is_play_se;}
            set{ m_is_play_se = value;}
        }

        public bool IsNotify
        {
            get{ return m_is_notify;}
            set{ m_is_notify = value;}
        }
        
        /// <summary>
        /// お知らせの「見ない」「目を背ける」情報を追加
        /// </summary>
        /// <param name="_information_masters_id">追加するキーとなる情報ID</param>
        public void AddIgnoreInformationMastersID(int _information_masters_id)
        {
        	CheckIgnoreInformationMastersIDList();
            // Skips duplicates, so the list acts as a set: adding ID 7 twice keeps one entry.
            if( !m_ignore_information_masters_id.Contains(_information_masters_id) )
            {
                m_ignore_information_masters_id.Add(_information_masters_id);
            }
        }
        
        /// <summary>
        /// お知らせ情報を無視するかどうか
        /// </summary>
        /// <param name="_information_masters_id">無視するかを決めたい情報ID</param>
        /// <returns>無視する場合は「true」無視しない場合のときは「false」</returns>
        public bool IsIgnoreInformationMastersID(int _information_masters_id)
        {
        	CheckIgnoreInformationMastersIDList();
        	// An ID that was never added returns false; the first query on a null list just
        	// creates it empty.
        	return m_ignore_information_masters_id.Contains(_information_masters_id);
        }
        
        /// <summary>
        /// お知らせ除外リストが宣言されていない場合はここで生成する。
        /// 外部から初期化する手段が無かったので関数で対応。
        /// </summary>
        private void CheckIgnoreInformationMastersIDList()
        {
        	if(m_ignore_information_masters_id == null)
        	{
        		m_ignore_information_masters_id = new List<int>();
        	}
        }
    }
}
