using System.Linq;
using Xunit;

public class PuzzleTests
{
	static PuzzleManager PM { get { return PuzzleManager.GetInstance(); } }
	static PuzzleStageController PSC { get { return PuzzleStageController.GetInstance(); } }

	// from the Field: the stage's button, its mini-map and Play on the stage select, until the opening plate shows
	static void OpenStage(GameRun _run, int _stage)
	{
		foreach (StageButton b in UnityEngine.Object.FindObjectsOfType(typeof(StageButton)).Cast<StageButton>())
			if (b.transform.parent.parent.name == "World01" && b.transform.Find("Number").GetComponent<UILabel>().text == _stage.ToString()) b.name = "Stage" + _stage;
		_run.Tap("Stage" + _stage);
		_run.Tap("ButtonSelect");
		_run.Tap("ButtonPlay");
		_run.WaitForScreen("UI/PlateOpening [tap]");
	}

	// a new user past the prologue plays the stage: the opening plate tapped away, the puzzle takes input
	static GameRun Play(int _stage)
	{
		var run = new GameRun();
		run.RegisterOpenedTo(System.Math.Max(_stage, 2));
		OpenStage(run, _stage);
		run.Tap("PlateOpening");
		run.WaitFor(() => PM.GetState() == PuzzleManager.State.Play && !PM.IsRunningPuzzleTask, "the play");
		return run;
	}

	// taps a cell of the unturned stage (cells of 58 px from the top-left of the 11 x 11 board, centred on the screen)
	static void TapCell(GameRun _run, int _x, int _y)
	{
		_run.WaitFor(() => AbstractManager<UIStateController>.GetInstance().IsPastClickInterval(), "the click interval");
		_run.Do("click UI/Input " + (30 + 58 * _x) + " " + (858 - 58 * _y));
	}

	static void WaitIdle(GameRun _run)
	{
		_run.WaitFor(() => !PM.IsRunningPuzzleTask && PSC.GetState() == PuzzleStageController.State.Idle, "the stage at rest");
	}

	static IntVector2 PlayerArea { get { return PSC.GetPlayerData().CurrentArea; } }

	[Fact]
	public void StageOpensWithBoardFromLayoutAndOpeningPlate()
	{
		using (var run = new GameRun())
		{
			run.RegisterOpenedTo(2);
			OpenStage(run, 1);
			string screen = run.Player.Screen();
			Assert.Contains("PlateOpening/ClearCond \"Reach the door\"", screen);
			Assert.Contains("Mission0/Icon sprite=mission_icon_01", screen);
			Assert.Contains("Mission0/Label \"2\"", screen);
			Assert.Contains("Mission1/Label \"10\"", screen);
			Assert.Contains("UI/TurnLimit \"3\"", screen);
			Assert.Contains("UI/Life \"3\"", screen);
			Assert.Equal(43, PSC.PuzzleObjectList.Count());
			Assert.Equal(new IntVector2(2, 9), PlayerArea);
			Assert.Equal(PuzzleConfig.PuzzleObjectType.Goal, PSC.GetPuzzleObjectDataArea(new IntVector2(8, 9), PuzzleConfig.Layer.Back).ObjType);
			Assert.Equal(PuzzleManager.State.Ready, PM.GetState());
			run.Tap("PlateOpening");
			run.WaitFor(() => PM.GetState() == PuzzleManager.State.Play, "the play");
		}
	}

	[Fact]
	public void TapMovesCharaAlongPathOverBlockUnreachableCellDoesNothing()
	{
		using (var run = Play(1))
		{
			TapCell(run, 5, 3);
			WaitIdle(run);
			Assert.Equal(new IntVector2(2, 9), PlayerArea);
			Assert.Equal(0, PM.CountMove);
			TapCell(run, 7, 9);
			run.WaitFor(() => PlayerArea == new IntVector2(7, 9), "the chara at (7,9)");
			WaitIdle(run);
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
			run.Do("drag UI/Input 0 400 520 568");
			WaitIdle(run);
			Assert.Equal(1, PSC.TurnNum);
			Assert.Equal(new IntVector2(9, 9), PlayerArea);
			string screen = run.Player.Screen();
			Assert.Contains("UI/TurnLimit \"2\"", screen);
			Assert.Contains("Count/Turn \"1\"", screen);
			Assert.Contains("Mission0/Label \"1\"", screen);
			// a short fast flick the other way turns right
			run.Do("drag UI/Input 0 -250 620 568");
			WaitIdle(run);
			Assert.Equal(0, PSC.TurnNum);
			Assert.Equal(new IntVector2(1, 9), PlayerArea);
			Assert.Equal(2, PM.CountTurn);
			Assert.Contains("Mission0/Label \"0\"", run.Player.Screen());
			Assert.True(PM.IsAchievedMission(0));
		}
	}

	[Fact]
	public void DeathCostsLifeAndUndoesStepNoLifeLeftGameOver()
	{
		using (var run = Play(3))
		{
			// a left turn drops the chara onto the spike: a life is lost and the turn undone
			run.Do("drag UI/Input 0 400 520 568");
			run.WaitFor(() => PM.IsDeath(), "the death");
			Assert.Equal(PuzzleManager.DeathType.DeathSpike, PSC.DeathType);
			run.WaitFor(() => !PM.IsDeath() && !PM.IsRunningPuzzleTask, "the undo");
			Assert.Contains("UI/Life \"2\"", run.Player.Screen());
			Assert.Equal(new IntVector2(2, 9), PlayerArea);
			Assert.Equal(0, PSC.TurnNum);
			// a right turn drops it out of the open stage
			run.Do("drag UI/Input 0 -400 520 568");
			run.WaitFor(() => PM.IsDeath(), "the fall");
			Assert.Equal(PuzzleManager.DeathType.DeathFall, PSC.DeathType);
			run.WaitFor(() => !PM.IsDeath() && !PM.IsRunningPuzzleTask, "the undo");
			Assert.Contains("UI/Life \"1\"", run.Player.Screen());
			Assert.Equal(new IntVector2(2, 9), PlayerArea);
			// the last life: the game-over menu
			run.Do("drag UI/Input 0 400 520 568");
			string screen = run.WaitForScreen("win_cnt_GameOver(Clone)/ButtonRetry [tap]");
			Assert.Contains("UI/Life \"0\"", screen);
			Assert.Equal(PuzzleManager.State.EmptyLife, PM.GetState());
		}
	}
}
