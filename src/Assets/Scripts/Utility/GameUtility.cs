/*
 * Shared helpers for purchases and display text. CheckAndBuySapphire reports success at once when
 * the sapphire balance covers the cost, and otherwise shows the shortage menu and reports failure
 * through that menu's callback. The other methods format prices, dates, elapsed time and ranks.
 * Date, elapsed-time and rank text choose Japanese or English through IsJapanese, which reads the
 * language from the ApplicationManager singleton and falls back to English when that instance is
 * absent.
 */
using System;
using UnityEngine;

/// <summary>
/// ゲーム共通の補助処理
/// </summary>
public static class GameUtility
{
	/// <summary>
	/// サファイアが足りていれば購入を進め、足りなければ不足メニューを出す
	/// </summary>
	/// <param name="_need_sapphire">必要なサファイア数</param>
	/// <param name="_on_end">true : 購入可能 / false : 不足</param>
	public static void CheckAndBuySapphire( int _need_sapphire, Action<bool> _on_end )
	{
		if( PlayData.PurchaseStatus.SapphireNum >= _need_sapphire )
		{
			if( _on_end != null ) { _on_end( true ); }
			return;
		}

		// On a shortage the false result is not sent here; it is delivered only when the menu
		// invokes the callback passed to it.
		MenuUtil.ShowEmptySapphire( () =>
			{
				if( _on_end != null ) { _on_end( false ); }
			},
			MenuManager.ePriority.IMMEDIATE );
	}

	/// <summary>
	/// 値が無い時の表示
	/// </summary>
	public static string GetInvalidValueText()
	{
		return "---";
	}

	/// <summary>
	/// 数値表示の書式(桁区切り)
	/// </summary>
	public static string GetNumberTextFormat()
	{
		return "{0:#,0}";
	}

	/// <summary>
	/// 月日時分の表示
	/// </summary>
	public static string GetMonthDayHourMinutes( DateTime _date_time )
	{
		if( IsJapanese )
		{
			return _date_time.ToString( "M/d H:mm" );
		}
		return _date_time.ToString( "MMM d H:mm", System.Globalization.CultureInfo.InvariantCulture );
	}

	/// <summary>
	/// 経過時間の表示
	/// </summary>
	/// <param name="_past_sec">経過秒</param>
	/// <param name="_is_update">true : 更新からの経過として表示</param>
	public static string GetPastTimeText( long _past_sec, bool _is_update )
	{
		// Negative input is clamped, so it reads as 0 seconds.
		long sec = Math.Max( _past_sec, 0 );
		long num;
		string unit_jp, unit_en;
		// Picks the largest whole unit and truncates: 7200 seconds gives num 2 in hours, and 5399
		// gives 89 minutes.
		if( sec >= 86400 )		{ num = sec / 86400; unit_jp = "日"; unit_en = "day"; }
		else if( sec >= 3600 )	{ num = sec / 3600; unit_jp = "時間"; unit_en = "hour"; }
		else if( sec >= 60 )	{ num = sec / 60; unit_jp = "分"; unit_en = "minute"; }
		else					{ num = sec; unit_jp = "秒"; unit_en = "second"; }

		if( IsJapanese )
		{
			return string.Format( _is_update ? "{0}{1}前に更新" : "{0}{1}前", num, unit_jp );
		}
		// The English plural s is dropped only when num is 1, so 1 gives "1 minute ago" and 0
		// gives "0 seconds ago".
		return string.Format( _is_update ? "Updated {0} {1}{2} ago" : "{0} {1}{2} ago", num, unit_en, ( num == 1 ) ? "" : "s" );
	}

	/// <summary>
	/// 価格の表示
	/// </summary>
	public static string GetPliceText( int _price, eLanguage _language )
	{
		if( _language == eLanguage.JAPANESE )
		{
			return string.Format( "¥{0:#,0}", _price );
		}
		return string.Format( "${0:#,0}", _price );
	}

	/// <summary>
	/// 順位の表示
	/// </summary>
	public static string GetRankText( int _rank )
	{
		if( IsJapanese )
		{
			return string.Format( "{0}位", _rank );
		}
		string suffix = "th";
		// Ranks whose last two digits are 11, 12 or 13 keep th (111th); any other rank takes its
		// suffix from the last digit, so 1 gives 1st, 22 gives 22nd, 103 gives 103rd and 4 stays
		// 4th.
		if( ( _rank % 100 ) < 11 || ( _rank % 100 ) > 13 )
		{
			switch( _rank % 10 )
			{
				case 1: suffix = "st"; break;
				case 2: suffix = "nd"; break;
				case 3: suffix = "rd"; break;
			}
		}
		return _rank.ToString() + suffix;
	}

	/// <summary>
	/// 日本語で表示するか
	/// </summary>
	private static bool IsJapanese
	{
		get
		{
			ApplicationManager app = AbstractManager<ApplicationManager>.GetInstance();
			// A missing manager counts as not Japanese.
			return ( app != null ) && ( app.Language == eLanguage.JAPANESE );
		}
	}
}
