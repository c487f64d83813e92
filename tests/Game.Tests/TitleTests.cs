/*
 * Tests of the path from boot to the Field: the title, the master data download, name entry,
 * avatar choice, registration, login, cache clearing, the SNS link, the back key and server
 * failures. Each test drives a fresh GameRun. Tests that need a registered user call
 * RegisterAndLogin and then Reboot, which returns to the title, or Restart, which comes back to
 * the Field. They check the screen dump, PlayData, files in the sandbox and the users held by the
 * test server.
 */
using System.IO;
using System.Linq;
using Xunit;

public class TitleTests
{
	/// <summary>
	/// This is used as a WaitFor predicate: it is true while an object of type T exists.
	/// </summary>
	static bool Shows<T>() where T : UnityEngine.Object { return GameRun.Find<T>() != null; }

	[Fact]
	public void BootShowsTitleWithVersionAndNoUserId()
	{
		using (var run = new GameRun())
		{
			string screen = run.WaitForScreen("\"Ver.1.2.0\"");
			// Before any registration, the title shows no user id.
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
			// Requests are taken after the first download, and the queue must stay empty through
			// the reboot and second start, so the masters come from the cache.
			var requests = run.Requests();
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
			// Both the empty name and the NG word are refused, each with the same message, before
			// a valid name is accepted.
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
	public void AvatarIsChosenFromTheOwnedOnesAndRegisteredThroughTheWindowsOwnOk()
	{
		using (var run = new GameRun())
		{
			run.Tap("ButtonStart");
			run.Tap("ButtonYes");
			run.WaitFor(Shows<MenuNameEntryContent>, "the name entry");
			run.Do("input Input Alice");
			run.Tap("ButtonYes");	// the window's OK takes the name, as the content's does
			// Splitting the dump on the icon texture prefix gives one more piece than there are
			// icons, so 9 pieces mean 8 owned avatars.
			run.WaitFor(() => run.Player.Screen().Split("texture=avatar_icon_").Length - 1 == 8, "the icons of the 8 owned avatars");
			// This taps the button whose texture is avatar 2003, matched by texture rather than by
			// button name.
			run.Tap(null, b => b.GetComponent<UITexture>()?.mainTexture?.name == "avatar_icon_2003");
			run.WaitFor(() => GameRun.FindAll<UITexture>().Any(t =>
				t.mainTexture?.name == "avatar_icon_2003" && t.transform.Find("Check").gameObject.activeSelf), "the check on the chosen avatar");
			run.Tap("ButtonYes");
			run.WaitForField();
			GameServer.User user = run.Server.Users.Values.Single();
			// The name and the avatar number are checked together as one string, such as "Alice
			// 2003".
			Assert.Equal("Alice 2003", user.name + " " + user.avatar_no);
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
			// The id is shown as groups of digits split by hyphens: any number of digits, then 3,
			// then 3.
			Assert.Matches(@"^\d+-\d{3}-\d{3}$", id);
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
			// These changes are made on the server after login, so only a Restart's fresh login
			// can bring them in: 7 paid plus 3 free stones give 10 sapphires.
			user.stone = 7; user.stone_free = 3; user.items[2] = 4;
			user.clears[1] = new GameServer.Clear { moves = 5, bits = 1 }; user.latest_world = 1;
			run.Restart();
			Assert.Equal(10, PlayData.PurchaseStatus.SapphireNum);
			Assert.Equal(4, PlayData.ItemInventory.GetItemNum(2));
			Assert.True(PlayData.StageStatus.IsClearNormalStage(1));
			Assert.Equal(1, PlayData.StageStatus.LastestClearWorldMastersID);
			Assert.Equal(user.login_count, PlayData.LoginBonusStatus.LoginCount);
		}
	}

	[Fact]
	public void ClearCacheDeletesMastersAndStageFilesAndStartDownloadsAgain()
	{
		using (var run = new GameRun())
		{
			run.RegisterAndLogin();
			run.Reboot();
			string stages = Path.Combine(run.Sandbox, GameDataManager.PATH_PUZZLE_LAYOUT);
			Directory.CreateDirectory(stages);
			// A stage file is written by hand so its directory can be checked to be gone after the
			// clear.
			File.WriteAllText(Path.Combine(stages, "stg_001_0001.bytes"), "");
			Assert.True(Directory.Exists(Path.Combine(run.Sandbox, "UnityCache")));
			run.Tap("ButtonClearCache");
			run.WaitForScreen("\"Delete the downloaded data?");
			run.Tap("ButtonYes");
			run.WaitFor(() => !GameDataManager.IsExistsAllMasters(), "the masters deleted");
			Assert.False(Directory.Exists(stages));
			Assert.False(Directory.Exists(Path.Combine(run.Sandbox, "UnityCache")));
			run.Tap("ButtonStart");
			run.WaitForScreen("\"Downloading the latest game data.\"");
		}
	}

	[Fact]
	public void SnsSignInCancelledLeavesUnlinkedAndALinkedAccountUnlinks()
	{
		using (var run = new GameRun())
		{
			run.RegisterAndLogin();
			run.Reboot();
			GameServer.User user = run.Server.Users.Values.Single();
			run.Tap("ButtonConvert");
			run.WaitFor(Shows<MenuLinkSNSContent>, "the SNS link window");
			run.Tap("ButtonTwitter");
			run.Tap("ButtonTwitter");
			// Without a completed sign-in, the Twitter taps leave the account unlinked on both the
			// client and the server.
			Assert.Equal(SNSStatus.eAccountType.NONE, PlayData.SNSStatus.AccountType);
			Assert.Equal(0, user.account_type);
			run.Tap("ButtonClose");
			try
			{
				// The Facebook test account is static, so the finally block clears it for later
				// tests.
				FB.SetAccountForTest("fb-1", "Fay", "token", System.DateTime.UtcNow.AddDays(1));
				run.Tap("ButtonFacebook");
				run.WaitFor(() => PlayData.SNSStatus.AccountType == SNSStatus.eAccountType.FACE_BOOK, "the Facebook link");
			}
			finally { FB.SetAccountForTest(null, null, null, System.DateTime.MinValue); }
			Assert.Equal("fb-1", user.account_id);
			// Tapping Facebook while linked asks to unlink instead of linking again.
			run.Tap("ButtonFacebook");
			run.WaitForScreen("\"Unlink your Facebook account?\"");
			run.Tap("ButtonYes");
			run.WaitFor(() => PlayData.SNSStatus.AccountType == SNSStatus.eAccountType.NONE, "the unlink");
			Assert.Equal(0, user.account_type);
		}
	}

	[Fact]
	public void BackKeyClosesAMenuElseAsksToQuitAndYesQuits()
	{
		using (var run = new GameRun())
		{
			run.Tap("ButtonClearCache");
			run.WaitForScreen("\"Delete the downloaded data?");
			// Each back press is sent only once the UI's click interval has passed, and the second
			// also waits for the fade-in.
			run.WaitFor(() => AbstractManager<UIStateController>.GetInstance().IsPastClickInterval(), "the click interval");
			run.Do("back");
			run.WaitFor(() => !run.Player.Screen().Contains("Delete the downloaded data?"), "the menu closed");
			run.WaitFor(() => FadeManager.IsFadedIn() && AbstractManager<UIStateController>.GetInstance().IsPastClickInterval(), "the title idle");
			run.Do("back");
			run.WaitForScreen("\"Quit the game?\"");
			Assert.False(run.Player.Quit);
			run.Tap("ButtonYes");
			// Quitting takes some frames, so 30 are run before the flag is checked.
			run.Do("frames 30");
			Assert.True(run.Player.Quit);
		}
	}

	[Fact]
	public void StoppedServerShowsTheNetworkErrorAndATryOnceItIsBackSucceeds()
	{
		using (var run = new GameRun())
		{
			run.RegisterAndLogin();
			run.Reboot();
			run.Server.Stop();
			run.Tap("ButtonStart");
			run.WaitForScreen("\"Could not connect to the server.");
			run.Tap("ButtonYes");
			// The server restarts on the same port, so the client's address still reaches it.
			run.Server.Start(run.Server.Port);
			run.Tap("ButtonStart");
			run.WaitForField();
		}
	}

	[Fact]
	public void AFailedMasterDownloadAsksAgain()
	{
		using (var run = new GameRun())
		{
			run.Server.Stop();
			run.Tap("ButtonStart");
			run.Tap("ButtonYes");
			// The wait ends when the dialog's button is enabled again, which is when the Data
			// Update dialog is shown anew with no masters saved.
			run.WaitFor(() => GameRun.Find<CommonTextWindow>()?.GetComponentInChildren<CommonButton>().IsEnableControl() == true, "the dialog again");
			Assert.Contains("\"Data Update\"", run.Player.Screen());
			Assert.False(GameDataManager.IsExistsAllMasters());
			run.Server.Start(run.Server.Port);
			run.Tap("ButtonYes");
			run.WaitFor(Shows<MenuNameEntryContent>, "the name entry");
		}
	}

	[Fact]
	public void ClosingTheNameEntryReturnsToTheTitleUnregistered()
	{
		using (var run = new GameRun())
		{
			run.Tap("ButtonStart");
			run.Tap("ButtonYes");
			run.WaitFor(Shows<MenuNameEntryContent>, "the name entry");
			run.Tap("ButtonClose");
			run.WaitFor(() => !Shows<MenuNameEntryContent>(), "the name entry closed");
			run.Tap("ButtonStart");
			run.WaitFor(Shows<MenuNameEntryContent>, "the name entry again");
			// Closing the name entry registers no one on the server.
			Assert.Empty(run.Server.Users);
		}
	}
}
