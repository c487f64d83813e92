/*
 * Title screen steps, numbered from 0 in declaration order.
 */
namespace TitleTask
{
	public enum eTitlePrio
	{
		LINK_SNS,
		NAME_INPUT,
		REGISTER,
		SELECT_AVATAR,
		LOGIN,
		LOAD,
		RETURN_PUZZLE,
	}
}
