/*
 * Keeps the list of tutorials loaded by a script interpreter and answers which exist, which are
 * unlocked, and what their title and page names are. IDs carry a type offset: gimmick tutorials
 * are stored as 10000 plus the gimmick ID, puzzle item tutorials as 20000 plus the item ID, and
 * other tutorials use their ID as is. SearchTutorialData adds that offset, GimmickID and
 * PuzzleItemID remove it, and CreateTutotialPageName swaps it for a per-type block to name page
 * assets. TUT_DATA_BGN recreates the list, so it belongs before the TUT_DATA tags that fill it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

//================================================================================
// チュートリアルコンフィグ
//================================================================================
public class TutorialConfig : IConfig
{
    //============================================================
    // クラス宣言
    //============================================================
    // 開放条件構造体
    public struct OpenCond
    {
        /// <summary>
        /// Compared with the current stage ID in IsOpen.
        /// </summary>
        private int  m_open_world_masters_id;   // 解放されるステージID
        private int  m_flag_id;                 // フラグが指し示すもの

        //============================================================
        // 初期化処理
        //============================================================
        public OpenCond(int _stg_id, int _flag_id)
        {
            m_open_world_masters_id = _stg_id;
            m_flag_id = _flag_id;
        }

        //============================================================
        // ゲッター
        //============================================================
        public int FlagID { get { return m_flag_id; } }
        public int OpenWorldMastersID { get { return m_open_world_masters_id; } }

        //============================================================
        // 引数で与えられえたステージIDで、開放済みか調べる
        //============================================================
        public bool IsOpen(int _cur_stg_id)
        {
            // Reaching the unlock stage itself counts: with 12 stored, 12 is open and 11 is not.
            return _cur_stg_id >= m_open_world_masters_id;
        }
    }
    

    // チュートリアルデータクラス
    public class TutorialData
    {
        private int m_id;                 // ID
        private eType m_type;                // 種類
        private bool m_is_show_list;            // リスト表示するか
        private int m_page_num;               // ページ数
        private OpenCond m_open_cond;            // 解放条件

        //============================================================
        // コンストラクタ
        //============================================================
        public TutorialData(int _id, eType _type, bool _is_show_list, int _page_num, OpenCond _cond, int _flag_id)
        {
            m_id = _id;
            m_type = _type;
            m_is_show_list = _is_show_list;
            m_page_num = _page_num;
            m_open_cond = _cond;
        }


        //============================================================
        // プロパティゲッター
        //============================================================
        public int ID { get { return m_id; } }
        /// <summary>
        /// Meaningful only for GIMMICK data; ID 10005 gives 5, while any other type yields an
        /// unrelated or negative number.
        /// </summary>
        public int GimmickID{ get{ return ID - ID_OFFSET_GIMMICK; } }
        public int PuzzleItemID { get { return ID - ID_OFFSET_PUZZLE_ITEM; } }
        public eType Type { get { return m_type; } }
        public bool IsShowableList { get { return m_is_show_list; } }
        public int PageNum { get { return m_page_num; } }
        public int FlagID { get { return m_open_cond.FlagID; } }
        public OpenCond OpenCond { get { return m_open_cond; } }

        //============================================================
        // 引数で与えられえたステージIDで、開放済みか調べる
        //============================================================
        public bool IsOpen(int _stage_id)
        {
            return m_open_cond.IsOpen(_stage_id);
        }


        //============================================================
        // その他関数
        //============================================================
        // 見出しテキストを検索
        // 見出し用のKEY、KEYのサブIDを作成して、テキストを取得する
        public string SearchTitleText()
        {
            string key = string.Empty;
            int sub_id = m_id;

            // Each type reads a different text key. Gimmicks use the object name with the offset
            // removed, puzzle items use the item name, and any other type uses its tutorial title
            // under the stored ID. Example: a GIMMICK with ID 10005 looks up "pzl_obj_name" with
            // sub ID 5.
            if (m_type == eType.GIMMICK)
            {
                key = "pzl_obj_name";
                sub_id = GimmickID;
            }
            else if (m_type == eType.PUZZLE_ITEM)
            {
                key = "item_name";
                sub_id = PuzzleItemID;
            }
            else
            {
                key = "tutorial_title";          // チュートリアルはIDにオフセットを加算して登録（セットテキストみたいな？感じ）
            }

            // Missing text comes back as an empty string from SearchTextString.
            return GameDataManager.SystemText.SearchTextString(key, sub_id);
        }

    }


    //============================================================
    // 定数宣言
    //============================================================
    private static readonly string TUTORIAL_PAGE_NAME_FORMAT = "TutorialPage_{0:D5}_{1:D2}";
    /// <summary>
    /// Added to type-local IDs so that gimmick, puzzle item and other tutorials can share one ID
    /// space.
    /// </summary>
    private static readonly int ID_OFFSET_GIMMICK = 10000;
    private static readonly int ID_OFFSET_PUZZLE_ITEM = 20000;

    public enum eType
    {
        NONE = 0,   // なし

        GIMMICK  ,  // ギミック種類
        OTHER    ,  // その他　
        PUZZLE_ITEM,// パズルアイテム
    };
    
	//============================================================
	// メンバー変数宣言
	//============================================================
    private List<TutorialData> m_tutrial_list;

    //============================================================
    // シーン中で使う固定IDの定数
    //============================================================
    public static readonly int TOTORIAL_ID_PROLOGUE = 10;
    public static readonly int TOTORIAL_ID_TURN = 20;
    public static readonly int TOTORIAL_ID_TURN_NUM = 30;
    public static readonly int TOTORIAL_ID_GET_PIECE = 47;
    public static readonly int TOTORIAL_ID_MOVE_CHARA = 40;
    public static readonly int TOTORIAL_ID_STAR_MISSION = 50;
    public static readonly int TOTORIAL_ID_DOOR = 60;
    public static readonly int TOTORIAL_ID_GET_STAR = 70;
    public static readonly int TOTORIAL_ID_WATER = 45;
    public static readonly int TOTORIAL_ID_HOW_TO_PLAY = 35;

    //============================================================
    // スクリプト用デリゲート定義
    //============================================================
    public static TagFunc[] TAG_FUNC = 
    { 
        new TagFunc("TUT_DATA_BGN", TUT_DATA_BGN), 
        new TagFunc("TUT_DATA", TUT_DATA), 
    };

    //============================================================
    // プロパティゲッター
    //============================================================
    public TutorialData[] TutorialArray { get { return m_tutrial_list.ToArray(); } }

	//============================================================
	// 初期化処理
	//============================================================
	public TutorialConfig() : base()
	{
        m_tutrial_list = new List<TutorialData>();
	}
	
    
    //============================================================
	// ゲッター
	//============================================================
    // チュートリアルデータ検索（IDのみで検索）
    public TutorialData SearchTutorialData(int _id)
    {
        // Equals compares the boxed ints by value; null comes back when no tutorial has the ID.
        return m_tutrial_list.Find(x => Equals(_id, x.ID));
    }
    
    // チュートリアルデータ検索（IDとタイプで検索）
    public TutorialData SearchTutorialData(int _id, eType _type)
    {
        int id = _id;

        switch (_type)
        {
            case eType.GIMMICK:
                // Example: gimmick 5 is searched as 10005; OTHER and NONE keep the ID unchanged.
                id += ID_OFFSET_GIMMICK;
                break;
            case eType.PUZZLE_ITEM:
                id += ID_OFFSET_PUZZLE_ITEM;
                break;
        }

        return m_tutrial_list.Find(x => Equals(id, x.ID));
    }

    // 開放済みのチュートリアルデータリストを取得する
    public TutorialData[] SearchUnlockedTutorialDataArray(int _cur_stg_id)
    {
        // A tutorial counts as unlocked when its flag is set or the current stage has reached its
        // unlock stage; either condition alone is enough.
        var arr = m_tutrial_list.
                    Where(x => PlayData.FlagStatus.SearchFlag(x.FlagID, false) || x.IsOpen(_cur_stg_id));

        // Returns null, not an empty array, when nothing is unlocked.
        return arr != null && arr.Count() > 0 ? arr.ToArray() : null;
    }


    // アンロード
    public void Unload()
    {
        // Empties the list but keeps it, so later searches find nothing instead of throwing.
        m_tutrial_list.Clear();
    }

	//============================================================
	// スクリプト呼び出し型関数
	//============================================================
	private static bool TUT_DATA_BGN(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if(_args == null || _args.Length < 1)
			return false;
		
		int argCount = 0;
		int reserveNum = _args[argCount++].GetIntValue();
		
		TutorialConfig wrapper =(TutorialConfig)_generic;
        // Replaces the list, dropping any tutorials already added, and uses the first argument as
        // its capacity.
        wrapper.m_tutrial_list = new List<TutorialData>(reserveNum);
		
		return true;
	}
	
	private static bool TUT_DATA(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if(_args == null || _args.Length < 6)
			return false;
		
		int argCount = 0;
        // Takes six arguments in fixed order: ID, type as its enum number, list flag, page count,
        // unlock stage ID and flag ID.
        int m_id = _args[argCount++].GetIntValue();
        eType m_type = (eType)_args[argCount++].GetIntValue();
        bool m_is_show_list = _args[argCount++].GetBoolValue();
        int m_page_num = _args[argCount++].GetIntValue();

        int stg_id = _args[argCount++].GetIntValue();               // 解放ステージID
        int flag_id = _args[argCount++].GetIntValue();              // フラグ名登録

        OpenCond cond = new OpenCond(stg_id, flag_id);              // 開放条件設定

        // The flag ID that FlagID reports is read from cond, which already carries flag_id.
        TutorialData data = new TutorialData(m_id, m_type, m_is_show_list, m_page_num, cond, flag_id);
		
		TutorialConfig wrapper =(TutorialConfig)_generic;
        wrapper.m_tutrial_list.Add(data);
		
		return true;
	}

    //============================================================
    // 静的関数
    //============================================================
    // チュートリアルページ名を作る
    public static string CreateTutotialPageName(eType _type, int _id, int _page)
    {
        // Example: GIMMICK ID 10005, page 2 gives removed 5, offset 0 and page_id 5, so
        // "TutorialPage_00005_02". PUZZLE_ITEM ID 20003 gives offset 2 and page_id 20003. OTHER ID
        // 35 gives offset 1 and page_id 10035.
        int removed = GetRemovedOffsetID(_type, _id);
        // The type's enum value minus one picks a block of 10000 page IDs per type: GIMMICK 0,
        // OTHER 1, PUZZLE_ITEM 2.
        int offset = (int)_type - 1;
        int page_id = 10000 * offset + removed;

        return string.Format(TUTORIAL_PAGE_NAME_FORMAT, page_id, _page);
    }

    // オフセットされたIDを返す
    private static int GetRemovedOffsetID(eType _type, int _id)
    {
        int id = _id;

        switch (_type)
        {
            case eType.GIMMICK:
                id -= ID_OFFSET_GIMMICK;
                break;
            case eType.PUZZLE_ITEM:
                id -= ID_OFFSET_PUZZLE_ITEM;
                break;
        }

        return id;
    }
//------------------------------------------------------------
}
