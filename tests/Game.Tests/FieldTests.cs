using System;
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine;
using Xunit;

public class FieldTests
{
	// the server's requests of this run, in order
	static ConcurrentQueue<string> Requests(GameRun _run)
	{
		var q = new ConcurrentQueue<string>();
		_run.Server.Log = s => q.Enqueue(s);
		return q;
	}

	static bool Requested(ConcurrentQueue<string> _q, string _path)
	{
		return _q.Any(s => s.StartsWith("POST /" + _path));
	}

	static bool PuzzleRequested()
	{
		var param = typeof(SceneManager).GetField("m_change_param", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		return param.GetValue(AbstractManager<SceneManager>.GetInstance()) is ChangeSceneParamBase p && p.next_scene_type == SceneManager.eSceneType.Puzzle;
	}

	[Fact]
	public void StageSelectAndPlay()
	{
		GameServer.Server server;
		using (var run = Revisit(out server, 1))
		{
			var req = Requests(run);
			run.WaitFor(() => GameRun.Find<MenuNewsContent>() != null, "the notice");
			run.Tap("ButtonYes");
			TapField(run, 2);
			run.WaitFor(() => GameRun.Find<MenuStageSelectMap>() != null, "the mini-map");
			Assert.True(Requested(req, "stage/get_stage_info.php"));
			run.Tap("ButtonSelect");
			run.WaitForScreen("Mission3/Label \"Clear within 90 seconds\"");
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(run.Sandbox, "GameData/Puzzle/Stage/stg_001_0002.bytes")));
			run.Tap("Item1");
			Assert.Equal(100, PlayData.PurchaseStatus.UseReservedCoin);
			run.Tap("ButtonPlay");
			run.WaitFor(PuzzleRequested, "the change to the Puzzle");
			Assert.Contains(req, s => s.StartsWith("POST /stage/play.php") && s.Contains("stage_masters_id=2"));
			Assert.Equal(4, PlayData.PlayerData.NowStamina);
			Assert.Equal(400, PlayData.PurchaseStatus.CoinNum);
		}
		server.Stop();
	}

	[Fact]
	public void FieldShowsOpenWorldsCloudsCharaAndStatus()
	{
		using (var run = new GameRun())
		{
			var req = Requests(run);
			run.RegisterAndLogin();
			run.WaitFor(() => Find("Chara/c_0001(Clone)") && Find("World02/fld_cloud(Clone)") && AbstractManager<MenuStatusBar>.GetInstance().IsOpen, "the map and the status bar");
			Assert.True(Requested(req, "user/get_playing_info.php"));
			string screen = run.Player.Screen();
			Assert.Contains("World01/Buttons/fld_btn_stg(Clone) sprite=fld_btn_blue", screen);
			Assert.Equal(3, FindAll<StageButton>().Count(b => b.transform.parent.parent.name == "World01"));
			Assert.NotNull(FindAll<BarrierButton>().Single());
			Assert.False(Find("World01/fld_cloud(Clone)"));
			Assert.Contains("Stamina/Label \"5\"", screen);
			Assert.Contains("Coin/Label \"500\"", screen);
			Assert.Contains("Sapphire/Label \"30\"", screen);
			Assert.Contains("Star/Label \"0\"", screen);
		}
	}

	[Fact]
	public void PrologueTutorialThenStageOnePlaysAndPuzzleOpens()
	{
		using (var run = new GameRun())
		{
			var req = Requests(run);
			run.RegisterAndLogin();
			run.WaitForScreen("TutorialPage_10010_01");
			Assert.False(Requested(req, "stage/play.php"));
			run.Tap("ButtonOK");
			run.WaitFor(PuzzleRequested, "the change to the Puzzle");
			Assert.Contains(req, s => s.StartsWith("POST /stage/play.php") && s.Contains("stage_masters_id=1"));
			Assert.Equal(4, PlayData.PlayerData.NowStamina);
		}
	}

	// a user who has played before: registered in a first run (left at the prologue), given these clears on the
	// server, then back from the title to the Field in a second run on the same sandbox; dispose the server after
	static GameRun Revisit(out GameServer.Server _server, params int[] _cleared_world_ids)
	{
		_server = new GameServer.Server();
		_server.Start(0);
		string sandbox = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		using (var first = new GameRun(_server, sandbox))
		{
			first.RegisterAndLogin();
			first.WaitForScreen("TutorialPage_10010_01");
		}
		GameServer.User u = _server.Users.Values.Single();
		foreach (int id in _cleared_world_ids)
		{
			u.clears[id] = new GameServer.Clear { moves = 10, bits = 1 };
			u.latest_world = Math.Max(u.latest_world, id);
		}
		var run = new GameRun(_server, sandbox);
		run.Tap("ButtonStart");
		run.WaitForField();
		return run;
	}

	// taps the field button of that world_masters id
	static void TapField(GameRun _run, int _world_masters_id)
	{
		_run.WaitFor(() => FindAll<FieldButtonBase>().Any(b => b.ID == _world_masters_id), "field button " + _world_masters_id);
		FindAll<FieldButtonBase>().First(b => b.ID == _world_masters_id).name = "Field" + _world_masters_id;
		_run.Tap("Field" + _world_masters_id);
	}

	static T[] FindAll<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}

	static bool Find(string _path)
	{
		return GameObject.Find(_path) != null;
	}
}
