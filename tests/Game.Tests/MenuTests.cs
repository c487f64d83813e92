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
			GameObject badge = GameRun.Find<MenuSetting>().transform.Find("Buttons/ButtonMail/Badge").gameObject;
			Assert.True(badge.activeSelf);
			Tap(run, "ButtonMail");
			run.WaitForScreen("\"Mail 2/100\"");
			Click(run, "Welcome!", "ButtonMail");
			run.WaitForScreen("\"You received:\\nSapphires x10\\n\"");
			Tap(run, "cmn_tex_win(Clone)/Root/ButtonClose");
			string screen = run.WaitForScreen("win_cnt_MailText(Clone)/Message \"Thank you for playing.");
			Assert.Contains("Sapphire/Label \"40\"", screen);
			Tap(run, "ButtonYes");
			Click(run, "Login bonus", "ButtonCheck");
			Tap(run, "ButtonReceive");
			run.WaitForScreen("\"You received:\\nCoins x100\\n\"");
			Tap(run, "cmn_tex_win(Clone)/Root/ButtonClose");
			run.WaitForScreen("win_cnt_MailText(Clone)/Title \"Login bonus\"");
			Assert.False(badge.activeSelf);
			Assert.Empty(run.Server.Users.Values.Single().mails.Where(m => !m.viewed));
			Tap(run, "ButtonYes");
			Tap(run, "ButtonAllSelect");
			Tap(run, "ButtonDelete");
			run.WaitForScreen("\"Delete the selected mail?\"");
			Assert.Empty(run.Server.Users.Values.Single().mails);
			Tap(run, "ButtonYes");
			Tap(run, "ButtonMail");
			run.WaitForScreen("\"You have no mail.\"");
		}
	}

	[Fact]
	public void RankingsOfCrownsAndTheEventWithRewardsAndTheReplayOfTheTopPlay()
	{
		using (var run = FieldWithMenu())
		{
			GameServer.User me = run.Server.Users.Values.Single();
			me.crowns = 12;
			me.events[1] = new GameServer.EventRecord { moves = 9, rotation = 3, move = 4, gimmick = 2, history = "mine", at = me.crown_at = 1 };
			GameServer.User rival = AddUser(run, "Rival");
			rival.crowns = 20;
			rival.events[1] = new GameServer.EventRecord { moves = 7, rotation = 2, move = 3, gimmick = 2, history = "R;L;R", at = 1 };
			Tap(run, "ButtonRanking");
			Tap(run, "ButtonCrown");
			run.WaitForScreen("Root/Name \"Rival\"");
			Assert.Equal(new[] { "1 crown Rival 20", "2 crown4 Tester 12" }, Rows<ScoreItemCrown>(run, "Root/Rank", "Root/Crown", "Root/Name", "Root/Crowns/Count"));
			Assert.Contains("Player/Root/Crown sprite=crown4", run.Player.Screen());
			Tap(run, "ButtonFriend");
			Tap(run, "ButtonClose");
			Tap(run, "ButtonClose");
			run.WaitForScreen("\"Link a Facebook or Twitter account to see the rankings.\"");
			Tap(run, "ButtonYes");
			Tap(run, "ButtonRanking");
			Tap(run, "ButtonEvent");
			Tap(run, "ButtonToday");
			run.WaitForScreen("ButtonPlayer/Root/Moves \"9 moves\"");
			Assert.Equal(new[] { "1 Rival 7 moves", "2 Tester 9 moves" }, Rows<ScoreItem>(run, "Root/Rank", "Root/Name", "Root/Moves"));
			Tap(run, "ButtonReward");
			run.WaitForScreen("Range \"Rank 1\"");
			Assert.Equal(new[] { "Rank 1 crown", "Rank 11 - 100 ", "Rank 2 - 3 crown4", "Rank 4 - 10 crown3" }, Rows<RankingRewardItem>(run, "Range", "Crown"));
			Tap(run, "ButtonClose");
			Tap(run, "ButtonReplay");
			run.WaitForScreen("\"Watch this replay?\"");
			Tap(run, "cmn_tex_win(Clone)/Root/ButtonYes");
			var param = typeof(SceneManager).GetField("m_change_param", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			run.WaitFor(() => param.GetValue(AbstractManager<SceneManager>.GetInstance()) is ChangeSceneParamField p && p.play_mode == PuzzleConfig.eMode.REPLAY
				&& p.replay_text == "R;L;R" && p.stg_ctgr == StageConfig.eCategory.DAILY && p.stg_id == 1, "the change to the Puzzle in replay mode");
		}
	}

	[Fact]
	public void OptionsTurnSoundOffSavedAndAppliedOpenTheLinksAndGoBackToTheTitle()
	{
		using (var run = FieldWithMenu())
		{
			Tap(run, "ButtonOption");
			Tap(run, "KnobBGM");
			Tap(run, "KnobSE");
			string screen = run.WaitForScreen("KnobSE/Off");
			Assert.Contains("KnobBGM/Off", screen);
			var volumes = (float[])typeof(SoundManager).GetField("m_ctgr_volume", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(SoundManager.GetInstance());
			Assert.Equal(0f, volumes[(int)SoundConfig.eCategory.BGM]);
			Assert.Equal(0f, volumes[(int)SoundConfig.eCategory.SE]);
			foreach (string button in new[] { "ButtonSupport", "ButtonPrivacyPolicy", "ButtonTOS" }) Tap(run, button);
			Assert.Contains("http://game-support.example/contact/?id=", run.Log.ToString());
			Assert.Contains("http://company.example/privacy_policy.html", run.Log.ToString());
			Assert.Contains("http://game-support.example/contact/tou.php", run.Log.ToString());
			Tap(run, "KnobTwitter");
			run.WaitFor(() => AbstractManager<UIStateController>.GetInstance().IsPastClickInterval(), "the sign-in");
			Assert.Contains("KnobTwitter/Off", run.Player.Screen());
			Tap(run, "ButtonGotoTitle");
			run.WaitFor(() => GameRun.Find<TitleManager>() != null, "the title");
			run.Reboot();
			Tap(run, "ButtonStart");
			run.WaitForField();
			Assert.False(PlayData.SettingStatus.IsPlayBGM);
			Assert.False(PlayData.SettingStatus.IsPlaySE);
		}
	}

	[Fact]
	public void HowToListsTheUnlockedTutorialsAndTurnsTheirPagesThenCodeAndPurchaseHistory()
	{
		using (var run = FieldWithMenu())
		{
			Tap(run, "ButtonOption");
			foreach (string button in new[] { "ButtonRule", "ButtonPresentCode", "ButtonPurchaseInfo", "ButtonClose" }) Tap(run, button);
			run.WaitForScreen("Subject \"How to Play\"");
			Assert.Equal(new[] { "Doors", "How to Play", "Moving", "Pieces", "Star Missions", "Stars", "Turn Count", "Turning", "Water" }, Rows<MenuOptionHowToItem>(run, "Subject"));
			Click(run, "How to Play");
			string screen = run.WaitForScreen("TutorialPage_10035_01(Clone)/Text \"Turn the stage to move the hero.\"");
			Assert.Contains("ButtonOK [tap]", screen);
			Assert.DoesNotContain("ArrowLeft", screen);
			Tap(run, "ArrowRight");
			run.WaitFor(() => !run.Player.Screen().Contains("TutorialPage_10035_01"), "the first page turned");
			Assert.Contains("TutorialPage_10035_02(Clone)/Text \"Reach the door to clear the stage.\"", run.Player.Screen());
			Tap(run, "ArrowRight");
			run.WaitFor(() => !run.Player.Screen().Contains("TutorialPage_10035_02"), "the second page turned");
			screen = run.WaitForScreen("TutorialPage_10035_03(Clone)/Text");
			Assert.DoesNotContain("ArrowRight", screen);
			Tap(run, "ButtonOK");
			run.WaitFor(() => GameRun.Find<MenuTutorialContent>() == null, "the tutorial closed");
			Tap(run, "ButtonClose");
			run.WaitForScreen("CodeSelf \"AAAA-BBBB-CCCC-DDDD\"");
			Tap(run, "ButtonOK");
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
			Tap(run, "ButtonInvite");
			Tap(run, "ButtonTwitter");
			Tap(run, "ButtonLINE");
			Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=I%27m+playing+this+puzzle+game!", run.Log.ToString());
			Assert.Contains("OpenURL: http://line.naver.jp/R/msg/text/?I%27m+playing+this+puzzle+game!", run.Log.ToString());
		}
	}

	[Fact]
	public void EventRankingSelectorListsThePastEventsAndTheirRankings()
	{
		// the server's data with the event held now (3) after two closed ones (2, then 1)
		string data = Path.Combine(Path.GetTempPath(), "menu-test-" + Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "GameServerData"), "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(data, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "GameServerData"), file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		string master = File.ReadAllText(Path.Combine(data, "master.json"));
		string row = master.Split('\n').Single(l => l.StartsWith("{\"id\": 1, \"layout_no\": 990001"));
		Func<int, string, string, string> ev = (id, open, close) => row.TrimEnd(',', '\r').Replace("\"id\": 1,", "\"id\": " + id + ",").Replace("@now-7d", open).Replace("@now+7d", close);
		File.WriteAllText(Path.Combine(data, "master.json"), master.Replace(row.TrimEnd('\r'), ev(1, "@now-21d", "@now-14d") + ",\n" + ev(2, "@now-14d", "@now-7d") + ",\n" + ev(3, "@now-7d", "@now+7d")));
		var server = new GameServer.Server(data);
		server.Start(0);
		try
		{
			using (var run = FieldWithMenu(server))
			{
				AddUser(run, "Rival").events[2] = new GameServer.EventRecord { moves = 5, history = "L", at = 1 };
				Tap(run, "ButtonRanking");
				Tap(run, "ButtonEvent");
				string screen = run.WaitForScreen("ButtonToday/Name \"Event 3\"");
				Assert.Contains("ButtonPast1/Name \"Event 2\"", screen);
				Assert.Contains("ButtonPast2/Name \"Event 1\"", screen);
				Assert.DoesNotContain("ButtonPast3", screen);
				Tap(run, "ButtonPast1");
				run.WaitForScreen("Root/Name \"Rival\"");
				Assert.Equal(new[] { "1 Rival 5 moves" }, Rows<ScoreItem>(run, "Root/Rank", "Root/Name", "Root/Moves"));
				Assert.Contains("ButtonPlayer/Root/Moves \"--- moves\"", run.Player.Screen());
			}
		}
		finally
		{
			server.Stop();
			Directory.Delete(data, true);
		}
	}

	[Fact]
	public void MailGoneFromTheServerShowsTheServersMessageAndKeepsTheList()
	{
		using (var run = FieldWithMenu())
		{
			Tap(run, "ButtonMail");
			run.WaitForScreen("\"Mail 2/100\"");
			run.Server.Users.Values.Single().mails.Clear();
			Click(run, "Welcome!", "ButtonMail");
			run.WaitForScreen("The mail is no longer available.");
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
			Tap(run, "ButtonOption");
			try
			{
				FB.SetAccountForTest("fb-1", "Fay", "token", DateTime.UtcNow.AddDays(1));
				Tap(run, "KnobFacebook");
				run.WaitForScreen("KnobFacebook/On");
			}
			finally { FB.SetAccountForTest(null, null, null, DateTime.MinValue); }
			GameServer.User me = run.Server.Users.Values.First(u => u.name == "Tester");
			Assert.Equal("fb-1", me.account_id);
			me.present_send_type = 2;	// the day's present already sent
			Tap(run, "ButtonYes");
			run.WaitFor(() => GameRun.Find<TitleManager>() != null, "the title");
			Tap(run, "ButtonStart");
			run.WaitForField();
			CloseWindows(run);
			Tap(run, "ButtonSettings");
			Tap(run, "ButtonRanking");
			Tap(run, "ButtonCrown");
			run.WaitForScreen("Root/Name \"Stranger\"");
			Tap(run, "ButtonFriend");
			run.WaitForScreen("ButtonFriend sprite=Gimmic_Button_03");
			Assert.Equal(new[] { "1 Friend 3", "2 Tester 0" }, Rows<ScoreItemCrown>(run, "Root/Rank", "Root/Name", "Root/Crowns/Count"));
		}
	}

	// the list's rows in order, each the given parts as the screen shows them (text or sprite name)
	static string[] Rows<T>(GameRun _run, params string[] _parts) where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().Where(x => x.gameObject.activeInHierarchy && x.name.StartsWith("ConvObj"))
			.Select(x => string.Join(" ", _parts.Select(p => x.transform.Find(p)).Select(t => t.GetComponent<UILabel>() != null ? t.GetComponent<UILabel>().text : t.GetComponent<UISprite>().spriteName)))
			.OrderBy(r => r).ToArray();
	}

	// another player, registered on the server
	internal static GameServer.User AddUser(GameRun _run, string _name)
	{
		var form = new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string> { { "user_name", _name }, { "avatar_no", "2001" } });
		using (var http = new System.Net.Http.HttpClient())
			http.PostAsync(_run.Server.BaseUrl + "user/create.php", form).Result.EnsureSuccessStatusCode();
		return _run.Server.Users.Values.Single(u => u.name == _name);
	}

	// taps the list row that shows the text (or a button of that row)
	static void Click(GameRun _run, string _text, string _button = null)
	{
		_run.WaitFor(() => Array.Exists(UnityEngine.Object.FindObjectsOfType(typeof(UILabel)), l => ((UILabel)l).text == _text), _text);
		Transform row = UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().First(l => l.text == _text).transform;
		while (!row.name.StartsWith("ConvObj")) row = row.parent;
		Tap(_run, row.name + (_button == null ? "" : "/" + _button));
	}

	// taps the button at the end of the path that takes touches now (the window on top: GameRun.Tap takes a name, and
	// the Player the first of the same path), with the messages of the Player's click
	internal static void Tap(GameRun _run, string _path)
	{
		Func<Transform, string> path = null;
		path = t => t.parent == null ? t.name : path(t.parent) + "/" + t.name;
		CommonButton button = null;
		_run.WaitFor(() => AbstractManager<UIStateController>.GetInstance().IsPastClickInterval() && (button = UnityEngine.Object.FindObjectsOfType(typeof(CommonButton))
			.Cast<CommonButton>().FirstOrDefault(b => (path(b.transform) + "/").EndsWith("/" + _path + "/") && b.gameObject.activeInHierarchy && b.IsEnableControl())) != null, "button " + _path);
		button.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		_run.Player.Frame();
		button.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		button.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		_run.Player.Frame();
	}

	// a new user who has played the prologue (stage 1 cleared on the server), back on the Field with its bottom
	// menu opened
	internal static GameRun FieldWithMenu(GameServer.Server _server = null)
	{
		var run = new GameRun(_server);
		run.RegisterAndLogin();
		GameServer.User user = run.Server.Users.Values.Single();
		user.clears[1] = new GameServer.Clear { moves = 5 };
		user.latest_world = 1;
		run.Reboot();
		Tap(run, "ButtonStart");
		run.WaitForField();
		CloseWindows(run);
		Tap(run, "ButtonSettings");
		return run;
	}

	// closes the windows the Field opens on its start (news, login bonus ...) until none comes for a while
	internal static void CloseWindows(GameRun _run)
	{
		int quiet = 0;
		_run.WaitFor(() =>
		{
			CommonButton close = UnityEngine.Object.FindObjectsOfType(typeof(CommonButton)).Cast<CommonButton>().FirstOrDefault(b => (b.name == "ButtonClose" || b.name == "ButtonYes")
				&& b.gameObject.activeInHierarchy && b.IsEnableControl());
			if (close == null) return ++quiet > 120;
			quiet = 0;
			if (AbstractManager<UIStateController>.GetInstance().IsPastClickInterval()) _run.Do("click " + close.name);
			return false;
		}, "the Field's start windows closed");
	}
}
