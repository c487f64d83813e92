/*
 * Plays a flipbook on an ImageEx by stepping through the atlas sprites whose names start with
 * m_Prefix. Start builds the sorted name list once. Update adds up frame time, advances the index
 * by whole intervals at m_FPS and shows that sprite; at the end it wraps or stops, depending on
 * m_IsLoop. ResetToBeginning and Pause let other code restart or hold playback.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimSprite : MonoBehaviour
{
    // フィールド
    //-----------------------------------------------------------------------
    [SerializeField] private ImageEx m_Image =null;
    [SerializeField] private int m_FPS = 15;
    [SerializeField] private string m_Prefix = string.Empty;
    [SerializeField] private bool m_IsLoop = true;
    /// <summary>
    /// When set, each frame change resizes the image to the sprite's native size.
    /// </summary>
    [SerializeField] private bool m_IsSnap = true;

    /// <summary>
    /// Time carried over since the last frame change; after each step it is below one interval.
    /// </summary>
    private float m_delta = 0.0f;
    private int m_index = 0;
    private string[] m_spr_names = null;
    private bool m_is_active = true;


    // メソッド
    //-----------------------------------------------------------------------
    void Start()
    {
        RebuildSpriteList();
    }
    
    private void RebuildSpriteList()
    {
        if( m_Image == null ) {
            m_Image = GetComponent<ImageEx>();
            if( m_Image == null ) { return; }
        }

        if( m_Image.Atlas == null ) { return; }

        List<string> names = new List<string>();
        Sprite[] spr_list = m_Image.Atlas.SpriteList;
        if( spr_list == null ) { return; }
        var len = spr_list.Length;
        for( int i = 0; i < len; ++i ) {
            Sprite spr = spr_list[i];
            // An empty prefix takes every sprite in the atlas.
            if( string.IsNullOrEmpty( m_Prefix ) || spr.name.StartsWith( m_Prefix ) ) {
                names.Add( spr.name );
            }
        }

        // The default string order is not numeric: frame_10 sorts before frame_2, so frame numbers
        // need equal digit counts to play in order.
        names.Sort();
        m_spr_names = names.ToArray();

        return;
    }

    public void ResetToBeginning()
    {
        m_is_active = true;
        m_delta = 0.0f;
        m_index = 0;
        if( m_Image != null && !Utility.IsNullOrEmpty( m_spr_names ) ) {
            SetSprite( 0 );
        }
        return;
    }

    public void Pause(bool _is_pause)
    {
        m_is_active = !_is_pause;
        return;
    }

    private void SetSprite( int _idx )
    {
        // Out-of-range indexes are ignored, not clamped.
        if( m_spr_names == null || m_spr_names.Length <= _idx ) { return; }
        m_Image.SpriteName = m_spr_names[_idx];
        if( m_IsSnap ) {
          m_Image.Image.SetNativeSize();
        }
        return;
    }


    void Update()
    {
        if( ! m_is_active || Utility.IsNullOrEmpty( m_spr_names ) || m_FPS <= 0 ) { return; }

        m_delta += TimeManager.DeltaTime;
        float interval = 1.0f / m_FPS;

        // 間隔を超えていない場合のケア
        if( m_delta <= interval ) { return; }

        // At 15 FPS the interval is about 0.0667 s; a delta of 0.15 s gives a step of 2 and leaves
        // about 0.0167 s for the next frame.
        int idx_delta = (int)(m_delta / interval);
        m_index += idx_delta;
        m_delta -= idx_delta * interval;

        if( m_index >= m_spr_names.Length ) {
            // Wrapping resets to 0 instead of keeping the remainder, so with 10 sprites, index 9
            // plus a step of 2 lands on 0, not 1.
            m_index = 0;
            m_is_active = m_IsLoop;
            // Without looping, playback stops here before any sprite is set, so the last frame
            // stays shown.
            if( ! m_is_active ) { return; }
        }

        SetSprite( m_index);
        return;
    }

}
