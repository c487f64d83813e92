/*
 * Marks a map chip that SetupClones removes from cloned layers and can start the chip's animation
 * partway in. Start advances the Animator once by m_DelayAnimation seconds and then destroys this
 * component, so its flag can only be read before that.
 */
using UnityEngine;

public class PuzzleMapChipAttribute : MonoBehaviour
{
	//==============================================================
	// 状態
	//==============================================================
	[SerializeField]
	private bool	m_IsNotDuplicate = false;
	public bool IsNotDuplicate	{ get { return m_IsNotDuplicate; } }
	[SerializeField]
	private float	m_DelayAnimation = 0f;

	//==============================================================
	// 公開関数
	//==============================================================
	// Use this for initialization
	void Start()
	{
		if( m_DelayAnimation > 0f ) {
			var animator = GetComponent<Animator>();
			if( animator != null ) {
				animator.Update( m_DelayAnimation );
			}
		}

		Destroy( this );
	}
}
