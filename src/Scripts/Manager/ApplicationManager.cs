/*
 * Applies app-wide settings when the object wakes: a 60 frame target, single-touch input and a
 * language picked from the device. The current language is read through Language. The static
 * helpers map a language to a display name, a short code and a server directory suffix, each
 * returning an empty string for values they don't handle. Start restores the status bar through a
 * plugin, and IncrementLanguage cycles the language in debug builds.
 */
using UnityEngine;

//================================================================================
// アプリケーションマネージャークラス
// :Unityのシーンをまたいで生存するマネージャークラス
//================================================================================
public class ApplicationManager : AbstractManager<ApplicationManager>
{
    //============================================================
    // 定数宣言
    //============================================================
    public static readonly int FPS = 60;

    //============================================================
    // プロパティゲッター
    //============================================================
    public eLanguage Language { get; private set; }

    //============================================================
    // 言語用文字列ゲッター
    //============================================================
    public static string GetLanguageText(eLanguage _language)
    {
        switch (_language)
        {
            case eLanguage.JAPANESE:
                return "日本語";
            case eLanguage.ENGLISH:
                return "English";
        }

        return string.Empty;
    }

    public static string GetShortLanguageText(eLanguage _language)
    {
        switch (_language)
        {
            case eLanguage.JAPANESE:
                return "jpn";
            case eLanguage.ENGLISH:
                return "eng";
        }

        return string.Empty;
    }

    // 言語組見合わせ文字取得
    public static string GetServerDirectorySuffix(eLanguage _language)
    {
        switch (_language)
        {
            case eLanguage.JAPANESE:
                return string.Empty;
            case eLanguage.ENGLISH:
                // Japanese uses the base directory name unchanged, while English appends "_eng" to
                // it.
                return "_eng";
        }

        return string.Empty;
    }

    //============================================================
    // プラットフォーム文字列を返す
    //============================================================
    public static string RuntimePlatformName()
    {
        // Any platform other than an iPhone player, the editor included, gets "Android/".
        return (Application.platform == RuntimePlatform.IPhonePlayer) ? "iOS/" : "Android/";
    }

    //============================================================
    // 初期化処理
    //============================================================
    protected override void Awake()
    {
        // フレーム60
        Application.targetFrameRate = FPS;

        // 起動は一点タッチのみ
        Input.multiTouchEnabled = false;

        // 言語初期設定
        InitializeLanguage();
    }

    // 言語初期設定
    private void InitializeLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Japanese:
                // Only a Japanese system language selects Japanese; every other language falls
                // back to English.
                Language = eLanguage.JAPANESE;
                break;
            default:
                Language = eLanguage.ENGLISH;
                break;
        }
    }


    // Use this for initialization
    void Start()
    {
        PluginSetStatusBarBounds.SetStatusBarBounds();	// ステータスバーを表示に戻す
    }

    // Update is called once per frame
    void Update()
    {
    }

    //============================================================
    // 機能関数
    //============================================================
    [System.Diagnostics.Conditional("DEBUG")]
    public void IncrementLanguage()
    {
        // Because of the Conditional attribute, calls to this method are removed unless DEBUG is
        // defined.
        Language = Language + 1;    // 言語をインクリメントする

        // 言語が終了リミットへ到達したら言語先頭へ
        if( Language == eLanguage.END )
        {
            // Reaching END wraps back to JAPANESE, so repeated calls walk every value between
            // them.
            Language = eLanguage.JAPANESE;
        }
    }
}
