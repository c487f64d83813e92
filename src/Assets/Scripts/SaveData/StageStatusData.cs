/*
 * Holds stage progress: the StageClearStatus list, the latest cleared world ID, a key for the
 * clear data and the normal-world phase. It also keeps a lazily created list of event stage IDs
 * whose ranking result has been read.
 */
using System.Collections.Generic;

namespace GameSaveData
{
    public class StageStatusData
    {
        //パズルステージのステータス
        //{
        public List<StageClearStatus> clear_status_list;
        
        public int lastest_clear_world_masters_id;
        
        //ステージクリア情報を一意に識別する為のキー
        public string stage_key;
        
        //通常面の前半面か後半面か
        public int normal_world_phase;
        //}

        /// <summary>
        /// イベント情報
        /// </summary>
        //{
        private List<int> m_read_event_ranking_result = null;
        //}
        
        public StageStatusData()
        {
            // Only the clear list is created here; the read list stays null until the first Add or
            // Is call.
            clear_status_list = new List<StageClearStatus>();
        }

        public void AddReadEventRankingResult(int _event_stage_masters_id)
        {
            CheckReadEventRankinfResultList();
            // An ID is stored once, even if it is added repeatedly.
            if( !m_read_event_ranking_result.Contains(_event_stage_masters_id) )
            {
                m_read_event_ranking_result.Add(_event_stage_masters_id);
            }
        }

        public bool IsReadEventRankingResult(int _event_stage_masters_id)
        {
            CheckReadEventRankinfResultList();
            return m_read_event_ranking_result.Contains(_event_stage_masters_id);
        }

        private void CheckReadEventRankinfResultList()
        {
            if(m_read_event_ranking_result == null)
            {
                m_read_event_ranking_result = new List<int>();
            }
        }
    }
}
