/*
 * Converts puzzle solution steps to and from a save form for SaveData.SaveSolutionData and
 * LoadSolutionData. SolutionInfo_Save copies the input type, the turn direction and each touch
 * point's x and y into IntVector2_Save, and ToSolutionInfo copies them back. SolutionStatus holds
 * an array of these; SetSolutionInfo fills it and GetSolutionInfo rebuilds the original objects
 * from it.
 */
using System;
using System.Linq;
namespace GameSaveData
{
    public class SolutionInfo_Save
    {
        public PuzzleSolutionConfig.eInputType Type;
        public PuzzleConfig.TurnDirection Turn;
        public IntVector2_Save[] TouchAreaArray;

        // ---------------------------------------------

        public SolutionInfo_Save(PuzzleSolutionConfig.SolutionInfo _info)
        {
            // A null source leaves every field at its default, so it converts back to a
            // SolutionInfo with default type and turn and no touch areas.
            if (_info == null)
            {
                return;
            }

            this.Type = _info.Type;
            this.Turn = _info.Turn;

            if (_info.TouchAreaArray != null && _info.TouchAreaArray.Length > 0)
            {
                this.TouchAreaArray = _info.TouchAreaArray.Select(vec => 
                    new IntVector2_Save(){
                        x = vec.x,
                        y = vec.y,
                    }
                ).ToArray();
            }
        }

        // 内部のSolutionInfoに変換
        public PuzzleSolutionConfig.SolutionInfo ToSolutionInfo()
        {
            PuzzleSolutionConfig.SolutionInfo info = new PuzzleSolutionConfig.SolutionInfo();

            info.Type = this.Type;
            info.Turn = this.Turn;

            // A zero-length touch array is stored as null, so it comes back as null, not as an
            // empty array.
            if (this.TouchAreaArray != null && this.TouchAreaArray.Length > 0)
            {
                info.TouchAreaArray = this.TouchAreaArray.Select(vec => 
                    new IntVector2()
                    {
                        x = vec.x,
                        y = vec.y,
                    }
                ).ToArray();
            }

            return info;
        }
    }

    /// <summary>
    /// パズル解法情報クラス
    /// </summary>
    public class SolutionStatus
    {
        public SolutionStatus() { }

        private SolutionInfo_Save[] m_sln_ary;

        public SolutionInfo_Save[] SolutionArray
        {
            get { return m_sln_ary; }
            set { m_sln_ary = value; }
        }


        /// <summary>
        /// 解法情報をセットする
        /// </summary>
        /// <param name="_info"></param>
        public void SetSolutionInfo(PuzzleSolutionConfig.SolutionInfo[] _info)
        {
            // A null argument returns early and keeps any array set earlier.
            if (_info == null)
            {
                return;
            }

            m_sln_ary = _info.Select(x => new SolutionInfo_Save(x)).ToArray();
        }

        /// <summary>
        /// 解法情報を取得する
        /// </summary>
        public PuzzleSolutionConfig.SolutionInfo[] GetSolutionInfo()
        {
            // Builds new SolutionInfo objects on each call, mapping every stored element through
            // ToSolutionInfo.
            return m_sln_ary.Select(x => x.ToSolutionInfo()).ToArray();
        }
    }
}
