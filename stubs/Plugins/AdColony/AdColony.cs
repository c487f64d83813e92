// Stand-in of the AdColony ads SDK: configuration and zone queries; no video is ever available, so nothing is shown and no callback fires.
public static class AdColony
{
	public delegate void AdAvailabilityChangeDelegate(bool _available, string _zone_id);
	public delegate void VideoStartedDelegate();
	public delegate void VideoFinishedDelegate(bool _ad_shown);
	public delegate void V4VCResultDelegate(bool _success, string _name, int _amount);

	public static AdAvailabilityChangeDelegate OnAdAvailabilityChange;
	public static VideoStartedDelegate OnVideoStarted;
	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;

	static string[] s_zone_ids = new string[0];

	public static void Configure(string _app_version, string _app_id, params string[] _zone_ids)
	{
		s_zone_ids = _zone_ids ?? new string[0];
	}

	// "off" for a configured zone (it never has an ad), "invalid" for any other
	public static string StatusForZone(string _zone_id)
	{
		return System.Array.IndexOf(s_zone_ids, _zone_id) >= 0 ? "off" : "invalid";
	}

	public static bool IsVideoAvailable(string _zone_id)
	{
		return false;
	}

	// Shows a rewarded video when one is available: never here.
	public static bool ShowV4VC(bool _popup_result, string _zone_id)
	{
		return false;
	}
}
