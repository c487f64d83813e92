/*
 * Plays the ranking result announcement. Setup fills the event and rank labels beforehand. Open
 * disables UI input, fades in a half-black overlay with sound effects and opens the pre-announce
 * plate. When that plate closes, the announce plate opens, and when the announce plate closes the
 * overlay fades out and the caller's callback runs. The sequence is chained through
 * UIPlate.OnClosed, so each step starts only when the previous plate finishes closing.
 */
using System;
using Room;
using UnityEngine;

/*
 * @brief 結果.
 */
public class RankingResultPlate : MonoBehaviour
{
    [SerializeField] UITexture m_TextureHalfBlack = null; // 黒半透明テクスチャ.
    [SerializeField] UIPlate m_PreAnnouncePlate = null;   // 予告バナー.
    [SerializeField] UIPlate m_AnnouncePlate = null;      // 発表バナー.

    [SerializeField] UILabel m_LabelEventNo = null;    // イベント番号.
    [SerializeField] UILabel m_LabelRank = null;       // ランク.

    [SerializeField] GameObject[] m_ShowObjectsTop;

    private void Awake()
    {
        // Starts with all three parts hidden, so that Open always begins from an invisible
        // overlay.
        m_TextureHalfBlack.gameObject.SetActive(false);
        m_PreAnnouncePlate.gameObject.SetActive(false);
        m_AnnouncePlate.gameObject.SetActive(false);
    }

    public void Setup(int _event_stage_masters_id, int _rank)
    {
        // The system text is a format string, and the event stage id fills its {0}.
        string x = GameDataManager.SystemText.SearchTextString("event_ranking_result_announce", 0);
        m_LabelEventNo.text = string.Format(x, _event_stage_masters_id);
        m_LabelRank.text = GameUtility.GetRankText(_rank);

    }

    /// <summary>
    /// 開く.
    /// </summary>
    public void Open(Action _on_closed)
    {
        // 黒半透明
        ShowHalfBlack(_on_closed);
    }

    /// <summary>
    /// 黒半透明
    /// </summary>
    /// <param name="_on_closed"></param>
    private void ShowHalfBlack(Action _on_closed)
    {
        // 再開時のことを考慮して、UIを停止
        UIStateController.PushAndDisable();

        // SE演出.
        SoundObject sendOut = null;
        // In Japanese, SE 3105 plays first and carries a reservation for SE 3101. In other
        // languages SE 3101 plays directly.
        if (AbstractManager<ApplicationManager>.GetInstance().Language == eLanguage.JAPANESE)
        {
            sendOut = AbstractManager<SoundManager>.GetInstance().PlaySE(3105, 0f);

            sendOut.Reserve = new SoundObject.ReserveInfo(
                SoundConfig.eCategory.SE,
                3101,
                0f);
        }
        else
        {
            sendOut = AbstractManager<SoundManager>.GetInstance().PlaySE(3101, 0f);
        }

        // OFF初期化
        m_TextureHalfBlack.alpha = 0f;
        m_TextureHalfBlack.gameObject.SetActive(true);

        // 表示
        TweenAlpha tween = TweenAlpha.Begin(m_TextureHalfBlack.gameObject, UIUtility.ANM_TIME_VERY_SLOW, 0.7f);

        // Input is restored only after the fade has finished and SE 3105 is no longer playing.
        // When 3105 was never started, the condition should hold right after the fade.
        tween.SetOnFinished(() =>
            {
                // SE終了まで待つ.
                StartCoroutine(
                    Utility.Enumerator.CondAction(
                        () => !AbstractManager<SoundManager>.GetInstance().IsPlayingSE(3105),
                        () =>
                            {
                                UIStateController.PopState();
                            }
                    ));
            }
        );

        // The pre-announce plate opens right away, in parallel with the fade, not after the fade
        // finishes.
        ShowPreAnnouncePlate(_on_closed);
    }

    /// <summary>
    /// 事前通知
    /// </summary>
    /// <param name="_on_closed"></param>
    private void ShowPreAnnouncePlate(Action _on_closed)
    {
        // Closing the pre-announce plate cuts SE 3101 short, so it does not overlap the
        // announcement sounds.
        m_PreAnnouncePlate.OnClosed = () =>
        {
            // 終わる時端折る
            AbstractManager<SoundManager>.GetInstance().StopSE(3101);
            ShowAnnouncePlate(_on_closed);
        };

        m_PreAnnouncePlate.Open();
    }

    /// <summary>
    /// 発表
    /// </summary>
    /// <param name="_on_closed"></param>
    private void ShowAnnouncePlate(Action _on_closed)
    {
        // SE.
        SoundObject sendOut = AbstractManager<SoundManager>.GetInstance().PlaySE(3102, 0f);
        // SE 3103 starts half way through SE 3102. Example: a 2.0 s clip delays 3103 by 1.0 s.
        AbstractManager<SoundManager>.GetInstance().PlaySE(
            3103,
            0.5f * sendOut.Length);

        m_AnnouncePlate.OnClosed = () =>
        {
            HideHalfBlack(_on_closed);
        };

        m_AnnouncePlate.Open();
    }

    /// <summary>
    /// 黒半透明消去
    /// </summary>
    /// <param name="_on_closed"></param>
    private void HideHalfBlack(Action _on_closed)
    {
        // 非表示
        TweenAlpha tween = TweenAlpha.Begin(m_TextureHalfBlack.gameObject, UIUtility.ANM_TIME_NORMAL, 0f);
        // The caller's callback runs only after the fade-out has finished and the overlay is
        // deactivated.
        tween.SetOnFinished(() =>
            {
                m_TextureHalfBlack.gameObject.SetActive(false);

                if (_on_closed != null)
                {
                    _on_closed();
                }
            }
        );
    }
}
