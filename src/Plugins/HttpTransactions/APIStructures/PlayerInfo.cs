/*
 * Read-only pairing of a player's name and avatar number with one integer whose meaning is left to
 * the caller.
 */
namespace APIStructures
{
	public class PlayerInfo
	{
		public PlayerInfo( string _name, int _avatar_no, int _value )
		{
			Name		= _name;
			AvatarNo	= _avatar_no;
			Value		= _value;
		}

		public string	Name		{ get; private set; }
		public int		AvatarNo	{ get; private set; }
		public int		Value		{ get; private set; }
	}
}
