/*
 * Drives a hand gimmick that grabs the first object in its facing direction, pulls it step by step
 * to the cell in front of the hand, and lets go on the next click. m_hold_pod survives between
 * events, so Begin catches when nothing is held and releases otherwise. Loop runs MoveSequence
 * only in the Catch phase, and End shows the reach guide again after a catch and reserves a fall
 * when a step finished or the hand let go. The grab flag is mirrored in LocalSharedParam under
 * BlockDraw and KEY_GRAB, which the undo event reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static PuzzleConfig;

namespace GimmickEvent
{
    public class GimmickClickHand : GimmickEventBase
    {
        /// <summary>
        /// None when nothing was caught, Catch while pulling, Release on the click that lets go;
        /// PreBegin resets it to None.
        /// </summary>
        private ePhase m_phase;
        /// <summary>
        /// The held object; unlike the other fields it is not reset by PreBegin and is cleared only
        /// by OnRelease.
        /// </summary>
        private PuzzleStageController.PuzzleObjectData m_hold_pod;
        private IEnumerator m_move_enm;
        private IntVector2 m_target_area;
        private IntVector2 m_move_vec;
        private bool m_is_end_move;
        private bool m_is_end_loop;

        public static readonly string KEY_GRAB = "grab";

        public GimmickClickHand() : base()
        {   m_hold_pod = null;   }
        
        //=========================================================================
        // オーバーライド
        //=========================================================================
        public override void PreBegin( CEventInfo _info, GimmickEventController _ctrl )
        {
            m_phase = ePhase.None;
            m_target_area = IntVector2.zero;
            m_move_vec = IntVector2.zero;
            m_move_enm = null;
            m_is_end_move = false;
            m_is_end_loop = false;
        }

        public override bool Begin( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( m_hold_pod == null )
            {
                PuzzleStageController.PuzzleObjectData tgt_pod = CatchObject( _info, _ctrl );
                bool is_catch = ( tgt_pod != null );
                // A failed catch ends the loop at once, while the grab sound still plays.
                m_is_end_loop = !is_catch;

                // SEを再生.
                AbstractManager<SoundManager>.GetInstance().PlaySE( SoundSE.SE_GMK_HAND_CATCH );

                // 掴んだ瞬間、掴み手を掴ませる.
                if( is_catch )
                {
                    GimmickModelHand model = GetModel<GimmickModelHand>();
                    if( model != null )
                    {   model.Grab( true );   }

                    // 掴んだら到達可能エリアの表示を消す.
                    PuzzleStageController pzl_ctrl = AbstractManager<PuzzleStageController>.GetInstance();
                    pzl_ctrl.HideReachableArea( true );
                }
            }
            else
            {   
                // 掴んでいるオブジェクト(プレイヤー含む)があれば、次のループが終わると離す.
                m_phase = ePhase.Release;
                m_is_end_loop = true;
                // The callback set by CatchObject clears the hold, so this click ends the grab.
                if( m_hold_pod.OnRelease != null )
                {   m_hold_pod.OnRelease();   }
            }

            return true;
        }

        public override bool Loop( CEventInfo _info, GimmickEventController _ctrl )
        {
            if( m_phase == ePhase.Catch )
            {   MoveSequence();   }

            return m_is_end_loop;
        }
        
        public override bool End( CEventInfo _info, GimmickEventController _ctrl )
        {
            // After a catch the reach guide returns. A fall is reserved when a move step completed
            // or on release; an object caught already in front of the hand never moves, so
            // m_is_end_move stays false and no fall is reserved.
            if( m_phase == ePhase.Catch )
            {
                // 到達可能エリアのガイドを再表示する.
                PuzzleStageController pzl_ctrl = AbstractManager<PuzzleStageController>.GetInstance();
                pzl_ctrl.ShowReachableAreaGuide();
            }

            // 上下移動する or 離した時落下開始.
            if( m_is_end_move || m_phase == ePhase.Release )
            {   ReserveFallTask( _ctrl );   }

            return true;
        }

        //=========================================================================
        // テンプレメソッド
        //=========================================================================
        public PuzzleStageController.PuzzleObjectData CatchObject( CEventInfo _info, GimmickEventController _ctrl )
        {
            PuzzleStageController.PuzzleObjectData gmk_pod = _info.running_gimmick_data;
            // The effect direction becomes a step vector, and the search runs from the hand's area
            // along it.
            IntVector2 view_dir = PuzzleConfig.ConvertEffectDirToVector( gmk_pod.EffStatus.effect_direct );
            PuzzleStageController.PuzzleObjectData tgt_pod = GimmickEventUtil.SearchPuzzleObjectData
            (
                gmk_pod.CurrentArea,
                view_dir
            );

            // 掴んでいるオブジェクトがなければ、掴む対象と移動先を抜ける.
            if( tgt_pod == null )
            {   return null;   }

            // すでに別の追跡アミを掴まれた.
            if( tgt_pod.IsHold )
            {   return null;   }

            // 掴んで位置を保存.
            m_hold_pod = tgt_pod;
            m_hold_pod.IsHold = true;
            SetCharaAnimationState( m_hold_pod, true );

            // The target is the cell next to the hand, and steps point back toward it. Example: a
            // hand at (2,2) facing (1,0) that finds an object at (5,2) gets target (3,2) and step
            // (-1,0), so the object moves to (4,2) and then to (3,2).
            m_target_area = gmk_pod.CurrentArea + view_dir;
            m_move_vec = view_dir * -1;
            m_hold_pod.OnRelease = OnRelease;
            
            // ギミック使用不可を可に更新.
            ReserveUseGimmick( _ctrl );
            LocalSharedParam.SetParamBool( PuzzleObjectType.BlockDraw, KEY_GRAB, true ); // 更新.

            m_phase = ePhase.Catch;
            return tgt_pod;
        }

        //---------------------------------------
        // プレイヤーを離す時リリース処理.
        //---------------------------------------
        private void OnRelease()
        {
            if( m_hold_pod == null )
            {   return;   }

            // SetCharaAnimationState reads m_hold_pod, so it must run before the field is cleared.
            m_hold_pod.IsHold = false;
            SetCharaAnimationState( m_hold_pod, false );
            m_hold_pod.OnRelease = null;
            m_hold_pod = null;

            LocalSharedParam.SetParamBool( PuzzleObjectType.BlockDraw, KEY_GRAB, false ); // 更新.

            GimmickModelHand model = GetModel<GimmickModelHand>();
            if( model != null )
            {   model.Grab( false );   }
        }

        private void MoveSequence()
        {
            // A new step starts when no enumerator exists yet or the last one finished; otherwise
            // the current one is advanced.
            if( m_is_end_move || m_move_enm == null )
            {   
                if( m_hold_pod.CurrentArea != m_target_area )
                {
                    // 掴まれたオブジェクトの位置が動く前に保存しておかないとおかしい.
                    IntVector2 hold_nxt_area = m_hold_pod.CurrentArea + m_move_vec;

                    // 当たり判定処理の保存だけ.
                    AbstractManager<PuzzleStageController>.GetInstance().SetPuzzleObjectAreaData( m_hold_pod.ObjectHandle, hold_nxt_area, Layer.Front );
                    
                    // The stage data moves to the next cell before the animation starts, and the
                    // flag is cleared so the next Loop advances this step instead of starting
                    // another.
                    m_is_end_move = false;
                    m_move_enm = GimmickEventUtil.MovePuzzleObject( m_hold_pod, hold_nxt_area, MoveAttr.Frog, () =>
                    {
                        m_is_end_move = true;
                    } );
                }
                else
                {   m_is_end_loop = true;   }
            }
            else
            {   m_move_enm.MoveNext();   }
        }

        private void SetCharaAnimationState( PuzzleStageController.PuzzleObjectData _pod, bool _is_grab )
        {
            // Reads m_hold_pod, so it must be set when this is called; only player objects get the
            // IsGrab animation flag.
            if( !m_hold_pod.IsPlayerType )
            {   return;   }

            CharaAnimController ani_ctrl = m_hold_pod.PuzzleObject.GetComponentInChildren<CharaAnimController>();
            if( ani_ctrl == null )
            {   return;   }

            ani_ctrl.SetAnimParam( CharaAnimController.eAnimParamID.IsGrab, _is_grab );
        }
        
        //=========================================================================
        // クラス
        //=========================================================================
        private enum ePhase
        {
            None,
            Catch,
            Release,
        }
    }
}
