//**************************************************
//
//  共通ボタンの色変更クラス
//
//**************************************************
using UnityEngine;

[RequireComponent(typeof(CommonButton))]
public class CommonButtonColorChanger : MonoBehaviour
{
	/********************************************//**
	* @name         コンストアンドデストラクト
	************************************************/
	#region ConAndDestructor

	#endregion ConAndDestructor


	/********************************************//**
	* @name         データメンバ
	************************************************/
	#region DataMember
	/********************************************//**
	* @name         非シリアライズメンバ
	************************************************/
	#region Field
	private CommonButton m_cmn_btn;	//!< 共通ボタン
	/// <summary>
	/// The last state that was coloured; Update compares against it so the tween starts only on a
	/// change, not every frame.
	/// </summary>
	private bool m_cur_enable_state;//!< 現在の有効状態
	#endregion Field

	/********************************************//**
	* @name         プロパティ
	************************************************/
	#region Property
	private CommonButton Button
	{
		get
		{
			if(this.m_cmn_btn == null)
			{
				this.m_cmn_btn = base.GetComponent<CommonButton>();
			}

			return this.m_cmn_btn;
		}
	}
	#endregion Property
	#endregion DataMember

	/********************************************//**
	* @name         プライベートメソッド
	************************************************/
	#region PrivateMethod
	private void OnEnable()
	{
		if(this.m_cmn_btn == null)
		{
			// Fetched here because ChangeState reads m_cmn_btn directly instead of going through
			// Button.
			this.m_cmn_btn = base.GetComponent<CommonButton>();
		}

		// 初期状態設定
		this.m_cur_enable_state = this.Button.IsEnableControl();

		// 色変更
		this.ChangeState(this.m_cur_enable_state);
	}

	private void Update()
	{
		// ボタンの有効状態チェック
		// コミュニケーション的に押してその情報をこっち持ってきたほうがいい説もあるけどいまはそれで。。。。
		bool is_enable = this.Button.IsEnableControl();

		// IsEnableControl is polled every frame because the button raises no event when its
		// permission changes.
		if(this.m_cur_enable_state != is_enable)
		{
			// 状態更新
			this.m_cur_enable_state = is_enable;
			
			// 色変更
			this.ChangeState(this.m_cur_enable_state);
		}
	}
	#endregion PrivateMethod

	/// <summary>
	/// 状態変更
	/// </summary>
	/// <param name="_enable"> 有効状態か？ </param>
	private void ChangeState(bool _enable)
	{
		Color col = Color.white;

		if(_enable == false)
		{
			// Enabled buttons tween back to white and disabled ones to
			// UIUtility.DisableButtonColor, over ANM_TIME_VERY_FAST, across the button's children.
			col = UIUtility.DisableButtonColor;
		}

		// タイプニングアニメ
		TweenColorChildren.Begin(
			this.m_cmn_btn.gameObject,
			UIUtility.ANM_TIME_VERY_FAST,
			col);
	}
}
