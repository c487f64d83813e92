/*
 * Viewer that places an Animation under a root and keeps replaying the selected clip. It swaps
 * clips in and out of the Animation, setting the legacy flag that the Animation component needs.
 */
using UnityEngine;
using App.Utility;

public class MotionViewer : MonoBehaviour {
	public Transform		m_root;
	
	public Animation		m_animation;
	public AnimationClip[]	m_clips;

	public int m_sel_idx;

	void Start () 
	{
		m_animation.transform.SetParent( m_root );
		SetIndex( m_sel_idx );
	}

	void OnDestroy()
	{
		// Clears the legacy flag on every clip when the viewer is destroyed.
		foreach( var clip in m_clips )
		{
			clip.legacy = false;
		}
	}

	void Update () 
	{
		if(m_animation == null)
		{
			return;
		}

		// Restarts the selected clip whenever it stops, so it loops whatever its wrap mode is.
		if(!m_animation.IsPlaying(m_clips[m_sel_idx].name))
		{
			m_animation.Play(m_clips[m_sel_idx].name);
		}
	}

	/// <summary>
	/// _idx must be a valid index into m_clips. The previous clip is removed and marked non-legacy
	/// before the new one is added under its own name.
	/// </summary>
	public void SetIndex( int _idx )
	{
		if( m_clips == null ){
			return;
		}

		var clip = m_animation.clip;

		if( m_animation.clip != null){
			clip.legacy = false;
			m_animation.RemoveClip( clip );
		}

		m_sel_idx = _idx;

		var sel_clip = m_clips[m_sel_idx];

		if( sel_clip == null )
		{
			return;
		}

		sel_clip.legacy = true;
		m_animation.AddClip( sel_clip, sel_clip.name );
	}
}
