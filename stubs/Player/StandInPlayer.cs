// Stand-in of the Unity player: options, the frame loop and the typed commands (see README.md).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs the game headless in place of the Unity player. There is no window or device, and every
/// frame is handed the same 1/60 s step. Input comes only from typed commands, which set the mouse
/// and keys and send NGUI's messages straight to a named object.
/// </summary>
public sealed class PlayerOptions
{
	public string Sandbox = "sandbox";          // Application.persistentDataPath
	public bool Fast;                           // frames as fast as possible (default: paced at 60 fps)
	public int ServerPort;                      // > 0: start the game server stand-in in process on that port
	public string ResourcesRoot;                // default: src/Assets/Resources found above the current or program folder
	public string ResourcesOverlay;             // searched before ResourcesRoot
	public string CommandsFile;                 // default: standard input
	public string SnsAccount;                   // the account the Facebook and Twitter sign-ins answer as (default: cancelled)

	public static PlayerOptions Parse(string[] args)
	{
		var o = new PlayerOptions();
		for (int i = 0; i < args.Length; i++)
		{
			string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
			switch (args[i])
			{
				case "--sandbox": o.Sandbox = Next(); break;
				case "--fast": o.Fast = true; break;
				case "--server-port": o.ServerPort = int.Parse(Next(), CultureInfo.InvariantCulture); break;
				case "--resources": o.ResourcesRoot = Next(); break;
				case "--resources-overlay": o.ResourcesOverlay = Next(); break;
				case "--sns-account": o.SnsAccount = Next(); break;
				default:
					if (args[i].StartsWith("--") || o.CommandsFile != null) throw new ArgumentException("unknown option " + args[i]);
					o.CommandsFile = args[i]; break;
			}
		}
		return o;
	}

	internal static string FindResources()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
			{
				string p = Path.Combine(d.FullName, "src", "Assets", "Resources");
				if (Directory.Exists(p)) return p;
			}
		return Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets", "Resources");
	}
}

public sealed class StandInPlayer : IDisposable
{
	public const float FrameTime = 1f / 60f;
	public PlayerOptions Options { get; }
	public TextWriter Output { get; }
	public bool Quit { get; private set; }
	readonly Stopwatch m_Clock = new Stopwatch();
	long m_Frames;
	GameServer.Server m_Server;

	public StandInPlayer(PlayerOptions options, TextWriter output = null)
	{
		Options = options ?? new PlayerOptions();
		Output = output ?? Console.Out;
	}

	// resets the engine and calls the game's [RuntimeInitializeOnLoadMethod] start, as Unity does
	public void Start()
	{
		PlayerHost.Out = Output;
		string res = Path.GetFullPath(Options.ResourcesRoot ?? PlayerOptions.FindResources());
		PlayerHost.Init(res, Path.GetFullPath(Options.Sandbox), Path.GetDirectoryName(res),
			Options.ResourcesOverlay == null ? null : Path.GetFullPath(Options.ResourcesOverlay));
		if (Options.ServerPort > 0)
		{
			m_Server = new GameServer.Server();
			m_Server.Start(Options.ServerPort);
		}
		if (Options.SnsAccount != null)
		{
			FB.SetAccountForTest("fb-" + Options.SnsAccount, Options.SnsAccount, "token-" + Options.SnsAccount, DateTime.UtcNow.AddDays(60));
			Twitter.API.SetAccountForTest("tw-" + Options.SnsAccount, Options.SnsAccount, "token-" + Options.SnsAccount, "secret-" + Options.SnsAccount);
		}
		Assembly game = Assembly.Load("Game");
		Type[] types;
		try { types = game.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
		var starts = types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>())).Where(x => x.a != null)
			.OrderBy(x => x.a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? 0 : 1).ToList();
		foreach (var (m, _) in starts)
		{
			try { m.Invoke(null, null); }
			catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException); }
		}
		m_Clock.Restart();
		m_Frames = 0;
	}

	// one frame, paced: real time at 60 fps, or in fast mode at once (1/60 s real time while HTTP is in flight)
	public void Frame()
	{
		if (Quit) return;
		if (!Options.Fast)
		{
			long due = (long)(m_Frames * 1000.0 / 60.0) - m_Clock.ElapsedMilliseconds;
			if (due > 0) Thread.Sleep((int)due);
			else if (due < -250) m_Clock.Restart();
		}
		else if (Volatile.Read(ref PlayerHost.PendingIO) > 0) Thread.Sleep(16);
		m_Frames++;
		PlayerHost.Frame(FrameTime);
		if (PlayerHost.QuitRequested) Quit = true;
	}

	// runs one command to its end (frames included); false once the player quits
	public bool Execute(string command)
	{
		foreach (bool _ in Checked(command)) Frame();
		return !Quit;
	}

	// taps that object as the click command does (frames included); false once the player quits
	public bool Click(GameObject target)
	{
		foreach (bool _ in Click(target, new string[0])) Frame();
		return !Quit;
	}

	// reads commands a line at a time until quit or the end of input; in real-time mode frames keep running
	// between commands, in fast mode frames run only inside commands
	public void Run(TextReader commands)
	{
		if (Options.Fast)
		{
			string line;
			while (!Quit && (line = commands.ReadLine()) != null) Execute(line);
			return;
		}
		var queue = new BlockingCollection<string>();
		var reader = new Thread(() =>
		{
			try { string l; while ((l = commands.ReadLine()) != null) queue.Add(l); }
			catch (Exception) { }
			queue.CompleteAdding();
		}) { IsBackground = true };
		reader.Start();
		IEnumerator<bool> current = null;
		while (!Quit)
		{
			if (current == null)
			{
				if (queue.TryTake(out string line)) current = Checked(line).GetEnumerator();
				else if (queue.IsCompleted) break;
			}
			if (current != null && !current.MoveNext()) { current.Dispose(); current = null; continue; }
			Frame();
		}
	}

	// the command, or a word about its bad arguments
	IEnumerable<bool> Checked(string line)
	{
		using IEnumerator<bool> e = Command(line).GetEnumerator();
		while (true)
		{
			try { if (!e.MoveNext()) yield break; }
			catch (Exception x) when (x is FormatException || x is IndexOutOfRangeException || x is OverflowException)
			{
				Output.WriteLine("bad command: " + line.Trim());
				yield break;
			}
			yield return true;
		}
	}

	// a command as a sequence of frames: each element asks for one frame
	IEnumerable<bool> Command(string line)
	{
		string[] w = (line ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) yield break;
		switch (w[0])
		{
			case "frames":
				for (int n = Int(w, 1); n > 0 && !Quit; n--) yield return true;
				break;
			case "wait":
				for (int n = (int)Math.Ceiling(double.Parse(w[1], CultureInfo.InvariantCulture) * 60.0); n > 0 && !Quit; n--) yield return true;
				break;
			case "screen":
				Output.Write(Screen());
				break;
			case "click":
			case "drag":
			case "input":
				{
					var (target, rest) = FindTarget(w, w[0] == "input" ? 1 : w[0] == "drag" ? (w.Length >= 6 && w.Skip(w.Length - 4).All(IsNum) ? 4 : 2) : -1);
					if (target == null) { Output.WriteLine(w[0] + ": no active object " + (w.Length > 1 ? w[1] : "")); break; }
					IEnumerable<bool> steps = w[0] == "click" ? Click(target, rest) : w[0] == "drag" ? Drag(target, rest) : Input(target, string.Join(" ", rest));
					foreach (bool b in steps) yield return b;
					break;
				}
			case "back":
				// Unity reports the Android back button as KeyCode.Escape, so this holds that key
				// down for one frame as the button would.
				PlayerHost.SetKey(KeyCode.Escape, true);
				yield return true;
				PlayerHost.SetKey(KeyCode.Escape, false);
				break;
			case "quit":
				Quit = true;
				break;
			default:
				Output.WriteLine("unknown command: " + line.Trim());
				break;
		}
	}

	static int Int(string[] w, int i) => w.Length > i ? int.Parse(w[i], CultureInfo.InvariantCulture) : 1;

	//======================================================================
	// taps, as NGUI's UICamera delivers them

	IEnumerable<bool> Click(GameObject target, string[] rest)
	{
		Vector3 pos = rest.Length >= 2 ? new Vector3(F(rest[0]), F(rest[1]), 0) : ScreenPoint(target);
		PlayerHost.SetMousePosition(pos);
		PlayerHost.SetMouseButton(0, true);
		// NGUI's UICamera picks the receiver by a raycast at the touch point, but here the press
		// goes straight to the named target, and the position set above does not choose who gets
		// it.
		PlayerHost.Later(() => Send(target, "OnPress", true));
		yield return true;
		PlayerHost.SetMouseButton(0, false);
		PlayerHost.Later(() => { Send(target, "OnPress", false); Send(target, "OnClick", null); });
		yield return true;
	}

	IEnumerable<bool> Drag(GameObject target, string[] rest)
	{
		const int steps = 5;
		Vector3 pos = rest.Length >= 4 ? new Vector3(F(rest[2]), F(rest[3]), 0) : ScreenPoint(target);
		Vector2 delta = new Vector2(F(rest[0]), F(rest[1])) / steps;
		PlayerHost.SetMousePosition(pos);
		PlayerHost.SetMouseButton(0, true);
		PlayerHost.Later(() => Send(target, "OnPress", true));
		yield return true;
		// OnDragStart goes out on the frame after the press, before any movement and whatever the
		// drag's length, whereas UICamera waits until the touch has moved past its drag threshold.
		PlayerHost.Later(() => Send(target, "OnDragStart", null));
		for (int i = 0; i < steps; i++)
		{
			pos += (Vector3)delta;
			PlayerHost.SetMousePosition(pos);
			PlayerHost.Later(() => Send(target, "OnDrag", delta));
			yield return true;
		}
		PlayerHost.SetMouseButton(0, false);
		PlayerHost.Later(() => { Send(target, "OnDragEnd", null); Send(target, "OnPress", false); });
		yield return true;
	}

	IEnumerable<bool> Input(GameObject target, string text)
	{
		Component input = target.GetComponents<Component>().FirstOrDefault(c => Is(c, "UIInput"))
			?? target.GetComponentsInChildren<Component>().FirstOrDefault(c => Is(c, "UIInput"));
		if (input == null) { Output.WriteLine("input: " + target.name + " has no UIInput"); yield break; }
		// The whole text is set at once through the value property, with no on-screen keyboard or
		// character-by-character entry as on a device.
		input.GetType().GetProperty("value")?.SetValue(input, text);
		yield return true;
	}

	static void Send(GameObject go, string message, object arg)
	{
		if (go == null) return;
		if (arg == null) go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	// the object's screen point: its offset from its root (NGUI's pixel units) around the screen's centre
	static Vector3 ScreenPoint(GameObject go)
	{
		Vector3 p = Vector3.zero;
		for (Transform t = go.transform; t.parent != null; t = t.parent) p += t.localPosition;
		// Unlike a camera projection, this ignores every level's scale and rotation, so it matches
		// the drawn point only where those are identity; for example, an offset of (100, -50) on a
		// 1280×720 screen gives (740, 310).
		return new Vector3(UnityEngine.Screen.width / 2f + p.x, UnityEngine.Screen.height / 2f + p.y, 0f);
	}

	//======================================================================
	// the screen

	static IEnumerable<(GameObject go, int depth)> Active()
	{
		foreach (GameObject root in PlayerHost.RootObjects())
			foreach (var x in Walk(root, 0)) yield return x;
	}

	static IEnumerable<(GameObject, int)> Walk(GameObject go, int depth)
	{
		if (go == null || !go.activeSelf) yield break;
		yield return (go, depth);
		for (int i = 0; i < go.transform.childCount; i++)
			foreach (var x in Walk(go.transform.GetChild(i).gameObject, depth + 1)) yield return x;
	}

	static bool Is(Component c, string typeName)
	{
		for (Type t = c.GetType(); t != null; t = t.BaseType) if (t.Name == typeName) return true;
		return false;
	}

	static bool Tappable(GameObject go)
	{
		foreach (Component c in go.GetComponents<Component>())
			if (c is MonoBehaviour mb && mb.enabled && (PlayerHost.FindMessageHandler(c.GetType(), "OnClick") != null
				|| PlayerHost.FindMessageHandler(c.GetType(), "OnPress", typeof(bool)) != null)) return true;
		return false;
	}

	static object Prop(Component c, string name)
	{
		const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		try { return c.GetType().GetProperty(name, f)?.GetValue(c) ?? c.GetType().GetField(name, f)?.GetValue(c); }
		catch (Exception) { return null; }
	}

	// the active hierarchy: each object's path, indented, with what it shows and a [tap] mark
	public string Screen()
	{
		var sb = new StringBuilder();
		foreach (var (go, depth) in Active())
		{
			sb.Append(' ', depth * 2).Append(PlayerHost.PathOf(go));
			foreach (Component c in go.GetComponents<Component>())
			{
				if (Is(c, "UILabel")) sb.Append(" \"").Append((Prop(c, "text") as string ?? "").Replace("\n", "\\n")).Append('"');
				else if (Is(c, "UISprite") && Prop(c, "spriteName") is string s && s.Length > 0) sb.Append(" sprite=").Append(s);
				else if (Is(c, "UITexture") && Prop(c, "mainTexture") is UnityEngine.Object tex && tex != null) sb.Append(" texture=").Append(tex.name);
				else if (Is(c, "UIInput")) sb.Append(" input=\"").Append(Prop(c, "value") as string ?? "").Append('"');
			}
			if (Tappable(go)) sb.Append(" [tap]");
			sb.Append('\n');
		}
		return sb.ToString();
	}

	// an active object by path (whole, or its end after a '/') or by name; a tappable one first, or the n-th in screen order by NAME#N
	(GameObject, string[]) FindTarget(string[] w, int fixedArgs)
	{
		if (w.Length < 2) return (null, null);
		// the name may hold spaces: take as many words as leave the command's own arguments
		int nameWords = fixedArgs >= 0 ? w.Length - 1 - fixedArgs : (w.Length >= 4 && IsNum(w[^1]) && IsNum(w[^2]) ? w.Length - 3 : w.Length - 1);
		if (fixedArgs == 1) nameWords = 1;
		string name = string.Join(" ", w.Skip(1).Take(Math.Max(1, nameWords)));
		string[] rest = w.Skip(1 + Math.Max(1, nameWords)).ToArray();
		int hash = name.LastIndexOf('#'), nth = 0;
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out nth)) name = name.Substring(0, hash);
		var found = Active().Select(x => x.go).Where(go => go.activeInHierarchy && Matches(go, name)).ToList();
		if (nth > 0) return (found.ElementAtOrDefault(nth - 1), rest);
		return (found.FirstOrDefault(Tappable) ?? found.FirstOrDefault(), rest);
	}

	static bool IsNum(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

	static bool Matches(GameObject go, string name)
	{
		string path = PlayerHost.PathOf(go);
		return path == name.Trim('/') || path.EndsWith("/" + name.Trim('/')) || go.name == name;
	}

	public void Dispose()
	{
		m_Server?.Stop();
		m_Server = null;
	}
}
