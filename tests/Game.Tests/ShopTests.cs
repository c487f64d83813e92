/*
 * Tests of the shops, the heart refill and the event stage, each run from a fresh GameRun that
 * ReachField seeds through a server user record and brings to the Field. Each test taps buttons by
 * name, waits for text in the screen dump and then checks three things: the requests the server
 * logged after the Field came up, the client's PlayData, and the server's user record. A user with
 * no seeded values holds 500 coins and 30 sapphires.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine;
using Xunit;

// The shops, the heart refill and the event stage, opened from the Field's status bar and bottom menu
public class ShopTests
{
	// a new user past the prologue puzzle (its clear set in the server's record, with what _record sets) starts the game
	// again: the Field, its start windows closed; returns the server's requests from then on
	static ConcurrentQueue<string> ReachField(GameRun _run, Action<GameServer.User> _record = null)
	{
		_run.Revisit(1, new[] { 1 }, _record);
		_run.CloseStartWindows();
		return _run.Requests();
	}

	[Fact]
	public void CoinShopExchangesSapphiresForCoins()
	{
		using (var run = new GameRun())
		{
			var req = ReachField(run);
			run.Tap("Coin/ButtonPlus");
			string screen = run.WaitForScreen("\"Coin Shop\"");
			// The screen dump lists every row of the coin shop, so the x3300 row can be checked
			// without tapping it.
			Assert.Contains("/Name \"x3300\"", screen);
			run.TapRow("x1000", "Buy");
			run.WaitForScreen("\"Exchange 10 sapphires for 1000 coins?\"");
			run.Tap("ButtonYes");
			run.WaitForScreen("\"You bought coins.\"");
			Assert.True(GameRun.Requested(req, "shop/buy_coin.php"));
			// 500 coins plus 1000 bought gives 1500, and the 10 sapphires paid leave 30 - 10 = 20.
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
			// Each payment entry is a time and an amount; stamping it now counts its 4600 in this
			// month's total.
			var req = ReachField(run, u => u.payments.Add(new long[] { DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 4600 }));
			run.Tap("Sapphire/ButtonPlus");
			// Choosing the youngest age bracket is what makes the shop ask the server for the
			// month's paid total.
			run.Tap("ButtonLessThan16");
			run.WaitForScreen("\"$1,000\"");
			Assert.True(GameRun.Requested(req, "payment/get_monthly_paid.php") && GameRun.Requested(req, "payment/get_stone_list.php"));
			Assert.Equal(4600, PlayData.PurchaseStatus.MonthlyPayments);
			var rows = GameRun.FindAll<ShopItemSapphire>();
			// With 4600 already paid this month, only the 10 Sapphires row is left touchable.
			Assert.Equal(new[] { "10 Sapphires" }, rows.Where(r => r.GetComponentInChildren<CommonButton>().IsTouchable).Select(r => r.transform.Find("Name").GetComponent<UILabel>().text));
			run.TapRow("10 Sapphires", "Buy");
			// the store's answer is shown once the shop is closed
			run.Tap("ButtonClose");
			run.WaitForScreen("\"The purchase was canceled.\"");
			// An unpaid store answer adds nothing: there is no add_stone request, the client keeps
			// 30 sapphires and the server's paid stones stay at 0.
			Assert.False(GameRun.Requested(req, "payment/add_stone.php"));
			Assert.Equal(30, PlayData.PurchaseStatus.SapphireNum);
			Assert.Equal(0, run.User.stone);
		}
	}

	[Fact]
	public void HeartWindowRefillsHeartsForSapphires()
	{
		using (var run = new GameRun())
		{
			var req = ReachField(run, u => u.heart = 2);
			Assert.Equal(2, PlayData.PlayerData.NowStamina);
			run.Tap("Stamina/ButtonPlus");
			run.WaitForScreen("\"Refill your hearts for 5 sapphires?\"");
			run.Tap("ButtonYes");
			run.WaitForScreen("\"Your hearts have been refilled.\"");
			Assert.True(GameRun.Requested(req, "shop/heart_recovery.php"));
			// Hearts go from 2 to 5, and 30 - 5 = 25 sapphires remain, on the client and on the
			// server alike.
			Assert.Equal(5, PlayData.PlayerData.NowStamina);
			Assert.Equal(25, PlayData.PurchaseStatus.SapphireNum);
			Assert.Equal(5, run.User.heart);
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
			Assert.True(GameRun.Requested(req, "stage/get_event_info.php") && GameRun.Requested(req, "stage_layout/stg_099_0001.bytes"));
			Assert.Contains("ClearRate \"Clear rate 0%\"", screen);
			Assert.Contains("Reward0/Num \"300\"", screen);
			// With no record for the event, the steps read "---" and the rewards are shown.
			Assert.Contains("Record/Steps \"---\"", screen);
			Assert.Contains("Player/Name \"Tester\"", screen);
			run.Tap("ButtonPlay");
			run.WaitFor(GameRun.PuzzleRequested, "the change to the Puzzle");
			// The play request marks the stage as an event with stage_type=2, and the client's
			// hearts read 4 afterwards.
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
			run.Tap("Coin/ButtonPlus");
			run.TapRow("x6000", "Buy");
			run.WaitForScreen("\"Not Enough Sapphires\"");
			run.Tap("ButtonYes");
			// Yes here leads into the sapphire shop, which opens with its age check, and no coins
			// are bought.
			run.WaitFor(() => GameRun.Find<MenuAgeAuthContent>() != null, "the sapphire shop's age check");
			Assert.False(GameRun.Requested(req, "shop/buy_coin.php"));
		}
	}

	[Fact]
	public void CoinShopRefusesBuyingOverTheCoinLimit()
	{
		using (var run = new GameRun())
		{
			var req = ReachField(run, u => u.coin = 900000);
			run.Tap("Coin/ButtonPlus");
			run.TapRow("x1000", "Buy");
			run.WaitForScreen("\"You cannot hold more coins.\"");
			// The refusal comes before any request, so the sapphires stay at 30.
			Assert.False(GameRun.Requested(req, "shop/buy_coin.php"));
			Assert.Equal(30, PlayData.PurchaseStatus.SapphireNum);
		}
	}

	[Fact]
	public void AdultBuysSapphiresWhenTheStoreAnswersPaid()
	{
		using (var run = new GameRun())
		{
			var req = ReachField(run);
			// The flag is static, so the finally block resets it and later tests get the store's
			// usual unpaid answer.
			PurchaseManager.AnswersPaidForTest = true;
			try
			{
				run.Tap("Sapphire/ButtonPlus");
				run.Tap("ButtonGreaterEqual20");
				run.TapRow("50 Sapphires", "Buy");
				// 30 held plus 50 bought gives 80; the server counts all 50 as paid stones.
				run.WaitFor(() => PlayData.PurchaseStatus.SapphireNum == 80, "the sapphires added");
				Assert.Equal(50, run.User.stone);
				// The adult bracket skips the monthly paid check.
				Assert.False(GameRun.Requested(req, "payment/get_monthly_paid.php"));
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
			// The sapphire count is stone plus stone_free, so the user holds 0 + 3 = 3, fewer than
			// the 5 a refill costs.
			ReachField(run, u => { u.heart = 2; u.stone_free = 3; });
			run.Tap("Stamina/ButtonPlus");
			run.Tap("ButtonYes");
			run.WaitForScreen("Not enough sapphires.");
			run.Tap("ButtonYes");
			run.WaitFor(() => GameRun.Find<CommonWindow>() == null, "the windows closed");
			Assert.Equal(2, PlayData.PlayerData.NowStamina);
			// Once the windows close, hearts and sapphires are as they were.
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
				// With 4 plays and 1 clear the rate reads 25%; moves shows as the record's steps
				// and move as its Move label.
				u.events[1] = new GameServer.EventRecord { plays = 4, clears = 1, moves = 12, rotation = 3, move = 8, gimmick = 1 };
			});
			run.Tap("ButtonSettings");
			run.Tap("ButtonEvent");
			run.Tap("ButtonSelect");
			string screen = run.WaitForScreen("ClearRate \"Clear rate 25%\"");
			Assert.Contains("Record/Steps \"12\"", screen);
			Assert.Contains("Record/Move/Label \"8\"", screen);
			// A cleared event lists no rewards.
			Assert.DoesNotContain("Reward0", screen);
			run.Tap("ButtonPlay");
			run.WaitForScreen("\"No Hearts\"");
			// With 0 hearts the No Hearts window stops the play before any request is sent.
			Assert.False(GameRun.Requested(req, "stage/play.php"));
		}
	}
}
