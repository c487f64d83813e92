using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Xunit;

public class TitleTests
{
	static bool Shows<T>() where T : UnityEngine.Object { return GameRun.Find<T>() != null; }

	[Fact]
	public void BootShowsTitleWithVersionAndNoUserId()
	{
		using (var run = new GameRun())
		{
			string screen = run.WaitForScreen("\"Ver.1.2.0\"");
			Assert.DoesNotContain("/UserID", screen);
		}
	}

	[Fact]
	public void FirstStartDownloadsTheMastersAndTheNextBootLoadsThemFromTheCache()
	{
		using (var run = new GameRun())
		{
			run.Tap("ButtonStart");
			run.WaitForScreen("\"Downloading the latest game data.\"");
			run.Tap("ButtonYes");
			run.WaitFor(Shows<MenuNameEntryContent>, "the name entry");
			Assert.True(GameDataManager.IsExistsAllMasters());
			var requests = new ConcurrentQueue<string>();
			run.Server.Log = requests.Enqueue;
			run.Reboot();
			run.Tap("ButtonStart");
			run.WaitFor(Shows<MenuNameEntryContent>, "the name entry");
			Assert.Empty(requests);
		}
	}

	[Fact]
	public void NameEntryRefusesAnEmptyNameAndAnNgWord()
	{
		using (var run = new GameRun())
		{
			run.Tap("ButtonStart");
			run.Tap("ButtonYes");
			foreach (string name in new[] { "", "Mr shit" })
			{
				run.WaitFor(Shows<MenuNameEntryContent>, "the name entry");
				run.Do("input Input " + name);
				run.Tap("ButtonOK");
				run.WaitForScreen("\"This name cannot be used.\"");
				run.Tap("ButtonYes");
			}
			run.WaitFor(Shows<MenuNameEntryContent>, "the name entry");
			run.Do("input Input Alice");
			run.Tap("ButtonOK");
			run.WaitFor(Shows<MenuAvatarContent>, "the avatar selection");
			Assert.Equal("Alice", PlayData.PlayerData.Name);
		}
	}

	[Fact]
	public void AvatarIsChosenFromTheOwnedOnesAndRegistered()
	{
		using (var run = new GameRun())
		{
			run.Tap("ButtonStart");
			run.Tap("ButtonYes");
			run.WaitFor(Shows<MenuNameEntryContent>, "the name entry");
			run.Do("input Input Alice");
			run.Tap("ButtonOK");
			string screen = run.WaitForScreen("texture=avatar_icon_2007");
			Assert.Equal(8, screen.Split("texture=avatar_icon_").Length - 1);
			run.Tap(null, b => b.GetComponent<UITexture>()?.mainTexture?.name == "avatar_icon_2003");
			run.WaitFor(() => UnityEngine.Object.FindObjectsOfType(typeof(UITexture)).Cast<UITexture>().Any(t =>
				t.mainTexture?.name == "avatar_icon_2003" && t.transform.Find("Check").gameObject.activeSelf), "the check on the chosen avatar");
			run.Tap("ButtonOK");
			run.WaitForField();
			Assert.Equal(2003, run.Server.Users.Values.Single().avatar_no);
		}
	}

	[Fact]
	public void RegisterSavesTheUserAndTheNextBootShowsItsId()
	{
		using (var run = new GameRun())
		{
			run.RegisterAndLogin();
			GameServer.User user = run.Server.Users.Values.Single();
			Assert.Equal(user.id, PlayData.NetworkStatus.UserID);
			Assert.Equal(user.key, PlayData.NetworkStatus.AuthKey);
			string id = PlayData.NetworkStatus.DisplayUserIDWithHyphen;
			Assert.Matches(@"^\d+-\d+-\d+$", id);
			run.Reboot();
			run.WaitForScreen("/UserID/Label \"" + id + "\"");
		}
	}

	[Fact]
	public void LoginFillsThePlayDataFromTheServerAndGoesToTheField()
	{
		using (var run = new GameRun())
		{
			run.RegisterAndLogin();
			GameServer.User user = run.Server.Users.Values.Single();
			user.stone = 7; user.stone_free = 3; user.items[2] = 4;
			user.clears[1] = new GameServer.Clear { moves = 5, bits = 1 }; user.latest_world = 1;
			run.Reboot();
			run.Tap("ButtonStart");
			run.WaitForField();
			Assert.Equal(10, PlayData.PurchaseStatus.SapphireNum);
			Assert.Equal(4, PlayData.ItemInventory.GetItemNum(2));
			Assert.True(PlayData.StageStatus.IsClearNormalStage(1));
			Assert.Equal(1, PlayData.StageStatus.LastestClearWorldMastersID);
			Assert.Equal(user.login_count, PlayData.LoginBonusStatus.LoginCount);
		}
	}
}
