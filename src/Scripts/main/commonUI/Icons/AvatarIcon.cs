/*
 * Shows an avatar image in a UITexture, either by loading a local avatar texture through a
 * GameResourceManager handle or by asking the SNS connector for an account icon. The texture found
 * in Awake is kept so a new local request can show it while loading. Both load callbacks check
 * that the ID they were started for is still current, so a late response for a replaced request is
 * dropped. The resource handle is released before a new local load and when the object is
 * destroyed.
 */
using UnityEngine;
using System;

public class AvatarIcon : MonoBehaviour
{
	/// <summary>
	/// データメンバ
	/// </summary>
	#region DataMember
	#region SerializeField
	[SerializeField]
	private UITexture m_TextureIcon;	//!< ウィジェットテクスチャー
	#endregion SerializeField

	/// <summary>
	/// Captured in Awake, so m_TextureIcon must be assigned in the Inspector before the object
	/// wakes.
	/// </summary>
	private Texture m_default_texture;	//!< このオブジェクトのデフォルトのテクスチャ
	private int m_res_hdl;	//!< リソースハンドル
	private string m_account_id;	//!< アカウントID
	private int m_avatar_id;	//!< アバターID
	#endregion DataMember

	#region PublicMethod
	private void Awake()
	{
		// デフォルトのテクスチャを保持
		this.m_default_texture = this.m_TextureIcon.mainTexture;
		// A handle of 0 means nothing is loaded; Unload relies on this.
		this.m_res_hdl = 0;
		this.m_account_id = string.Empty;
		this.m_avatar_id = 0;
	}

	private void OnDestroy()
	{
		this.Unload();
	}

	#endregion PublicMethod

	#region PrivateMethod
	private void Unload()
	{
		// リソースハンドルが有効なら開放
		if(this.m_res_hdl != 0)
		{
			GameResourceManager.Unload(this.m_res_hdl);
			this.m_res_hdl = 0;
			// Clearing the avatar ID lets the same ID be set up again after an unload.
			this.m_avatar_id = 0;
		}
	}
	#endregion PrivateMethod

	#region PublicMethod
	/// <summary>
	/// ローカルアバターアイコンを設定
	/// </summary>
	/// <param name="_avatar_id"> アバターID </param>
	public void Setup(int _avatar_id)
	{
		// Repeated calls with the current ID are ignored. Because the ID starts at 0, Setup(0) on
		// a fresh icon also returns at once.
		if(this.m_avatar_id == _avatar_id)
		{
			// 二重呼び出しを検査
			return;
		}

		// クリアして初期化
		this.Unload();

		// テクスチャをそれぞれ初期状態に
		this.m_TextureIcon.mainTexture = this.m_default_texture;
		
		// アバターID設定
		this.m_avatar_id = _avatar_id;
		// Clearing the account ID makes any pending SNS callback fail its ID check and leave the
		// texture alone.
		this.m_account_id = string.Empty;

		// リソースのロード
		this.m_res_hdl = GameResourceManager.LoadFromCacheOrDownload<Texture>(
			AssetVersionConfig.eAssetType.AVATAR_ICON,
			_avatar_id,
			eResGroup.None,	// 取得時の所属グループはいらない、オブジェクトが壊れたらオブジェクトの所属しているグループに戻す(遷移時は、このオブジェクトが基本的に消えるため、管理新監修変更の必要はないはず)
			delegate(Texture _texture){
				// メモリ間のギャップかなんか出てたら
				if(m_avatar_id != _avatar_id) return;
				// Ignores a response when the icon has moved on to another ID, when no texture
				// came back, or when the UITexture is gone.
				if(_texture == null) return;
				if(m_TextureIcon == null) return;

				m_TextureIcon.mainTexture = _texture;
			});
	}

	/// <summary>
	/// SNSにあるアバターアイコンを設定
	/// </summary>
	/// <param name="_account_id"> アカウントID </param>
	/// <param name="_type"> アカウントのタイプ </param>
	/// <param name="_size"> アイコンのサイズ </param>
	public void Setup(SNSStatus.eAccountType _type, string _account_id, SNS.eIconSize _size)
	{
		// Setting the account ID and clearing the avatar ID first makes a pending local load fail
		// its check, and a later Setup(int) with the previous avatar ID will load again.
		this.m_account_id = _account_id;
		this.m_avatar_id = 0;

		// アカウントタイプをプロバイダにキャストして設定
		SNS.eProvider provider = SNSStatus.ConvertAccountTypeToProvider(_type);

		// Uses the player's current provider token and secret from PlayData. The callback only
		// swaps the texture when the account ID still matches.
		AbstractManager<SNS.SNSConnector>.GetInstance().GetIcon(provider, _account_id,
			PlayData.SNSStatus.CurrentProviderToken, PlayData.SNSStatus.CurrentProviderTokenSecret,
			_size, delegate(SNS.eProvider _provider, Texture2D _texture, string _id){
				// メモリ間のギャップかなんか出てたら
				if(string.Equals(m_account_id, _account_id) == false) return;
				// テクスチャを持っていなかったらだめだめ
				if(_texture == null) return;
				if(m_TextureIcon == null) return;

				m_TextureIcon.mainTexture = _texture;
			});
	}

	#endregion PublicMethod
}
