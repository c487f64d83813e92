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

	public void Dispose()
	{
		Player.Dispose();
		if (m_OwnServer) Server.Stop();
		try { Directory.Delete(m_Root, true); } catch (IOException) { }
	}
}
