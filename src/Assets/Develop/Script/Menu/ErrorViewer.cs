/// <summary>
/// Decides whether a network round trip failed and builds the error dialog settings to show for it.
/// A failure is either a transport state other than Success or a response header whose resCode is
/// non-zero, and GetConnectionError combines both checks into an optional dialog setting.
/// </summary>
public class ErrorViewer
{
	/// <summary>
	/// True when either the transport or the server header reports an error; the transaction is
	/// checked first and the header is not examined if it already failed.
	/// </summary>
	public static bool IsError(HttpTransaction transaction, WWWReceivedBaseModel.ReceivedHeader header)
	{
		return IsError(transaction) || IsError(header);
	}

	private static bool IsError(HttpTransaction transaction)
	{
		if (transaction.State == eHttpState.Success)
		{
			return false;
		}
		return true;
	}

	private static bool IsError(WWWReceivedBaseModel.ReceivedHeader errorCode)
	{
		if (errorCode.resCode == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Starts invalid and becomes valid on any error. When both checks fail, the header message is
	/// assigned last and replaces the generic network message.
	/// </summary>
	public static Optional<MenuUtil.CommonWindowSetting> GetConnectionError(HttpTransaction transaction, WWWReceivedBaseModel.ReceivedHeader header)
	{
		Optional<MenuUtil.CommonWindowSetting> result = new Optional<MenuUtil.CommonWindowSetting>();
		result.Invalide();
		if (IsError(transaction))
		{
			result.Value = GetHTTPErrorBuilderFromTransaction(transaction);
			result.Valid();
		}
		if (IsError(header))
		{
			result.Value = GetHTTPErrorBuilderFromErrorCode(header);
			result.Valid();
		}
		return result;
	}

	/// <summary>
	/// Transport failures carry no server text, so the same generic network-error body from system
	/// text is used every time.
	/// </summary>
	public static MenuUtil.CommonWindowSetting GetHTTPErrorBuilderFromTransaction(HttpTransaction transaction)
	{
		return new MenuUtil.CommonWindowSetting
		{
			text_body = GameDataManager.SystemText.SearchTextString("win_net_err", MenuUtil.WIN_TEXT_BODY_SUB_ID)
		};
	}

	public static MenuUtil.CommonWindowSetting GetHTTPErrorBuilderFromErrorCode(WWWReceivedBaseModel.ReceivedHeader header)
	{
		MenuUtil.CommonWindowSetting commonWindowSetting = new MenuUtil.CommonWindowSetting();
		// resCode 31 shows the server message alone; every other non-zero code appends a line with
		// an error-code label followed by header.res.
		if (header.resCode == 31)
		{
			commonWindowSetting.text_body = header.msg;
		}
		else
		{
			commonWindowSetting.text_body = header.msg + "\nエラーコード:" + header.res;
		}
		return commonWindowSetting;
	}
}
