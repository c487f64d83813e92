/*
 * Warps the player to a chosen blank cell through a phase machine that advances on repeated
 * UpdateUseItem calls. PREPARE disables UI input and plays a warp effect at the player. That
 * effect's load callback switches to WARPING, takes the player off the stage and starts a timer.
 * When the timer runs out, POST_WARP plays the effect at the target. Its callback switches to
 * FINISH, which puts the player back at the selected cell, runs the same-area and fall checks,
 * reserves a goal check and restores the UI state. PRE_WARP and WAIT_FINISH only wait for those
 * callbacks.
 */
using Puzzle;
using UnityEngine;

public class PuzzleItemWarpHole : PuzzleItemBase
{
	enum ePhase
	{
		NONE = 0,		// 無効値
		PREPARE,		// 準備
		PRE_WARP,		// 元場所のワープ
		WARPING,		// ワープ中
		POST_WARP,		// 移動先のワープ
		WAIT_FINISH,	// 移動先のワープ終了待ち
		FINISH,			// 終了
	}

	public PuzzleItemWarpHole()
		: base(eSelectType.ONE_AREA)
	{
		m_phase = ePhase.PREPARE;
	}

	protected override bool CheckSelectedArea(IntVector2 _area)
	{
		// Only an empty front-layer cell can be chosen as the destination.
		return AbstractManager<PuzzleStageController>.GetInstance().IsBlankArea(_area, PuzzleConfig.Layer.Front);
	}

	public override bool UpdateUseItem()
	{
		// フェーズに合わせて挙動を変える
		// フェーズは協調動作するフェーズと、タイマー待ちフェーズがある
		// 各フェーズの終了を待って実装していく

		if (m_phase == ePhase.PREPARE)
		{
			// ワープ開始

			// 押せないようにする
			m_phase = ePhase.PRE_WARP;
			UIStateController.PushAndDisable();

			// 現在の場所にワープ効果を出す
			CreateWarp(AbstractManager<PuzzleStageController>.GetInstance().GetPlayerData().CurrentArea, () =>
			{
				// ワープ中フェーズへ

				m_phase = ePhase.WARPING;
				PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
				psc.ExcludePuzzleObject(psc.PlayerHandle);
				m_sec_warp = UIUtility.ANM_TIME_NORMAL;
			});
		}
		else if (m_phase == ePhase.WARPING)
		{
			// ワープ中

			m_sec_warp -= TimeManager.DeltaTime;

			// ネクストフェーズへ
			if (m_sec_warp <= 0.0f)
			{
				m_phase = ePhase.POST_WARP;
			}
		}
		else if (m_phase == ePhase.POST_WARP)
		{
			// 移動先のワープ

			m_phase = ePhase.WAIT_FINISH;

			IntVector2 trg = SelectAreaOne;

			// 移動後に新しいその場所にワープ
			CreateWarp(trg, () =>
			{
				// 終了へ

				m_phase = ePhase.FINISH;
			});
		}
		else if (m_phase == ePhase.FINISH)
		{
			// 終了へ

			// プレイヤーを選択した場所に戻す
			PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
			psc.IncludePuzzleObject(psc.PlayerHandle, SelectAreaOne);
			psc.RunMoveSameAreaWithPlayer(psc.PlayerHandle);

			// 落下予約
			ReserveFallTask();

			// ゴール判定予約
			PuzzleManager pm = PuzzleManager.GetInstance();
			pm.ReserveCheckGoal();

			// ステート状態を戻す
			UIStateController.PopState();
		}

		// 終了は終了状態かどうか
		return m_phase == ePhase.FINISH;
	}

	private void CreateWarp(IntVector2 _area, System.Action _on_create)
	{
		// ワープ効果作成
		int hdl = 0;
		// The sound and _on_create run even when the effect fails to load or the player has no
		// object, so the phase machine still advances. A loaded effect is placed under the
		// player's parent on the player's layer, at the turned coordinates of _area. It is
		// destroyed after its particle duration when it has a ParticleSystem.
		hdl = GameResourceManager.Load(eResType.Effect, "eo1170", eResGroup.None, (x) =>
		{
			if (x != null)
			{
				GameObject obj = Object.Instantiate(x) as GameObject;
				if (obj != null)
				{
					PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
					PuzzleStageController.PuzzleObjectData player_data = psc.GetPlayerData();
					if (player_data != null && player_data.PuzzleObject != null)
					{
						Transform t_eff = obj.transform;
						t_eff.Reset(player_data.PuzzleObject.transform.parent);
						obj.SetLayerAllChildren(player_data.PuzzleObject.gameObject.layer);
						IntVector2 trg_area_turn = PuzzleStageController.ConvertAreaToTurnedArea(_area);
						Vector3 pos = PuzzleConfig.ConvertAreaToCoordinate(trg_area_turn);
						t_eff.localPosition = pos;

						// 一定の時間で消える
						ParticleSystem ps = obj.GetComponent<ParticleSystem>();
						if (ps != null)
						{
							Object.Destroy(obj, ps.duration);
						}
					}
				}
			}

			// 作成とほぼ同時に音を発する
			AbstractManager<SoundManager>.GetInstance().PlaySE(1129, 0f);

			if (_on_create != null)
			{
				_on_create();
			}

			// リソース開放
			GameResourceManager.Unload(eResType.Effect, "eo1170");
		});
	}

	private ePhase m_phase;
	private float m_sec_warp;
}
