/*
 * Runs one in-app purchase of a sapphire product, from store setup to the server crediting the
 * sapphires. A PurchaseInfo record is kept in a sandbox temp file so an interrupted purchase can
 * be resumed. Request registers product IDs and callbacks on the shared PurchaseManager, disables
 * the UI and initializes the store. RequestConsume then settles any leftover temp file and asks
 * for the owned items; OnGetPurchaseList either consumes an owned item or calls Purchase.
 * OnFinishedPurchase saves the receipt and calls PostAddStone, and OnSuccessAddStone credits the
 * sapphires, consumes the item and reports the result. Every dialog goes through ShowDialog, which
 * restores the UI state pushed in Request at most once per push.
 */
using UnityEngine;
using P31RestKit;
using System.Collections.Generic;

/// <summary>
/// 課金を実行する為のクラス
/// </summary>
public class PurchaseClient
{
    /// <summary>
    /// Called with true after a credited purchase and with false after a failure or cancel. It is
    /// invoked from dialog close handlers, so it fires only after the player dismisses the message.
    /// </summary>
    public System.Action<bool> OnFinishedPurcahseEvent;

    /// <summary>
    /// Product passed to Request. It is set only inside the store initialization callback, so any
    /// step that reads it must run after that callback.
    /// </summary>
    APIStructures.ProductInfoSapphire mRequestProduct;
    /// <summary>
    /// Current purchase record, mirrored to the temp file. Its IsAdded and Consumed flags decide
    /// which recovery path RequestConsume takes.
    /// </summary>
    PurchaseInfo mPurchaseInfo;
    string[] mProductIdArray;
    /// <summary>
    /// True from Request's PushAndDisable until the matching PopState. This way the state is popped
    /// only once, even when several dialogs or a cancel occur.
    /// </summary>
    bool mIsUIStatePushed;

    /// <summary>
    /// Only stores the product IDs. Registration with PurchaseManager waits until Request, so each
    /// request re-registers its own IDs and callbacks.
    /// </summary>
    public PurchaseClient( string[] _productIdArray )
    {
        this.mRequestProduct = null;
        this.mPurchaseInfo = null;

        this.mProductIdArray = _productIdArray;
    }

    private void Initialize( string[] _productIdArray )
    {
        this.mPurchaseInfo = null;

        // 課金マネージャーを取得
        PurchaseManager instance = PurchaseManager.GetInstance();
        // プロダクトIDリストをクリアして、再登録
        instance.ClearProductID();
        // The manager's list is cleared first, so IDs registered by an earlier client do not
        // remain.
        for ( int i = 0, max = Utility.GetArrayLength( _productIdArray ); i < max; i++ )
        {
            instance.AddProductID( _productIdArray[i] );
        }
        // The callbacks are overwritten, not added, so only the most recently initialized client
        // receives purchase and inventory results.
        instance.OnFinishedPurchaseEvent = OnFinishedPurchase;
        instance.OnFinishedQueryInvenryEvent = OnGetPurchaseList;
    }

    /// <summary>
    /// Clears the record, detaches both manager callbacks and drops the completion listener. It
    /// runs after the success dialog closes, so a later manager result reaches no handler of this
    /// client.
    /// </summary>
    private void Finalize()
    {
        this.mPurchaseInfo = null;
        // 課金マネージャーからイベントを削除
        PurchaseManager instance = PurchaseManager.GetInstance();
        if ( instance != null )
        {
            PurchaseManager.GetInstance().OnFinishedPurchaseEvent = null;
            PurchaseManager.GetInstance().OnFinishedQueryInvenryEvent = null;
        }
        this.OnFinishedPurcahseEvent = null;
    }

    public void Request( APIStructures.ProductInfoSapphire _product )
    {
        // Re-registers the IDs and callbacks on every request, because another client may have
        // replaced them in the shared manager.
        Initialize( this.mProductIdArray );

        // UI操作を無効化
        UIStateController.PushAndDisable();
        this.mIsUIStatePushed = true;
        // 課金用のプロダクトIDを指定して初期化する
        PurchaseManager.GetInstance().Initialize( ( System.Action<bool> )( ( _result ) =>
        {
            mRequestProduct = _product;
            // True means the store is ready and recovery checks begin. False shows a failure
            // dialog whose close reports false.
            if ( _result == true )
            {
                this.RequestConsume();
            }
            else
            {
                // 課金が失敗
                MenuUtil.CommonWindowSetting window_setting = new MenuUtil.CommonWindowSetting();
                window_setting.text_id = "sapphire_buy_failed";
                window_setting.win_type = CommonWindow.eWinType.Yes;
                window_setting.on_closed = (System.Action)( () =>
                {
                    if ( this.OnFinishedPurcahseEvent != null )
                    {
                        this.OnFinishedPurcahseEvent( false );
                    }
                });

                this.ShowDialog( window_setting );
            }
        }) );
    }

    /// <summary>
    /// 課金するかどうか確認して、する場合は課金する
    /// </summary>
    private void RequestConsume()
    {
        // Stays true when no temp file exists, when the file does not load, or when its purchase
        // was both credited and consumed. In those cases the normal flow starts with an inventory
        // query.
        bool is_purchase = true;
        PurchaseManager purchaseMnager = PurchaseManager.GetInstance();

        // 課金途中のデータがあるか確認
        if ( FileManager.ExistsSandbox( PurchaseInfo.TempFileName ) )
        {
            // 途中データがある場合はロードする.
            SerializeHelper.Load<PurchaseInfo>( out this.mPurchaseInfo, PurchaseInfo.TempFileName );
            if ( this.mPurchaseInfo != null )
            {
                // With IsAdded and Consumed both true, the sapphires were credited and the store
                // item consumed. The file is therefore stale, so it is deleted and the purchase
                // continues.
                if ( this.mPurchaseInfo.IsAdded == true && this.mPurchaseInfo.Consumed == true )
                {
                    // 課金済みのデータがないかチェック
                    FileManager.DeleteSandbox( PurchaseInfo.TempFileName );
                }
                else if ( this.mPurchaseInfo.IsAdded == true )
                {
                    // 保存した課金情報を使って、課金消費の確認をして、課金を実施
                    is_purchase = false;

                    // 課金情報ファイルが削除できていなかったかったり、サーバーへ接続していなかった場合
                    purchaseMnager.Consume( this.mPurchaseInfo.ProductID, (System.Action<bool>)( ( r ) =>
                    {
                        // Runs after the stored product is consumed. ConsumeFinish deletes the
                        // temp file whatever the result, and only a successful consume goes on to
                        // the inventory query for the requested product.
                        this.ConsumeFinish( r );
                        if ( r == true )
                        {
                            purchaseMnager.GetPurchasedItemList( this.mRequestProduct.ProductID );
                        }
                    }) );
                }
                else
                {
                    // The saved purchase has not been credited yet. After the player closes the
                    // notice, its receipt is sent to the server again through PostAddStone instead
                    // of buying again.
                    is_purchase = false;
                    MenuUtil.CommonWindowSetting window_setting = new MenuUtil.CommonWindowSetting();
                    window_setting.text_id = "sapphire_file_exists";
                    window_setting.win_type = CommonWindow.eWinType.Yes;
                    window_setting.on_closed = () =>
                    {
                        // Windowを閉じたら、実行
                        this.PostAddStone( this.mPurchaseInfo );
                    };

                    this.ShowDialog( window_setting );
                }
            }
            else
            {
                FileManager.DeleteSandbox( PurchaseInfo.TempFileName );   // 不正ファイルが作成されている場合は削除.
            }

        }

        if ( is_purchase == true )
        {
            purchaseMnager.GetPurchasedItemList( this.mRequestProduct.ProductID );
        }
    }

    /// <summary>
    /// アイテム一覧取得
    /// </summary>
    /// <param name="skus"></param>
    private void OnGetPurchaseList( List<PurchaseInfo> skus )
    {
        // A non-empty list means the store still holds an owned item; only the first entry is
        // handled.
        if ( skus != null && skus.Count != 0 )
        {
            // サーバーと通信失敗してた場合.
            this.mPurchaseInfo = skus[0];
            // These flags mark the item as credited but not consumed. If the app stops before
            // Consume finishes, the next RequestConsume takes the consume-then-continue branch.
            this.mPurchaseInfo.Consumed = false;
            this.mPurchaseInfo.IsAdded = true;
            // 途中データの保存.
            SerializeHelper.Save<PurchaseInfo>( this.mPurchaseInfo, PurchaseInfo.TempFileName );
            MenuUtil.CommonWindowSetting window_setting = new MenuUtil.CommonWindowSetting();
            window_setting.text_id = "sapphire_file_exists";
            window_setting.win_type = CommonWindow.eWinType.Yes;
            window_setting.on_closed = () =>
            {
                // Consuming the owned item lets the requested product be bought. On failure the
                // flow ends with false and no dialog.
                PurchaseManager.GetInstance().Consume( this.mPurchaseInfo.ProductID, ( System.Action<bool> )( ( _isSuccess ) =>
                {
                    if ( _isSuccess )
                    {
                        this.Purchase( this.mRequestProduct );
                    }
                    else if ( this.OnFinishedPurcahseEvent != null )
                    {
                        this.OnFinishedPurcahseEvent( false );
                    }
                }) );
            };

            this.ShowDialog( window_setting );
        }
        else
        {
            // Nothing is owned, so the purchase goes ahead directly.
            this.Purchase( this.mRequestProduct );
        }
    }

    /// <summary>
    /// 課金を実行する
    /// </summary>
    private void Purchase( APIStructures.ProductInfoSapphire _requestProduct )
    {
        // タイムスタンプを指定
        string developerPayload = string.Format(
            "{0};{1}"
            , PlayData.NetworkStatus.UserID
            , TimeManager.GetInstance().ServerTime
            );
        // The payload is the user ID and server time joined by a semicolon; for example, user 42
        // at time 1000 gives "42;1000". It is set before Purchase is called.
        PurchaseManager.GetInstance().SetDeveloperPayload( developerPayload );
        // 課金実行
        PurchaseManager.GetInstance().Purchase( _requestProduct.ProductID );
    }
    private void OnFinishedPurchase( PurchaseManager.PurchaseResult result, PurchaseInfo info )
    {
        switch ( result )
        {
            // The receipt is saved before contacting the server, so a dropped connection leaves a
            // record that RequestConsume can send again.
            case PurchaseManager.PurchaseResult.Succeed:
                // サーバーと通信ができない場合に備えて、一時保存.
                SerializeHelper.Save<PurchaseInfo>( info, PurchaseInfo.TempFileName );
                // 課金情報の更新
                this.mPurchaseInfo = info;
                // 通信完了したら、サファイアを加算する
                this.PostAddStone( this.mPurchaseInfo );
                break;
            // Every non-success result shows a dialog and reports false; the inner switch only
            // chooses the message.
            default:
                MenuUtil.CommonWindowSetting window_setting = new MenuUtil.CommonWindowSetting();
                window_setting.win_type = CommonWindow.eWinType.Yes;
                switch ( result )
                {
                    case PurchaseManager.PurchaseResult.Failed:
                        window_setting.text_id = "sapphire_buy_failed";
                        break;
                    case PurchaseManager.PurchaseResult.Cancel:
                        window_setting.text_id = "sapphire_buy_canceled";
                        break;
                    case PurchaseManager.PurchaseResult.RestoreFailed:
                        window_setting.text_id = "sapphire_restore_failed";
                        break;
                }
                window_setting.on_closed = () =>
                {
                    if ( OnFinishedPurcahseEvent != null )
                    {
                        OnFinishedPurcahseEvent( false );
                    }
                };
                this.ShowDialog( window_setting );
                break;
        }
    }

    /// <summary>
    /// Deletes the temp file regardless of _success. Its signature lets it be passed directly as
    /// the Consume callback.
    /// </summary>
    private void ConsumeFinish( bool _success )
    {
        // 正常にAndroidマーケットから課金が落とされていることが確認できたら、データを削除しておく
        // ここで削除することで、ネットが切れてしまった場合でも再度、AddStoneを
        //実行することができるのでその対策として
        FileManager.DeleteSandbox( PurchaseInfo.TempFileName );
    }

    /// <summary>
    /// 課金が完了したので、AddStoneを実施して、サーバーにステータス情報を確定させる
    /// </summary>
    /// <param name="_purchaseInfo">課金結果</param>
    private void PostAddStone( PurchaseInfo _purchaseInfo )
    {
        // A new ConnectionClient is made for each call. A success response goes to
        // OnSuccessAddStone and a cancel to OnCancelAddStone.
        ConnectionClient client = new ConnectionClient();
        AddStonePost post = new AddStonePost();
        post.OnReceivedResponseEvent = client.OnReceivedPostResult;
        post.SetPurchaseInfo( _purchaseInfo );
        // APIでMasterVersionエラー対策.
        client.DontCheckMasterVersion = true;
        client.OnSuccessEvent = OnSuccessAddStone;
        client.OnCancelEvent = OnCancelAddStone;

        client.WWWPost( post, post, true, 1f );
    }
    private void OnSuccessAddStone( WWWReceivedBaseModel _receive )
    {
        // A response of any other type returns early: no dialog is shown, no event fires and the
        // UI state stays pushed.
        AddStoneReceived received = _receive as AddStoneReceived;
        if ( received == null )
        {
            return;
        }
        PlayData.PurchaseStatus.SetSapphire( received.BuyStoneNum, PurchaseStatus.eObtainType.PURCHASE );
        // IsAdded is set before saving, so if Consume never completes, a later RequestConsume
        // consumes the item rather than crediting it again.
        this.mPurchaseInfo.IsAdded = true;
        // If the record is already consumed, nothing is left to recover and the file is removed.
        // Otherwise it is saved with IsAdded true and consumed, and ConsumeFinish removes the file
        // afterwards.
        if ( this.mPurchaseInfo.Consumed == true )
        {
            FileManager.DeleteSandbox( PurchaseInfo.TempFileName );
        }
        else
        {
            SerializeHelper.Save<PurchaseInfo>( this.mPurchaseInfo, PurchaseInfo.TempFileName );
            PurchaseManager.GetInstance().Consume( this.mPurchaseInfo.ProductID, ConsumeFinish );
        }

        // 課金成功音.
        AbstractManager<SoundManager>.GetInstance().PlaySE( 106, 0.0f );
        MenuUtil.CommonWindowSetting window_setting = new MenuUtil.CommonWindowSetting();
        window_setting.text_id = "sapphire_buy_succeed";
        window_setting.win_type = CommonWindow.eWinType.Yes;
        window_setting.on_closed = () =>
        {
            if ( OnFinishedPurcahseEvent != null )
            {
                OnFinishedPurcahseEvent( true );
            }
            // Finalize runs after the listener is called, so the listener still receives true
            // before it is cleared.
            this.Finalize();
        };

        this.ShowDialog( window_setting );
    }

    /// <summary>
    /// A cancel removes the temp file and re-enables the UI, without calling
    /// OnFinishedPurcahseEvent.
    /// </summary>
    private void OnCancelAddStone( WWWReceivedBaseModel _receive )
    {
        FileManager.DeleteSandbox( PurchaseInfo.TempFileName );
        this.PopUIState();
    }

    /// <summary>
    /// The UI state is popped before the dialog is shown, so the dialog can take input.
    /// </summary>
    private void ShowDialog( MenuUtil.CommonWindowSetting _setting )
    {
        this.PopUIState();
        MenuUtil.ShowMenu( _setting );
    }

    // Request で積んだ UI ステートは一度だけ戻す
    private void PopUIState()
    {
        if ( this.mIsUIStatePushed )
        {
            this.mIsUIStatePushed = false;
            UIStateController.PopState();
        }
    }
}
