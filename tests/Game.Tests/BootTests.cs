using Xunit;

public class BootTests
{
	[Fact]
	public void GameAssemblyLoads()
	{
		Assert.NotNull(typeof(AnimationOrTween.Direction).Assembly);
	}
}
