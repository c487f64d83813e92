/*
 * Records a puzzle solution as an ordered list of inputs: turns, single-cell moves and gimmick
 * drags. Drag cells collect in a separate buffer through AddControlGimmick and become a single
 * Gimmick entry only when FixControlGimmick is called. Callers must therefore fix a drag before
 * recording the next input. The list can be undone back to the last turn, saved, exported as text,
 * or replaced from suspended-game data.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class SolutionCreater
{
    public delegate void OnChangeMoves( int _moves, int _turn_count, int _move_count, int _gimmick_count );

    List<PuzzleSolutionConfig.SolutionInfo> m_sln_list = new List<PuzzleSolutionConfig.SolutionInfo>();
    List<IntVector2> m_drag_area_list = new List<IntVector2>();

    private event OnChangeMoves m_on_change_moves;

    public SolutionCreater()
    {
    }
    /// <summary>
    /// クリア
    /// </summary>
    public void Clear()
    {
        m_sln_list.Clear();
        m_drag_area_list.Clear();
    }
    /// <summary>
    /// ソリューションの作成開始
    /// </summary>
    public void StartSolutionInfo()
    {
        // Unlike Clear, this keeps any pending drag cells.
        m_sln_list.Clear();
    }

    /// <summary>
    /// ソリューションを追加
    /// </summary>
    /// <param name="_sln_info">ソリューション情報</param>
    private void AddSolutionInfo( PuzzleSolutionConfig.SolutionInfo _sln_info )
    {
        m_sln_list.Add( _sln_info );
    }
    /// <summary>
    /// 画面回転を追加
    /// リストには、PuzzleSolutionConfig.SolutionInfo構造体で入る
    /// </summary>
    /// <param name="_turn_dir"></param>
    public void AddTurn( PuzzleConfig.TurnDirection _turn_dir )
    {
        PuzzleSolutionConfig.SolutionInfo info = new PuzzleSolutionConfig.SolutionInfo();
        info.Type = PuzzleSolutionConfig.eInputType.Turn;
        info.Turn = _turn_dir;

        AddSolutionInfo( info );
    }

    /// <summary>
    /// 画面移動を追加
    /// リストには、PuzzleSolutionConfig.SolutionInfo構造体で入る
    /// </summary>
    /// <param name="_area"></param>
    public void AddMove( IntVector2 _area )
    {
        PuzzleSolutionConfig.SolutionInfo info = new PuzzleSolutionConfig.SolutionInfo();
        info.Type = PuzzleSolutionConfig.eInputType.Move;
        info.TouchAreaArray = new IntVector2[] { _area };

        AddSolutionInfo( info );
    }

    /// <summary>
    /// ギミック操作を追加
    ///  リストには、PuzzleSolutionConfig.SolutionInfo構造体で入る
    /// </summary>
    /// <param name="_area"></param>
    public void AddControlGimmick( IntVector2[] _area )
    {
        // Cells are only buffered here; nothing joins the solution until FixControlGimmick.
        m_drag_area_list.AddRange( _area );
    }

    /// <summary>
    /// ギミック操作
    /// </summary>
    public void FixControlGimmick()
    {
        // With no buffered cells, no empty Gimmick entry is added.
        if ( m_drag_area_list.Count <= 0 ) return;

        PuzzleSolutionConfig.SolutionInfo info = new PuzzleSolutionConfig.SolutionInfo();
        info.Type = PuzzleSolutionConfig.eInputType.Gimmick;
        // ToArray copies the cells, so clearing the buffer below does not affect the stored entry.
        info.TouchAreaArray = m_drag_area_list.ToArray();

        AddSolutionInfo( info );

        m_drag_area_list.Clear();
    }

    /// <summary>
    /// 一つ前の操作を取り消し
    /// </summary>
    public void Undo()
    {
        // Removes entries from the end up to and including the most recent Turn. For example,
        // [Move, Turn, Move, Move] becomes [Move], and a list with no Turn is emptied.
        int count = m_sln_list.Count;
        for ( int i = count - 1; i >= 0; i-- )
        {
            PuzzleSolutionConfig.SolutionInfo sln = m_sln_list[i];
            m_sln_list.RemoveAt( i );
            if ( sln.Type == PuzzleSolutionConfig.eInputType.Turn )
            {
                // ターンを発見したら終了
                break;
            }
        }
    }

    /// <summary>
    /// 保存 AlmostAlgo or AlmostManual
    /// </summary>
    /// <param name="_world"></param>
    /// <param name="_stage"></param>
    /// <param name="_type"></param>
    public void SaveSolutionData( int _world, int _stage, PuzzleSolutionConfig.eSolutionDataType _type )
    {
        // Saves a copy of the current entries under the given world and stage numbers.
        SaveData.SaveSolutionData( m_sln_list.ToArray(), _world, _stage );
    }

    /// <summary>
    /// 出力
    /// 構造体のリストを文字列へ変換する
    /// </summary>
    /// <returns></returns>
    public string ConvertSolutionInfoToText()
    {
        return ConvertSolutionInfoToText( m_sln_list.ToArray() );
    }

    private string ConvertSolutionInfoToText( PuzzleSolutionConfig.SolutionInfo[] _sln_info_ary )
    {
        StringBuilder sb = new StringBuilder();

        int count = _sln_info_ary.Length;
        // The text starts with a header holding the entry count. Each entry then gets one line:
        // its numeric type, followed by the turn value, one x y pair for a move, or every x y pair
        // for a gimmick.
        sb.AppendLine( "PZL_SLN_DATA_BGN " + count );
        for ( int i = 0; i < count; i++ )
        {
            PuzzleSolutionConfig.SolutionInfo info = _sln_info_ary[i];
            sb.Append( "PZL_SLN_DATA " );
            sb.Append( ( (int)info.Type ).ToString() );
            switch ( info.Type )
            {
                case PuzzleSolutionConfig.eInputType.Turn:
                    sb.Append( " " + ( (int)info.Turn ).ToString() );
                    break;
                case PuzzleSolutionConfig.eInputType.Move:
                    // A Move entry holds exactly one cell, as built by AddMove.
                    sb.Append( " " + info.TouchAreaArray[0].x.ToString() );
                    sb.Append( " " + info.TouchAreaArray[0].y.ToString() );
                    break;
                case PuzzleSolutionConfig.eInputType.Gimmick:
                    foreach ( var drag_area in info.TouchAreaArray )
                    {
                        sb.Append( " " + drag_area.x.ToString() );
                        sb.Append( " " + drag_area.y.ToString() );
                    }
                    break;
            }
            sb.AppendLine();
        }

        return sb.ToString();
    }

    public PuzzleSolutionConfig.SolutionInfo[] GetSolutionInfoArray()
    {
        return m_sln_list.ToArray();
    }
    /// <summary>
    /// 中断データのセット
    /// </summary>
    public void SetReturnData( GameSaveData.PuzzleReturnData _data )
    {
        m_sln_list.Clear();
        // Replaces the recorded entries with the suspended data; the drag buffer is left as it
        // was.
        m_sln_list.AddRange( _data.solution_info_array );
    }
}
