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

	static T[] FindAll<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}

	static bool Find(string _path)
	{
		return GameObject.Find(_path) != null;
	}
}
