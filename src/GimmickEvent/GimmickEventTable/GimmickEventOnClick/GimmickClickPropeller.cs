/*
 * Pushes a column of objects down one cell when the propeller is clicked, but only when the column
 * ends in a blank cell. SearchMovableObjects fills m_move_pod_list from the propeller's own area
 * downward. Begin moves each listed object's stage data down and creates one move enumerator per
 * object, and Loop advances all of them until every completion callback has counted in.
 * OnEventBusy and OnEventIdle reset the per-run state around each use.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickClickPropeller : GimmickEventBase
    {
        /// <summary>
        /// Ordered top to bottom, starting with the object on the propeller's own area; reused
        /// across runs and emptied in OnEventIdle.
        /// </summary>
        private List<PuzzleStageController.PuzzleObjectData> m_move_pod_list;
        private IEnumerator[] m_move_enms;
        /// <summary>
        /// Counts finished moves; Loop compares it with the enumerator count to decide when to end.
        /// </summary>
        private int m_moved_num;

        public GimmickClickPropeller() : base()
        {   m_move_pod_list = new List<PuzzleStageController.PuzzleObjectData>();   }

        //=========================================================================
        // オーバーライド
        //=========================================================================
        public override void OnEventBusy( CEventInfo _info, GimmickEventController _ctrl )
        {
            m_move_enms = null;
            m_moved_num = 0;
        }

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            PuzzleStageController.PuzzleObjectData pod = _info.running_gimmick_data;
            IntVector2 cur_area = pod.CurrentArea;

            // 下に押し出せるオブジェクトを探す.
            PuzzleStageController.PuzzleObjectData[] move_pods = SearchMovableObjects( cur_area );
            // With no blank below, the search returns an empty array and nothing moves;
            // m_move_enms stays null from OnEventBusy, so Loop ends at once.
            if( move_pods == null || move_pods.Length <= 0 )
            {   return true;   }

            int move_num = move_pods.Length;
            m_move_enms = new IEnumerator[ move_num ];
            PuzzleStageController pzl_ctrl = AbstractManager<PuzzleStageController>.GetInstance();

            // 下にあるオブジェクトから順に1マス下へ移動.
            for( int i = move_num - 1; i >= 0; i-- )
            {
                // Walks from the bottom of the list so each target cell is already empty: with the
                // propeller over objects A and B and a blank under B, B moves into the blank
                // first, then A into B's old cell, then the top object into A's.
                PuzzleStageController.PuzzleObjectData move_pod = m_move_pod_list[ i ];
                IntVector2 nxt_area = move_pod.CurrentArea + IntVector2.down;

                // 実体.
                pzl_ctrl.SetPuzzleObjectAreaData( move_pod.ObjectHandle, nxt_area, Layer.Front );

                // 見た目.
                m_move_enms[ i ] = GimmickEventUtil.MovePuzzleObject( move_pod, nxt_area, MoveAttr.Swipe, () =>
                {
                    m_moved_num++;
                } );
            }

            ReserveUseGimmick( _ctrl );
            ReserveFallTask( _ctrl );

            // SEを再生.
            AbstractManager<SoundManager>.GetInstance().PlaySE( SoundSE.SE_GMK_PROPELLER );

            return true;
        }

        public override bool Loop( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( m_move_enms == null )
            {   return true;   }

            int move_num = m_move_enms.Length;
            for( int i = 0; i < move_num; i++ )
            {   m_move_enms[ i ].MoveNext();   }

            return m_moved_num >= move_num;
        }

        public override void OnEventIdle( CEventInfo _info, GimmickEventController _ctrl )
        {
            m_move_pod_list.Clear();
            m_move_enms = null;
        }

        //=========================================================================
        // テンプレメソッド
        //=========================================================================
        //---------------------------------------
        // 下に空きがある場合だけ、連なったオブジェクトを移動対象にする.
        //---------------------------------------
        private PuzzleStageController.PuzzleObjectData[] SearchMovableObjects( IntVector2 _cur_area )
        {
            PuzzleStageController pzl_ctrl = AbstractManager<PuzzleStageController>.GetInstance();
            m_move_pod_list.Add( pzl_ctrl.GetPuzzleObjectDataArea( _cur_area, Layer.Front ) );

            IntVector2 search_area = _cur_area;
            bool is_blank = false;
            while( true )
            {
                search_area += IntVector2.down;
                if( !pzl_ctrl.IsExistArea( search_area ) )
                {   break;   }

                PuzzleStageController.PuzzleObjectData pod = pzl_ctrl.GetPuzzleObjectDataArea( search_area, Layer.Front );
                if( pod != null )
                {
                    // 掴まれているオブジェクトは動かせない.
                    if( pod.IsHold )
                    {   break;   }

                    // Every object between the propeller and the first blank joins the column.
                    m_move_pod_list.Add( pod );
                }
                else
                {
                    is_blank = true;
                    break;
                }
            }

            // Only a blank cell ends the search successfully; reaching the stage edge or a held
            // object clears the list, so a partly found column is never moved.
            if( !is_blank )
            {   m_move_pod_list.Clear();   }

            return m_move_pod_list.ToArray();
        }
    }
}
