using System.Linq;
using Xunit;

// Gimmicks and items in play, each in a stage of the Gimmick Garden (world 3) made for it
public class GimmickTests
{
	static PuzzleStageController Stage { get { return AbstractManager<PuzzleStageController>.GetInstance(); } }

	static PuzzleStageController.PuzzleObjectData At(int _x, int _y, PuzzleConfig.Layer _layer = PuzzleConfig.Layer.Front)
	{
		return Stage.GetPuzzleObjectDataArea(new IntVector2(_x, _y), _layer);
	}

	[Fact]
	public void PickUpsOpenTheDoorAndSpikesKill()
	{
		using (var run = new GameRun())
		{
			run.RegisterOpenedTo(8);
			run.PlayStage(3, 1);
			run.StartPlay();
			var pm = PuzzleManager.GetInstance();
			// a right turn drops the hero through the poison apple onto the spike: a life lost, the turn undone
			run.TurnStage(PuzzleConfig.TurnDirection.Right);
			run.WaitFor(() => pm.IsDeath(), "the death");
			run.WaitIdle();
			Assert.Equal(new IntVector2(7, 9), Stage.GetPlayerData().CurrentArea);
			Assert.Equal("2", run.Player.Screen().Split('\n').First(l => l.Contains("UI/Life")).Split('"')[1]);
			// key, jewel, apple, numbers 1 and 2 in order, the flower: the door opens and the walk ends in it
			run.TapArea(0, 9);
			run.WaitFor(() => pm.GetState() == PuzzleManager.State.Clear, "the clear");
			Assert.True(pm.IsAchievedMission(0));
		}
	}
}
