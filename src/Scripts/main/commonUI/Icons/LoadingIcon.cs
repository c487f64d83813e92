/*
 * Shows a spinning loading texture. Begin saves the widget's current size, swaps in the loading
 * texture, resizes it and starts a looping rotation. End puts in the final texture, then either
 * makes it pixel perfect or restores the saved size, and stops the rotation. Begin must run before
 * End without pixel perfect, or the saved size is still zero and the widget ends up 0 by 0.
 */
using UnityEngine;

/// <summary>
/// ローディングオブジェクト(アイコン)
/// ロード途中でBeginで開始して、ロードが終わったらEndを呼び出す
/// あとはLoadingIcon側で、上手くやる
/// 　OnEnableが始めてのメソッドで、ナイーブなAwakeとかStartなメソッドを記述されるとアイコンが表示されず、結構ハマるかもしれない
/// </summary>
[ExecuteInEditMode]
public class LoadingIcon : MonoBehaviour
{
	#region DataMember
	/// <summary>
	/// Saved at each Begin, so calling Begin twice in a row saves the loading size instead of the
	/// original one.
	/// </summary>
	private IntVector2 m_size_cache = IntVector2.zero;	//!< テクスチャのサイズキャッシュ(非表示設定時にサイズをぶっ壊してしまう時があるため、キャッシュで制御)
	private TweenRotation m_twn_rot;	//!< 回転トゥイーン

	#region SerializeField
	[SerializeField][HideInInspector]
	private UITexture m_Texture;	//!< 回転させるテクスチャ
	#endregion SerializeField

	#region PublicMethod
	public UITexture Texture
	{
		get
		{
			return this.m_Texture;
		}
	}
	#endregion PublicMethod

	#region PrivateMethod
	private void OnEnable()
	{
		// Looks up the UITexture only on the same object; ExecuteInEditMode lets this fill the
		// field in the editor too.
		if(this.m_Texture == null)
		{
			// ここで子要素を探すのはおかしいからね
			this.m_Texture = this.GetComponent<UITexture>();
		}
	}
	#endregion PrivateMethod
	#endregion DataMember

	#region PublicMethod
	/// <summary>
	/// ローディング開始
	/// </summary>
	public void Begin(Vector2 _size, Texture _texture)
	{
		// サイズキャッシュ
		this.m_size_cache = new IntVector2(this.m_Texture.width, this.m_Texture.height);
		// テクスチャ変更
		this.m_Texture.mainTexture = _texture;

		// サイズ変更
		this.m_Texture.width	= (int)(_size.x);
		// Sizes are truncated to whole pixels, so 63.9 becomes 63.
		this.m_Texture.height	= (int)(_size.y);

		// ローディングアニメーションの開始
		this.m_twn_rot = TweenRotation.Begin(this.gameObject, 1.0f, Quaternion.identity);
		// Turns one full turn per second (0 to -360 on z) and repeats until End.
		this.m_twn_rot.style = UITweener.Style.Loop;
		this.m_twn_rot.to	= new Vector3(0.0f, 0.0f, -360.0f);
		this.m_twn_rot.from	= Vector3.zero;
	}

	/// <summary>
	/// ローディング終了
	/// </summary>
	/// <param name="_texture"> 終了時に適用するテクスチャ </param>
	/// <param name="_is_pixel_perfect"> ドット絵にして終わるかテクスチャサイズにして終わるかを設定 </param>
	public void End(Texture _texture, bool _is_pixel_perfect)
	{
		// テクスチャ変更
		this.m_Texture.mainTexture = _texture;

		// サイズ変更
		if(_is_pixel_perfect)
		{
			// Pixel Perfectにする
			this.m_Texture.MakePixelPerfect();
		}
		else
		{
			// ハンドルの大きさにする
			this.m_Texture.width	= this.m_size_cache.x;
			// Restores the size saved by the last Begin.
			this.m_Texture.height	= this.m_size_cache.y;
		}

		// 回転の終了 
		this.transform.localRotation = Quaternion.identity;

		if(this.m_twn_rot != null)
		{
			// Rotation is reset before the tween is disabled, so the final texture is shown
			// upright.
			this.m_twn_rot.enabled = false;
		}
	}
	#endregion PublicMethod
}
