using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One game run: the server stand-in on a free loopback port, a fresh sandbox, the Player in fast mode.
public sealed class GameRun : IDisposable
{
	public readonly GameServer.Server Server;
	public readonly string Sandbox;
	public readonly StringWriter Log = new StringWriter();
	public StandInPlayer Player { get; private set; }
	readonly string m_Root;
	readonly bool m_OwnServer;

	public GameRun(GameServer.Server _server = null, string _sandbox = null)
	{
		// Every run gets its own temp root, which holds the overlay and, unless one is given, the
		// sandbox.
		m_Root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Sandbox = _sandbox ?? Path.Combine(m_Root, "sandbox");
		// A server passed in is started and stopped by its caller; only a server made here is
		// started and stopped by this run.
		m_OwnServer = _server == null;
		Server = _server ?? new GameServer.Server();
		// Port 0 lets the system choose a free port; BaseUrl then carries it.
		if (m_OwnServer) Server.Start(0);
		string overlay = Path.Combine(m_Root, "overlay");
		Directory.CreateDirectory(overlay);
		// The overlay's ServerSetting points both the API and the downloads at this server.
		File.WriteAllText(Path.Combine(overlay, "ServerSetting.txt"), "api_url=" + Server.BaseUrl + "\ndownload_url=" + Server.BaseUrl + "\n");
		Player = new StandInPlayer(new PlayerOptions { Sandbox = Sandbox, Fast = true, ResourcesOverlay = overlay }, Log);
		Player.Start();
	}

	// runs one Player command
	public void Do(string _command)
	{
		Player.Execute(_command);
	}

	// runs frames until the condition holds; fails after the given number of frames
	public void WaitFor(Func<bool> _cond, string _what, int _max_frames = 6000)
	{
		// The loop also ends when the Player has quit, and then falls through to the failure.
		for (int i = 0; i < _max_frames && !Player.Quit; i++)
		{
			// The condition is checked before the first frame, so one that already holds costs no
			// frame.
			if (_cond()) return;
			Player.Frame();
		}
		Assert.Fail("timed out waiting for " + _what + "\n" + Player.Screen() + "\n" + Tail());
	}

	// runs frames until the screen shows the text; returns the screen
	public string WaitForScreen(string _text, int _max_frames = 6000)
	{
		string screen = null;
		// The screen that matched is kept from the closure and returned, rather than read again.
		WaitFor(() => (screen = Player.Screen()).Contains(_text), "\"" + _text + "\" on the screen", _max_frames);
		return screen;
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	// every object of that type
	public static T[] FindAll<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}

	// the path of the object from its root, as the Player's commands take it
	static string PathOf(Transform _t)
	{
		return _t.parent == null ? _t.name : PathOf(_t.parent) + "/" + _t.name;
	}

	public string Tail(int _chars = 4000)
	{
		string s = Log.ToString();
		// With the default of 4000, a 10000-character log gives its last 4000 characters.
		return s.Length > _chars ? s.Substring(s.Length - _chars) : s;
	}

	// taps the active CommonButton at the end of that path (a name, or the end of its path: "Coin/ButtonPlus"), or the
	// first one the test picks, once it takes taps (UI state, menu layer, fade and click interval)
	public void Tap(string _name, Func<CommonButton, bool> _which = null)
	{
		CommonButton button = null;
		// The leading "/" makes only whole names match: "Coin/ButtonPlus" matches
		// ".../Coin/ButtonPlus" but not ".../MyCoin/ButtonPlus". A null name matches any button.
		WaitFor(() => AbstractManager<UIStateController>.GetInstance().IsPastClickInterval() && (button = Array.Find(FindAll<CommonButton>(), b => (_name == null
			|| ("/" + PathOf(b.transform)).EndsWith("/" + _name)) && b.gameObject.activeInHierarchy && b.IsEnableControl() && (_which == null || _which(b)))) != null, "button " + _name);
		// button is set here, because WaitFor returns only once the search found one; otherwise it
		// fails.
		Player.Click(button.gameObject);
	}

	// taps the list row whose label shows the text, or the button of that name in it (the label's nearest holder of it)
	public void TapRow(string _text, string _button = null)
	{
		UILabel label = null;
		WaitFor(() => (label = Array.Find(FindAll<UILabel>(), l => l.text == _text)) != null, "the row " + _text);
		Transform row = label.transform;
		while (_button == null ? !row.name.StartsWith("ConvObj") : row.Find(_button) == null) row = row.parent;
		Tap(row.name + (_button == null ? "" : "/" + _button));
	}

	// the active list rows (MenuConveyor's) of that type, sorted, each the given parts as the screen shows them (text or sprite name)
	public static string[] Rows<T>(params string[] _parts) where T : Component
	{
		// Sorting makes the result independent of the order the objects are found in.
		return FindAll<T>().Where(x => x.gameObject.activeInHierarchy && x.name.StartsWith("ConvObj"))
			.Select(x => string.Join(" ", _parts.Select(p => x.transform.Find(p)).Select(t => t.GetComponent<UILabel>() != null ? t.GetComponent<UILabel>().text : t.GetComponent<UISprite>().spriteName)))
			.OrderBy(r => r).ToArray();
	}

	// the server's record of the game's user
	public GameServer.User User { get { return Server.Users[PlayData.NetworkStatus.UserID]; } }

	// the server's requests ("METHOD /path ...") from now on, in order
	public ConcurrentQueue<string> Requests()
	{
		var q = new ConcurrentQueue<string>();
		// Setting Log replaces the previous sink, so only the newest queue receives requests.
		Server.Log = q.Enqueue;
		return q;
	}

	// a POST or GET of that path is among the requests
	public static bool Requested(IEnumerable<string> _requests, string _path)
	{
		// This is a prefix match: the path may be followed by a query or other text.
		return _requests.Any(s => s.StartsWith("POST /" + _path) || s.StartsWith("GET /" + _path));
	}

	// the parameter of the last scene change the game asked for
	public static ChangeSceneParamBase ChangeParam()
	{
		var param = typeof(SceneManager).GetField("m_change_param", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		return param.GetValue(AbstractManager<SceneManager>.GetInstance()) as ChangeSceneParamBase;
	}

	// the game asked to change to the Puzzle
	public static bool PuzzleRequested()
	{
		return ChangeParam() is ChangeSceneParamBase p && p.next_scene_type == SceneManager.eSceneType.Puzzle;
	}

	// a user who has played before: a new user registered (left at the prologue's first tutorial page), given these
	// stage clears (10 moves, those mission bits) and what _record sets on the server, then the game started again
	public void Revisit(int _mission_bits, int[] _cleared_world_ids, Action<GameServer.User> _record = null)
	{
		RegisterAndLogin();
		// The tutorial page means registration is done on the server, so the user record exists
		// before it is edited.
		WaitForScreen("TutorialPage_10010_01");
		GameServer.User u = User;
		foreach (int id in _cleared_world_ids)
		{
			u.clears[id] = new GameServer.Clear { moves = 10, bits = _mission_bits };
			// latest_world becomes the highest cleared id.
			u.latest_world = Math.Max(u.latest_world, id);
		}
		if (_record != null) _record(u);
		// Restarting makes the game read the edited record from the server.
		Restart();
	}

	// the game started again, from the title to the Field
	public void Restart()
	{
		Reboot();
		Tap("ButtonStart");
		WaitForField();
	}

	// closes the windows the Field opens on its start (notices, login bonus, tutorial...) by their OK, Yes or Close,
	// until none comes for a while
	public void CloseStartWindows()
	{
		// Done once 120 frames in a row pass with no such button and no window. Any window or
		// button starts the count again.
		int quiet = 0;
		WaitFor(() =>
		{
			CommonButton button = null;
			foreach (string name in new[] { "ButtonOK", "ButtonYes", "ButtonClose" })
				button = button ?? Array.Find(FindAll<CommonButton>(), b => b.name == name && b.gameObject.activeInHierarchy && b.IsEnableControl());
			if (button == null && Find<CommonWindow>() == null) return ++quiet > 120;
			quiet = 0;
			// A button found before the click interval has passed is left for a later frame.
			if (button != null && AbstractManager<UIStateController>.GetInstance().IsPastClickInterval()) Player.Click(button.gameObject);
			return false;
		}, "the Field's start windows closed");
	}

	// a new boot of the game on the same server and sandbox
	public void Reboot()
	{
		// The old Player is disposed first. The new one uses the same sandbox, so the saved data
		// carries over.
		Player.Dispose();
		Player = new StandInPlayer(new PlayerOptions { Sandbox = Sandbox, Fast = true, ResourcesOverlay = Path.Combine(m_Root, "overlay") }, Log);
		Player.Start();
	}

	// a new user from the title: Start, master download (then the name entry opens), name entry, avatar, register and login, until the Field
	public void RegisterAndLogin(string _name = "Tester")
	{
		Tap("ButtonStart");
		WaitForScreen("\"Data Update\"");
		Tap("ButtonYes");
		WaitFor(() => Find<MenuNameEntryContent>() != null, "the name entry");
		Do("input Input " + _name);
		Tap("ButtonOK");
		WaitFor(() => Find<MenuAvatarContent>() != null, "the avatar selection");
		Tap("ButtonOK");
		WaitForField();
	}

	// the scene changes to the Field, open and faded in
	public void WaitForField()
	{
		var scenes = AbstractManager<SceneManager>.GetInstance();
		WaitFor(() => scenes.CurrentScene == SceneManager.eSceneType.Field && !FadeManager.IsFading() && !FadeManager.IsFadedOut(), "the Field");
	}

	// a user whose stages before the given world_masters row are cleared on the server (so that stage is open; the record
	// edited further if asked):
	// registered, the game started again and logged in to the Field, the notice closed
	public void RegisterOpenedTo(int _world_masters_id, Action<GameServer.User> _edit = null)
	{
		// For id 3 this clears worlds 1 and 2; for id 1 it clears none.
		Revisit(0, Enumerable.Range(1, _world_masters_id - 1).ToArray(), _edit);
		WaitFor(() => Find<MenuNewsContent>() != null, "the notice");
		// This notice is closed with its Close button, unlike CloseNotice, which uses Yes.
		Tap("ButtonClose");
		WaitFor(() => Find<CommonContentWindow>() == null, "the notice closed");
	}

	// from the Field: the stage button of that world and stage, the stage map, the stage select (its setup, e.g.
	// submission items or the example, then Play unless the setup left it), until the puzzle has loaded
	public void PlayStage(int _world, int _stage, Action _on_select = null)
	{
		WaitFor(() => StageButtonOf(_world, _stage) != null, "the stage button " + _world + "-" + _stage);
		StageButtonOf(_world, _stage).gameObject.name = "Stage" + _world + "-" + _stage;
		Tap("Stage" + _world + "-" + _stage);
		Tap("ButtonSelect");
		WaitFor(() => Find<MenuStageSelect>() != null, "the stage select");
		if (_on_select != null) _on_select();
		// The setup may already have left the stage select, and then Play is not tapped.
		if (Find<MenuStageSelect>() != null) Tap("ButtonPlay");
		WaitFor(() => PuzzleManager.GetInstance() != null && PuzzleManager.GetInstance().GetState() == PuzzleManager.State.Ready, "the puzzle");
	}

	static StageButton StageButtonOf(int _world, int _stage)
	{
		foreach (StageButton b in FindAll<StageButton>())
			if (b.transform.parent.parent.name == "World" + _world.ToString("D2") && Array.Exists(b.GetComponentsInChildren<UILabel>(), l => l.name == "Number" && l.text == _stage.ToString()))
				return b;
		return null;
	}

	// closes the opening plate and the windows that follow it (new gimmick and item windows, tutorial pages) until play
	public void StartPlay(bool _plate = true)
	{
		var pm = PuzzleManager.GetInstance();
		if (_plate) ClosePlate();
		WaitFor(() => {
			// Play is reached only when the state is Play and no window is left open.
			if (pm.GetState() == PuzzleManager.State.Play && Find<CommonWindow>() == null) return true;
			foreach (string b in new[] { "ButtonOK", "ButtonYes" })
				if (Array.Exists(UnityEngine.Object.FindObjectsOfType(typeof(CommonButton)), o => o.name == b && ((CommonButton)o).gameObject.activeInHierarchy && ((CommonButton)o).IsEnableControl())
					&& AbstractManager<UIStateController>.GetInstance().IsPastClickInterval()) { Do("click " + b); break; }
			return false;
		}, "play");
	}

	// taps the stage cell of a logical area (as a finger on the screen there)
	public void TapArea(int _x, int _y)
	{
		Vector3 pos = ScreenOfArea(_x, _y);
		WaitFor(() => AbstractManager<UIStateController>.GetInstance().IsPastClickInterval(), "the click interval");
		Do(FormattableString.Invariant($"click UI/Input {pos.x} {pos.y}"));
	}

	public static Vector3 ScreenOfArea(int _x, int _y)
	{
		// Once the stage has turned, a logical cell sits elsewhere on screen, so the turned cell
		// is used.
		IntVector2 a = PuzzleStageController.ConvertAreaToTurnedArea(new IntVector2(_x, _y));
		Transform root = GameObject.Find("ScenePuzzle(Clone)/Stage/Center/StageRoot").transform;
		// The point is the cell's centre, with y going down. For area (0,0) that is (0.5, -0.5)
		// times AREA_SIZE.
		Vector3 world = root.TransformPoint(new Vector3((a.x + 0.5f) * PuzzleConfig.AREA_SIZE.x, -(a.y + 0.5f) * PuzzleConfig.AREA_SIZE.y, 0f));
		return GameObject.Find("ScenePuzzle(Clone)/Camera").GetComponent<Camera>().WorldToScreenPoint(world);
	}

	// waits until the puzzle takes input again (no task, no move, no window)
	public void WaitIdle()
	{
		var pm = PuzzleManager.GetInstance();
		// Two frames first, so that a task started by the last input is already running when
		// idleness is checked.
		Do("frames 2");
		// Any state other than Play also counts as idle, since the stage may have ended.
		WaitFor(() => pm.GetState() != PuzzleManager.State.Play || (!pm.IsRunningPuzzleTask && AbstractManager<PuzzleStageController>.GetInstance().IsStoppedObjectAll()), "the puzzle idle");
	}

	// turns the stage by a drag around its centre above it: rightwards turns it right (clockwise)
	public void TurnStage(PuzzleConfig.TurnDirection _dir)
	{
		// The arguments are the offset, then the start point. Both drags cover x from 20 to 620 at
		// y 968, in opposite directions.
		Do(_dir == PuzzleConfig.TurnDirection.Right ? "drag UI/Input 600 0 20 968" : "drag UI/Input -600 0 620 968");
	}

	// taps the opening plate away once it shows
	public void ClosePlate()
	{
		WaitFor(() => Find<OpeningTitlePlate>() != null && Find<OpeningTitlePlate>().gameObject.activeInHierarchy, "the opening plate");
		Do("click PlateOpening");
	}

	// drags on the stage from one cell's centre to another's (a finger on a drag gimmick)
	public void DragArea(int _x, int _y, int _to_x, int _to_y)
	{
		Vector3 from = ScreenOfArea(_x, _y), to = ScreenOfArea(_to_x, _to_y);
		WaitFor(() => AbstractManager<UIStateController>.GetInstance().IsPastClickInterval(), "the click interval");
		// Same form as TurnStage: the offset from the start cell to the target cell, then the
		// start cell's screen point.
		Do(FormattableString.Invariant($"drag UI/Input {to.x - from.x} {to.y - from.y} {from.x} {from.y}"));
	}

	public void Dispose()
	{
		Player.Dispose();
		if (m_OwnServer) Server.Stop();
		// An IOException from deleting the temp root is ignored.
		try { Directory.Delete(m_Root, true); } catch (IOException) { }
	}
}
