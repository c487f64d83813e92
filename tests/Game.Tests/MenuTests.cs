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

	// taps the button of the list row that shows the text
	static void Click(GameRun _run, string _text, string _button)
	{
		_run.WaitFor(() => Array.Exists(UnityEngine.Object.FindObjectsOfType(typeof(UILabel)), l => ((UILabel)l).text == _text), _text);
		UILabel label = UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().First(l => l.text == _text && l.transform.parent.parent.name.StartsWith("ConvObj"));
		Tap(_run, label.transform.parent.parent.name + "/" + _button);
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
	internal static GameRun FieldWithMenu()
	{
		var run = new GameRun();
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
