/*
 * Tests the puzzle stages of world 1 through GameRun: board setup, tap moves, turns, deaths and
 * lives, continues, results, pause, retry and resuming interrupted play. Play registers a new user
 * with stages opened to at least 2, can edit that user on the server, enters the stage and starts
 * play. PM and PSC expose the puzzle manager and stage controller that the assertions read, and
 * PlayerArea gives the chara's cell. Turn waits out the UI click interval, turns, then waits for
 * idle, so counters read right after it are settled.
 */
using System.Linq;
using Xunit;

public class PuzzleTests
{
	/// <summary>
	/// The instances are fetched on every access, so after a retry or reboot the assertions read
	/// whichever instance exists then.
	/// </summary>
	static PuzzleManager PM { get { return PuzzleManager.GetInstance(); } }
	static PuzzleStageController PSC { get { return PuzzleStageController.GetInstance(); } }

	// the Field's button of stage 1-N
	static UnityEngine.GameObject StageButton(int _stage)
	{
		// A stage button is matched by its grandparent World01 and its Number label; Single throws
		// if none or several match.
		return GameRun.FindAll<StageButton>().Single(b => b.transform.parent.parent.name == "World01"
			&& b.transform.Find("Number").GetComponent<UILabel>().text == _stage.ToString()).gameObject;
	}

	// a new user past the prologue plays stage 1-N from the Field: the opening plate tapped away, the puzzle takes input
	static GameRun Play(int _stage, System.Action<GameServer.User> _edit = null)
	{
		var run = new GameRun();
		// Max keeps at least stage 2 open: Play(1) registers to 2, Play(3) to 3.
		run.RegisterOpenedTo(System.Math.Max(_stage, 2), _edit);
		run.PlayStage(1, _stage);
		run.StartPlay();
		return run;
	}

	static void Turn(GameRun _run, bool _left)
	{
		// Waiting for the click interval keeps a turn that follows another from landing inside the
		// interval.
		_run.WaitFor(() => AbstractManager<UIStateController>.GetInstance().IsPastClickInterval(), "the click interval");
		_run.TurnStage(_left ? PuzzleConfig.TurnDirection.Left : PuzzleConfig.TurnDirection.Right);
		_run.WaitIdle();
	}

	static IntVector2 PlayerArea { get { return PSC.GetPlayerData().CurrentArea; } }

	[Fact]
	public void StageOpensWithBoardFromLayoutAndOpeningPlate()
	{
		using (var run = new GameRun())
		{
			run.RegisterOpenedTo(2);
			run.PlayStage(1, 1);
			// The opening plate shows the stage's clear condition, missions, a turn limit of 4 and
			// 3 lives before play begins.
			string screen = run.WaitForScreen("UI/PlateOpening [tap]");
			Assert.Contains("PlateOpening/ClearCond \"Reach the door\"", screen);
			Assert.Contains("Mission0/Icon sprite=mission_icon_01", screen);
			Assert.Contains("Mission0/Label \"3\"", screen);
			Assert.Contains("Mission1/Label \"10\"", screen);
			Assert.Contains("UI/TurnLimit \"4\"", screen);
			Assert.Contains("UI/Life \"3\"", screen);
			// The 55 puzzle objects are built from the stage's layout, and the goal lies at (5,3)
			// on the back layer.
			Assert.Equal(55, PSC.PuzzleObjectList.Count());
			Assert.Equal(new IntVector2(4, 6), PlayerArea);
			Assert.Equal(PuzzleConfig.PuzzleObjectType.Goal, PSC.GetPuzzleObjectDataArea(new IntVector2(5, 3), PuzzleConfig.Layer.Back).ObjType);
			Assert.Equal(PuzzleManager.State.Ready, PM.GetState());
			Assert.Contains(GameRun.FindAll<UnityEngine.AudioSource>(), s => s.clip != null && s.clip.name == "bgm_4001" && s.isPlaying);
			run.Tap("PlateOpening");
			run.StartPlay(false); // after the ball's new gimmick pages
		}
	}

	[Fact]
	public void TapMovesCharaAlongPathOverBlockUnreachableCellDoesNothing()
	{
		using (var run = Play(1))
		{
			// The goal cell has no path from (4,6), so the tap leaves the chara in place and no
			// move is counted.
			run.TapArea(5, 3);
			run.WaitIdle();
			Assert.Equal(new IntVector2(4, 6), PlayerArea);
			Assert.Equal(0, PM.CountMove);
			run.TapArea(1, 5);
			run.WaitFor(() => PlayerArea == new IntVector2(1, 5), "the chara at (1,5)");
			run.WaitIdle();
			Assert.Equal(1, PM.CountMove);
			Assert.Contains("Count/Move \"1\"", run.Player.Screen());
		}
	}

	[Fact]
	public void DragAndFlickTurnStageCharaFallsTurnCountAndMissionFollow()
	{
		using (var run = Play(1))
		{
			// a drag round the centre past the threshold turns left; the chara falls to the new floor
			Turn(run, true);
			// One left turn uses a turn: the limit goes from 4 to 3, mission 0's label from 3 to
			// 2, and the chara falls to (6,7).
			Assert.Equal(1, PSC.TurnNum);
			Assert.Equal(new IntVector2(6, 7), PlayerArea);
			string screen = run.Player.Screen();
			Assert.Contains("UI/TurnLimit \"3\"", screen);
			Assert.Contains("Count/Turn \"1\"", screen);
			Assert.Contains("Mission0/Label \"2\"", screen);
			// a short fast flick the other way turns right
			run.Do("drag UI/Input 0 -250 620 568");
			run.WaitIdle();
			// The right turn brings the orientation back to 0, while CountTurn counts both turns
			// and so reaches 2.
			Assert.Equal(0, PSC.TurnNum);
			Assert.Equal(new IntVector2(3, 6), PlayerArea);
			Assert.Equal(2, PM.CountTurn);
			Assert.Contains("Mission0/Label \"1\"", run.Player.Screen());
			Assert.True(PM.IsAchievedMission(0));
		}
	}

	[Fact]
	public void DeathCostsLifeAndUndoesStepNoLifeLeftGameOver()
	{
		using (var run = Play(3))
		{
			// a left turn drops the chara onto the spike: a life is lost and the turn undone, not the play time
			run.Do("wait 5");
			run.Do("drag UI/Input 0 400 520 568");
			run.WaitFor(() => PM.IsDeath(), "the death");
			// The death undoes the turn and costs one of the 3 lives, but play time keeps running.
			Assert.Equal(PuzzleManager.DeathType.DeathSpike, PSC.DeathType);
			run.WaitFor(() => !PM.IsDeath() && !PM.IsRunningPuzzleTask, "the undo");
			Assert.Contains("UI/Life \"2\"", run.Player.Screen());
			Assert.Equal(new IntVector2(2, 9), PlayerArea);
			Assert.Equal(0, PSC.TurnNum);
			// The time mission's label is checked against a countdown from 60 less the play time,
			// with some slack either way. For example, at PlayTime 12.3 it must lie between 46.6
			// and 47.8, so 47.
			Assert.InRange(int.Parse(run.Player.Screen().Split('\n').First(l => l.Contains("Mission2/Label")).Split('"')[1]), 58.9f - PM.PlayTime, 60.1f - PM.PlayTime);
			// past the block, a right turn drops it out of the open stage
			run.TapArea(5, 9);
			run.WaitIdle();
			run.Do("drag UI/Input 0 -400 520 568");
			run.WaitFor(() => PM.IsDeath(), "the fall");
			Assert.Equal(PuzzleManager.DeathType.DeathFall, PSC.DeathType);
			run.WaitFor(() => !PM.IsDeath() && !PM.IsRunningPuzzleTask, "the undo");
			Assert.Contains("UI/Life \"1\"", run.Player.Screen());
			Assert.Equal(new IntVector2(5, 9), PlayerArea);
			// the last life: the game-over menu
			run.Do("drag UI/Input 0 -400 520 568");
			string screen = run.WaitForScreen("win_cnt_GameOver(Clone)/ButtonRetry [tap]");
			Assert.Contains("UI/Life \"0\"", screen);
			Assert.Equal(PuzzleManager.State.EmptyLife, PM.GetState());
			// The game-over menu has no plain Yes button; only the retry, video and close choices
			// remain.
			Assert.DoesNotContain("Root/ButtonYes", screen);
			// no video to watch: the window stays; retry with a heart through the stage select: all lives back
			run.Tap("ButtonRetryVideo");
			run.WaitForScreen("No video is available now.");
			run.Tap("cmn_tex_win(Clone)/Root/ButtonYes");
			run.Tap("ButtonRetry");
			run.Tap("ButtonSelect");
			run.Tap("ButtonPlay");
			run.WaitFor(() => PM.GetState() == PuzzleManager.State.Play && !PM.IsRunningPuzzleTask, "the stage again");
			// Retrying with a heart through the stage select brings back all 3 lives.
			Assert.Contains("UI/Life \"3\"", run.Player.Screen());
		}
	}

	[Fact]
	public void TurnOverContinueWithSapphiresAddsTurns()
	{
		using (var run = Play(1))
		{
			// Requests are captured before the turns so the later continue post can be found among
			// them.
			var posts = run.Requests();
			// The four alternating turns use up the limit of 4, which leads to TurnOver and the
			// continue window.
			Turn(run, true);
			Turn(run, false);
			Turn(run, true);
			Turn(run, false);
			string screen = run.WaitForScreen("ContinueConfirm/Root/ButtonSapphire [tap]");
			Assert.Contains("ButtonSapphire/Label \"+5 turns\"", screen);
			Assert.Contains("ButtonVideo/Label \"+3 turns\"", screen);
			Assert.Equal(PuzzleManager.State.TurnOver, PM.GetState());
			run.Tap("ButtonSapphire");
			run.WaitForScreen("Use 10 sapphires to get 5 more turns?");
			run.Tap("ButtonYes");
			run.WaitForScreen("You got more turns!");
			Assert.Contains(posts, x => x.StartsWith("POST /stage/continue_play.php"));
			run.Tap("ButtonYes");
			run.WaitFor(() => PM.GetState() == PuzzleManager.State.Play && !PM.IsRunningPuzzleTask, "the play again");
			Assert.Equal(5, PM.RemainTurn);
			Assert.Contains("UI/TurnLimit \"5\"", run.Player.Screen());
			// The continue costs 10 of the 30 sapphires, leaving 20, and the turn count becomes 5,
			// then 4 after one more turn.
			Assert.Equal(20, PlayData.PurchaseStatus.SapphireNum);
			Turn(run, false);
			Assert.Equal(4, PM.RemainTurn);
		}
	}

	[Fact]
	public void ContinueRefusedWithoutSapphiresOrVideoThenGameOverGiveUp()
	{
		// With no paid and 5 free sapphires the player cannot pay the 10 a continue costs.
		using (var run = Play(1, u => { u.stone = 0; u.stone_free = 5; }))
		{
			var posts = run.Requests();
			Turn(run, true);
			Turn(run, false);
			Turn(run, true);
			Turn(run, false);
			run.Tap("ButtonSapphire");
			run.WaitForScreen("Use 10 sapphires");
			run.Tap("ButtonYes");
			run.WaitForScreen("You do not have enough sapphires.");
			run.Tap("ButtonClose");
			run.Tap("ButtonVideo");
			run.WaitForScreen("No video is available now.");
			run.Tap("ButtonYes");
			run.Tap("ButtonCancel");
			run.WaitForScreen("win_cnt_GameOver(Clone)/ButtonRetry [tap]");
			Assert.DoesNotContain(posts, x => x.StartsWith("POST /stage/continue_play.php"));
			// The refused continue sends no request and leaves the 5 sapphires untouched.
			Assert.Equal(5, PlayData.PurchaseStatus.SapphireNum);
			run.Tap("ButtonClose");
			run.WaitForField();
		}
	}

	[Fact]
	public void GoalPostsResultShowsStarsRewardsBackToFieldStageClearedNextOpen()
	{
		using (var run = Play(2))
		{
			var posts = run.Requests();
			run.TapArea(8, 9);
			string screen = run.WaitForScreen("win_cnt_pzl_rst(Clone)/ButtonNext [tap]");
			string post = posts.Single(x => x.StartsWith("POST /stage/result.php"));
			Assert.Contains("stage_masters_id=2&", post);
			Assert.Contains("moves=1&play_time_sec=", post);
			// submission_clear_bit_flag=7 has three bits set, one for each mission, which matches
			// the three stars on the result.
			Assert.Contains("stage_clear_flag=1&crown_clear_flag=1&submission_clear_bit_flag=7&", post);
			Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(screen, "/Star sprite=star_on").Count);
			Assert.Contains("M0/Text \"Clear within 3 turns\"", screen);
			Assert.Contains("Rewards/R0/Num \"1\"", screen);
			Assert.Contains("ButtonRetry/Label \"Retry\"", screen);
			// Back to the Field: the stage shows its perfect clear, the next one is open
			run.Tap("ButtonClose");
			run.WaitForField();
			// The rainbow marks a perfect clear, and stage 3's button sprite shows that it has
			// opened.
			Assert.True(StageButton(2).transform.Find("Rainbow").gameObject.activeSelf);
			Assert.True(PlayData.StageStatus.IsClearNormalStage(2));
			Assert.Equal("fld_btn_blue", StageButton(3).GetComponent<UISprite>().spriteName);
		}
	}

	[Fact]
	public void PauseRetryThroughStageSelectThenQuitToField()
	{
		using (var run = Play(1))
		{
			run.TapArea(1, 5);
			run.WaitFor(() => PlayerArea == new IntVector2(1, 5), "the chara at (1,5)");
			run.WaitIdle();
			run.Tap("ButtonPause");
			Assert.Contains("ButtonQuit/Label \"Quit\"", run.WaitForScreen("win_cnt_pzl_pause(Clone)/ButtonRetry/Label \"Retry\""));
			// While paused, play time must not advance over 60 frames.
			float time = PM.PlayTime;
			run.Do("frames 60");
			Assert.Equal(time, PM.PlayTime);
			run.Tap("ButtonRetry");
			run.WaitForScreen("Retry this puzzle?");
			run.Tap("ButtonYes");
			run.Tap("ButtonSelect");
			run.Tap("ButtonPlay");
			// Requiring CountMove == 0 makes sure the reloaded stage is checked, not the earlier
			// state with the chara at (1,5).
			run.WaitFor(() => PM.GetState() == PuzzleManager.State.Play && !PM.IsRunningPuzzleTask && PM.CountMove == 0, "the stage again");
			Assert.Equal(new IntVector2(4, 6), PlayerArea);
			Assert.Equal(3, PlayData.PlayerData.NowStamina);
			Assert.Null(GameRun.Find<MenuPuzzlePause>());
			run.Tap("ButtonPause");
			run.Tap("ButtonQuit");
			run.WaitForScreen("Quit this puzzle?");
			run.Tap("ButtonYes");
			run.WaitForField();
		}
	}

	[Fact]
	public void InterruptedPlayIsOfferedAtTitleStartAndResumes()
	{
		using (var run = Play(1))
		{
			run.TapArea(1, 5);
			run.WaitFor(() => PlayerArea == new IntVector2(1, 5), "the chara at (1,5)");
			run.WaitIdle();
			Turn(run, true);
			// The cell is saved before the reboot so the resumed play can be compared against it.
			IntVector2 area = PlayerArea;
			run.Reboot();
			run.Tap("ButtonStart");
			run.WaitForScreen("You left a puzzle in progress.");
			run.Tap("ButtonYes");
			// PM is checked for null because no manager exists until the resumed stage loads; the
			// wait also covers the fade.
			run.WaitFor(() => PM != null && PM.GetState() == PuzzleManager.State.Play && !PM.IsRunningPuzzleTask && !FadeManager.IsFading(), "the resumed play");
			Assert.Equal(area, PlayerArea);
			// The resumed state keeps the turn, the move and the limit of 3, and one right turn
			// brings the orientation back to 0.
			Assert.Equal(1, PSC.TurnNum);
			Assert.Equal(1, PM.CountTurn);
			Assert.Equal(1, PM.CountMove);
			Assert.Contains("UI/TurnLimit \"3\"", run.Player.Screen());
			Turn(run, false);
			Assert.Equal(2, PM.CountTurn);
			Assert.Equal(0, PSC.TurnNum);
		}
	}

	[Fact]
	public void ResultRetryPlaysTheStageAgainThroughStageSelect()
	{
		using (var run = Play(2))
		{
			run.TapArea(8, 9);
			run.Tap("ButtonRetry");
			run.Tap("ButtonSelect");
			run.Tap("ButtonPlay");
			run.WaitFor(() => PM.GetState() == PuzzleManager.State.Play && !PM.IsRunningPuzzleTask && PM.CountMove == 0, "the stage again");
			// Stage 2 starts the chara at (2,9), so this shows the stage was reset after the
			// retry.
			Assert.Equal(new IntVector2(2, 9), PlayerArea);
			Assert.Equal(3, PlayData.PlayerData.NowStamina);
		}
	}
}
