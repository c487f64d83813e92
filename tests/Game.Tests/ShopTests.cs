using System;
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine;
using Xunit;

// The shops, the heart refill and the event stage, opened from the Field's status bar and bottom menu
public class ShopTests
{
	// a new user on the Field (with what _record sets in the server's record); the server's requests from then on
	static ConcurrentQueue<string> ReachField(GameRun _run, Action<GameServer.User> _record = null)
	{
		_run.RegisterAndReachField(_record);
		var q = new ConcurrentQueue<string>();
		_run.Server.Log = s => q.Enqueue(s);
		return q;
	}

	static bool Requested(ConcurrentQueue<string> _q, string _path)
	{
		return _q.Any(s => s.StartsWith("POST /" + _path));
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
}
