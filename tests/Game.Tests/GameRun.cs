using System;
using System.IO;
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
		m_Root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Sandbox = _sandbox ?? Path.Combine(m_Root, "sandbox");
		m_OwnServer = _server == null;
		Server = _server ?? new GameServer.Server();
		if (m_OwnServer) Server.Start(0);
		string overlay = Path.Combine(m_Root, "overlay");
		Directory.CreateDirectory(overlay);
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
		for (int i = 0; i < _max_frames && !Player.Quit; i++)
		{
			if (_cond()) return;
			Player.Frame();
		}
		Assert.Fail("timed out waiting for " + _what + "\n" + Player.Screen() + "\n" + Tail());
	}

	// runs frames until the screen shows the text; returns the screen
	public string WaitForScreen(string _text, int _max_frames = 6000)
	{
		string screen = null;
		WaitFor(() => (screen = Player.Screen()).Contains(_text), "\"" + _text + "\" on the screen", _max_frames);
		return screen;
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	public string Tail(int _chars = 4000)
	{
		string s = Log.ToString();
		return s.Length > _chars ? s.Substring(s.Length - _chars) : s;
	}

	// taps (by its path) the active CommonButton of that name, or the first one the test picks, once it takes taps
	// (UI state, menu layer, fade and click interval)
	public void Tap(string _name, Func<CommonButton, bool> _which = null)
	{
		CommonButton button = null;
		WaitFor(() => AbstractManager<UIStateController>.GetInstance().IsPastClickInterval() && (button = Array.Find(
			Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(CommonButton)), o => (CommonButton)o), b => (_name == null || b.name == _name)
			&& b.gameObject.activeInHierarchy && b.IsEnableControl() && (_which == null || _which(b)))) != null, "button " + _name);
		string path = button.name;
		for (Transform t = button.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		Do("click " + path);
	}

	// a new boot of the game on the same server and sandbox
	public void Reboot()
	{
		Player.Dispose();
		Player = new StandInPlayer(new PlayerOptions { Sandbox = Sandbox, Fast = true, ResourcesOverlay = Path.Combine(m_Root, "overlay") }, Log);
		Player.Start();
	}

	// a new user from the title: Start, master download (then the name entry opens), name entry, avatar, register and login, until the scene
	// changes to the Field (the Field open when its scene prefab is there, else its load requested)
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

	// the scene changes to the Field: open if its prefab is there, else its load requested
	public void WaitForField()
	{
		var scenes = AbstractManager<SceneManager>.GetInstance();
		if (Resources.Load("English/Scene/SceneField") != null)
			WaitFor(() => scenes.CurrentScene == SceneManager.eSceneType.Field && !FadeManager.IsFading() && !FadeManager.IsFadedOut(), "the Field");
		else
		{
			var param = typeof(SceneManager).GetField("m_change_param", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			WaitFor(() => Find<TitleManager>() == null && param.GetValue(scenes) is ChangeSceneParamBase p && p.next_scene_type == SceneManager.eSceneType.Field, "the change to the Field");
		}
	}

	// a user whose stages before the given world_masters row are cleared on the server (so that stage is open; the record
	// edited further if asked):
	// registered, the game started again and logged in to the Field, the notice closed
	public void RegisterOpenedTo(int _world_masters_id, Action<GameServer.User> _edit = null)
	{
		RegisterAndLogin();
		foreach (GameServer.User u in Server.Users.Values)
		{
			for (int i = 1; i < _world_masters_id; i++) u.clears[i] = new GameServer.Clear();
			u.latest_world = _world_masters_id - 1;
			if (_edit != null) _edit(u);
		}
		Reboot();
		Tap("ButtonStart");
		WaitForField();
		WaitFor(() => Find<MenuNewsContent>() != null, "the notice");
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
		if (Find<MenuStageSelect>() != null) Tap("ButtonPlay");
		WaitFor(() => PuzzleManager.GetInstance() != null && PuzzleManager.GetInstance().GetState() == PuzzleManager.State.Ready, "the puzzle");
	}

	static StageButton StageButtonOf(int _world, int _stage)
	{
		foreach (StageButton b in UnityEngine.Object.FindObjectsOfType(typeof(StageButton)))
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
		IntVector2 a = PuzzleStageController.ConvertAreaToTurnedArea(new IntVector2(_x, _y));
		Transform root = GameObject.Find("ScenePuzzle(Clone)/Stage/Center/StageRoot").transform;
		Vector3 world = root.TransformPoint(new Vector3((a.x + 0.5f) * PuzzleConfig.AREA_SIZE.x, -(a.y + 0.5f) * PuzzleConfig.AREA_SIZE.y, 0f));
		return GameObject.Find("ScenePuzzle(Clone)/Camera").GetComponent<Camera>().WorldToScreenPoint(world);
	}

	// waits until the puzzle takes input again (no task, no move, no window)
	public void WaitIdle()
	{
		var pm = PuzzleManager.GetInstance();
		Do("frames 2");
		WaitFor(() => pm.GetState() != PuzzleManager.State.Play || (!pm.IsRunningPuzzleTask && AbstractManager<PuzzleStageController>.GetInstance().IsStoppedObjectAll()), "the puzzle idle");
	}

	// turns the stage by a drag around its centre above it: rightwards turns it right (clockwise)
	public void TurnStage(PuzzleConfig.TurnDirection _dir)
	{
		Do(_dir == PuzzleConfig.TurnDirection.Right ? "drag UI/Input 600 0 20 968" : "drag UI/Input -600 0 620 968");
	}

	// taps the opening plate away once it shows
	public void ClosePlate()
	{
		WaitFor(() => Find<OpeningTitlePlate>() != null && Find<OpeningTitlePlate>().gameObject.activeInHierarchy, "the opening plate");
		Do("click PlateOpening");
	}

	public void Dispose()
	{
		Player.Dispose();
		if (m_OwnServer) Server.Stop();
		try { Directory.Delete(m_Root, true); } catch (IOException) { }
	}
}
