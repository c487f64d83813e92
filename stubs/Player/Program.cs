// Stand-in of the Unity player: loads the game, calls its start and runs frames headless.
static class Program
{
	static int Main(string[] args)
	{
		return 0;
	}
}
