//================================================================================
// アドマネージャー
//================================================================================
public class AdManager : AbstractManager<AdManager>
{
    /// <summary>
    /// Each delegate property below holds a single handler; assigning a new one replaces the
    /// previous one.
    /// </summary>
    public delegate void VideoStartedDelegate();                // 動画再生開始デリゲート型
    public delegate void VideoFinishedDelegate(bool _ad_shown); // 動画再生終了デリゲート型
    public delegate void V4VCResultDelegate(bool _success, string _name, int _amount);    // 仮想通貨付与結果取得デリゲート型

    /// <summary>
    /// Set only by the availability callback; ShowV4VC asks the SDK directly instead of reading
    /// this flag.
    /// </summary>
    private bool m_is_available;    // 再生可能な広告が存在しているか


    // 動画再生開始デリゲート取得
    public VideoStartedDelegate OnVideoStarted { get; set; }

    // 動画再生終了デリゲート取得
    public VideoFinishedDelegate OnVideoFinished { get; set; }

    // 仮想通貨付与結果取得デリゲート
    public V4VCResultDelegate OnV4VCResult { get; set; }

    // 再生可能な広告が存在しているか取得する
    public bool IsAvailable { get { return m_is_available; } }

    //============================================================
    // アプリが持っているIDを記入
    //============================================================
    private static readonly string APP_ID = "YOUR_ADCOLONY_APP_ID";
    private static readonly string ZONE_ID = "YOUR_ADCOLONY_ZONE_ID";

    
    //============================================================
    // 初期化処理
    //============================================================
    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        // バージョンをストアにも、SDK_ad_idにも設定する
        // version:x.x.x,store:アンドロイド、apple とか、google　とか、amazon　とか
        string app_version = string.Format("version:{0},store:google", Version.GetVersionText());

        // SDK初期化
        AdColony.Configure(app_version, APP_ID, new string[] { ZONE_ID });


        // コールバック
        AdColony.OnAdAvailabilityChange = OnAdAvailabilityChange;   // 広告の入手が可能 or 不可能になったときに通知を受け取る。
        // Each SDK callback goes to a private handler that does its local work first and then
        // forwards to the matching public delegate, if one is set.
        AdColony.OnVideoStarted = OnVideoStartedFunc;               // 広告が再生を始めた時の呼び出し関数
        AdColony.OnVideoFinished = OnVideoFinishedFunc;             // 広告が再生を終えた時の呼び出し関数
        AdColony.OnV4VCResult = OnV4VCResultFunc;                   // サーバーに問い合わせた結果が受け取れるコールバック（Id無しだと送れない）
    }

    // 広告の入手が可能 or 不可能になったときに通知を受け取る
    private void OnAdAvailabilityChange(bool _is_available, string _zone_id)
    {
        // Records the latest availability the SDK reported for the zone, which IsAvailable then
        // returns.
        m_is_available = _is_available;
        string status_txt = AdColony.StatusForZone(_zone_id);
    }


    // 広告再生
    public bool ShowV4VC(bool _is_popup_result = false)
    {
        // 動画が再生可能か確認する
        bool is_video_available = AdColony.IsVideoAvailable(ZONE_ID);
        
        // 再生可能なら再生
        if (is_video_available)
        {
            // The zone shown is always ZONE_ID, the same zone passed to AdColony.Configure. The
            // outcome arrives later through the callbacks, not through the return value.
            AdColony.ShowV4VC(_is_popup_result, ZONE_ID);
        }

        // 再生できるかを返す
        return is_video_available;
    }

    // 動画再生時のコールバック
    // ※動画再生終了で動かし終わりなので正確な再生回数は取れない
    private void OnVideoStartedFunc()
    {
        // サウンド全消音
        SoundManager soundManager = AbstractManager<SoundManager>.GetInstance();
        // Sound is paused before the handler runs and OnVideoFinishedFunc resumes it, so the two
        // callbacks work as a pair.
        soundManager.PauseAll();

        // コントローラー側のコールバック呼び出し
        if (OnVideoStarted != null) { OnVideoStarted(); }
    }

	// 動画再生終了時のコールバック
    private void OnVideoFinishedFunc(bool _as_shown)
    {
        // サウンド復帰
        SoundManager soundManager = AbstractManager<SoundManager>.GetInstance();
        // Sound resumes whether or not the ad was actually shown.
        soundManager.ResumeAll();

        // コントローラー側のコールバック呼び出し
        if (OnVideoFinished != null) { OnVideoFinished(_as_shown); }
    }
	
    // 仮想通貨付与結果取得時のコールバック
    private void OnV4VCResultFunc( bool _success, string _name, int _amount )
	{
        // コントローラー側のコールバック呼び出し
        if (OnV4VCResult != null) { OnV4VCResult(_success, _name, _amount); }
	}
}
