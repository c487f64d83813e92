/*
 * Read-only struct holding one mail's ID, title and message, filled once by its constructor.
 */
namespace APIStructures
{
	public struct MailDetail
	{
		public MailDetail( int _id, string _title, string _message )
		{
			ID		= _id;
			Title	= _title;
			Message	= _message;
		}
		public int			ID		{ get; private set; }
		public string		Title	{ get; private set; }
		public string		Message	{ get; private set; }
	}
}
