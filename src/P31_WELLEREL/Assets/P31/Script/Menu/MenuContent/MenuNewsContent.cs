/*
 * Shows one notice. Setup writes its date and title, then either downloads the notice image or
 * falls back to the description text, so only one of image and article is visible at a time. A
 * checkbox toggled by OnButtonClickHide is held in m_CheckOn. When the selection returns to this
 * window, a checked box adds the notice ID to the ignored-notice list. After either body is set,
 * the conveyor recomputes its scroll range for the new content.
 */
using UnityEngine;

public class MenuNewsContent : MenuContentBase
{
	[System.Serializable]
	class Objects
	{
		public UILabel m_LabelPublishDatetime;
		public UITexture m_Image;
		public UILabel m_Headline;
		public UILabel m_Article;
		public UISprite m_CheckMark; // UICheckMarkではチェックマークが付かない・・・
		public MenuConveyor m_Conveyor;
	}
	[SerializeField] private Objects m_Objects;
	private bool m_CheckOn = false;	// 既読にしないOn・Off
	/// <summary>
	/// Kept from Setup so OnSelectInterrupt knows which notice ID to record.
	/// </summary>
	private APIStructures.NoticeInfo m_noticeInfo;

	#region コールバック

	void Awake()
	{
		// 通常Off
		m_CheckOn = false;
	}

	void Start()
	{
		SetCheck(m_CheckOn);
		m_Objects.m_Image.gameObject.SetActive(false);
	}

	private void OnButtonClickHide(CommonButton.ClickArg _arg)
	{
		m_CheckOn = !m_CheckOn;
		SetCheck(m_CheckOn);
	}

	public override bool OnSelectInterrupt(ref bool _sel)
	{
		// 選択が戻った時の割り込み
		if (m_CheckOn)
		{
			PlayData.SettingStatus.AddIgnoreInformationMastersID(this.m_noticeInfo.ID);
		}

		return true;
	}


	public void Setup(APIStructures.NoticeInfo _notice_info)
	{
		m_noticeInfo = _notice_info;

		SetCommonInfo(_notice_info.PublishDatetime, _notice_info.Title);

		// Both bodies start hidden so nothing stale shows while the image download is pending.
		m_Objects.m_Image.gameObject.SetActive(false);
		m_Objects.m_Article.gameObject.SetActive(false);

		// 画像用のファイル名が指定されていれば、ダウンロード試行
		bool is_download_image = !string.IsNullOrEmpty(_notice_info.ImageFileName);
		if (is_download_image)
		{
			DownloadImage(AbstractManager<ApplicationManager>.GetInstance().Language, _notice_info.ImageFileName, (bool _is_success) =>
			{
				if (!_is_success)
				{
					// A failed download falls back to the description text; on success
					// DownloadImage has already shown the image.
					SetTextMessage(_notice_info.Description);
				}
			});
		}
		else
		{
			SetTextMessage(_notice_info.Description);
		}
	}

	private void SetCommonInfo(APIStructures.PublishDateTime _publish_datetime,
        string _title)
	{
		// The system text "common_date" is used as a format string, with year, month and day as
		// arguments 0, 1 and 2.
		string format_str = GameDataManager.SystemText.SearchTextString("common_date", 0);
		System.DateTime pub_dt = _publish_datetime.Date;
		int year = pub_dt.Year;
		int month = pub_dt.Month;
		int day = pub_dt.Day;

		m_Objects.m_LabelPublishDatetime.text = string.Format(format_str, year, month, day);
		m_Objects.m_Headline.text = _title;
	}

	private void DownloadImage(
		eLanguage _language, string _image_file_name,
		System.Action<bool> _on_end)
	{
		string language_directory_suffix = ApplicationManager.GetServerDirectorySuffix(
			_language
		);
		// No separator is added between the downloads URL and "images", and the language suffix is
		// joined directly to "information" before the file name.
		string url = string.Format("{0}images/information{1}/{2}",
			AbstractManager<WWWManager>.GetInstance().GetDownloadsURL(),
			language_directory_suffix,
			_image_file_name
		);

		FileDownloader.Download( url, true, delegate( bool _is_success, WWW www )
		{
			if( _is_success )
			{
				UITexture ui_texture = m_Objects.m_Image;
				ui_texture.mainTexture = www.texture;
				// Sizes the texture widget to the downloaded image before the scroll range is
				// recomputed for the new content size.
				ui_texture.MakePixelPerfect();
				ui_texture.gameObject.SetActive( true );

				m_Objects.m_Conveyor.CalculateScrollRange();


				m_Objects.m_Image.gameObject.SetActive(true);
				m_Objects.m_Article.gameObject.SetActive(false);
			}

			if( _on_end != null )
			{
				// The callback runs on success and on failure alike, with the outcome as its
				// argument.
				_on_end( _is_success );
			}
		} );
	}

	private void SetTextMessage(string _message)
	{
		m_Objects.m_Article.text = _message;
		m_Objects.m_Conveyor.CalculateScrollRange();

		m_Objects.m_Image.gameObject.SetActive(false);
		m_Objects.m_Article.gameObject.SetActive(true);
	}
	#endregion

	#region プライベートメソッド
	//------------------------------------------------------------------------------
	/**
	 * @brief  UISprite の有効化・無効化で代用して（そういう仕様らしい）チェックマークのOn・Offを切り替え
	 */
	//------------------------------------------------------------------------------
	private void SetCheck(bool _is_cheked)
	{
		m_CheckOn = _is_cheked;
		m_Objects.m_CheckMark.gameObject.SetActive(_is_cheked);
	}
	#endregion
}
