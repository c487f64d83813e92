/*
 * Common MonoBehaviour base for gimmick view components; it adds no behavior.
 */
using UnityEngine;

using Puzzle;
using GimmickParam = GimmickParamContainer;

namespace GimmickEvent
{
	public class GimmickModelBase : MonoBehaviour {
		public GimmickModelBase() : base() {
		}
	}
}
