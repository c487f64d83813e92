/*
 * Drives the whole game through GameRun against a local test server to check the Field scene: the
 * map and status bar, stage select and play, gates, world select, notices and the login bonus,
 * friend presents and event ranking results. Each test builds a fresh GameRun. It then prepares a
 * user, either by registering or by Revisit with cleared stages, taps buttons by name and waits
 * frame by frame for screen text, objects or PlayData values. Requests() records only from its
 * call on, so it is taken just before the steps whose server calls are asserted. The helpers at
 * the end wrap shared sequences: closing the start notice, tapping a field button, and opening a
 * stage select or a gate window.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine;
using Xunit;

public class FieldTests
{
	[Fact]
	public void FieldShowsOpenWorldsCloudsCharaAndStatus()
	{
		// Disposing the run stops the server it started and deletes its temp folder, so nothing
		// carries over to the next test.
		using (var run = new GameRun())
		{
			// Taken before registering, so the calls made while logging in, such as
			// get_playing_info, are recorded.
			var req = run.Requests();
			run.RegisterAndLogin();
			// Find here is the bool helper at the end of the class, not GameRun.Find<T>. A cloud
			// over World02 but none over World01 shows that only world 1 is open to a new user.
			run.WaitFor(() => Find("Chara/c_0001(Clone)") && Find("World02/fld_cloud(Clone)") && AbstractManager<MenuStatusBar>.GetInstance().IsOpen, "the map and the status bar");
			Assert.True(GameRun.Requested(req, "user/get_playing_info.php"));
			string screen = run.Player.Screen();
			Assert.Contains("World01/Buttons/fld_btn_stg(Clone) sprite=fld_btn_blue", screen);
			// A stage button's grandparent is its world's root object, so this counts the stage
			// buttons of world 1.
			Assert.Equal(3, GameRun.FindAll<StageButton>().Count(b => b.transform.parent.parent.name == "World01"));
			Assert.NotNull(GameRun.FindAll<BarrierButton>().Single());
			Assert.False(Find("World01/fld_cloud(Clone)"));
			// The status bar labels of a newly registered user: hearts, coins, sapphires and
			// stars.
			Assert.Contains("Stamina/Label \"5\"", screen);
			Assert.Contains("Coin/Label \"500\"", screen);
			Assert.Contains("Sapphire/Label \"30\"", screen);
			Assert.Contains("Star/Label \"0\"", screen);
		}
	}

	[Fact]
	public void PrologueTutorialThenStageOnePlaysAndPuzzleOpens()
	{
		using (var run = new GameRun())
		{
			var req = run.Requests();
			run.RegisterAndLogin();
			// RegisterAndLogin stops on the prologue's first tutorial page; play must not be
			// requested until its OK is tapped.
			run.WaitForScreen("TutorialPage_10010_01");
			Assert.False(GameRun.Requested(req, "stage/play.php"));
			run.Tap("ButtonOK");
			run.WaitFor(GameRun.PuzzleRequested, "the change to the Puzzle");
			Assert.Contains(req, s => s.StartsWith("POST /stage/play.php") && s.Contains("stage_masters_id=1"));
			// One heart is spent by the play request: 5 becomes 4.
			Assert.Equal(4, PlayData.PlayerData.NowStamina);
		}
	}

	[Fact]
	public void StageSelectAndPlay()
	{
		using (var run = new GameRun())
		{
			// Stage 1 is cleared with mission bit 1, so stage 2 (world_masters id 2) is open and
			// the Field restarts with its notice.
			run.Revisit(1, new[] { 1 });
			var req = run.Requests();
			CloseNotice(run);
			TapField(run, 2);
			run.WaitFor(() => GameRun.Find<MenuStageSelectMap>() != null, "the mini-map");
			Assert.True(GameRun.Requested(req, "stage/get_stage_info.php"));
			run.Tap("ButtonSelect");
			run.WaitForScreen("Mission3/Label \"Clear within 90 seconds\"");
			// Opening the stage select downloads the stage's file into the sandbox.
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(run.Sandbox, "GameData/Puzzle/Stage/stg_001_0002.bytes")));
			// Item1 only reserves 100 coins here; they are taken on Play, so 500 becomes 400
			// below.
			run.Tap("Item1");
			Assert.Equal(100, PlayData.PurchaseStatus.UseReservedCoin);
			run.Tap("ButtonPlay");
			run.WaitFor(GameRun.PuzzleRequested, "the change to the Puzzle");
			Assert.Contains(req, s => s.StartsWith("POST /stage/play.php") && s.Contains("stage_masters_id=2"));
			Assert.Equal(4, PlayData.PlayerData.NowStamina);
			Assert.Equal(400, PlayData.PurchaseStatus.CoinNum);
		}
	}

	[Fact]
	public void StartTasksShowNoticesThenTheDaysLoginBonus()
	{
		using (var run = new GameRun())
		{
			run.Revisit(0, new[] { 1 });
			var req = run.Requests();
			GameServer.User u = run.User;
			// Moving the server's last login back one day makes the next boot a new day, so a
			// login bonus is due.
			u.last_login = DateTime.Parse(u.last_login).AddDays(-1).ToString("yyyy-MM-dd");
			// Reboot rather than Restart, so the test taps Start itself and can check the notice
			// before the Field settles.
			run.Reboot();
			run.Tap("ButtonStart");
			run.WaitFor(() => GameRun.Find<MenuNewsContent>() != null, "the notice");
			Assert.True(GameRun.Requested(req, "info/get_notice.php"));
			// The login bonus waits until the notice is closed.
			Assert.Null(GameRun.Find<MenuLoginBonusContent>());
			run.Tap("ButtonHide");
			run.Tap("ButtonYes");
			// After one earlier login day, Day2 is marked as got today. Day1 shows only its
			// reward, with no Get mark.
			string screen = run.WaitForScreen("Day2/Get");
			Assert.DoesNotContain("Day1/Get", screen);
			Assert.Contains("Day1/Reward/Num", screen);
			run.Tap("ButtonYes");
			run.WaitFor(() => GameRun.Find<MenuLoginBonusContent>() == null, "the login bonus closed");
			// A second start on the same day must bring up neither the notice nor the bonus within
			// 120 frames.
			run.Restart();
			run.Do("frames 120");
			Assert.Null(GameRun.Find<MenuNewsContent>());
			Assert.Null(GameRun.Find<MenuLoginBonusContent>());
		}
	}

	[Fact]
	public void LinkedUserSendsAPresentToAFriend()
	{
		using (var run = new GameRun())
		{
			run.Revisit(0, new[] { 1 });
			using (var http = new System.Net.Http.HttpClient())
			{
				// Makes a second user, 99, straight over HTTP. The shorter body, 24 chars, goes to
				// login.php. The longer one links that user to account fb-2, so the two users can
				// become friends.
				foreach (string body in new[] { "user_masters_id=99&key=k", "user_masters_id=99&key=k&account_type=1&account_id=fb-2" })
					http.PostAsync(run.Server.BaseUrl + (body.Length < 30 ? "user/login.php" : "user/link_other_account.php"),
						new System.Net.Http.StringContent(body, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			}
			var req = run.Requests();
			run.Reboot();
			try
			{
				// Sets the Facebook account the game sees. The finally block clears it again so
				// later tests do not start linked.
				FB.SetAccountForTest("fb-1", "Fay", "token", DateTime.UtcNow.AddDays(1));
				run.Tap("ButtonConvert");
				run.Tap("ButtonFacebook");
				run.WaitFor(() => PlayData.SNSStatus.AccountType == SNSStatus.eAccountType.FACE_BOOK, "the Facebook link");
				run.Tap("ButtonClose");
				run.Tap("ButtonStart");
				run.WaitForField();
				CloseNotice(run);
				// The friend list row shows user 99.
				run.WaitForScreen("ConvObj00/Name \"Player\"");
				Assert.True(GameRun.Requested(req, "present/get_friend_list.php"));
				run.Tap("ButtonSend");
				run.WaitForScreen("\"Send a heart to Player?\"");
				run.Tap("ButtonYes");
				run.WaitFor(() => PlayData.PlayerData.PresentSendType == APIStructures.ePresentSendType.SENT, "the present sent");
				Assert.Contains(req, x => x.StartsWith("POST /present/send.php") && x.Contains("target_user_masters_id=99"));
				// The mail lands on user 99's server record, named after this run's default user
				// name, Tester.
				Assert.Contains(run.Server.Users[99].mails, m => m.message == "Tester sent you a heart.");
			}
			finally { FB.SetAccountForTest(null, null, null, DateTime.MinValue); }
		}
	}

	[Fact]
	public void BarrierOpensByStarsAndUnlocksTheNextWorld()
	{
		using (var run = new GameRun())
		{
			// World 1's three stages are cleared with mission bit 1. That gives the three stars
			// the gate asks for below.
			run.Revisit(1, new[] { 1, 2, 3 });
			var req = run.Requests();
			CloseNotice(run);
			// Field button 4 is world 1's gate, not a stage.
			TapField(run, 4);
			string screen = run.WaitForScreen("RemainStar \"Open!\"");
			Assert.Contains("ButtonStar/Need \"3\"", screen);
			run.Tap("ButtonStar");
			run.WaitForScreen("The gate has opened!");
			Assert.True(GameRun.Requested(req, "stage/open_gate.php"));
			run.Tap("ButtonYes");
			run.WaitForScreen("PlateWorldOpen/Icon texture=world_icon_002");
			Assert.Contains("PlateWorldOpen/WorldName \"Star Hill\"", run.Player.Screen());
			Assert.Equal(5, PlayData.StageStatus.CurPhase);
			// Opening by stars leaves the 30 sapphires untouched.
			Assert.Equal(30, PlayData.PurchaseStatus.SapphireNum);
			run.Tap("PlateWorldOpen");
			// World_masters id 5 is the first stage of world 2, where the hero walks after the
			// world-open plate.
			run.WaitFor(() => CharaAt(5), "the hero at stage 2-1");
			Assert.Equal(0, PlayData.StageStatus.OpenWorldNo);
		}
	}

	[Fact]
	public void WorldSelectListsOpenWorldsAndMovesTheMap()
	{
		using (var run = new GameRun())
		{
			// Seven cleared ids open world 3, and the latest cleared one sets where the map
			// starts.
			run.Revisit(1, new[] { 1, 2, 3, 4, 5, 6, 7 });
			CloseNotice(run);
			MenuConveyor map = GameObject.Find("SceneField(Clone)/UI/Map").GetComponent<MenuConveyor>();
			Assert.True(map.Position.y < -300, "the map starts past world 1: " + map.Position);
			run.Tap("ButtonWorldSelect");
			string screen = run.WaitForScreen("World3/Name \"Gimmick Garden\"");
			Assert.Contains("World1/Name \"First Forest\"", screen);
			Assert.DoesNotContain("World3/Lock", screen);
			// The status bar hides while the world select is open and comes back after a world is
			// picked.
			Assert.False(AbstractManager<MenuStatusBar>.GetInstance().IsOpen);
			run.Tap("World1");
			// Waits for the fade as well as the position, so the next tap is not swallowed by the
			// fade.
			run.WaitFor(() => map.Position.y > -200 && !FadeManager.IsFading(), "the map at world 1");
			Assert.DoesNotContain("World1/Name", run.Player.Screen());
			run.WaitFor(() => AbstractManager<MenuStatusBar>.GetInstance().IsOpen, "the status bar back");
			run.Tap("ButtonWorldSelect");
			run.Tap("World3");
			run.WaitFor(() => map.Position.y < -2000 && !FadeManager.IsFading(), "the map at world 3");
		}
	}

	[Fact]
	public void StatusBarPlusButtonsOpenTheShopsAndTheHeartWindow()
	{
		using (var run = new GameRun())
		{
			run.Revisit(0, new[] { 1 });
			CloseNotice(run);
			// Each pair is a status bar entry and the menu id its plus button must open.
			foreach (var plus in new[] { new[] { "Coin", "win_cnt_shop" }, new[] { "Stamina", "win_cnt_rcv_stam" }, new[] { "Sapphire", "win_cnt_AgeAuth" } })
			{
				// Waits until the previous window has fully closed before the next tap.
				run.WaitFor(() => CurrentMenuId() == null, "no window");
				run.Tap(plus[0] + "/ButtonPlus");
				run.WaitFor(() => CurrentMenuId() == plus[1], plus[1]);
				run.Tap("ButtonClose");
			}
		}
	}

	[Fact]
	public void StatusBarHeartsRecoverWithTheTimer()
	{
		using (var run = new GameRun())
		{
			run.Revisit(0, new[] { 1 });
			GameServer.User u = run.User;
			// The server gives back one heart after recovery_time, counted from heart_at. The
			// timer check below expects it to show between one and three seconds.
			u.heart = 4;
			u.recovery_time = 3;
			u.heart_at = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			run.Restart();
			run.WaitFor(() => AbstractManager<MenuStatusBar>.GetInstance().IsOpen, "the status bar");
			string screen = run.Player.Screen();
			Assert.Contains("Stamina/Label \"4\"", screen);
			Assert.Matches("Stamina/Timer \"00:0[1-3]\"", screen);
			// The limit is raised to 600 frames so the timer can run out.
			run.WaitForScreen("Stamina/Label \"5\"", 600);
		}
	}

	[Fact]
	public void PlayWithoutHeartsIsRefused()
	{
		using (var run = new GameRun())
		{
			run.Revisit(0, new[] { 1 });
			// With no hearts, Play must show the No Hearts window and send neither a play request
			// nor a scene change.
			run.User.heart = 0;
			run.Restart();
			var req = run.Requests();
			OpenStageSelect(run);
			run.Tap("ButtonPlay");
			run.WaitForScreen("\"No Hearts\"");
			Assert.False(GameRun.Requested(req, "stage/play.php"));
			Assert.False(GameRun.PuzzleRequested());
		}
	}

	[Fact]
	public void ItemBeyondTheCoinsShowsTheCoinWindowAndTheLayoutIsKept()
	{
		using (var run = new GameRun())
		{
			run.Revisit(0, new[] { 1 });
			// 50 coins are fewer than the 100 Item1 reserves, so the item is refused and nothing
			// is reserved.
			run.User.coin = 50;
			run.Restart();
			var req = run.Requests();
			OpenStageSelect(run);
			run.Tap("Item1");
			run.WaitForScreen("\"Not Enough Coins\"");
			Assert.Equal(0, PlayData.PurchaseStatus.UseReservedCoin);
			run.Tap("ButtonClose");
			run.WaitFor(() => !run.Player.Screen().Contains("Not Enough Coins"), "the coin window closed");
			run.Tap("ButtonClose");
			run.WaitFor(() => GameRun.Find<MenuStageSelect>() == null, "the stage select closed");
			TapField(run, 2);
			run.WaitFor(() => GameRun.Find<MenuStageSelectMap>() != null, "the mini-map again");
			// Opening the mini-map twice asks for the stage info twice. The stage file is
			// downloaded only once, since the sandbox already has it after the first time.
			Assert.Equal(2, req.Count(x => x.StartsWith("POST /stage/get_stage_info.php")));
			Assert.Equal(1, req.Count(x => x.StartsWith("GET ") && x.Contains("stg_001_0002.bytes")));
		}
	}

	[Fact]
	public void GateOpensBySapphiresWhenStarsAreShort()
	{
		// The gate costs 10 sapphires, so 30 leaves 20.
		using (var run = OpenGateWindowShortOfStars(30))
		{
			run.Tap("ButtonSapphire");
			run.WaitForScreen("The gate has opened!");
			Assert.Equal(20, PlayData.PurchaseStatus.SapphireNum);
			Assert.True(PlayData.StageStatus.IsOpenedBarrier(4));
		}
	}

	[Fact]
	public void GateIsRefusedWithTooFewSapphires()
	{
		// 5 sapphires are fewer than the 10 needed, so no open_gate request is sent.
		using (var run = OpenGateWindowShortOfStars(5))
		{
			var req = run.Requests();
			run.Tap("ButtonSapphire");
			run.WaitForScreen("\"Not Enough Sapphires\"");
			Assert.False(GameRun.Requested(req, "stage/open_gate.php"));
			Assert.False(PlayData.StageStatus.IsOpenedBarrier(4));
		}
	}

	[Fact]
	public void BottomMenuOpensAndClosesAgainAndAgain()
	{
		using (var run = new GameRun())
		{
			run.Revisit(0, new[] { 1 });
			CloseNotice(run);
			// The bottom menu's state is read from its Animator's Open bool, which each settings
			// tap flips.
			Animator anim = AbstractManager<MenuSetting>.GetInstance().GetComponent<Animator>();
			foreach (bool open in new[] { true, false, true })
			{
				run.Tap("ButtonSettings");
				run.WaitFor(() => anim.GetBool("Open") == open, open ? "the bottom menu open" : "the bottom menu closed");
			}
		}
	}

	[Fact]
	public void RankingResultOfAClosedEventShowsOnceAndIsRemembered()
	{
		// Copies the server data into a fresh temp folder so master.json can be edited without
		// touching the shared copy.
		string from = System.IO.Path.Combine(AppContext.BaseDirectory, "GameServerData"), data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "field-test-" + Guid.NewGuid().ToString("N"));
		foreach (string file in System.IO.Directory.GetFiles(from, "*", System.IO.SearchOption.AllDirectories))
		{
			string to = System.IO.Path.Combine(data, System.IO.Path.GetRelativePath(from, file));
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(to));
			System.IO.File.Copy(file, to);
		}
		string master = System.IO.Path.Combine(data, "master.json");
		// Moves event 1's close into the past and appends an event 2 that closed two days ago.
		// Both then have results to announce.
		System.IO.File.WriteAllText(master, System.IO.File.ReadAllText(master).Replace("@now+7d", "@now-1d")	// the weekly event closed yesterday
			.Replace("\"Weekly challenge\"}", "\"Weekly challenge\"},\n{\"id\": 2, \"layout_no\": 990001, \"map_id\": 1001, \"reward_masters_id\": 7, \"spend_heart\": 1, \"open_datetime\": \"@now-9d\", \"close_datetime\": \"@now-2d\", \"reference_type\": 0, \"version\": 1, \"file_name\": \"stg_099_0001.bytes\", \"description\": \"Last week's challenge\"}"));
		// This test owns the server. GameRun does not stop a server it was given, so the finally
		// block stops it and deletes the copied data.
		var server = new GameServer.Server(data);
		server.Start(0);
		try
		{
			using (var run = new GameRun(server))
			{
				// A single clearing record for event 1 makes this user first in its ranking.
				run.Revisit(0, new[] { 1 }, u => u.events[1] = new GameServer.EventRecord { plays = 1, clears = 1, moves = 9, at = 1 });
				CloseNotice(run);
				run.Tap("PreAnnounce");
				string screen = run.WaitForScreen("Announce/EventNo \"The results of event 1 are in!\"");
				Assert.Contains("Announce/Rank \"1st\"", screen);
				// The result is marked as read as soon as its announcement shows.
				Assert.True(PlayData.StageStatus.IsReadEventRankingResult(1));
				run.Tap("Announce");
				run.WaitForScreen("win_cnt_ranking_event(Clone)/ButtonPlayer/Root/Rank \"1\"");
				run.Restart();
				run.WaitFor(() => AbstractManager<MenuStatusBar>.GetInstance().IsOpen, "the status bar");
				run.Do("frames 60");
				Assert.DoesNotContain("PreAnnounce", run.Player.Screen());
				Assert.Equal(1, PlayData.StageStatus.EventRankingLogList.Single().EventMastersID);	// sent again, not taken up
				// an unread result after the read one: its plate waits for the tap before the ranking opens
				run.User.events[2] = new GameServer.EventRecord { plays = 1, clears = 1, moves = 9, at = 1 };
				run.Restart();
				CloseNotice(run);
				run.Tap("PreAnnounce");
				run.WaitForScreen("Announce/EventNo \"The results of event 2 are in!\"");
				run.Do("frames 60");
				// Sixty frames later the ranking has still not opened by itself: it waits for the
				// plate to be tapped.
				Assert.Null(GameRun.Find<MenuRankingEventContent>());
				run.Tap("Announce");
				run.WaitFor(() => GameRun.Find<MenuRankingEventContent>() != null, "the event ranking");
			}
		}
		finally
		{
			server.Stop();
			System.IO.Directory.Delete(data, true);
		}
	}

	[Fact]
	public void ClearingTheWorldsLastStageMovesTheHeroToTheGate()
	{
		using (var run = new GameRun())
		{
			// Stages 1 and 2 are cleared, so stage 1-3 is the one open.
			run.RegisterOpenedTo(3);
			run.PlayStage(1, 3);
			run.StartPlay();
			// stage 1-3: under the door, a block beside the hero (the item), two right turns: the hero falls up onto the door
			// (held there by the block above it); Next: back on the Field the hero walks to the gate and its window opens
			run.TapArea(5, 9);
			run.WaitIdle();
			// The item bar's copies share one name, so each is renamed after its sprite so the tap
			// below can pick Item002's button.
			foreach (UIItem item in GameRun.FindAll<UIItem>()) item.gameObject.name = item.GetComponentInChildren<UISprite>().spriteName;
			run.Tap("Button", b => b.transform.parent.name == "Item002");
			run.TapArea(6, 9);
			run.Tap("ButtonUseItem");
			run.WaitIdle();
			// Each turn waits for the click interval, or the drag would be ignored.
			for (int i = 0; i < 2; i++)
			{
				run.WaitFor(() => AbstractManager<UIStateController>.GetInstance().IsPastClickInterval(), "the click interval");
				run.TurnStage(PuzzleConfig.TurnDirection.Right);
				run.WaitIdle();
			}
			run.Tap("ButtonNext");
			run.WaitForField();
			// Field button 4 is the gate that follows world 1's last stage.
			run.WaitFor(() => CharaAt(4), "the hero at the gate");
			run.WaitForScreen("RemainStar");
			Assert.True(PlayData.StageStatus.IsClearNormalStage(3));
		}
	}

	// from the field to the stage select of stage 1-2 (after the start's notice)
	static void OpenStageSelect(GameRun _run)
	{
		CloseNotice(_run);
		TapField(_run, 2);
		_run.WaitFor(() => GameRun.Find<MenuStageSelectMap>() != null, "the mini-map");
		_run.Tap("ButtonSelect");
		_run.WaitFor(() => GameRun.Find<MenuStageSelect>() != null, "the stage select");
	}

	// from the field to the gate window of world 1 (after the start's notice); stars short
	static GameRun OpenGateWindowShortOfStars(int _sapphires)
	{
		// The run is returned undisposed. The caller's using statement disposes it.
		var run = new GameRun();
		run.Revisit(0, new[] { 1, 2, 3 });
		run.User.stone_free = _sapphires;
		run.Restart();
		CloseNotice(run);
		TapField(run, 4);
		// With mission bits 0 the three cleared stages give no stars, so all three are still
		// needed and only sapphires can open the gate.
		string screen = run.WaitForScreen("RemainStar \"3 more stars needed\"");
		Assert.Contains("ButtonSapphire/Need \"10\"", screen);
		Assert.False(GameObject.Find("ButtonStar").GetComponent<CommonButton>().IsTouchable);
		return run;
	}

	// the notice the Field shows on its start, closed by its Yes
	static void CloseNotice(GameRun _run)
	{
		_run.WaitFor(() => GameRun.Find<MenuNewsContent>() != null, "the notice");
		_run.Tap("ButtonYes");
	}

	// taps the field button of that world_masters id
	static void TapField(GameRun _run, int _world_masters_id)
	{
		_run.WaitFor(() => GameRun.FindAll<FieldButtonBase>().Any(b => b.ID == _world_masters_id), "field button " + _world_masters_id);
		// Renames the button so Tap's path matching can find it by a unique name.
		GameRun.FindAll<FieldButtonBase>().First(b => b.ID == _world_masters_id).name = "Field" + _world_masters_id;
		_run.Tap("Field" + _world_masters_id);
	}

	// the hero stands (full size) on the field button of that world_masters id
	static bool CharaAt(int _world_masters_id)
	{
		GameObject chara = GameObject.Find("Scroll/Chara");
		FieldButtonBase btn = GameRun.FindAll<FieldButtonBase>().FirstOrDefault(b => b.ID == _world_masters_id);
		// A localScale.x of 58 is taken as the hero's full size. Position must be within 1 unit
		// horizontally and 50 vertically of the button.
		return chara != null && btn != null && chara.transform.localScale.x == 58f
			&& Mathf.Abs(chara.transform.position.x - btn.transform.position.x) < 1f && Mathf.Abs(chara.transform.position.y - btn.transform.position.y) < 50f;
	}

	// the id of the menu open on top (null when none)
	static string CurrentMenuId()
	{
		// Reads MenuManager's private m_cur_menu by reflection. Renaming that field makes GetField
		// return null and this throw.
		var cur = typeof(MenuManager).GetField("m_cur_menu", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		return (cur.GetValue(AbstractManager<MenuManager>.GetInstance()) as MenuManager.MenuInfo)?.id;
	}

	static bool Find(string _path)
	{
		return GameObject.Find(_path) != null;
	}
}
