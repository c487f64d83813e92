/*
 * Task that runs the prologue: show the prologue tutorial, post a PlayPuzzle request for stage
 * master 1, then let the caller change to the puzzle scene. The phase machine lives in Begin,
 * which does one step per call and returns true only at CHANGE_PUZZLE_SCENE. Later phases advance
 * only when Begin is called again, and Loop returns true at once.
 */
using UnityEngine;
using System;

namespace FieldTask {
/// <summary>
/// プロローグ.
/// </summary>
public class FieldTaskPrologue : TaskBase {
	private enum ePhase {
		PRE_SHOW_TUTORIAL,
		SHOWING_TUTORIAL,
		PRE_POST_PLAY,
		POSTING_PLAY,
		CHANGE_PUZZLE_SCENE,
	}

	private ePhase m_phase;
	private System.Action m_on_change_scene;

	public FieldTaskPrologue(System.Action _on_change_scene) {

		m_phase = ePhase.PRE_SHOW_TUTORIAL;
		
		m_on_change_scene = _on_change_scene;
	}

	public override bool Begin() {

		if (m_phase == ePhase.PRE_SHOW_TUTORIAL) {
			m_phase = ePhase.SHOWING_TUTORIAL;

			// Closing the tutorial only sets PRE_POST_PLAY; the post itself starts on the next
			// Begin call.
			MenuUtil.ShowTutorialWindow(TutorialConfig.TOTORIAL_ID_PROLOGUE, MenuManager.ePriority.IMMEDIATE, false, () => {
				m_phase = ePhase.PRE_POST_PLAY;
			});

		} else
		if (m_phase == ePhase.PRE_POST_PLAY) {
			m_phase = ePhase.POSTING_PLAY;

			this.PostPlayPuzzle();
		}

		return m_phase == ePhase.CHANGE_PUZZLE_SCENE;
	}

	public override bool Loop() {
		return true;
	}

	public override bool End() {
		if (m_on_change_scene != null) {
			m_on_change_scene.Invoke();
		}

		return true;
	}


	// パズル開始.
	private void PostPlayPuzzle() {

		var connection		= new ConnectionClient();
		var api				= new PlayPuzzlePost();

		api.OnReceivedResponseEvent	= connection.OnReceivedPostResult;
		api.SetStageType(StageConfig.eCategory.NORMAL);
		api.SetStageMastersID(1);
		api.SetSubmissionItemMastersID(PuzzleConfig.DEFAULT_SUBMISSION_ITEM_SELECT);

		connection.OnSuccessEvent	= this.OnSuccessPlayPuzzle;
		connection.OnCancelEvent	= this.OnCancelPlayPuzzle;
		// A cancelled post resets the phase to PRE_POST_PLAY, so the next Begin call sends the
		// request again. The offline handler goes straight to the scene change.
		connection.WWWPost(api, api, isBackgroundCommunication:true);
	}

	// 通信が成功した.
	private void OnSuccessPlayPuzzle(WWWReceivedBaseModel _receive){
		var received = _receive as PlayPuzzleReceieved;
		if(received == null) {
			return;
		}

		// 保管.
		PlayData.PlayerData.NowStamina	= received.NowHeart;
		// The reply's heart count becomes stamina. Free and purchased coins are stored separately,
		// and the stage key is kept as well.
		PlayData.PurchaseStatus.SetCoin(received.NowCoinFree,	PurchaseStatus.eObtainType.FREE);
		PlayData.PurchaseStatus.SetCoin(received.NowCoinBuy,	PurchaseStatus.eObtainType.PURCHASE);
		PlayData.StageStatus.StageKey	= received.StageKey;

		// end.
		m_phase = ePhase.CHANGE_PUZZLE_SCENE;
	}

	// 通信が失敗した.
	private void OnCancelPlayPuzzle(WWWReceivedBaseModel _receive) {

		// リトライ.
		m_phase = ePhase.PRE_POST_PLAY;
	}
	
	// オフライン.
	private void OnOfflinePlayPuzzle() {

		// offline.
		m_phase	= ePhase.CHANGE_PUZZLE_SCENE;
	}
}

}	// FieldTask.
