/*
 * Holds the app's version numbers as static values and returns them as text, as a packed integer
 * and as an Android build code.
 */
using UnityEngine;

public static class Version
{
	public static readonly int	majorVersion	= 1;
	public static readonly int	minorVersion	= 2;
	public static readonly int	patchVersion	= 0;
	private static readonly int	androidVersionCode	= 16;

	/// <summary>
	/// Static initializers run in textual order, so these two fields see the version parts already
	/// set.
	/// </summary>
	private static readonly string	s_version_text	= string.Format( "{0}.{1}.{2}", majorVersion, minorVersion, patchVersion );
	/// <summary>
	/// Packs 1.2.0 as 100*1 + 10*2 + 0 = 120; the digits stay distinct only while minor and patch
	/// are each 0 to 9.
	/// </summary>
	private static readonly int		s_version_number= 100 * majorVersion + 10 * minorVersion + patchVersion;

	public static string GetVersionText ()
	{
		return s_version_text;
	}

	public static int GetVersionNumber ()
	{
		return s_version_number;
	}

	public static int GetAndroidVersionCode ()
	{
		return androidVersionCode;
	}
}
