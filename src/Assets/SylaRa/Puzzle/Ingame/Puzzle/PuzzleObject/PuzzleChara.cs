/*
 * Builds the player character from layout data through the base class with no atlas, so only a
 * prefab can create its model, then fits that model under the model root at player depth and
 * one-area scale.
 */
using UnityEngine;


public class PuzzleChara : PuzzleObjectBase
{
	[SerializeField]
	private Transform m_TransCenter = null;

	[SerializeField]
	private Transform m_TransModelRoot = null;


	public PuzzleChara()
		: base(){}

	void Start()
	{
	}

	public bool Build(PuzzleStageController.PuzzleObjectData _pzl_obj_data, GimmickParamContainer _shared_param)
	{
		base.Build(_pzl_obj_data, _shared_param, null);
		return true;
	}

	protected override void PostCreateObjectFromPrefab(GameObject _go)
	{
		// Set before the base class attaches NoRotation to m_trans_center, so the rotation control
		// goes on this serialized center instead of the root.
		m_trans_center = m_TransCenter;

		if (GimmickObject != null)
		{
			GimmickObject.transform.Reset(m_TransModelRoot);
			_go.transform.localScale = Vector3.one;

			GimmickObject.SetLayerAllChildren(m_TransCenter.gameObject.layer);
			m_trans_center.SetZ(PuzzleConfig.PLAYER_POS_Z);
			m_trans_center.localScale = new Vector3
			(
				(float)PuzzleConfig.AREA_LENGTH, 
				(float)PuzzleConfig.AREA_LENGTH,
				(float)PuzzleConfig.AREA_LENGTH
			);
		}

		base.PostCreateObjectFromPrefab(_go);
	}
}
