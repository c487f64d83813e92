/*
 * Holds the parameter key for the global flag that marks a warp in use.
 */
using UnityEngine;
using Puzzle;

namespace GimmickEvent {
	public static class GimmickParamWarp {
		public static readonly string KEY_USING = "using";
	}
}
