/*
 * A continue dialog with three choices: pay sapphires, watch a video, or cancel. Open stores the
 * selection callback and the video flag and shows the root. Every button ends in
 * SelectContinueType, which calls the callback and then Close. The sapphire choice first asks for
 * confirmation in a common window. m_is_showing makes repeated Open or Close calls no-ops, and
 * OnOpen and OnClose fire once per real change.
 */
using System;
using UnityEngine;

/// <summary>
/// 脱出確認　UI
/// </summary>
public class UIContinueConfirm : MonoBehaviour
{
    [SerializeField] UnityEngine.GameObject m_Root = null;          // UIシーン.

    [SerializeField] UILabel m_LabelVideo = null;                   // 動画ラベル.
    [SerializeField] UILabel m_LabelSapphire = null;                // サファイアラベル.
    [SerializeField] UILabel m_LabelSapphireNum = null;             // サファイア使用数.

    bool m_is_showing;
    bool m_is_enable_video;
    private Action<eContinueType> m_on_selected;

    public Action OnOpen;
    public Action OnClose;

    public enum eContinueType
    {
        NONE,     // Ｘボタン
        SAPPHIRE, // サファイア消費　
        VIDEO, // 動画
    }


    /// <summary>
    /// サファイア消費ボタン
    /// </summary>
    /// <param name="_arg"></param>
    private void OnClickButtonSapphire(CommonButton.ClickArg _arg)
    {
        // {0} in the confirmation text receives the continue_coin parameter and {1} the
        // recov_turn_limit parameter. The same values appear on the dialog's labels in Start.
        MenuUtil.ShowMenu(
            new MenuUtil.CommonWindowSetting
            {
                text_id = "win_continue_sapphire",
                on_pre_set_cont_text = (x) =>
                {
                    // 課金回復.
                    int paidrecoverignum = GameDataManager.ParamData.SearchParameterInt("recov_turn_limit", 0, 30);
                    return string.Format(x, GameDataManager.ParamData.SearchParameterInt("continue_coin", 0, 9), paidrecoverignum);
                },

                win_type = CommonWindow.eWinType.YesClose,


                on_sel_closed = (x) =>
                    {
                        // Only Yes selects sapphire. Closing the window leaves this dialog open
                        // with no selection made.
                        if (x)
                        {
                            this.SelectContinueType(eContinueType.SAPPHIRE);
                        }
                    }
            }
        );
    }

    /// <summary>
    /// 動画リトライ.
    /// </summary>
    /// <param name="_data"></param>
    private void OnClickButtonVideo(CommonButton.ClickArg _arg)
    {
        // The guard is needed because Open only hides the video label; a click must not select
        // VIDEO while video is disabled.
        if (!m_is_enable_video)
        {
            return;
        }
        SelectContinueType(eContinueType.VIDEO);
    }

    /// <summary>
    /// ×ボタン.
    /// </summary>
    private void OnClickButtonCancel(CommonButton.ClickArg _arg)
    {
        this.SelectContinueType(eContinueType.NONE);
    }

    /// <summary>
    /// 選択.
    /// </summary>
    /// <param name="_type"></param>
    private void SelectContinueType(eContinueType _type)
    {
        // The callback runs before Close, so a handler sees the dialog still open and OnClose
        // fires after the handler.
        if (m_on_selected != null)
        {
            m_on_selected(_type);
        }

        // UI閉じる
        Close();
    }


    /// <summary>
    /// 初期化
    /// </summary>
    void Start()
    {
        // One template serves both buttons, filled with different turn counts: recov_turn_limit
        // for sapphire and recov_turn_limit_video for video.
        string sentenceYoutube = GameDataManager.SystemText.SearchTextString("continue_confirm", 1); // ボタン文言

        // 所定値を取得.
        int paidNum = GameDataManager.ParamData.SearchParameterInt("recov_turn_limit", 0, 30);
        int videoNum = GameDataManager.ParamData.SearchParameterInt("recov_turn_limit_video", 0, 10);

        // 動画表示
        m_LabelSapphire.text = string.Format(sentenceYoutube, paidNum);
        m_LabelVideo.text = string.Format(sentenceYoutube, videoNum);

        // テキストセット.
        m_LabelSapphireNum.text = string.Format(GameUtility.GetNumberTextFormat(), GameDataManager.ParamData.SearchParameterInt("continue_coin", 0, 9));
    }


    public void Open(bool _is_enable_video, Action<eContinueType> _on_selected)
    {
        // A second Open while showing is ignored and keeps the first callback and video flag.
        if (m_is_showing)
        {
            return;
        }
        m_is_showing = true;

        // コンテキスト保存.
        m_on_selected = _on_selected;
        m_is_enable_video = _is_enable_video;
        m_LabelVideo.gameObject.SetActive(_is_enable_video);

        // UI表示
        m_Root.SetActive(true);

        if (OnOpen != null)
        {
            OnOpen();
        }
    }

    public void Close()
    {
        if (!m_is_showing)
        {
            return;
        }
        m_is_showing = false;

        // UI非表示.
        m_Root.SetActive(false);

        if (OnClose != null)
        {
            OnClose();
        }
    }

}
