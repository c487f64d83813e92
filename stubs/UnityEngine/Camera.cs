// Stand-in of the Unity engine: Camera and CameraClearFlags (an orthographic camera mapping screen to world linearly).
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Nothing = 4 }

	public class Camera : Behaviour
	{
		public int cullingMask = -1;
		public float depth;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		// world units from the view's centre to its top edge (NGUI's cameras use 1)
		public float orthographicSize = 1f;

		float PixelsPerUnit { get { return Screen.height * rect.height * 0.5f / orthographicSize; } }
		Vector2 ViewCentre { get { return new Vector2(Screen.width * (rect.x + rect.width * 0.5f), Screen.height * (rect.y + rect.height * 0.5f)); } }

		public Vector3 ScreenToWorldPoint(Vector3 _pos)
		{
			Vector3 cam = transform.position;
			Vector2 c = ViewCentre;
			float ppu = PixelsPerUnit;
			return new Vector3(cam.x + (_pos.x - c.x) / ppu, cam.y + (_pos.y - c.y) / ppu, cam.z + _pos.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 _pos)
		{
			Vector3 cam = transform.position;
			Vector2 c = ViewCentre;
			float ppu = PixelsPerUnit;
			return new Vector3(c.x + (_pos.x - cam.x) * ppu, c.y + (_pos.y - cam.y) * ppu, _pos.z - cam.z);
		}
	}
}
