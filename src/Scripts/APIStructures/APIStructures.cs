/*
 * Shared API data shapes: a ranking page type and enums for notices, present sending, ranking
 * history and ranking scope.
 */
using System;

namespace APIStructures
{
	/// <summary>
	/// One ranking result: the listed entries, the player's own entry and the time the ranking was
	/// updated.
	/// </summary>
	public struct RankerSet<T>
	{
		public T[] RankerInfoArray;
		public T PlayerInfo;
		public DateTime UpdateTime;
	}

	public enum eNoticeType
	{
		NOTICE,
		EVENT,
		IMPORTANT,
		APOLOGY,
	}

	public enum ePresentSendType
	{
		NONE,
		NOT_YET,
		SENT,
		CANCEL,
	}

	public enum eRankingLogType
	{
		CURRENT,
		BEFORE_ONE,
		BEFORE_TWO,
		BEFORE_THREE,
	}

	public enum eRankingType
	{
		NONE,
		WORLD,
		FRIEND,
		/// <summary>
		/// NUM equals 3, the count of the entries before it.
		/// </summary>
		NUM,
	}
}
