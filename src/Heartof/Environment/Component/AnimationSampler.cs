/*
 * Plays a legacy Animation clip by sampling it by hand each frame instead of using the Animation
 * component's own playback. Play reuses or adds a single sampler on the animation's GameObject,
 * picks the named or default clip, sets the start time, samples once and enables the sampler.
 * Update then moves the time by real delta time, forward or backward and clamped to the clip
 * length, samples again, and disables itself when the end it is heading for is reached.
 */
using UnityEngine;
/// <summary>
/// レガシーAnimationのクリップを手動でサンプリングして再生する
/// (Animation自体は無効のままでよい)
/// </summary>
public class AnimationSampler : MonoBehaviour
{
    Animation m_animation = null;
    AnimationClip m_clip = null;
    float m_time = 0.0f;
    bool m_is_forward = true;

    /// <summary>
    /// 再生中のクリップの長さ(秒)
    /// </summary>
    public float AnimationLength
    {
        get { return (m_clip != null) ? m_clip.length : 0.0f; }
    }

    /// <summary>
    /// 再生開始
    /// </summary>
    /// <param name="_anim">対象のAnimation</param>
    /// <param name="_clip_name">クリップ名(nullならデフォルトクリップ)</param>
    /// <param name="_is_forward">true : 順再生 / false : 逆再生</param>
    /// <param name="_is_restart">true : 先頭(逆再生なら末尾)から再生しなおす</param>
    /// <returns>サンプラー(再生するクリップが無ければnull)</returns>
    public static AnimationSampler Play(Animation _anim, string _clip_name, bool _is_forward, bool _is_restart)
    {
        if (_anim == null)
        {
            return null;
        }
        AnimationClip clip = string.IsNullOrEmpty(_clip_name) ? _anim.clip : _anim.GetClip(_clip_name);
        if (clip == null)
        {
            return null;
        }

        AnimationSampler sampler = _anim.gameObject.AddComponentWithoutDupli<AnimationSampler>();
        // Replaying the same clip without restart keeps the current time, e.g. a 2 s clip at 1.5 s
        // played backward continues from 1.5 down to 0.
        if (_is_restart || sampler.m_clip != clip)
        {
            sampler.m_time = _is_forward ? 0.0f : clip.length;
        }
        sampler.m_animation = _anim;
        sampler.m_clip = clip;
        sampler.m_is_forward = _is_forward;
        // Sampling here applies the starting pose in the same frame, before the first Update runs.
        sampler.Sample();
        sampler.enabled = true;

        return sampler;
    }

    void Update()
    {
        // If the Animation or clip is gone, the sampler stops instead of throwing.
        if (m_animation == null || m_clip == null)
        {
            enabled = false;
            return;
        }

        float length = m_clip.length;
        float delta = TimeManager.DeltaRealTime;
        // Clamping means a large delta lands exactly on 0 or length, so the end check below always
        // fires.
        m_time = Mathf.Clamp(m_time + (m_is_forward ? delta : -delta), 0.0f, length);
        Sample();

        // 端まで再生したら停止
        if (m_is_forward ? (m_time >= length) : (m_time <= 0.0f))
        {
            enabled = false;
        }
    }

    void Sample()
    {
        m_clip.SampleAnimation(m_animation.gameObject, m_time);
    }
}
