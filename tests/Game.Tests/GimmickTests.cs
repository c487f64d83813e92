using System.Linq;
using Xunit;

// Gimmicks and items in play, each in a stage of the Gimmick Garden (world 3) made for it
public class GimmickTests
{
	/// <summary>
	/// Read on every use rather than cached, so each access reaches whatever stage controller is
	/// current, including after a quit or reboot.
	/// </summary>
	static PuzzleStageController Stage { get { return AbstractManager<PuzzleStageController>.GetInstance(); } }

	static PuzzleStageController.PuzzleObjectData At(int _x, int _y, PuzzleConfig.Layer _layer = PuzzleConfig.Layer.Front)
	{
		// Front is the default layer; items such as the key, apple, flower and number ball sit on
		// Back. A null result means nothing occupies that area on that layer.
		return Stage.GetPuzzleObjectDataArea(new IntVector2(_x, _y), _layer);
	}

	[Fact]
	public void PickUpsOpenTheDoorAndPoisonKills()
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
			Assert.Equal(PuzzleManager.DeathType.DeathPoison, Stage.DeathType);
			run.WaitIdle();
			Assert.Equal(new IntVector2(7, 9), Stage.GetPlayerData().CurrentArea);
			// The life count is the quoted text on the screen line holding "UI/Life";
			// Split('"')[1] takes what lies between the first pair of quotes.
			Assert.Equal("2", run.Player.Screen().Split('\n').First(l => l.Contains("UI/Life")).Split('"')[1]);
			// key, jewel, apple, numbers 1 and 2 in order, the flower: the door opens and the walk ends in it
			run.TapArea(0, 9);
			run.WaitFor(() => pm.GetState() == PuzzleManager.State.Clear, "the clear");
			Assert.True(pm.IsAchievedMission(0));
		}
	}

	[Fact]
	public void TapGimmicksGorgonWarpPropellerSwitchBreakHand()
	{
		using (var run = new GameRun())
		{
			run.RegisterOpenedTo(9);
			run.PlayStage(3, 2);
			run.StartPlay();
			var player = Stage.GetPlayerData();
			// the gorgon's gaze petrifies the hero and closes its eye; opened again, it frees the hero
			run.TapArea(0, 9);
			run.WaitIdle();
			Assert.True(player.IsPetrified);
			run.TapArea(0, 9);
			run.WaitIdle();
			Assert.False(player.IsPetrified);
			// the warp under the hero takes it in, the other warp puts it out
			run.TapArea(2, 10);
			run.WaitIdle();
			// While the hero is inside the warp, its old area on the Front layer is empty.
			Assert.Null(At(2, 9));
			run.TapArea(7, 10);
			run.WaitIdle();
			Assert.Equal(new IntVector2(7, 9), player.CurrentArea);
			// the propeller lifts itself
			run.TapArea(4, 9);
			run.WaitIdle();
			Assert.Equal(PuzzleConfig.PuzzleObjectType.BlockPropeller, At(4, 8).ObjType);
			// the switch puts a block on the empty mark of its colour and takes the block off the other
			run.TapArea(5, 9);
			run.WaitIdle();
			Assert.Equal(PuzzleConfig.PuzzleObjectType.BlockSwitchHard, At(6, 9).ObjType);
			Assert.Null(At(8, 9));
			// the breakable block asks first, then breaks
			run.TapArea(9, 9);
			run.Tap("ButtonUseItem");
			run.WaitIdle();
			Assert.Null(At(9, 9));
			// the hand grabs the block it looks at and pulls it down to itself
			run.TapArea(10, 9);
			run.WaitIdle();
			Assert.Null(At(10, 5));
			Assert.Equal(PuzzleConfig.PuzzleObjectType.BlockNormal, At(10, 8).ObjType);
			Assert.Equal(6, PuzzleManager.GetInstance().CountGimmick);
		}
	}

	[Fact]
	public void WarpTakenFirstHoldsTheHeroAndNoTurnUntilItPutsHimOut()
	{
		using (var run = new GameRun())
		{
			run.RegisterOpenedTo(9);
			run.PlayStage(3, 2);
			run.StartPlay();
			run.TapArea(2, 10);
			run.WaitIdle();
			Assert.True(Stage.GetPlayerData().IsExcluded);
			run.TurnStage(PuzzleConfig.TurnDirection.Right);
			run.WaitIdle();
			// A turn asked for while the hero is excluded is refused, so TurnNum stays at 0.
			Assert.Equal(0, Stage.TurnNum);
			run.TapArea(7, 10);
			run.WaitIdle();
			run.TurnStage(PuzzleConfig.TurnDirection.Right);
			run.WaitIdle();
			// Once the other warp has put the hero out, the same turn counts.
			Assert.Equal(1, PuzzleManager.GetInstance().CountTurn);
		}
	}

	// taps the item bar's button of a puzzle item (named by the item, as the bar's copies share one name)
	static void TapItem(GameRun _run, int _id)
	{
		// The bar's copies share one object name, so each one is renamed from its sprite. For
		// example, id 4 has sprite "Item004", and its object becomes "Item4".
		foreach (UIItem item in GameRun.FindAll<UIItem>())
			if (item.GetComponentInChildren<UISprite>().spriteName == "Item" + _id.ToString("D3")) item.gameObject.name = "Item" + _id;
		// Only the "Button" under the renamed object is tapped, so the other copies are never hit.
		_run.Tap("Button", b => b.transform.parent.name == "Item" + _id);
	}

	// an item with none left: the purchase window first, then the bought item's confirm and area selection
	static void BuyAndUseItem(GameRun _run, int _id, params int[] _areas)
	{
		TapItem(_run, _id);
		_run.Tap("ButtonBuy");
		// The purchase is expected to leave three of the item in the inventory with the item
		// already in use. Tapping areas before that would land outside item selection.
		_run.WaitFor(() => PlayData.ItemInventory.GetItemNum(_id) == 3 && PuzzleManager.GetInstance().IsUsingItem, "the bought item in use");
		// The areas come in x, y pairs. For example, (run, 8, 10, 8, 10, 7) taps (10,8) and then
		// (10,7). An odd count would read past the end of the array.
		for (int i = 0; i < _areas.Length; i += 2) _run.TapArea(_areas[i], _areas[i + 1]);
		_run.Tap("ButtonUseItem");
		_run.WaitIdle();
	}

	[Fact]
	public void ItemsFromTheBarWithTheirPurchase()
	{
		using (var run = new GameRun())
		{
			// Undo starts at zero, so the first undo tap opens the extension sale instead of using
			// the item.
			run.RegisterOpenedTo(13, u => { u.stone = 200; u.items[1] = 0; });
			run.PlayStage(3, 6);
			run.StartPlay();
			var pm = PuzzleManager.GetInstance();
			// a block where the player chooses
			TapItem(run, 2);
			run.TapArea(2, 9);
			run.Tap("ButtonUseItem");
			run.WaitIdle();
			Assert.Equal(21, At(2, 9).ID);
			// no undo left: the window sells more undo for good, then undo takes the block away
			TapItem(run, 1);
			run.Tap("ButtonBuyUndo");
			run.WaitFor(() => pm.GetExtendPuzzleItemNum(1) == 5, "the undo extension");
			TapItem(run, 1);
			run.Tap("ButtonUseItem");
			run.WaitIdle();
			Assert.Null(At(2, 9));
			// The extension gives 5 undos, and the one just used leaves 4.
			Assert.Equal(4, pm.GetExtendPuzzleItemNum(1));
			// bought items: the spare key, an apple, a flower in bloom, the next number ball
			BuyAndUseItem(run, 4);
			Assert.Null(At(6, 7, PuzzleConfig.Layer.Back));
			BuyAndUseItem(run, 6, 7, 5);
			Assert.Null(At(7, 5, PuzzleConfig.Layer.Back));
			BuyAndUseItem(run, 5, 8, 5);
			Assert.True(((GimmickEvent.GimmickCollidePlayerFlower)At(8, 5, PuzzleConfig.Layer.Back).PuzzleObject.GetEvent(PuzzleConfig.GimmickEventType.OnSameAreaWithPlayer)).IsBlossom());
			BuyAndUseItem(run, 7);
			Assert.Null(At(4, 4, PuzzleConfig.Layer.Back));
			// two blocks swapped, then a warp hole to the door
			BuyAndUseItem(run, 8, 10, 8, 10, 7);
			Assert.Equal(PuzzleConfig.PuzzleObjectType.BlockIce, At(10, 8).ObjType);
			Assert.Equal(PuzzleConfig.PuzzleObjectType.BlockNormal, At(10, 7).ObjType);
			BuyAndUseItem(run, 3, 9, 9);
			run.WaitFor(() => pm.GetState() == PuzzleManager.State.Clear, "the clear");
			// Expected balance: 200 − 80 − 4×8 − 2×10 = 68 sapphires left.
			Assert.Equal(200 - 80 - 4 * 8 - 2 * 10, run.Server.Users.Values.Single().stone);
		}
	}

	[Fact]
	public void SubmissionItemsTakeEffectAtTheStart()
	{
		using (var run = new GameRun())
		{
			run.RegisterOpenedTo(13);
			// The submission items are picked on the stage select, before the stage loads.
			run.PlayStage(3, 6, () => { run.Tap("Item1"); run.Tap("Item2"); });
			run.StartPlay();
			// one of the two jewels is gone and the jewel mission is met; the step limit is 5 steps longer
			Assert.Single(Stage.PuzzleObjectList, x => x.ObjType == PuzzleConfig.PuzzleObjectType.Jewel);
			Assert.True(PuzzleManager.GetInstance().IsAchievedMission(0));
			Assert.Contains("Mission1/Label \"25\"", run.Player.Screen());
			// 500 − 150 − 100 = 250 coins left after the two submission items.
			Assert.Equal(500 - 150 - 100, run.Server.Users.Values.Single().coin);
		}
	}

	[Fact]
	public void NewGimmickAndItemWindowsShowOnce()
	{
		using (var run = new GameRun())
		{
			run.RegisterOpenedTo(8);
			run.PlayStage(3, 1);
			run.ClosePlate();
			run.WaitForScreen("A new gimmick appears!");
			run.Tap("ButtonYes");
			run.WaitForScreen("TutorialPage_01");
			run.StartPlay(false);
			Assert.True(PlayData.FlagStatus.SearchFlag(11010) && PlayData.FlagStatus.SearchFlag(20004));
			// quit, start the game again: the flags were saved, the stage opens without them
			run.Tap("ButtonPause");
			run.Tap("ButtonQuit");
			run.Tap("ButtonYes");
			run.WaitForField();
			run.Reboot();
			run.Tap("ButtonStart");
			run.WaitForField();
			// After a reboot, a notice window comes first and must be closed before the stage
			// select can be reached.
			run.WaitFor(() => GameRun.Find<MenuNewsContent>() != null, "the notice");
			run.Tap("ButtonClose");
			run.PlayStage(3, 1);
			run.ClosePlate();
			run.WaitFor(() => PuzzleManager.GetInstance().GetState() == PuzzleManager.State.Play, "play");
			// With the flags saved, no new-gimmick window appears on the second visit.
			Assert.Null(GameRun.Find<CommonWindow>());
		}
	}

	[Fact]
	public void PrologueGuidedPlayRefusesOtherMovesThenFollowedEndsAtTheDoor()
	{
		using (var run = new GameRun())
		{
			run.RegisterAndLogin();
			run.Tap("ButtonOK");
			// The manager does not exist until the prologue stage loads, so it is null-checked
			// first.
			run.WaitFor(() => PuzzleManager.GetInstance() != null && PuzzleManager.GetInstance().IsTutorialPlay, "the prologue's stage");
			run.ClosePlate();
			run.Tap("ButtonYes"); // the new gimmick: the ball, its page
			run.Tap("ButtonOK");
			run.WaitForScreen("TutorialPage_10040_01");
			run.Tap("ButtonOK");
			var pm = PuzzleManager.GetInstance();
			run.WaitFor(() => pm.GetState() == PuzzleManager.State.Play && GameRun.Find<CommonWindow>() == null && !pm.IsRunningPuzzleTask, "the guided play");
			// the guide asks for a walk to (5,5): another walk and a turn are refused
			IntVector2 start = Stage.GetPlayerData().CurrentArea;
			run.TapArea(4, 9);
			run.TurnStage(PuzzleConfig.TurnDirection.Right);
			// Thirty frames give a refused walk or turn time to show up if it were accepted.
			run.Do("frames 30");
			Assert.Equal(start, Stage.GetPlayerData().CurrentArea);
			Assert.Equal(0, Stage.TurnNum);
			Assert.Equal(0, pm.CountMoves);
			// following the guide, each step once the guide asks for it (its pages closed as they come): two walks, a right
			// turn, the jewel, two left turns, the door
			IntVector2 move = new IntVector2(5, 5);
			var turn = PuzzleConfig.TurnDirection.None;
			// These handlers record what the guide asks for next; the loop waits until that
			// matches the step.
			pm.ChangeMoveConditonEvent += a => move = a;
			pm.ChangeTurnConditonEvent += d => turn = d;
			foreach (string step in new[] { "5 5", "1 5", "R", "3 5", "L", "L", "3 5" })
			{
				var dir = step == "R" ? PuzzleConfig.TurnDirection.Right : PuzzleConfig.TurnDirection.Left;
				// Each poll calls StartPlay(false), which closes guide pages as they appear. A
				// walk step is read as single digits at characters 0 and 2, so only coordinates
				// 0–9 can be written.
				run.WaitFor(() => { run.StartPlay(false); return step.Length == 1 ? turn == dir : move == new IntVector2(step[0] - '0', step[2] - '0'); }, "the guide to " + step);
				run.WaitIdle();
				// A one-character step is a turn. For walk steps, dir is computed but never used.
				if (step.Length == 1) run.TurnStage(dir);
				else run.TapArea(step[0] - '0', step[2] - '0');
				run.WaitIdle();
			}
			run.WaitFor(() => pm.GetState() == PuzzleManager.State.Clear, "the clear");
			Assert.DoesNotContain(Stage.PuzzleObjectList, x => x.ObjType == PuzzleConfig.PuzzleObjectType.Jewel);
			Assert.True(pm.IsAchievedMission(0)); // the turn mission met by the guide's three turns
			// Next: the Field with stage 1 cleared, the hero walks to stage 2 and its stage map opens
			run.Tap("ButtonNext");
			run.WaitForField();
			Assert.True(PlayData.StageStatus.IsClearNormalStage(1));
			run.Tap("ButtonOK"); // the stars' page
			run.WaitForScreen("win_stg_map(Clone)/Root/StageNo \"2\"");
		}
	}

	[Fact]
	public void ExamplePlaysTheStagesSolutionToTheDoorWithPause()
	{
		using (var run = new GameRun())
		{
			run.RegisterOpenedTo(9);
			run.PlayStage(3, 2, () => { run.Tap("ButtonExample"); Assert.Contains("ButtonFree/Label \"Watch the example\"", run.WaitForScreen("ButtonPay/Label \"Auto clear\"")); run.Tap("ButtonFree"); run.WaitFor(() => GameRun.Find<MenuStageSelect>() == null, "the stage select closed"); });
			var pm = PuzzleManager.GetInstance();
			Assert.Equal(PuzzleConfig.eMode.HELP, pm.Mode);
			run.ClosePlate();
			// the editor solution's steps, one after the other, without a tap (the hand pulls the block down, the walk
			// onto it at the door); its pause button stops it after the step under way until the pause menu closes
			run.WaitFor(() => pm.CountGimmick == 1, "the hand");
			run.Tap("ButtonPauseAS");
			run.WaitFor(() => GameRun.Find<MenuPuzzlePause>() != null && !pm.IsRunningPuzzleTask, "the pause");
			// While the pause menu is open, the move count must not change over 120 frames.
			int moves = pm.CountMove;
			run.Do("frames 120");
			Assert.Equal(moves, pm.CountMove);
			run.Tap("ButtonClose");
			run.WaitFor(() => pm.GetState() == PuzzleManager.State.Clear, "the clear");
			Assert.Equal(1, pm.CountMove);
			Assert.Contains("AutoSolve/GaugeLabel \"2/2\"", run.Player.Screen());
			Assert.Equal(5, PlayData.PlayerData.NowStamina);	// no heart spent
		}
	}

	[Fact]
	public void DragGimmicksBallCarriesTheRiderMakerStretchesSwipeSlides()
	{
		using (var run = new GameRun())
		{
			run.RegisterOpenedTo(10);
			run.PlayStage(3, 3);
			run.StartPlay();
			// the ball rolls after the finger with the hero on it
			run.DragArea(2, 9, 4, 9);
			run.WaitIdle();
			Assert.Equal(PuzzleConfig.PuzzleObjectType.Ball, At(3, 9).ObjType);
			Assert.Equal(new IntVector2(3, 8), Stage.GetPlayerData().CurrentArea);
			// the block maker stretches its three blocks upward
			run.DragArea(5, 9, 5, 6);
			run.WaitIdle();
			Assert.All(new[] { At(5, 8), At(5, 7), At(5, 6) }, x => Assert.Equal(131, x.ID));
			// the swipe block slides along
			run.DragArea(9, 9, 7, 9);
			run.WaitIdle();
			Assert.Null(At(9, 9));
			Assert.Equal(PuzzleConfig.PuzzleObjectType.BlockSwipe, At(8, 9).ObjType);
			Assert.Equal(3, PuzzleManager.GetInstance().CountGimmick);
			// the maker has no block left to make: that drag is no step, so undo takes back the swipe
			run.DragArea(5, 9, 5, 6);
			run.WaitIdle();
			TapItem(run, 1);
			run.Tap("ButtonUseItem");
			run.WaitIdle();
			Assert.Equal(PuzzleConfig.PuzzleObjectType.BlockSwipe, At(9, 9).ObjType);
		}
	}

	[Fact]
	public void AreaEffectsShockIceFlameWaterCountdown()
	{
		using (var run = new GameRun())
		{
			run.RegisterOpenedTo(12);
			run.PlayStage(3, 4);
			run.StartPlay();
			var pm = PuzzleManager.GetInstance();
			// a right turn drops the hero onto the electric block: its shock kills, the turn is undone
			run.TurnStage(PuzzleConfig.TurnDirection.Right);
			run.WaitFor(() => pm.IsDeath(), "the shock");
			Assert.Equal(PuzzleManager.DeathType.DeathElectric, Stage.DeathType);
			run.WaitFor(() => !pm.IsDeath() && !pm.IsRunningPuzzleTask, "the undo");
			// the ice floor is no stop: the hero slides over it to the block at its end
			Assert.False(Stage.CanMoveArea(new IntVector2(7, 9)));
			run.TapArea(9, 9);
			run.WaitIdle();
			Assert.Equal(new IntVector2(9, 9), Stage.GetPlayerData().CurrentArea);
			// the fire block's flame burns the hero: a life lost, the walk undone
			run.TapArea(3, 9);
			run.WaitFor(() => pm.IsDeath(), "the burn");
			run.WaitFor(() => !pm.IsDeath() && !pm.IsRunningPuzzleTask, "the undo");
			// The undo puts the hero back where the walk began.
			Assert.Equal(new IntVector2(9, 9), Stage.GetPlayerData().CurrentArea);
			// in the water stage the hero swims to a square with nothing under it
			run.Tap("ButtonPause");
			run.Tap("ButtonQuit");
			run.Tap("ButtonYes");
			run.WaitForField();
			run.PlayStage(3, 5);
			run.StartPlay();
			Assert.True(Stage.CanMoveArea(new IntVector2(6, 8)));
			run.TapArea(6, 8);
			run.WaitIdle();
			Assert.Equal(6, Stage.GetPlayerData().CurrentArea.x);
			// the countdown block counts the turns down towards its own count of three
			var countdown = Stage.PuzzleObjectList.Single(x => x.ObjType == PuzzleConfig.PuzzleObjectType.BlockCowntDown).PuzzleObject.LocalSharedParam;
			int before = countdown.GetParamInt(PuzzleConfig.PuzzleObjectType.BlockCowntDown, GimmickEvent.GimmickCreateCountDown.PRM_BGN_COUNT);
			// A starting count of at least 10 keeps the two turns below well away from the end of
			// the countdown.
			Assert.True(before >= 10);
			run.TurnStage(PuzzleConfig.TurnDirection.Right);
			run.WaitIdle();
			run.TurnStage(PuzzleConfig.TurnDirection.Left);
			run.WaitIdle();
			// A right and a left turn each count once, so the value drops by 2.
			Assert.Equal(before - 2, countdown.GetParamInt(PuzzleConfig.PuzzleObjectType.BlockCowntDown, GimmickEvent.GimmickCreateCountDown.PRM_BGN_COUNT));
		}
	}

	[Fact]
	public void AutoClearPlaysTheSolutionAndClearsTheStage()
	{
		using (var run = new GameRun())
		{
			run.RegisterOpenedTo(8);
			run.PlayStage(3, 1, () => { run.Tap("ButtonExample"); run.Tap("ButtonPay"); run.WaitFor(() => GameRun.Find<MenuStageSelect>() == null, "the stage select closed"); });
			var pm = PuzzleManager.GetInstance();
			Assert.Equal(PuzzleConfig.eMode.AUTO_CLEAR, pm.Mode);
			run.ClosePlate();
			run.WaitFor(() => pm.GetState() == PuzzleManager.State.Clear, "the clear");
			// The stage at 3-1 is stored under key 8 in the server's clears.
			run.WaitFor(() => run.Server.Users.Values.Single().clears.ContainsKey(8), "the clear recorded");
		}
	}

	[Fact]
	public void ReplayOfTheTopEventPlayFromItsText()
	{
		using (var run = MenuTests.FieldWithMenu())
		{
			GameServer.User rival = MenuTests.AddUser(run, "Rival");
			// The history text is what the replay plays back: one step.
			rival.events[1] = new GameServer.EventRecord { moves = 1, move = 1, history = "PZL_SLN_DATA_BGN 1\nPZL_SLN_DATA 2 8 9\n", at = 1 };
			run.Tap("ButtonRanking");
			run.Tap("ButtonEvent");
			run.Tap("ButtonToday");
			run.WaitForScreen("Root/Name \"Rival\"");
			run.Tap("ButtonReplay");
			run.WaitForScreen("\"Watch this replay?\"");
			// The button is named with its window's path, since another ButtonYes may be on
			// screen.
			run.Tap("cmn_tex_win(Clone)/Root/ButtonYes");
			run.WaitFor(() => PuzzleManager.GetInstance() != null && PuzzleManager.GetInstance().GetState() == PuzzleManager.State.Ready, "the puzzle");
			var pm = PuzzleManager.GetInstance();
			Assert.Equal(PuzzleConfig.eMode.REPLAY, pm.Mode);
			// the rival's one walk, over the blocks and the jewel, into the door
			run.ClosePlate();
			string screen = run.WaitForScreen("win_cnt_pzl_eve_rst(Clone)/ButtonReplay [tap]");
			Assert.Equal(1, pm.CountMove);
			Assert.Contains("Moves/Count \"1\"", screen);
			Assert.Contains("Ranking/Rank1/Name \"Rival\"", screen);
			// Replay: the rival's walk again from the opening plate; the window's Close goes back to the Field
			run.Tap("ButtonReplay");
			run.ClosePlate();
			run.WaitForScreen("win_cnt_pzl_eve_rst(Clone)/ButtonReplay [tap]");
			Assert.Equal(PuzzleConfig.eMode.REPLAY, pm.Mode);
			run.Tap("ButtonClose");
			run.WaitForField();
		}
	}

	[Fact]
	public void ItemPurchaseWithoutSapphiresAsksForSapphiresAndBuysNothing()
	{
		using (var run = new GameRun())
		{
			// Only free sapphires are held, 5 of them, and the purchase must leave them untouched.
			run.RegisterOpenedTo(13, u => { u.stone = 0; u.stone_free = 5; });
			run.PlayStage(3, 6);
			run.StartPlay();
			TapItem(run, 4);
			run.Tap("ButtonBuy");
			run.WaitFor(() => GameRun.Find<CommonTextWindow>() != null, "the missing sapphires window");
			run.Tap("ButtonClose");
			run.WaitFor(() => GameRun.Find<CommonTextWindow>() == null, "the window closed");
			Assert.Equal(0, PlayData.ItemInventory.GetItemNum(4));
			Assert.False(PuzzleManager.GetInstance().IsUsingItem);
			// A refused purchase spends nothing.
			Assert.Equal(5, run.Server.Users.Values.Single().stone_free);
		}
	}
}
