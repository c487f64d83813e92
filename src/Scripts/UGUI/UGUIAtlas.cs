/*
 * Holds a material and a serialized sprite list, and finds sprites by name through a name-to-index
 * map built from that list. The map is rebuilt in Awake and in GetSprite whenever its count
 * differs from the list count.
 */
using UnityEngine;
using System.Collections.Generic;

public class UGUIAtlas : MonoBehaviour
{
	#region variables

	[SerializeField]
	Material m_Material;

	[SerializeField]
	List<Sprite> m_SpriteList = new List<Sprite> ();

	/// <summary>
	/// Runtime map from sprite name to list index. It is not serialized, so it starts empty after
	/// loading.
	/// </summary>
	Dictionary<string, int> m_spr_indices = new Dictionary<string, int>();

	#endregion

	#region functions

	public Material Material
	{
		get { return m_Material; }
		set 
		{ 
			m_Material = value;
		}
	}

	public Sprite[] SpriteList
	{
		// Returns a copy, so changing the array does not change the atlas.
		get { return m_SpriteList.ToArray(); }
	}

	void Awake()
	{
		// 長さが一致しない場合、データは変更されている
		if(m_spr_indices.Count != m_SpriteList.Count)
		{
			MarkSpriteListAsChanged();
		}
	}

	/// <summary>
	/// Null entries are skipped. For example, [a, null, b] gives {a:0, b:2}: the counts stay 2 and
	/// 3, so every lookup rebuilds the map. A repeated sprite name makes Dictionary.Add throw.
	/// </summary>
	void MarkSpriteListAsChanged()
	{
		m_spr_indices.Clear();

		int spr_cnt = m_SpriteList.Count;

		for (int spr_idx = 0; spr_idx < spr_cnt; ++spr_idx)
		{
			Sprite spr = m_SpriteList[spr_idx];

			if (spr == null)
			{
				continue;
			}

			m_spr_indices.Add(spr.name, spr_idx);
		}
	}

	/// <summary>
	/// Only the counts are compared, so replacing a sprite without changing the count keeps the old
	/// names until the count differs. An unknown name returns null.
	/// </summary>
	public Sprite GetSprite (string _name)
	{
		// 長さが一致しない場合、データは変更されている
		if( m_spr_indices.Count != m_SpriteList.Count )
		{
			MarkSpriteListAsChanged();
		}
		
		Sprite spr = null;
		
		if (m_spr_indices.ContainsKey(_name))
		{
			int spr_idx = m_spr_indices[_name];

			spr = m_SpriteList[spr_idx];
		}
		
		return spr;
	}

	//---- editor only

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void Editor_SetSprites( Sprite[] _sprites )
	{
		// The map is not rebuilt here. The count check rebuilds it later only if the length
		// changed.
		m_SpriteList.Clear();

		m_SpriteList.AddRange(_sprites);
	}

	#endregion
}
