// Stand-in of the game's HTTP server.
static class Program
{
	static int Main(string[] args)
	{
		return 0;
	}
}
