/*
 * Downloads a set of asset bundles into the cache while showing a percentage label and a gauge
 * whose width grows with progress, then closes itself. Setup drops null entries, fixes the total
 * and hands the list to Download, which starts one LoadFromCacheOrDownload per entry and routes
 * each completion to OnLoaded. OnLoaded releases the loaded handle, counts a success or records a
 * failure, and when the batch's in-flight count reaches zero either closes or shows a failure
 * dialog. Closing that dialog calls Download again with only the failed entries. m_total_num and
 * m_done_num persist across retries, so progress keeps accumulating, while m_loading_num and
 * m_failed_list are reset for each batch.
 */
using System.Collections.Generic;
using UnityEngine;

//=========================================================================================
//  アセットダウンロードコンテンツ("win_cnt_ProgressBar")
//  渡されたアセットバンドルをダウンロードしてキャッシュし、進捗を表示して、終わったら閉じる
//=========================================================================================
public class MenuDownloadContent : MenuContentBase
{
	#region Serialize
	[SerializeField] private UILabel	m_LabelProgress	= null;	//  進捗(%)
	[SerializeField] private UIWidget	m_WidgetGauge	= null;	//  ゲージ(幅で進捗を表す)
	#endregion

	#region Private
	/// <summary>
	/// Full gauge width taken from the widget in Awake; UpdateProgress scales from it, so the gauge
	/// stays at width 0 if this is never set.
	/// </summary>
	private int m_gauge_width = 0;
	private int m_total_num = 0;
	private int m_done_num = 0;
	private int m_loading_num = 0;
	private List<AssetVersionMasters> m_failed_list = new List<AssetVersionMasters>();
	#endregion

	#region Public
	//-----------------------------------------------------------------------------------------
	//  ダウンロード開始
	//-----------------------------------------------------------------------------------------
	public void Setup( AssetVersionMasters[] _asset_version_masters )
	{
		List<AssetVersionMasters> list = new List<AssetVersionMasters>();
		for( int i = 0; i < Utility.GetArrayLength( _asset_version_masters ); ++i )
		{
			if( _asset_version_masters[ i ] != null )
			{
				list.Add( _asset_version_masters[ i ] );
			}
		}

		// The total counts only non-null entries, e.g. [a, null, b] gives 2, so the null never
		// holds progress below 100%.
		this.m_total_num = list.Count;
		this.m_done_num = 0;
		UpdateProgress();

		Download( list );
	}
	#endregion

	#region UnityMethods
	private void Awake()
	{
		if( this.m_WidgetGauge != null )
		{
			this.m_gauge_width = this.m_WidgetGauge.width;
		}
		UpdateProgress();
	}
	#endregion

	#region Private
	//-----------------------------------------------------------------------------------------
	//  まとめてダウンロード(ResourceManager がキャッシュに入れる)
	//-----------------------------------------------------------------------------------------
	private void Download( List<AssetVersionMasters> _list )
	{
		this.m_failed_list.Clear();
		this.m_loading_num = _list.Count;
		if( this.m_loading_num <= 0 )
		{
			// An empty batch closes at once without issuing any load.
			Close( 1 );
			return;
		}

		foreach( AssetVersionMasters master in _list )
		{
			// avm is a per-iteration copy captured by the callback together with hdl, so each
			// completion reports its own entry and handle.
			AssetVersionMasters avm = master;
			int hdl = 0;
			hdl = GameResourceManager.LoadFromCacheOrDownload<Object>( avm.Type, avm.AssetId, eResGroup.None, ( Object _res ) =>
			{
				OnLoaded( avm, hdl, _res );
			});
		}
	}

	//-----------------------------------------------------------------------------------------
	//  1件終わった
	//-----------------------------------------------------------------------------------------
	private void OnLoaded( AssetVersionMasters _master, int _hdl, Object _res )
	{
		//  キャッシュされたので保持はしない
		if( _res != null )
		{
			// The handle is released before the destroyed check, so a completion that arrives
			// after the menu is gone still gives its handle back.
			GameResourceManager.Unload( _hdl );
		}
		// Unity's overloaded == is true once this component is destroyed; past this point only the
		// counters and UI are touched.
		if( this == null )
		{
			return;
		}

		if( _res != null )
		{
			this.m_done_num++;
		}
		else
		{
			this.m_failed_list.Add( _master );
		}
		// Example: 3 loads, 2 succeed and 1 fails, giving done 2, failed 1, loading 0 and the
		// dialog; the retry of that one entry then brings done to 3 and the label to 100%.
		this.m_loading_num--;
		UpdateProgress();

		if( this.m_loading_num > 0 )
		{
			return;
		}

		if( this.m_failed_list.Count <= 0 )
		{
			Close( 1 );
			return;
		}

		//  失敗したものはダイアログの後にやり直す
		List<AssetVersionMasters> retry_list = new List<AssetVersionMasters>( this.m_failed_list );
		MenuUtil.ShowMenu( new MenuUtil.CommonWindowSetting()
		{
			text_id		= "common_data_dl_failed",
			win_type	= CommonWindow.eWinType.Yes,
			priority	= MenuManager.ePriority.IMMEDIATE,
			on_closed	= () =>
			{
				// The dialog can close after the menu is destroyed, so the retry runs only while
				// this component still exists.
				if( this != null )
				{
					Download( retry_list );
				}
			},
		});
	}

	//-----------------------------------------------------------------------------------------
	//  進捗表示
	//-----------------------------------------------------------------------------------------
	private void UpdateProgress()
	{
		// Example: 2 of 3 done gives rate 0.666, the label floors this to 66%, and a 200-pixel
		// gauge rounds 133.3 to 133.
		float rate = ( this.m_total_num > 0 ) ? (float)this.m_done_num / this.m_total_num : 0f;
		if( this.m_LabelProgress != null )
		{
			this.m_LabelProgress.text = string.Format( "{0}%", Mathf.FloorToInt( rate * 100f ) );
		}
		if( this.m_WidgetGauge != null )
		{
			this.m_WidgetGauge.width = Mathf.RoundToInt( this.m_gauge_width * rate );
		}
	}
	#endregion
}
