/*
 * Read-only struct of what loading and playing one stage needs: master ID, file path and name,
 * version, layout number, heart cost and closing time.
 */
using System;

namespace APIStructures
{
	/*
	** 進行可能なnormalまたはevent stage情報
	*/
	public struct StageInfo
	{
		public StageInfo( int _stage_masters_id, string _path, string _file_name, int _version, int _layout_no, int _spend_heart, DateTime _close_datetime )
		{
			StageMastersID	= _stage_masters_id;
			Path			= _path;
			FileName		= _file_name;
			Version			= _version;
			LayoutNo		= _layout_no;
			SpendHeart		= _spend_heart;
			CloseDateTime	= _close_datetime;
		}

		public int		StageMastersID	{ get; private set; }
		public string	Path			{ get; private set; }
		public string	FileName		{ get; private set; }
		public int		Version			{ get; private set; }
		public int		LayoutNo		{ get; private set; }
		public int		SpendHeart		{ get; private set; }
		public DateTime CloseDateTime	{ get; private set; }
	}
}
