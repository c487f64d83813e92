/*
 * Touch input passed to field gimmicks, plus the ordered phases a gimmick event passes through.
 */
using UnityEngine;

namespace GimmickEvent
{
	public struct ControlGimmickParam
	{
		public Vector2 cur_touch_pos;
		public IntVector2 cur_touch_area;
	}

	public enum ePhase
	{
		PreBegin,
		Begin,
		Loop,
		End,
		/// <summary>
		/// The values run from 0 to 4 in declaration order.
		/// </summary>
		Finished,
	}
}
