/*
 * Shows a block maker's remaining count as a number sprite, drawn red when the count is negative.
 */
using UnityEngine;

namespace GimmickEvent {
    public class GimmickModelBlockMaker : GimmickModelBase
    {
        [SerializeField]
        private GameObject m_ObjLabel = null;

        private ImageEx ImageLabel { get; set; }


        // =======================================
        // system function

        private void Awake()
        {
            // m_ObjLabel must be assigned in the inspector and carry an ImageEx component.
            ImageLabel = m_ObjLabel.GetComponent<ImageEx>();
        }


        // =======================================
        // public function

        public void SetRemainNum(int _num)
        {
            // The sign only picks the color: -3 shows as 3 in red, and 3 shows as 3 in white.
            int num = Mathf.Abs(_num);
	
			ImageLabel.SpriteName = PuzzleConfig.CreateNumberSprite(num);

			Color color = Color.white;
			if(_num < 0) {
				color = Color.red;
			}
			ImageLabel.Image.color = color;
        }
    }
}
