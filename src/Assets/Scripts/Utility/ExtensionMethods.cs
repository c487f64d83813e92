/*
 * Extension helpers for Unity transforms, game objects and arrays: they reset a transform under a
 * parent, overwrite one local position axis, get or add a component, apply a layer to a whole
 * hierarchy, and return an array length that treats null as 0.
 */
using System;
using UnityEngine;

/// <summary>
/// Unityの型などへの拡張メソッド
/// </summary>
public static class ExtensionMethods
{
	/// <summary>
	/// 親を設定し、ローカルの位置・回転・スケールを初期化する
	/// </summary>
	public static void Reset( this Transform _trans, Transform _parent = null )
	{
		// The parent is set first, so the zeroed position, identity rotation and unit scale
		// written next are relative to the new parent; a null parent places the transform at the
		// scene root.
		_trans.SetParent( _parent );
		_trans.localPosition = Vector3.zero;
		_trans.localRotation = Quaternion.identity;
		_trans.localScale = Vector3.one;
	}

	/// <summary>
	/// ローカル位置のXを設定
	/// </summary>
	public static void SetX( this Transform _trans, float _x )
	{
		// Vector3 is a struct, so the position is copied, edited and assigned back as a whole.
		Vector3 pos = _trans.localPosition;
		pos.x = _x;
		_trans.localPosition = pos;
	}

	/// <summary>
	/// ローカル位置のZを設定
	/// </summary>
	public static void SetZ( this Transform _trans, float _z )
	{
		Vector3 pos = _trans.localPosition;
		pos.z = _z;
		_trans.localPosition = pos;
	}

	/// <summary>
	/// コンポーネントを取得し、無ければ追加する
	/// </summary>
	public static T AddComponentWithoutDupli<T>( this GameObject _go ) where T : Component
	{
		T comp = _go.GetComponent<T>();
		if( comp == null )
		{
			comp = _go.AddComponent<T>();
		}
		return comp;
	}

	/// <summary>
	/// 子供も含めてレイヤーを設定
	/// </summary>
	public static void SetLayerAllChildren( this GameObject _go, int _layer )
	{
		_go.layer = _layer;
		// Iterating a Transform yields only its direct children; the recursive call reaches every
		// deeper level.
		foreach( Transform child in _go.transform )
		{
			child.gameObject.SetLayerAllChildren( _layer );
		}
	}

	/// <summary>
	/// 配列の長さ(nullなら0)
	/// </summary>
	public static int GetArrayLength( this Array _array )
	{
		return ( _array == null ) ? 0 : _array.Length;
	}
}
