using System;
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine;
using Xunit;

// The shops, the heart refill and the event stage, opened from the Field's status bar and bottom menu
public class ShopTests
{
	// a new user past the prologue puzzle (its clear set in the server's record, with what _record sets) starts the game
	// again: the Field with its menus, once the windows it opens at its start (notices, tutorial...) are closed by their
	// OK, Yes or Close; returns the server's requests from then on
	static ConcurrentQueue<string> ReachField(GameRun _run, Action<GameServer.User> _record = null)
	{
		_run.RegisterAndLogin();
		GameServer.User user = User(_run);
		user.clears[1] = new GameServer.Clear { moves = 10, bits = 1 };
		user.latest_world = 1;
		if (_record != null) _record(user);
		_run.Reboot();
		_run.Tap("ButtonStart");
		_run.WaitForField();
		int idle = 0;
		_run.WaitFor(() =>
		{
			CommonWindow win = GameRun.Find<CommonWindow>();
			if (win == null) return ++idle > 60;
			idle = 0;
			CommonButton button = null;
			foreach (string name in new[] { "ButtonOK", "ButtonYes", "ButtonClose" })
				button = button ?? Array.Find(win.GetComponentsInChildren<CommonButton>(), b => b.name == name && b.IsEnableControl());
			if (button == null || !AbstractManager<UIStateController>.GetInstance().IsPastClickInterval()) return false;
			string path = button.name;
			for (Transform t = button.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			_run.Do("click " + path);
			return false;
		}, "the Field's first windows closed");
		var q = new ConcurrentQueue<string>();
		_run.Server.Log = s => q.Enqueue(s);
		return q;
	}

	static bool Requested(ConcurrentQueue<string> _q, string _path)
	{
		return _q.Any(s => s.StartsWith("POST /" + _path) || s.StartsWith("GET /" + _path));
	}

	// taps the button "PARENT/NAME" once it takes taps
	static void Tap(GameRun _run, string _path)
	{
		string[] names = _path.Split('/');
		_run.WaitFor(() => AbstractManager<UIStateController>.GetInstance().IsPastClickInterval() && UnityEngine.Object.FindObjectsOfType(typeof(CommonButton)).Cast<CommonButton>()
			.Any(b => b.name == names[1] && b.transform.parent.name == names[0] && b.IsEnableControl()), "button " + _path);
		_run.Do("click " + _path);
	}

	// taps the button of the list row whose label shows that text
	static void TapRow(GameRun _run, string _text)
	{
		UILabel label = null;
		_run.WaitFor(() => (label = UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().FirstOrDefault(l => l.text == _text)) != null, "the row " + _text);
		Tap(_run, label.transform.parent.name + "/Buy");
	}

	static GameServer.User User(GameRun _run)
	{
		return _run.Server.Users[PlayData.NetworkStatus.UserID];
	}

	[Fact]
	public void CoinShopExchangesSapphiresForCoins()
	{
		using (var run = new GameRun())
		{
			var req = ReachField(run);
			Tap(run, "Coin/ButtonPlus");
			string screen = run.WaitForScreen("\"Coin Shop\"");
			Assert.Contains("/Name \"x3300\"", screen);
			TapRow(run, "x1000");
			run.WaitForScreen("\"Exchange 10 sapphires for 1000 coins?\"");
			run.Tap("ButtonYes");
			run.WaitForScreen("\"You bought coins.\"");
			Assert.True(Requested(req, "shop/buy_coin.php"));
			Assert.Equal(1500, PlayData.PurchaseStatus.CoinNum);
			Assert.Equal(20, PlayData.PurchaseStatus.SapphireNum);
			run.WaitForScreen("Coin/Label \"1500\"");
		}
	}

	[Fact]
	public void SapphireShopAppliesMinorsMonthlyLimitAndStoreAnswersUnpaid()
	{
		using (var run = new GameRun())
		{
			var req = ReachField(run, u => u.payments.Add(new long[] { DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 4600 }));
			Tap(run, "Sapphire/ButtonPlus");
			run.Tap("ButtonLessThan16");
			run.WaitForScreen("\"$1,000\"");
			Assert.True(Requested(req, "payment/get_monthly_paid.php") && Requested(req, "payment/get_stone_list.php"));
			Assert.Equal(4600, PlayData.PurchaseStatus.MonthlyPayments);
			var rows = UnityEngine.Object.FindObjectsOfType(typeof(ShopItemSapphire)).Cast<ShopItemSapphire>().ToArray();
			Assert.Equal(new[] { "10 Sapphires" }, rows.Where(r => r.GetComponentInChildren<CommonButton>().IsTouchable).Select(r => r.transform.Find("Name").GetComponent<UILabel>().text));
			TapRow(run, "10 Sapphires");
			// the store's answer is shown once the shop is closed
			run.Tap("ButtonClose");
			run.WaitForScreen("\"The purchase was canceled.\"");
			Assert.False(Requested(req, "payment/add_stone.php"));
			Assert.Equal(30, PlayData.PurchaseStatus.SapphireNum);
			Assert.Equal(0, User(run).stone);
		}
	}

	[Fact]
	public void HeartWindowRefillsHeartsForSapphires()
	{
		using (var run = new GameRun())
		{
			var req = ReachField(run, u => u.heart = 2);
			Assert.Equal(2, PlayData.PlayerData.NowStamina);
			Tap(run, "Stamina/ButtonPlus");
			run.WaitForScreen("\"Refill your hearts for 5 sapphires?\"");
			run.Tap("ButtonYes");
			run.WaitForScreen("\"Your hearts have been refilled.\"");
			Assert.True(Requested(req, "shop/heart_recovery.php"));
			Assert.Equal(5, PlayData.PlayerData.NowStamina);
			Assert.Equal(25, PlayData.PurchaseStatus.SapphireNum);
			Assert.Equal(5, User(run).heart);
		}
	}

	[Fact]
	public void EventStageShowsItsInfoAndPlaysIntoThePuzzle()
	{
		using (var run = new GameRun())
		{
			var req = ReachField(run);
			run.Tap("ButtonSettings");
			run.Tap("ButtonEvent");
			run.Tap("ButtonSelect");
			string screen = run.WaitForScreen("win_stg_sel_Event(Clone)/Root/Title \"Event 1\"");
			Assert.True(Requested(req, "stage/get_event_info.php") && Requested(req, "stage_layout/stg_099_0001.bytes"));
			Assert.Contains("ClearRate \"Clear rate 0%\"", screen);
			Assert.Contains("Reward0/Num \"300\"", screen);
			Assert.Contains("Record/Steps \"---\"", screen);
			Assert.Contains("Player/Name \"Tester\"", screen);
			run.Tap("ButtonPlay");
			run.WaitFor(PuzzleRequested, "the change to the Puzzle");
			Assert.Contains(req, s => s.StartsWith("POST /stage/play.php") && s.Contains("stage_type=2"));
			Assert.Equal(4, PlayData.PlayerData.NowStamina);
		}
	}

	[Fact]
	public void CoinShopWithTooFewSapphiresOffersTheSapphireShop()
	{
		using (var run = new GameRun())
		{
			var req = ReachField(run);
			Tap(run, "Coin/ButtonPlus");
			TapRow(run, "x6000");
			run.WaitForScreen("\"Not Enough Sapphires\"");
			run.Tap("ButtonYes");
			run.WaitFor(() => GameRun.Find<MenuAgeAuthContent>() != null, "the sapphire shop's age check");
			Assert.False(Requested(req, "shop/buy_coin.php"));
		}
	}

	[Fact]
	public void CoinShopRefusesBuyingOverTheCoinLimit()
	{
		using (var run = new GameRun())
		{
			var req = ReachField(run, u => u.coin = 900000);
			Tap(run, "Coin/ButtonPlus");
			TapRow(run, "x1000");
			run.WaitForScreen("\"You cannot hold more coins.\"");
			Assert.False(Requested(req, "shop/buy_coin.php"));
			Assert.Equal(30, PlayData.PurchaseStatus.SapphireNum);
		}
	}

	[Fact]
	public void AdultBuysSapphiresWhenTheStoreAnswersPaid()
	{
		using (var run = new GameRun())
		{
			var req = ReachField(run);
			PurchaseManager.AnswersPaidForTest = true;
			try
			{
				Tap(run, "Sapphire/ButtonPlus");
				run.Tap("ButtonGreaterEqual20");
				TapRow(run, "50 Sapphires");
				run.WaitFor(() => PlayData.PurchaseStatus.SapphireNum == 80, "the sapphires added");
				Assert.Equal(50, User(run).stone);
				Assert.False(Requested(req, "payment/get_monthly_paid.php"));
				run.Tap("ButtonClose");
				run.WaitForScreen("\"Thank you for your purchase.\"");
				run.Tap("ButtonYes");
				run.WaitFor(() => PlayData.PurchaseStatus.MonthlyPayments == 500, "the month's payments counted");
			}
			finally
			{
				PurchaseManager.AnswersPaidForTest = false;
			}
		}
	}

	[Fact]
	public void HeartRefillWithTooFewSapphiresRefillsNothing()
	{
		using (var run = new GameRun())
		{
			ReachField(run, u => { u.heart = 2; u.stone_free = 3; });
			Tap(run, "Stamina/ButtonPlus");
			run.Tap("ButtonYes");
			run.WaitForScreen("Not enough sapphires.");
			run.Tap("ButtonYes");
			run.WaitFor(() => GameRun.Find<CommonWindow>() == null, "the windows closed");
			Assert.Equal(2, PlayData.PlayerData.NowStamina);
			Assert.Equal(3, PlayData.PurchaseStatus.SapphireNum);
		}
	}

	[Fact]
	public void ClearedEventShowsTheRecordAndNoRewardsAndNeedsAHeartToPlay()
	{
		using (var run = new GameRun())
		{
			var req = ReachField(run, u =>
			{
				u.heart = 0;
				u.events[1] = new GameServer.EventRecord { plays = 4, clears = 1, moves = 12, rotation = 3, move = 8, gimmick = 1 };
			});
			run.Tap("ButtonSettings");
			run.Tap("ButtonEvent");
			run.Tap("ButtonSelect");
			string screen = run.WaitForScreen("ClearRate \"Clear rate 25%\"");
			Assert.Contains("Record/Steps \"12\"", screen);
			Assert.Contains("Record/Move/Label \"8\"", screen);
			Assert.DoesNotContain("Reward0", screen);
			run.Tap("ButtonPlay");
			run.WaitForScreen("\"No Hearts\"");
			Assert.False(Requested(req, "stage/play.php"));
		}
	}

	static bool PuzzleRequested()
	{
		var param = typeof(SceneManager).GetField("m_change_param", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		return param.GetValue(AbstractManager<SceneManager>.GetInstance()) is ChangeSceneParamBase p && p.next_scene_type == SceneManager.eSceneType.Puzzle;
	}
}
