/*
 * Colors a frame gimmick's sprite parts from a color array.
 */
using UnityEngine;

namespace GimmickEvent {
	public class GimmickModelFrame : GimmickModelBase
	{
		[SerializeField]
		private GameObject[] m_ObjSpriteArray = new GameObject[3];
		
		public ImageEx[] SpriteArray { get; private set; }
		
		
		// =======================================
		// system function
		
		private void Awake()
		{
			// Builds an ImageEx array parallel to the serialized objects; each object must have
			// one.
			if(m_ObjSpriteArray != null) {
				int count = m_ObjSpriteArray.Length;
				SpriteArray = new ImageEx[count];
				for(int ii = 0; ii < count; ++ii) {
					SpriteArray[ii] = m_ObjSpriteArray[ii].GetComponent<ImageEx>();
				}
			}
		}
		
		// =============================================================
		
		public void SetColor(Color[] _color_array) {
			// Only the shorter of the two lengths is applied: two colors on three sprites leave
			// the third unchanged, and extra colors are ignored.
			int check_count = Mathf.Min(Utility.GetArrayLength(_color_array), Utility.GetArrayLength(SpriteArray));
			for(int index = 0; index < check_count; index++) {
				SpriteArray[index].Image.color = _color_array[index];
			}
		}
	}
}
