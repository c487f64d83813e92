using Xunit;

public class TitleTests
{
	[Fact]
	public void BootShowsTitleWithVersionAndNoUserId()
	{
		using (var run = new GameRun())
		{
			string screen = run.WaitForScreen("\"Ver.1.2.0\"");
			Assert.DoesNotMatch(@"UserID\S* ""\d", screen);
		}
	}

	[Fact]
	public void NewUserRegistersAndLogsInToTheField()
	{
		using (var run = new GameRun())
		{
			run.RegisterAndLogin("Bob");
			Assert.Equal("Bob", PlayData.PlayerData.Name);
		}
	}
}
