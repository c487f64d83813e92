/*
 * Shows one puzzle mission either as an icon with a counter label or as a row of piece sprites,
 * and animates the label when its text or warning state changes. Setup records the mission type,
 * builds the icons and shows the panel. After that, UpdateUI refreshes the display and ignores
 * statuses whose type differs from the recorded one. Each update returns whether the mission has
 * ended. UpdateUI hides the panel with a fade and a slide to the right when it ends, and shows it
 * again when it is no longer ended.
 */
using System;
using UnityEngine;

/**
 ミッション表示UI
 */
public class UIMission : MonoBehaviour
{
    [SerializeField]
    private UISprite[] m_SpriteList = null;
    [SerializeField]
    private UILabel m_Label = null;
    [SerializeField]
    private TweenScale m_TweenScaleLabel = null;
    [SerializeField]
    private TweenColor m_TweenColorLabel = null;

    private PuzzleConfig.MissionType m_mission_type = PuzzleConfig.MissionType.None;
    /// <summary>
    /// Filled in Awake from the local position; ShowMission uses it as the rest position and
    /// HideMission as the start of the slide.
    /// </summary>
    private Vector3 m_init_position = Vector3.zero;

    // UI制御.
    private bool m_is_showing = true;

    /** 初期設定 */
    void Awake()
    {
        // 元の位置情報を保持.
        m_init_position = transform.localPosition;
    }

    public void Setup(MissionStatus _msn_sts)
    {
        // A missing status or mission, or type None, returns before ShowMission and leaves the
        // panel as it was.
        if (_msn_sts == null || _msn_sts.Mission == null || _msn_sts.Mission.type == PuzzleConfig.MissionType.None)
        {
            return;
        }

        // The first entry of the mission's value list serves as the icon sub id for count missions
        // and as the piece count for ObtainPiece.
        CValue value = _msn_sts.Mission.m_value_list[0];
        m_mission_type = _msn_sts.Mission.type;

        switch (m_mission_type)
        {
		// カウント系.
		case PuzzleConfig.MissionType.TurnLimit:
		case PuzzleConfig.MissionType.TimeLimit:
		case PuzzleConfig.MissionType.UseGimmickLimit:
		case PuzzleConfig.MissionType.StepLimit:
			// For count missions the setup value goes to the sprite lookup as its sub id; UpdateUI
			// then fills the label from the status's current value.
			SetupIconAndText(m_mission_type, value.GetIntValue());
			UpdateUI(_msn_sts);
			break;

		// 存在系.
		case PuzzleConfig.MissionType.ObtainPiece:
			SetupObtainPiece(m_mission_type, value.GetIntValue());
			break;

		default:
			break;
        }

		// 初回のみ無条件に表示.
		ShowMission();
    }

    /// <summary>
    /// UIをセットアップ.
    /// アイコンのみ.
    /// </summary>
    void SetupIcon(PuzzleConfig.MissionType _type, int _sub_id = 0)
    {
        // スプライト展開.
        UISprite icon = m_SpriteList[0];
        icon.spriteName = this.GetSpriteName(_type, _sub_id);
        icon.MakePixelPerfect();

        // プレートテキストをOFF.
		m_Label.gameObject.SetActive(false);
    }

    /// <summary>
    /// UIをセットアップ.
    /// アイコン＋数値.
    /// </summary>
    void SetupIconAndText(PuzzleConfig.MissionType _type, int _sub_id = 0)
    {
        // スプライト展開.
        UISprite icon = m_SpriteList[0];
        icon.spriteName = this.GetSpriteName(_type, _sub_id);
        icon.MakePixelPerfect();

        // プレートテキストをON.
		m_Label.gameObject.SetActive(true);
    }

    /// <summary>
    /// UIをセットアップ.
    /// </summary>
    void SetupObtainPiece(PuzzleConfig.MissionType _type, int _piece_num)
    {
        // Clamped to 0..PIECE_MAX, then the first num sprites are shown and the rest hidden; for
        // example, 3 pieces with five sprites shows indices 0 to 2 and hides 3 and 4.
        int num = Mathf.Clamp(_piece_num, 0, PuzzleConfig.PIECE_MAX);
        string sprite_name = GetSpriteName(_type);

        for(int i = 0; i < num; ++i)
        {
            m_SpriteList[i].gameObject.SetActive(true);
            m_SpriteList[i].spriteName = sprite_name;
        }

        int cnt = m_SpriteList.Length;
        for(int i = num; i < cnt; ++i)
        {
            m_SpriteList[i].gameObject.SetActive(false);
        }
    }

    /** 残数更新. */
    public void UpdateUI(MissionStatus _msn_sts)
    {
        // The type check stops a status from another mission from being drawn with this panel's
        // layout.
        if (_msn_sts == null || _msn_sts.Value == null || m_mission_type != _msn_sts.Mission.type)
        {
            return;
        }

        CValue value = _msn_sts.Value;

        bool is_end = false;
        switch (m_mission_type)
        {
			// カウント系.
			case PuzzleConfig.MissionType.TurnLimit:
			case PuzzleConfig.MissionType.UseGimmickLimit:
			case PuzzleConfig.MissionType.StepLimit:
				is_end = UpdateCountDown(value.GetIntValue());
				break;
			
			case PuzzleConfig.MissionType.TimeLimit:
				is_end = UpdateTimeLimit(value.GetFloatValue());
				break;
			
			// 存在系.
			case PuzzleConfig.MissionType.ObtainPiece:
				is_end = UpdateObtainPiece(value.GetIntValue(), _msn_sts.Mission.value);
				break;
        }

		// 表示状態が変わった場合.
		if (m_is_showing)
		{
			if (is_end)
			{
				// 消す.
				HideMission();
			}
		}
		else
		{
			if (!is_end)
			{
				// 出す.
				ShowMission();
			}
		}
    }

	/// <summary>
	/// ギミック使用状態を返す.
	/// </summary>
	/// <param name="_is_use">ギミック発動済みかどうか</param>
	bool UpdateUnuseGimmick(bool _is_use)
	{
		return _is_use;
	}

    /// <summary>
    /// 残りターンを更新.
    /// 現状はこの方が使いまわし易いので、ターン制限もカウントダウンにした.
    /// </summary>
    bool UpdateCountDown(int _num)
    {
        // Negative counts are shown as 0. The label turns red at 0, but the mission counts as
        // ended only below 0; for example, -1 shows "0" and returns true.
        SetLabel(Mathf.Max(_num, 0).ToString());
        ChangeLabelColor(_num <= 0); // 赤くするしきい値.

        return _num < 0;
    }

    /// <summary>
    /// 残り時間を更新.
    /// </summary>
    bool UpdateTimeLimit(float _time)
    {
        // The label shows the seconds truncated toward zero and turns red at 10 or less, while the
        // end test uses the raw value, so 0.4 shows "0" but is not yet ended.
        int time = (int)_time;
        SetLabel(time.ToString());
        ChangeLabelColor(time <= 10f); // 赤くするしきい値.

        return _time <= 0f;
    }

    /// <summary>
    /// ピースを更新.
    /// </summary>
    bool UpdateObtainPiece(int _cur_num, int _max_num)
    {
        // スプライト変更でグラジェーションをかける.
        int cnt = m_SpriteList.Length;
        for (int i = 0; i < cnt; ++i)
        {
            UISprite sprite = m_SpriteList[i];
            if (sprite == null)
            {
                continue;
            }

			// Sprites before _cur_num get sub id 1 and the rest get sub id 0, so 2 collected out
			// of 4 gives 1, 1, 0, 0; this update never reports the mission as ended.
			int index = (i < _cur_num) ? 1 : 0;
			sprite.spriteName = GetSpriteName(PuzzleConfig.MissionType.ObtainPiece, index);
        }
        return false;
    }

    /// <summary>
    /// 残りターンをUIへ反映.
    /// </summary>
    void SetLabel(string _text)
    {
        // The scale tween restarts only when the text actually changes.
        if (!m_Label.text.Equals(_text))
        {
            m_TweenScaleLabel.ResetToBeginning();
            m_TweenScaleLabel.PlayForward();
        }
        m_Label.text = _text;
    }

    /// <summary>
    /// ラベルの色を変更する.
    /// 警告時は赤.
    /// @param	_is_pinch	ピンチ状態（警告状態）かどうか
    /// </summary>
    void ChangeLabelColor(bool _is_pinch)
    {
        Color to_color = _is_pinch ? new Color(1f, 0.33f, 0.33f) : Color.white;
        // Comparing with the tween's current target lets a running color tween continue when the
        // warning state has not changed.
        if (m_TweenColorLabel.to == to_color)
        {
           return; 
        }
        m_TweenColorLabel.ResetToBeginning();
        m_TweenColorLabel.to = to_color;
        m_TweenColorLabel.PlayForward();
    }

    /// <summary>
    /// ミッションを表示する
    /// </summary>
    void ShowMission()
    {
        gameObject.SetActive(true);
        transform.localPosition = m_init_position;

        // 表示.
        TweenAlphaChildren.Begin(gameObject, 0f, 1f);

		m_is_showing = true;
    }

    void HideMission()
    {
        // 非表示.
        TweenAlphaChildren.Begin(gameObject, UIUtility.ANM_TIME_NORMAL, 0f);

        // The panel fades out while moving 70 units to the right of its rest position. The object
        // is deactivated only when the move finishes, and ShowMission later puts it back at the
        // rest position.
        TweenPosition pos_tween = TweenPosition.Begin(gameObject, UIUtility.ANM_TIME_NORMAL, m_init_position + new Vector3(70f, 0f, 0f));
        pos_tween.method = UITweener.Method.EaseOut;
		if (pos_tween != null)
		{
			pos_tween.AddOnFinished(
					delegate()
					{
		                gameObject.SetActive(false);
					}
	            );
		}
		m_is_showing = false;
    }

    /**
     * スプライト名（アイコン名）を取得する.
     * 
     * @param	_type		ミッションの種類
     * @param	_sub_id		顔等のID
     * @return	スプライト名
     */
    string GetSpriteName(PuzzleConfig.MissionType _type, int _sub_id = 0)
    {
        return PuzzleConfig.GetMissionSpriteName(_type, _sub_id);
    }
}
