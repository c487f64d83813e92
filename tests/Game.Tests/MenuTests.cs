/*
 * Drives the game through a GameRun harness against a GameServer to test the windows of the
 * Field's bottom menu: mail, rankings, the event stage, options, how-to, invite and account
 * linking. Each test starts from FieldWithMenu and may first register other players with AddUser,
 * then edit their server-side records before the client fetches them. Tests alternate taps with
 * WaitForScreen or WaitFor, which block until the screen dump or a condition matches. Assertions
 * read screen text, sprites, logged URLs and the server's User objects. The event-selector test
 * runs its own server on a temporary copy of the server data with master.json rewritten, and stops
 * it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The Field's bottom menu and its windows: mail, rankings, options, invite
public class MenuTests
{
	[Fact]
	public void MailOpensGrantsReceivesDeletesAndTheBadgeFollows()
	{
		using (var run = FieldWithMenu())
		{
			// The badge is captured before the mail window opens so its state can be checked after
			// both mails are viewed; the new user starts with unviewed mail, so it is active.
			GameObject badge = GameRun.Find<MenuSetting>().transform.Find("Buttons/ButtonMail/Badge").gameObject;
			Assert.True(badge.activeSelf);
			run.Tap("ButtonMail");
			run.WaitForScreen("\"Mail 2/100\"");
			run.TapRow("Welcome!", "ButtonMail");
			run.WaitForScreen("\"You received:\\nSapphires x10\\n\"");
			run.Tap("cmn_tex_win(Clone)/Root/ButtonClose");
			string screen = run.WaitForScreen("win_cnt_MailText(Clone)/Message \"Thank you for playing.");
			// Before the grant the user has 30 sapphires, as the mail-gone test shows; adding the
			// 10 from Welcome! gives 30 + 10 = 40.
			Assert.Contains("Sapphire/Label \"40\"", screen);
			run.Tap("ButtonYes");
			// The login bonus takes a two-step path, ButtonCheck then ButtonReceive, unlike
			// Welcome!, which grants its reward as soon as it opens.
			run.TapRow("Login bonus", "ButtonCheck");
			run.Tap("ButtonReceive");
			run.WaitForScreen("\"You received:\\nCoins x100\\n\"");
			run.Tap("cmn_tex_win(Clone)/Root/ButtonClose");
			run.WaitForScreen("win_cnt_MailText(Clone)/Title \"Login bonus\"");
			// The badge is checked in the client and the viewed flags on the server, so a badge
			// that merely hid without the server recording the views would fail here.
			Assert.False(badge.activeSelf);
			Assert.Empty(run.User.mails.Where(m => !m.viewed));
			run.Tap("ButtonYes");
			// Select-all followed by delete must empty the server's list, and reopening the mail
			// then shows the empty-list message.
			run.Tap("ButtonAllSelect");
			run.Tap("ButtonDelete");
			run.WaitForScreen("\"The selected mail was deleted.\"");
			Assert.Empty(run.User.mails);
			run.Tap("ButtonYes");
			run.Tap("ButtonMail");
			run.WaitForScreen("\"You have no mail.\"");
		}
	}

	[Fact]
	public void RankingsOfCrownsAndTheEventWithRewards()
	{
		using (var run = FieldWithMenu())
		{
			GameServer.User me = run.User;
			// The records are written straight into the server's user objects before the ranking
			// window opens, so the client's first fetch already sees them.
			me.crowns = 12;
			me.events[1] = new GameServer.EventRecord { moves = 9, rotation = 3, move = 4, gimmick = 2, at = me.crown_at = 1 };
			GameServer.User rival = AddUser(run, "Rival");
			rival.crowns = 20;
			rival.events[1] = new GameServer.EventRecord { moves = 7, rotation = 2, move = 3, gimmick = 2, at = 1 };
			run.Tap("ButtonRanking");
			run.Tap("ButtonCrown");
			run.WaitForScreen("Root/Name \"Rival\"");
			// Rival's 20 crowns rank above Tester's 12; each row is read as rank, crown sprite,
			// name and count.
			Assert.Equal(new[] { "1 crown Rival 20", "2 crown4 Tester 12" }, GameRun.Rows<ScoreItemCrown>("Root/Rank", "Root/Crown", "Root/Name", "Root/Crowns/Count"));
			Assert.Contains("Player/Root/Crown sprite=crown4", run.Player.Screen());
			// With no linked account, the friend tab leads after the two closes to the prompt to
			// link an account.
			run.Tap("ButtonFriend");
			run.Tap("ButtonClose");
			run.Tap("ButtonClose");
			run.WaitForScreen("\"Link a Facebook or Twitter account to see the rankings.\"");
			run.Tap("ButtonYes");
			run.Tap("ButtonRanking");
			run.Tap("ButtonEvent");
			run.Tap("ButtonToday");
			run.WaitForScreen("ButtonPlayer/Root/Moves \"9 moves\"");
			// Fewer moves rank higher here: Rival's 7 come before Tester's 9.
			Assert.Equal(new[] { "1 Rival 7 moves", "2 Tester 9 moves" }, GameRun.Rows<ScoreItem>("Root/Rank", "Root/Name", "Root/Moves"));
			run.Tap("ButtonReward");
			run.WaitForScreen("Range \"Rank 1\"");
			// The expected rows follow string order ("Rank 11" before "Rank 2"), not rank order.
			// "Rank 11 - 100 " ends in a space because that range shows no crown sprite.
			Assert.Equal(new[] { "Rank 1 crown", "Rank 11 - 100 ", "Rank 2 - 3 crown4", "Rank 4 - 10 crown3" }, GameRun.Rows<RankingRewardItem>("Range", "Crown"));
		}
	}

	[Fact]
	public void EventStageClearShowsItsResultRetryShowsTheBestSoFarBackToTheField()
	{
		using (var run = FieldWithMenu())
		{
			// Rival's event record has 3 moves, so Tester's one-move clear below should take rank
			// 1.
			AddUser(run, "Rival").events[1] = new GameServer.EventRecord { moves = 3, rotation = 2, move = 1, history = "L", at = 1 };
			var pm = PuzzleManager.GetInstance;
			run.Tap("ButtonEvent");
			run.Tap("ButtonSelect");
			run.Tap("ButtonPlay");
			// GetInstance is kept as a delegate and called inside the wait because the manager
			// exists only once the stage has loaded.
			run.WaitFor(() => pm() != null && pm().GetState() == PuzzleManager.State.Ready, "the event stage");
			run.StartPlay();
			// One tap reaches the goal, so the clear counts 1 move, which beats Rival's 3 and puts
			// Rival at rank 2.
			run.TapArea(8, 9);
			string screen = run.WaitForScreen("win_cnt_pzl_eve_rst(Clone)/ButtonRetry [tap]");
			Assert.Contains("Moves/Icon sprite=BestMove", screen);
			Assert.Contains("Moves/Move/Label \"1\"", screen);
			Assert.Contains("Rewards/R0/Num \"300\"", screen);
			Assert.Contains("Ranking/Rank2/Name \"Rival\"", screen);
			Assert.Contains("Ranking/Player/Rank \"1\"", screen);
			// Retry: the event stage select, the stage again; its clear shows the best so far instead of the rewards
			run.Tap("ButtonRetry");
			run.Tap("ButtonSelect");
			run.Tap("ButtonPlay");
			// Requiring CountMove == 0 makes sure this is the freshly loaded stage and not the
			// state left by the first clear.
			run.WaitFor(() => pm().GetState() == PuzzleManager.State.Play && !pm().IsRunningPuzzleTask && pm().CountMove == 0, "the stage again");
			run.TapArea(8, 9);
			screen = run.WaitForScreen("win_cnt_pzl_eve_rst(Clone)/ButtonRetry [tap]");
			// The second clear shows the best so far (1 move) and no rewards, since the first
			// clear already granted them.
			Assert.Contains("PastMoves/Count \"1\"", screen);
			Assert.DoesNotContain("Rewards/R0", screen);
			run.Tap("ButtonClose");
			run.WaitForField();
		}
	}

	[Fact]
	public void OptionsTurnSoundOffSavedAndAppliedOpenTheLinksAndGoBackToTheTitle()
	{
		using (var run = FieldWithMenu())
		{
			run.Tap("ButtonOption");
			run.Tap("KnobBGM");
			run.Tap("KnobSE");
			string screen = run.WaitForScreen("KnobSE/Off");
			Assert.Contains("KnobBGM/Off", screen);
			// The mixer volumes sit in a private field and are read by reflection. The array is
			// indexed by sound category, and both knobs off must leave 0 for BGM and SE.
			var volumes = (float[])typeof(SoundManager).GetField("m_ctgr_volume", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(SoundManager.GetInstance());
			Assert.Equal(0f, volumes[(int)SoundConfig.eCategory.BGM]);
			Assert.Equal(0f, volumes[(int)SoundConfig.eCategory.SE]);
			foreach (string button in new[] { "ButtonSupport", "ButtonPrivacyPolicy", "ButtonTOS" }) run.Tap(button);
			// The link buttons write their URLs to the run's log, so the assertions check the log
			// and nothing is opened.
			Assert.Contains("http://game-support.example/contact/?id=", run.Log.ToString());
			Assert.Contains("http://company.example/privacy_policy.html", run.Log.ToString());
			Assert.Contains("http://game-support.example/contact/tou.php", run.Log.ToString());
			run.Tap("KnobTwitter");
			// Once the click interval has passed the sign-in attempt is over; with no account
			// signed in, the knob stays off.
			run.WaitFor(() => AbstractManager<UIStateController>.GetInstance().IsPastClickInterval(), "the sign-in");
			Assert.Contains("KnobTwitter/Off", run.Player.Screen());
			run.Tap("ButtonGotoTitle");
			run.WaitFor(() => GameRun.Find<TitleManager>() != null, "the title");
			// Reading the settings after a restart shows that the off states were saved, not just
			// applied for this session.
			run.Restart();
			Assert.False(PlayData.SettingStatus.IsPlayBGM);
			Assert.False(PlayData.SettingStatus.IsPlaySE);
		}
	}

	[Fact]
	public void OptionsChangeTheNameAndAvatarOnTopAndSendThemOnClose()
	{
		using (var run = FieldWithMenu())
		{
			run.Tap("ButtonOption");
			run.Tap("ButtonNameEntry");
			// The name input opens filled with the current name, and the options content is still
			// there beneath it.
			run.WaitForScreen("win_cnt_NameEntry(Clone)/Input input=\"Tester\"");
			Assert.NotNull(GameRun.Find<MenuOptionContent>());
			run.Do("input Input Neo");
			run.Tap("ButtonOK");
			run.Tap("ButtonAvatar");
			// The avatar is picked by texture name, since the buttons are told apart only by their
			// UITexture.
			run.Tap(null, b => b.GetComponent<UITexture>() != null && b.GetComponent<UITexture>().mainTexture.name == "avatar_icon_2003");
			run.Tap("ButtonOK");
			// Requests are captured before the close so the set_profile post sent by closing the
			// options is among those checked.
			var requests = run.Requests();
			run.Tap("ButtonClose");
			run.WaitFor(() => GameRun.Find<MenuOptionContent>() == null, "the options closed");
			Assert.True(GameRun.Requested(requests, "user/set_profile.php"));
			// The server's user now holds both the new name and the avatar number.
			Assert.Equal(("Neo", 2003), (run.User.name, run.User.avatar_no));
			run.Tap("ButtonRanking");
			run.Tap("ButtonCrown");
			run.WaitForScreen("Root/Name \"Neo\"");
			run.WaitForScreen("texture=avatar_icon_2003", 300);
		}
	}

	[Fact]
	public void HowToListsTheUnlockedTutorialsAndTurnsTheirPagesThenCodeAndPurchaseHistory()
	{
		using (var run = FieldWithMenu())
		{
			run.Tap("ButtonOption");
			// After these taps the How to Play list is on top; the code window and then the
			// purchase history come back in turn as later windows are closed.
			foreach (string button in new[] { "ButtonRule", "ButtonPresentCode", "ButtonPurchaseInfo", "ButtonClose" }) run.Tap(button);
			run.WaitForScreen("Subject \"How to Play\"");
			// Only the unlocked tutorials are listed; the expected nine are in alphabetical order.
			Assert.Equal(new[] { "Doors", "How to Play", "Moving", "Pieces", "Star Missions", "Stars", "Turn Count", "Turning", "Water" }, GameRun.Rows<MenuOptionHowToItem>("Subject"));
			run.TapRow("How to Play");
			string screen = run.WaitForScreen("TutorialPage_10035_01(Clone)/Text \"Turn the stage to move the hero.\"");
			Assert.Contains("ButtonOK [tap]", screen);
			// The first page has no left arrow and the last has no right arrow, so a page turn
			// cannot run past either end.
			Assert.DoesNotContain("ArrowLeft", screen);
			run.Tap("ArrowRight");
			// Waiting until the old page leaves the screen keeps the next read from catching both
			// pages during the turn.
			run.WaitFor(() => !run.Player.Screen().Contains("TutorialPage_10035_01"), "the first page turned");
			Assert.Contains("TutorialPage_10035_02(Clone)/Text \"Reach the door to clear the stage.\"", run.Player.Screen());
			run.Tap("ArrowRight");
			run.WaitFor(() => !run.Player.Screen().Contains("TutorialPage_10035_02"), "the second page turned");
			screen = run.WaitForScreen("TutorialPage_10035_03(Clone)/Text");
			Assert.DoesNotContain("ArrowRight", screen);
			run.Tap("ButtonOK");
			run.WaitFor(() => GameRun.Find<MenuTutorialContent>() == null, "the tutorial closed");
			run.Tap("ButtonClose");
			run.WaitForScreen("CodeSelf \"AAAA-BBBB-CCCC-DDDD\"");
			run.Tap("ButtonOK");
			// The free currencies are the new user's starting amounts: 30 sapphires and 500 coins,
			// with 0 purchased.
			screen = run.WaitForScreen("SapphireFree \"30\"");
			Assert.Contains("CoinFree \"500\"", screen);
			Assert.Contains("SapphirePurchase \"0\"", screen);
		}
	}

	[Fact]
	public void InviteSharesOnTwitterAndLineWithTheShareText()
	{
		using (var run = FieldWithMenu())
		{
			run.Tap("ButtonInvite");
			run.Tap("ButtonTwitter");
			run.Tap("ButtonLINE");
			// The share text is URL-encoded in the logged URL: an apostrophe becomes %27 and
			// spaces become +.
			Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=I%27m+playing+this+puzzle+game!", run.Log.ToString());
			Assert.Contains("OpenURL: http://line.naver.jp/R/msg/text/?I%27m+playing+this+puzzle+game!", run.Log.ToString());
		}
	}

	[Fact]
	public void EventRankingSelectorListsThePastEventsAndTheirRankings()
	{
		// the server's data with the event held now (3) after two closed ones (2, then 1)
		string data = Path.Combine(Path.GetTempPath(), "menu-test-" + Guid.NewGuid().ToString("N"));
		// The data tree is copied file by file with its relative paths kept, so the server sees
		// the same layout under the new root.
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "GameServerData"), "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(data, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "GameServerData"), file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		string master = File.ReadAllText(Path.Combine(data, "master.json"));
		// Single requires exactly one master line for the event with id 1; a missing or repeated
		// line throws.
		string row = master.Split('\n').Single(l => l.StartsWith("{\"id\": 1, \"layout_no\": 990001"));
		// ev clones that row with a new id and open and close placeholders. For example, ev(2,
		// "@now-14d", "@now-7d") gives event 2, which closed a week ago.
		Func<int, string, string, string> ev = (id, open, close) => row.TrimEnd(',', '\r').Replace("\"id\": 1,", "\"id\": " + id + ",").Replace("@now-7d", open).Replace("@now+7d", close);
		// The original row is swapped for three rows: events 1 and 2, both closed, and event 3,
		// which is open now.
		File.WriteAllText(Path.Combine(data, "master.json"), master.Replace(row.TrimEnd('\r'), ev(1, "@now-21d", "@now-14d") + ",\n" + ev(2, "@now-14d", "@now-7d") + ",\n" + ev(3, "@now-7d", "@now+7d")));
		var server = new GameServer.Server(data);
		server.Start(0);
		try
		{
			using (var run = FieldWithMenu(server))
			{
				// Only the closed event 2 gets a record, so its past ranking has Rival alone and
				// Tester has no moves.
				AddUser(run, "Rival").events[2] = new GameServer.EventRecord { moves = 5, history = "L", at = 1 };
				run.Tap("ButtonRanking");
				run.Tap("ButtonEvent");
				// The current event fills the Today button and past events follow newest first;
				// with only two past events there is no third button.
				string screen = run.WaitForScreen("ButtonToday/Name \"Event 3\"");
				Assert.Contains("ButtonPast1/Name \"Event 2\"", screen);
				Assert.Contains("ButtonPast2/Name \"Event 1\"", screen);
				Assert.DoesNotContain("ButtonPast3", screen);
				run.Tap("ButtonPast1");
				run.WaitForScreen("Root/Name \"Rival\"");
				Assert.Equal(new[] { "1 Rival 5 moves" }, GameRun.Rows<ScoreItem>("Root/Rank", "Root/Name", "Root/Moves"));
				// A player with no record for the event shows "---" in place of a move count.
				Assert.Contains("ButtonPlayer/Root/Moves \"--- moves\"", run.Player.Screen());
			}
		}
		finally
		{
			// Stopping the server and deleting the copied data in finally cleans up even when an
			// assertion fails.
			server.Stop();
			Directory.Delete(data, true);
		}
	}

	[Fact]
	public void MailGoneFromTheServerShowsTheServersMessageAndKeepsTheList()
	{
		using (var run = FieldWithMenu())
		{
			run.Tap("ButtonMail");
			run.WaitForScreen("\"Mail 2/100\"");
			// The server's mail is cleared after the client has loaded its list, so the list still
			// offers Welcome! while the server no longer has it.
			run.User.mails.Clear();
			run.TapRow("Welcome!", "ButtonMail");
			run.WaitForScreen("The mail is no longer available.");
			// Nothing is granted, so sapphires stay at the starting 30 and the mail window stays
			// open.
			Assert.Contains("Sapphire/Label \"30\"", run.Player.Screen());
			Assert.NotNull(GameRun.Find<MailContent>());
		}
	}

	[Fact]
	public void FacebookKnobLinksThenTheFriendRankingListsTheFriends()
	{
		using (var run = FieldWithMenu())
		{
			GameServer.User friend = AddUser(run, "Friend");
			friend.account_type = 1;
			friend.account_id = "fb-2";
			friend.crowns = 3;
			AddUser(run, "Stranger").crowns = 9;
			run.Tap("ButtonOption");
			try
			{
				// The test account must be set before the knob is tapped, and the finally resets
				// it so no later test sees it.
				FB.SetAccountForTest("fb-1", "Fay", "token", DateTime.UtcNow.AddDays(1));
				run.Tap("KnobFacebook");
				run.WaitForScreen("KnobFacebook/On");
			}
			finally { FB.SetAccountForTest(null, null, null, DateTime.MinValue); }
			GameServer.User me = run.User;
			Assert.Equal("fb-1", me.account_id);
			me.present_send_type = 2;	// the day's present already sent
			// A changed account link sends the client back to the title, and the game is started
			// again to reach the Field.
			run.WaitForScreen("Body \"The account link has changed. Back to the title.\"");
			run.Tap("ButtonYes");
			run.WaitFor(() => GameRun.Find<TitleManager>() != null, "the title");
			run.Tap("ButtonStart");
			run.WaitForField();
			run.CloseStartWindows();
			run.Tap("ButtonSettings");
			run.Tap("ButtonRanking");
			run.Tap("ButtonCrown");
			run.WaitForScreen("Root/Name \"Stranger\"");
			run.Tap("ButtonFriend");
			run.WaitForScreen("ButtonFriend sprite=Gimmic_Button_03");
			// Only the friend and the player are listed; Stranger's 9 crowns are left out even
			// though they are the most.
			Assert.Equal(new[] { "1 Friend 3", "2 Tester 0" }, GameRun.Rows<ScoreItemCrown>("Root/Rank", "Root/Name", "Root/Crowns/Count"));
		}
	}

	// another player, registered on the server
	internal static GameServer.User AddUser(GameRun _run, string _name)
	{
		// The form posts the name and a fixed avatar number to the server's user creation
		// endpoint.
		var form = new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string> { { "user_name", _name }, { "avatar_no", "2001" } });
		using (var http = new System.Net.Http.HttpClient())
			http.PostAsync(_run.Server.BaseUrl + "user/create.php", form).Result.EnsureSuccessStatusCode();
		// Single throws unless exactly one user has the name, so each name added in a run must be
		// unique and differ from the player's.
		return _run.Server.Users.Values.Single(u => u.name == _name);
	}

	// a new user who has played the prologue (stage 1 cleared on the server), back on the Field with its bottom
	// menu opened
	internal static GameRun FieldWithMenu(GameServer.Server _server = null)
	{
		var run = new GameRun(_server);
		run.Revisit(0, new[] { 1 });
		run.CloseStartWindows();
		// ButtonSettings opens the bottom menu, which every test in this class starts from.
		run.Tap("ButtonSettings");
		return run;
	}
}
