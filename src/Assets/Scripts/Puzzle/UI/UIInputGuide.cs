/*
 * Drives the puzzle's touch guide: a selection circle, a destination circle, direction arrows that
 * follow a transform, a touch symbol and left/right turn symbols. Start hides these objects,
 * caches Animators on the parents of the two circle roots, creates the arrow sync and subscribes
 * to the PuzzleManager's turn and move events. Start must therefore run before any Show call.
 * Every board area is first passed through ConvertAreaToTurnedArea and then
 * ConvertAreaToCoordinate, so the markers follow the rotated board.
 */
using UnityEngine;

/*
@brief　入力ガイド
        移動ブロック用
*/


/// <summary>
/// タッチガイドのUI.
/// @note 表示物ごとにオブジェクトを作ったほうが見通しよくない？
/// 特に、まとめすぎると、見通し悪い。一定数以上のマジックナンバーが新たに追加され、見通し悪くなるとなおさら。
/// 
/// タッチガイドの種類は増えないのでは？神殿でしか使わないよね？という仮定の下の実装。
/// </summary>
public class UIInputGuide : AbstractManager<UIInputGuide> 
{
    // 円の種類.
    public enum Circle
    {
        NONE = 0,
        DESTINATION = 1,
        /// <summary>
        /// Shares the value 1 with DESTINATION, so both send the same State value to the Animator.
        /// TOUCH_GIMMICK follows implicitly as 2.
        /// </summary>
        ITEM_AREA = 1,         // DESTINATIONとの兼ね合い.

        TOUCH_GIMMICK,         // タッチギミック.
    }

    // 矢印の向き（ビットフラグ）
    public enum eArrow
    {
        NONE = 0,
	    UP   = 1 << 0,
	    DOWN = 1 << 1,
	    LEFT = 1 << 2,
	    RIGHT = 1 << 3,

        VERTICAL = UP | DOWN,
        HORIZON = LEFT | RIGHT,
        ALL = VERTICAL | HORIZON,

	    /// <summary>
	    /// NUM is the count of single-direction bits and is used only as the loop bound in
	    /// SetArrowType. It is not a direction, although its value equals LEFT.
	    /// </summary>
	    NUM = 4,
    }

    /// <summary>
    /// ビジュアル紐づけ、目的矢印用
    /// 円とか矢印とかは、一緒に扱われないので、
    /// 表示物のまとめ管理は行いません。
    /// </summary>
    enum eShowType
    {
        NONE = 0,


        CIRCLE = 1 << 0,  // Circleの種類を設定.
        ARROW  = 1 << 1,  // Arrowの向きを変更.
    }

    // アニメーターのパラメータ名
    static readonly int ANM_STATE_HASH = Animator.StringToHash("State");
    /// <summary>
    /// Fired on every ShowCircle and ShowDestination, so each show replays the scale effect.
    /// </summary>
    static readonly int ANM_SCALE_HASH = Animator.StringToHash("TrigScale");  // 演出再生用のアニメ

    [SerializeField] UnityEngine.GameObject m_ObjCircleRoot;   // 選択円の親.
    [SerializeField] UnityEngine.GameObject m_ObjDestinationRoot;   // 選択円の親.
    
    [SerializeField] UnityEngine.GameObject m_ObjArrowRoot;    // 目的矢印の親.
    /// <summary>
    /// Indexed by bit position: 0 is UP, 1 DOWN, 2 LEFT, 3 RIGHT. The array needs at least NUM
    /// entries.
    /// </summary>
    [SerializeField] UnityEngine.GameObject[] m_ObjArrows;     // Root以下の4本の矢印.

    [SerializeField] UnityEngine.GameObject m_ObjTouch;        // 選択箇所をステイタスバーに表示するシンボル.

    [SerializeField] UnityEngine.GameObject m_ObjLeftTurn;     // 左回転シンボル(行動予告).
    [SerializeField] UnityEngine.GameObject m_ObjRightTurn;    // 右回転シンボル.

    Animator m_anm_circle;                                     // 選択円のアニメーター.
    Animator m_anm_destination;                                     // 選択円のアニメーター.
    
    SyncTransform m_sync_arrow;                                      // 矢印アニメーション.
    

    void Start()
    {
        // 初期状態は非表示
        m_ObjCircleRoot.SetActive(false);
        m_ObjArrowRoot.SetActive(false);
        m_ObjTouch.SetActive(false);
        m_ObjLeftTurn.SetActive(false);
        m_ObjRightTurn.SetActive(false);

        // キャッシュ
        m_anm_circle = m_ObjCircleRoot.transform.parent.gameObject.AddComponentWithoutDupli<Animator>();
        m_anm_destination = m_ObjDestinationRoot.transform.parent.gameObject.AddComponentWithoutDupli<Animator>();

        // 位置同期.
        this.m_sync_arrow = SyncTransform.Begin(m_ObjArrowRoot, null, true, false, false);

        // 移動条件り
        PuzzleManager manager = PuzzleManager.GetInstance();
        {
            // ターン状態
            manager.ChangeTurnConditonEvent      += this.OnChangeTurnCondition;

            // 移動状態
            manager.ChangeMoveConditonEvent += this.OnChangeMoveCondition;
        }
    }

    // 円表示
    public void ShowCircle(IntVector2 _area, Circle _circle)
    {
        // The trigger, then the State value, then the position are all applied on every call, so
        // showing an already visible circle moves it and replays the effect.
        m_ObjCircleRoot.SetActive(true);

        // アニメ再生
        m_anm_circle.SetTrigger(ANM_SCALE_HASH);
        
        // 円表示変更.
        SetCircleType(_circle);

        // 位置
        SetCircleArea(_area);
    }
    
    // 円非表示
    public void HideCircle()
    {
        m_ObjCircleRoot.SetActive(false);

        // Resets State to NONE (0), so the next ShowCircle switches into its type from the neutral
        // state.
        SetCircleType(Circle.NONE);
    }

    /// <summary>
    /// 円種別セット
    /// </summary>
    private void SetCircleType(Circle _circle)
    {
        // アニメのModeを変える
        m_anm_circle.SetInteger(ANM_STATE_HASH, (int)_circle);
    }

    /// <summary>
    /// 円表示エリアセット.
    /// </summary>
    private void SetCircleArea(IntVector2 _area)
    {
        // 表示場所変更.
        IntVector2 viewarea = PuzzleStageController.ConvertAreaToTurnedArea(_area);
        // Example: with the board unturned an area maps straight to its coordinate. Once the board
        // has turned, the same logical area is remapped first, so the circle stays on the rotated
        // cell.
        m_ObjCircleRoot.transform.localPosition = PuzzleConfig.ConvertAreaToCoordinate(viewarea);
    }

    //=======================================================

    /// <summary>
    /// 移動先表示
    /// </summary>
    public void ShowDestination(IntVector2 _area)
    {
        m_ObjDestinationRoot.SetActive(true);

        // アニメ演出再生
        m_anm_destination.SetTrigger(ANM_SCALE_HASH);

        // 円表示変更.
        SetDestinationType(Circle.DESTINATION);

        // 位置
        SetDestinationArea(_area);
    }

    /// <summary>
    /// 移動先非表示
    /// </summary>
    public void HideDestination()
    {
        m_ObjDestinationRoot.SetActive(false);

        SetDestinationType(Circle.NONE);
    }

    /// <summary>
    /// 円種別セット
    /// </summary>
    private void SetDestinationType(Circle _circle)
    {
        // アニメのModeを変える
        m_anm_destination.SetInteger(ANM_STATE_HASH, (int)_circle);
    }

    /// <summary>
    /// 円表示エリアセット.
    /// </summary>
    private void SetDestinationArea(IntVector2 _area)
    {
        // 表示場所変更.
        IntVector2 viewarea = PuzzleStageController.ConvertAreaToTurnedArea(_area);
        m_ObjDestinationRoot.transform.localPosition = PuzzleConfig.ConvertAreaToCoordinate(viewarea);
    }

    //=======================================================

    // 矢印表示
    public void ShowArrow(Transform _attach_trans, eArrow _arrow, float _rot = 0f)
    {
        // The type and rotation are set before attaching, so the arrow appears with its final
        // shape at the follow target.
        m_ObjArrowRoot.gameObject.SetActive(true);

        SetArrowType(_arrow, _rot);
        AttachArrow(_attach_trans);
    }

    // 矢印表示終了
    public void HideArrow()
    {
        m_ObjArrowRoot.gameObject.SetActive(false);

        // Detaching stops the hidden arrow root from following its last target.
        this.m_sync_arrow.DettachTrans();
    }

    // 矢印種類・向きセット
    public void SetArrowType(eArrow _arrow, float _rot = 0f)
    {
        // Example: VERTICAL is 3, so bits 0 and 1 turn on the UP and DOWN arrows and the others
        // turn off. HORIZON is 12, so only arrows 2 and 3 turn on.
        int bit = (int)_arrow;

        for (int i = 0, imax = (int)eArrow.NUM; i < imax; ++i)
        {
            // ビットが有効か判定 
            bool is_on = ((1 << i) & bit) > 0;
            m_ObjArrows[i].SetActive(is_on);
        }

        // The rotation is applied to the root, so all active arrows turn together around it.
        Transform trans = m_ObjArrowRoot.transform;
        {
            // 回転
            // 右が0度.
            // 左90度.
            trans.localRotation = Quaternion.Euler(0, 0, _rot);
        }
    }

    // 矢印の追従先を変更
    private void AttachArrow(Transform _attach_trans)
    {
        // Each call starts a new SyncTransform and overwrites the stored reference.
        this.m_sync_arrow = SyncTransform.Begin(m_ObjArrowRoot, _attach_trans, true, false, false);
    }

    private void OnChangeMoveCondition(IntVector2 _area)
    {
        // DEFAULT_MOVE_CONDITION serves as "no move selected". For that value the touch symbol is
        // hidden and its position is left as it was.
        bool is_enable = _area != PuzzleManager.DEFAULT_MOVE_CONDITION;

        // 有効化.
        m_ObjTouch.SetActive(is_enable);

        // 有効化されたら、位置更新.
        if (is_enable)
        {
            m_ObjTouch.transform.localPosition = ConvertToAreaToPosition(_area);
        }
    }

    private void OnChangeTurnCondition(PuzzleConfig.TurnDirection _dir)
    {
        if (_dir != PuzzleConfig.TurnDirection.None)
        {
            // Turn symbols are placed at the last cell of the stage. Example: a 5x5 stage gives
            // area (4,4), which is then mapped through the turned-area conversion.
            IntVector2 area = AbstractManager<PuzzleStageController>.GetInstance().CurStageSize - IntVector2.one;
            Vector3 pos = ConvertToAreaToPosition(area);

            // Any direction other than Left is treated as right, and only one turn symbol is
            // active at a time.
            if (_dir == PuzzleConfig.TurnDirection.Left)
            {
                // 左回転
                m_ObjRightTurn.SetActive(false);

                m_ObjLeftTurn.SetActive(true);
                m_ObjLeftTurn.transform.localPosition = pos;

            }
            else
            {
                // 右回転
                m_ObjLeftTurn.SetActive(false);

                m_ObjRightTurn.SetActive(true);
                m_ObjRightTurn.transform.localPosition = pos;

            }
        }
        else
        {
            // 非表示
            m_ObjRightTurn.SetActive(false);
            m_ObjLeftTurn.SetActive(false);
        }

    }


    /// <summary>
    /// 座標化
    /// </summary>
    private static Vector3 ConvertToAreaToPosition(IntVector2 _area)
    {
        // The same two-step conversion as SetCircleArea, shared by the touch and turn symbols.
        IntVector2 viewArea = PuzzleStageController.ConvertAreaToTurnedArea(_area);
        return PuzzleConfig.ConvertAreaToCoordinate(viewArea);
    }
}
