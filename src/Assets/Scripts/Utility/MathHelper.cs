/*
 * Angle constants and interpolation helpers for vectors and floats, plus the signed angle between
 * two 2D vectors. The Vector2 and Vector3 EaseOutCubic overloads take their weight from the float
 * overload run from 0 to 1, so all three follow one curve. No ratio is clamped, so values outside
 * 0 to 1 extrapolate past the end points.
 */
using UnityEngine;

/// <summary>
/// 数学関連の補助
/// </summary>
public static class MathHelper
{
	/// <summary>円周率の2倍(ラジアン)</summary>
	public const float PI_2		= 6.28318531f;
	/// <summary>180度</summary>
	public const float DEG_PI	= 180.0f;
	/// <summary>360度</summary>
	public const float DEG_PI_2	= 360.0f;
	/// <summary>90度</summary>
	public const float DEG_PI_H	= 90.0f;

	/// <summary>
	/// 線形補間
	/// </summary>
	public static Vector3 Lerp( Vector3 _from, Vector3 _to, float _rat )
	{
		return _from + ( _to - _from ) * _rat;
	}

	/// <summary>
	/// 3次の加速補間
	/// </summary>
	public static Vector3 EaseInCubic( Vector3 _from, Vector3 _to, float _rat )
	{
		// The weight is t cubed: t = 0.5 gives 0.125, so motion starts slowly.
		return _from + ( _to - _from ) * ( _rat * _rat * _rat );
	}

	/// <summary>
	/// 3次の減速補間
	/// </summary>
	public static Vector3 EaseOutCubic( Vector3 _from, Vector3 _to, float _rat )
	{
		return _from + ( _to - _from ) * EaseOutCubic( 0.0f, 1.0f, _rat );
	}

	/// <summary>
	/// 3次の減速補間
	/// </summary>
	public static Vector2 EaseOutCubic( Vector2 _from, Vector2 _to, float _rat )
	{
		return _from + ( _to - _from ) * EaseOutCubic( 0.0f, 1.0f, _rat );
	}

	/// <summary>
	/// 3次の減速補間
	/// </summary>
	public static float EaseOutCubic( float _from, float _to, float _rat )
	{
		float inv = 1.0f - _rat;
		// The weight is 1 - (1 - t)^3: t = 0.5 gives 1 - 0.125 = 0.875, so most of the motion
		// happens early.
		return _from + ( _to - _from ) * ( 1.0f - inv * inv * inv );
	}

	/// <summary>
	/// 原点と2点を結んだ角度(度、反時計回りが正)
	/// </summary>
	public static float CalculateAngle( Vector2 _from, Vector2 _to )
	{
		// Atan2 of the cross and dot products gives the signed angle from _from to _to in -180 to
		// 180 degrees; (1,0) to (0,1) gives cross 1 and dot 0, so 90.
		float cross = _from.x * _to.y - _from.y * _to.x;
		float dot = _from.x * _to.x + _from.y * _to.y;
		return (float)System.Math.Atan2( cross, dot ) * Mathf.Rad2Deg;
	}
}
