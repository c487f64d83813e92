/*
 * Shows a picture assigned at run time inside a frame; Depth keeps the frame one layer above the
 * picture, and CreateTexture swaps in a new texture.
 */
using UnityEngine;

//=========================================================================================
//  汎用アイコン(SNS のフレンドアイコンなど、後からテクスチャを貼る)
//=========================================================================================
public class CommonIcon : MonoBehaviour
{
	#region SerializeField
	[SerializeField]
	private UITexture m_TextureIcon;	//!< アイコンのテクスチャー
	[SerializeField]
	private UISprite m_SpriteFrame;		//!< 枠(アイコンの一つ上に描く)
	#endregion SerializeField

	#region PublicMethod
	/// <summary>
	/// 描画深度(枠は +1)
	/// </summary>
	public int Depth
	{
		get
		{
			// With no texture widget, depth reads as 0, and setting it moves only the frame.
			return ( this.m_TextureIcon != null ) ? this.m_TextureIcon.depth : 0;
		}
		set
		{
			if( this.m_TextureIcon != null )
			{
				this.m_TextureIcon.depth = value;
			}
			if( this.m_SpriteFrame != null )
			{
				this.m_SpriteFrame.depth = value + 1;
			}
		}
	}

	/// <summary>
	/// テクスチャを設定
	/// </summary>
	public void CreateTexture( Texture2D _texture )
	{
		// A null texture leaves whatever texture is already shown.
		if( _texture == null || this.m_TextureIcon == null )
		{
			return;
		}
		this.m_TextureIcon.mainTexture = _texture;
	}
	#endregion PublicMethod
}
