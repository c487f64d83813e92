/*
 * Fades the screen by changing the alpha of a tinted full-screen UITexture over real time. FadeIn
 * and FadeOut only store a start alpha, end alpha, duration, color and callback. LateUpdate then
 * advances the alpha each frame and, when the duration ends, moves to a FADED state and calls the
 * callback. A request made while a fade is running is dropped, but its callback is still called at
 * once.
 */
using UnityEngine;

public class FadeController : MonoBehaviour
{
	public enum eState
	{
		FADED_IN  ,
		FADING_IN ,
		FADED_OUT ,
		FADING_OUT,
	}
	
	public GameObject   m_SpriteObject;
	public UIPanel      m_PanelObject;
	public Camera       m_FadeCamera;
	
	private UITexture		m_color;
	private Texture2D	    m_texture;
	
	private eState  m_state;
	private float   m_fade_sec;
	private float   m_cur_sec;
	private float   m_start_alpha;
	private float   m_end_alpha;
	private System.Action  m_on_end;
	

    // フェード中か？
    public bool IsFading { get { return (m_state == eState.FADING_IN || m_state == eState.FADING_OUT); } }
    // 完全にフェードインしたか？
    public bool IsFadedIn { get { return m_state == eState.FADED_IN; } }
    // 完全にフェードアウトしたか？
    public bool IsFadedOut { get { return m_state == eState.FADED_OUT; } }
	
	private Color FadeColor
	{
		get { return m_color.color; }
		set { m_color.color = value;}
	}
	private float FadeAlpha
	{
		get { return m_color.alpha; }
		set { m_color.alpha = value; }
	}

    public int SortOrder { get { return (m_PanelObject != null) ? m_PanelObject.sortingOrder : 0; } }


	void Awake()
	{
		m_color = m_SpriteObject.GetComponent<UITexture>();
		if(m_color != null)
		{
			// A 2x2 white texture lets the texture color set the fade tint directly.
			m_texture = CreateTexture();
			m_color.mainTexture = m_texture;
			m_color.color = new Color(0f, 0f, 0f, 0f);
		}
		
		// Starts in FADED_IN with alpha 0, so the screen stays visible until a fade is requested.
		SetParameter(eState.FADED_IN, Color.black, 0f, 0f, 0f, null);
	}
	
    void OnDestroy()
	{
		// テクスチャーの解放
		if(m_texture != null)
		{
			// Textures made with new Texture2D are not freed along with the object, so the one
			// from Awake is destroyed here.
			GameObject.DestroyImmediate(m_texture);
		}
	}
	
	private Texture2D CreateTexture()
	{
		Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
		texture.SetPixels(0, 0, 2, 2, new Color[]{Color.white, Color.white, Color.white, Color.white});
		texture.Apply();
		return texture;
	}
	
	private void SetParameter(eState _state, Color _color, float _fade_sec, float _start_alpha, float _end_alpha, System.Action _on_end)
	{
		m_state        = _state;
		FadeColor      = _color;
		// The alpha jumps to the start value at once, before the first LateUpdate.
		FadeAlpha      = _start_alpha;
		m_fade_sec     = _fade_sec;
		m_cur_sec      = 0f;
		m_start_alpha  = _start_alpha;
		m_end_alpha    = _end_alpha;
		m_on_end       = _on_end;
	}
	
	public void FadeOut(Color fadeColor, float fadeTime, float start, float end, System.Action onFinishedEvent)
    {
        if (IsFading)
        {
            if (onFinishedEvent != null)
            {
                // The caller's callback still runs, so code waiting on it carries on even though
                // this fade never ran.
                onFinishedEvent();
            }

            return;
        }

        SetParameter(eState.FADING_OUT, fadeColor, fadeTime, start, end, onFinishedEvent);
    }

    public void FadeIn(Color fadeColor, float fadeTime, float start, float end, System.Action onFinishedEvent)
    {
        if (IsFading)
        {
            if (onFinishedEvent != null)
            {
                onFinishedEvent();
            }

            return;
        }

        SetParameter(eState.FADING_IN, fadeColor, fadeTime, start, end, onFinishedEvent);
    }

	void LateUpdate()
	{
		if(!IsFading)
			return;
		
		m_cur_sec += TimeManager.DeltaRealTime;

		// Example: a 0.5 s fade from 0 to 1 has rate 0.5 and alpha 0.5 after 0.25 s; a duration of
		// 0 finishes on the first frame.
		float rate  = (m_fade_sec > 0f) ? Mathf.Clamp01(m_cur_sec / m_fade_sec) : 1f;
		float alpha = Mathf.Lerp(m_start_alpha, m_end_alpha, rate);
		m_color.alpha = alpha;

		if(rate >= 1f)
		{
			// Once in a FADED state, IsFading is false and LateUpdate returns early, so the
			// callback runs only once.
			m_state = (m_state == eState.FADING_IN) ? eState.FADED_IN : eState.FADED_OUT;
			
			if(m_on_end != null)
			{
				m_on_end();
			}
		}
	}
}
