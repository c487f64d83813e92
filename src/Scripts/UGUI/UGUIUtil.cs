/*
 * Creates ImageEx objects under a parent, optionally assigning an atlas and sprite name.
 */
using UnityEngine;

public class UGUIUtil
{
	public static ImageEx CreateImageEx(
		UGUIAtlas _atlas, 
		string _spr_name,
		Transform _parent)
	{
		ImageEx image = UGUIUtil.CreateImageEx(_parent);

		// Atlas must be set before SpriteName, because the sprite lookup reads the atlas.
		image.Atlas = _atlas;
		image.SpriteName = _spr_name;

		return image;
	}

	public static ImageEx CreateImageEx(
		Transform _parent)
	{
		GameObject go = Utility.CreateGameObject("Image", _parent);

		return go.AddComponent<ImageEx>();
	}
}
