/*
 * Static helpers for debug pausing, array length checks that tolerate null, GameObject and effect
 * creation, and coroutine bodies that run an action after a delay, once a condition holds, or
 * every frame over a span of time.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections;

public static class Utility
{
	/// <summary>
	/// Because of the Conditional attributes, calls are compiled in only where TRACE or
	/// UNITY_EDITOR is defined; a false comparison pauses the editor through Debug.Break.
	/// </summary>
	[Conditional("TRACE")][Conditional("UNITY_EDITOR")]
	public static void Assert( bool comparison, string msg )
	{
		if ( comparison == false )
		{
			UnityEngine.Debug.Break();
		}
	}

	public static bool IsNullOrEmpty ( Array _array )
	{
		return ( _array == null || _array.Length <= 0 );
	}

	/// <summary>
	/// A null array gives 0 instead of throwing, so callers can loop over a possibly null array
	/// directly.
	/// </summary>
	public static int GetArrayLength ( Array _array )
	{
		return ( Utility.IsNullOrEmpty( _array ) == true ) ? 0 : _array.Length;
	}

	public static GameObject CreateGameObject ( string _name, Transform _parent )
	{
		GameObject obj = new GameObject( _name );
		obj.transform.Reset( _parent );
		return obj;
	}

	public static GameObject CreateGameObjectUI( string _name, Transform _parent )
	{
		GameObject obj  = new GameObject( _name );
		RectTransform trans = obj.AddComponent<RectTransform>();
		trans.Reset( _parent );
		return obj;
	}

	public static void CreateEffect ( string _eff_id, Transform _parent, Vector3 _position )
	{
		CreateEffect( _eff_id, _parent, _position, Vector3.zero );
	}

	public static void CreateEffect ( string _eff_id, Transform _parent, Vector3 _position, Vector3 _rotation )
	{
		// The effect is unloaded inside the load callback whether or not loading or instantiation
		// succeeded; the rotation is Euler angles in degrees.
		GameResourceManager.Load
		(
			eResType.Effect, _eff_id, eResGroup.None,
			( UnityEngine.Object x ) =>
			{
				if ( x != null )
				{
					GameObject go = UnityEngine.Object.Instantiate( x ) as GameObject;
					if ( go != null )
					{
						Transform trans			= go.transform;
						trans.Reset( _parent );
						trans.localPosition		= _position;
						trans.localRotation		= Quaternion.Euler( _rotation );
					}
				}
				GameResourceManager.Unload( eResType.Effect, _eff_id );
			}
		);
	}

	public class Enumerator
	{
		/// <summary>
		/// Counts Time.deltaTime; with _sec 0.1 and frames of about 0.0167 s it waits roughly six
		/// frames. A zero or negative _sec runs _act on the first step with no frame wait.
		/// </summary>
		public static IEnumerator DelayAction( float _sec, Action _act )
		{
			if ( _act == null )
			{
				yield break;
			}

			float elapsed_time = 0.0f;
			while ( elapsed_time < _sec )
			{
				elapsed_time += Time.deltaTime;
				yield return null;
			}

			_act();
		}

		/// <summary>
		/// Polls _cond once per frame; if it already holds, _act runs on the first step.
		/// </summary>
		public static IEnumerator CondAction( Func<bool> _cond, Action _act )
		{
			if ( _act == null )
			{
				yield break;
			}

			while ( _cond() == false )
			{
				yield return null;
			}

			_act();
		}

		/// <summary>
		/// Uses TimeManager.DeltaTime, and clamping makes the last call report exactly _sec and
		/// ratio 1: with _sec 1 and steps of 0.4 the calls are (0.4, 0.4), (0.8, 0.8), (1.0, 1.0).
		/// _on_end follows one frame after the final call, or at once when _act is null or _sec is
		/// not positive.
		/// </summary>
		public static IEnumerator TimeAction( float _sec, Action< float, float > _act, Action _on_end )
		{
			if ( _act != null )
			{
				if ( _sec <= 0.0f )
				{
					_act( 0.0f, 1.0f );
				}
				else
				{
					float past_sec = 0.0f;
					while( past_sec < _sec )
					{
						past_sec = Math.Min( past_sec + TimeManager.DeltaTime, _sec );

						float rat = past_sec / _sec;
						_act( past_sec, rat );

						yield return null;
					}
				}
			}

			if ( _on_end != null )
			{
				_on_end();
			}

			yield break;
		}
	}
}
