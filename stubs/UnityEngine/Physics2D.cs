// Stand-in of the Unity engine: Collider2D, BoxCollider2D and Physics2D.OverlapPoint (axis-aligned boxes in world space).
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public virtual bool OverlapPoint(Vector2 _point) { return false; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 offset = Vector2.zero;

		public override bool OverlapPoint(Vector2 _point)
		{
			Vector3 p = transform.position;
			Vector3 s = transform.lossyScale;
			float cx = p.x + offset.x * s.x, cy = p.y + offset.y * s.y;
			float hw = System.Math.Abs(size.x * s.x) * 0.5f, hh = System.Math.Abs(size.y * s.y) * 0.5f;
			return _point.x >= cx - hw && _point.x <= cx + hw && _point.y >= cy - hh && _point.y <= cy + hh;
		}
	}

	public static class Physics2D
	{
		// the first live, active and enabled collider that holds the point
		public static Collider2D OverlapPoint(Vector2 _point)
		{
			foreach (Collider2D c in Object.FindObjectsOfType(typeof(Collider2D)))
			{
				if (c.enabled && c.gameObject.activeInHierarchy && c.OverlapPoint(_point)) return c;
			}
			return null;
		}
	}
}
