/*
 * Drives a warp gimmick's visuals: Awake caches the body and effect images, Start hides the
 * effect, SetBodyType picks the body sprite, SetUsingState starts or stops a looping
 * expand-and-fade effect, and ShowEffect spawns a one-off particle effect under the execution
 * root.
 */
using UnityEngine;

using System.Collections;

namespace GimmickEvent
{
	public class GimmickModelWarp : GimmickModelBase
	{
		public ImageEx Sprite { get; private set;  }
		public ImageEx SpriteEff { get; private set;  }

		[SerializeField]
		private GameObject m_ObjSprite = null;

		[SerializeField]
		private GameObject m_ObjEff = null;

		[SerializeField]
		private GameObject m_ObjEffExe = null;

		[SerializeField]
		private Transform m_ExeRoot = null;


		private void Awake()
		{
			Sprite = m_ObjSprite.GetComponent<ImageEx>();
			SpriteEff = m_ObjEff.GetComponent<ImageEx>();
		}

		private void Start()
		{
			m_ObjEff.SetActive(false);
		}

		public void SetBodyType(int _obj_id)
		{
			Sprite.SpriteName = PuzzleConfig.CreateSpriteName(_obj_id);
		}

		public void SetUsingState(bool _is_using)
		{
			if (_is_using)
			{
				StartCoroutine(Expand());
			}
			else 
			{
				StopAllCoroutines();
				m_ObjEff.SetActive(false);
			}
		}

		/// <summary>
		/// Runs until SetUsingState(false) stops all coroutines; alpha falls from 0.5 at tween
		/// start to 0 at its end.
		/// </summary>
		private IEnumerator Expand()
		{
			m_ObjEff.SetActive(true);
			var ts = m_ObjEff.GetComponent<TweenScale>();
			ts.ResetToBeginning();	
			ts.PlayForward();

			while (true)
			{
				SpriteEff.Alpha = (1.0f - ts.tweenFactor) * 0.5f;
				yield return null;
			}
		}

		public void ShowEffect()
		{
			GameObject effObj = Object.Instantiate(m_ObjEffExe) as GameObject;
			effObj.transform.Reset(m_ExeRoot);
			effObj.SetLayerAllChildren(m_ExeRoot.gameObject.layer);

			// Only an effect with a ParticleSystem on its root is destroyed, after that system's
			// duration.
			ParticleSystem ps = effObj.GetComponent<ParticleSystem>();
			if (ps != null)
			{
				Object.Destroy(effObj, ps.duration);
			}
		}
	}
}
