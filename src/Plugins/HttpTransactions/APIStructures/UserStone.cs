/*
 * Mutable pair of stone counts; both are 0 in a default instance.
 */
namespace APIStructures
{
	public struct UserStones
	{
		public int PossessNumber {get;set;}
		public int PossessNumberFree {get;set;}
	}
}
