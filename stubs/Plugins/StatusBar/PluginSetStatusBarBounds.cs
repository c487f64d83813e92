// Stand-in of the native status bar plug-in: PluginSetStatusBarBounds (there is no status bar here, so it does nothing).
public static class PluginSetStatusBarBounds
{
	public static void SetStatusBarBounds()
	{
	}
}
