/*
 * Image wrapper that takes its material and sprites from a UGUIAtlas. The sprite is looked up by
 * name in the atlas, and Awake re-resolves the sprite already on the Image through the atlas. The
 * Image reference comes from CheckImage, which runs in OnValidate, Awake and the editor hook.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageEx : CustomMonoBehaviour
{
	[SerializeField]
	UGUIAtlas m_Atlas;

	[SerializeField]
	string m_SpriteName;

	Image m_image;

	public UGUIAtlas Atlas
	{
		get { return m_Atlas; }
		set
		{
			m_Atlas = value;

			// Setting null keeps the material already on the Image.
			if(value != null)
			{
				m_image.material = value.Material;
			}
		}
	}

	public Image Image
	{
		get { return m_image; }
	}

	public string SpriteName
	{
		get { return m_SpriteName; }
		// Needs an atlas set first, because SetSprite reads m_Atlas. A name missing from the atlas
		// sets the sprite to null.
		set 
		{
			SetSprite(value);
		}
	}

	public float Alpha
	{
		get { return m_image.color.a; }
		set 
		{
			// Color is a struct, so it is copied, changed and written back.
			Color cl = m_image.color;
			cl.a = value;
			m_image.color = cl;
		}
	}

	void OnValidate()
	{
		CheckImage();
	}

	protected override void Awake()
	{
		base.Awake();

		CheckImage();
		if(m_Atlas != null)
		{
			m_image.material = m_Atlas.Material;

			// Replaces the serialized sprite with the atlas sprite of the same name.
			if(m_image.sprite != null)
			{
				this.SpriteName = m_image.sprite.name;
			}
		}
	}

	//---- private 

	void CheckImage()
	{
		m_image = gameObject.AddComponentWithoutDupli<Image>() as Image;
	}

	void SetSprite(string _name)
	{
		m_image.sprite = m_Atlas.GetSprite(_name);
		m_SpriteName = _name;
	}

	//---- editor only

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void Edit_CheckImage()
	{
		CheckImage();
	}
}
