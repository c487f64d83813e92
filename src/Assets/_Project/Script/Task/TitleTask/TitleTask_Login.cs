/*
 * Runs the login request for the title flow and copies the server's reply into the shared PlayData
 * stores. Begin saves the UI state, disables the title UI and sends a LoginPost whose success and
 * cancel callbacks are OnSuccessLogin and OnFailureLogin; these callbacks move the phase off
 * POSTING, and Loop reports done once that happens. End restores the UI state and queues one event
 * on the title manager: CHANGE_SCENE after success, with tutorial flags restored first, and NONE
 * otherwise.
 */
using UnityEngine;

namespace TitleTask
{
    /// <summary>
    /// ログイン
    /// </summary>
    public class TitleTask_Login : TaskBase
    {
        /// <summary>
        /// Loop ends on any phase other than POSTING, but End only tells SUCCESS apart, so FAILURE
        /// and MAINTENANCE both lead to a NONE event.
        /// </summary>
        private enum ePhase
        {
            PRE_POST,//POSTする準備
            POSTING,//POSTして返答を待つ。
            SUCCESS,// 成功
            FAILURE,// 失敗
            MAINTENANCE,// メンテナンス中
        }

        string m_name;
        /// <summary>
        /// Set to POSTING by Begin and to a result phase by the network callbacks; Loop and End
        /// only read it.
        /// </summary>
        ePhase m_phase;

        public TitleTask_Login(string _name)
        {
            m_name = _name;
            m_phase = ePhase.PRE_POST;
        }

        /// <summary>
        /// 開始
        /// </summary>
        public override bool Begin()
        {
            // Paired with PopState in End, so the UI state saved here comes back when the task
            // ends, whatever the result.
            UIStateController.PushState();
            UIStateController.SetUIState(UIStateController.UIType.TitleUI, UIStateController.UIState.Disable);

            // 一度 WWWPostの初期化をかけないと、初期化いていないExceptionが発生します
            WWWPostBaseModel.Initialize(PlayData.NetworkStatus.UserID, PlayData.NetworkStatus.AuthKey);

            // ログイン開始
            m_phase = ePhase.POSTING;

            // 受信（リクエスト）送信処理
            ConnectionClient client = new ConnectionClient();
            LoginPost post = new LoginPost();
            post.SetPushToken(string.Empty);
            // Account type and provider ID are read from PlayData.SNSStatus at the moment Begin
            // runs.
            post.SetAccountType(PlayData.SNSStatus.AccountType);
            post.SetAccountID(PlayData.SNSStatus.CurrentProviderID);
            // Routes the post's response into the client, whose success and cancel events are set
            // below.
            post.OnReceivedResponseEvent = client.OnReceivedPostResult;

            // 通信関数のイベントにセット
            client.OnSuccessEvent = this.OnSuccessLogin;
            client.OnCancelEvent = this.OnFailureLogin;
            // Begin returns true right away; completion is tracked only through m_phase, which
            // Loop polls.
            client.WWWPost(post , post , enableProgress: true);
            return true;
        }

        /// <summary>
        /// ループ
        /// </summary>
        /// <returns></returns>
        public override bool Loop()
        {
            // True once a callback has set SUCCESS, FAILURE or MAINTENANCE.
            return (m_phase != ePhase.POSTING);
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override bool End()
        {
            // Restores the UI state pushed in Begin before any result handling.
            UIStateController.PopState();

            TitleManager.eEvent out_put_event = TitleManager.eEvent.NONE;
            if (m_phase == ePhase.SUCCESS)
            {
                out_put_event = TitleManager.eEvent.CHANGE_SCENE;
                RestoreTutorialFlag();
                // The pop above brought back the state saved before Begin, so the title UI is
                // disabled again here while the scene change is pending.
                UIStateController.SetUIState(UIStateController.UIType.TitleUI, UIStateController.UIState.Disable);
            } 

            // Exactly one event is queued each time End runs; NONE is sent for both failure and
            // maintenance.
            TitleManager.GetInstance().AddEvent(out_put_event);
            return true;
        }


        /// <summary>
        /// ログイン成功時処理
        /// </summary>
        /// <param name="_receive"></param>
        private void OnSuccessLogin(WWWReceivedBaseModel _receive)
        {
            LoginReceived receive = _receive as LoginReceived;
            // For a reply of another type nothing is copied and the phase is not changed.
            if (receive == null)
            {
                return;
            }

            // プレイデータセット
            PlayerStatus player_data = PlayData.PlayerData;
            player_data.Name = receive.UserName;
            player_data.NowStamina = receive.NowHeart;
            player_data.MaxStamina = receive.MaxHeart;
            player_data.RecoveryTime = receive.RecoveryTime;
            // The previous recovery time from the reply is stored as Unix time.
            player_data.LastStaminaRecoveryAt = Eclair.UnixTime.DateTimeToUnixTime(receive.PreviousRecoveryTime, false);
            player_data.AvaterNo = receive.AvatarNo;
            player_data.UndoNum = receive.UndoNum;
            player_data.SetStaminaInfinityTime(receive.InfinityHeartLimitDatetime);
            player_data.PresentSendType = receive.PresentSendType;
            // アバターリスト
            player_data.SetAvatarList(receive.UserAvatarList);

            // Sapphires come from UserStones; purchased and free coins are stored separately by
            // obtain type.
            PurchaseStatus purchase = PlayData.PurchaseStatus;
            purchase.SetSapphire(receive.UserStones);
            purchase.SetCoin(receive.ExchangedCoinNum, PurchaseStatus.eObtainType.PURCHASE);
            purchase.SetCoin(receive.FreeCoinNum, PurchaseStatus.eObtainType.FREE);

            // アイテム
            ItemInventory item = PlayData.ItemInventory;
            PlayData.ItemInventory.SetItemAll(receive.PuzzleItemDataArray);

            // ステージ
            StageStatus stage = PlayData.StageStatus;
            // The last cleared stage ID, per-stage clear status and event ranking log replace the
            // local values.
            stage.LastestClearWorldMastersID = receive.LastestStageMastersID;
            stage.SetStageClearStatusArray(receive.StageClearStatusArray);
            stage.EventRankingLogList = receive.EventRankingLogList;

            // ログインボーナス
            LoginBonusStatus login_bonus = PlayData.LoginBonusStatus;
            login_bonus.BonusFlag = receive.BonusFlag;
            login_bonus.LoginCount = receive.LoginCount;
            login_bonus.ContinuityLoginCount = receive.ContinuityLoginCount;
            login_bonus.RewardMastersID = receive.RewardMasetersID;
            // The bonus update time comes from the server clock in the reply header, not from the
            // device clock.
            login_bonus.LastUpdateDatetime = Eclair.UnixTime.UnixTimeToDateTime(receive.Header.servertime, false);

            // Set only after every store above is filled, so End's tutorial restore reads the new
            // stage status.
            m_phase = ePhase.SUCCESS;
        }

        /// <summary>
        /// ログイン失敗時処理
        /// </summary>
        /// <param name="_receive"></param>
        private void OnFailureLogin(WWWReceivedBaseModel _receive)
        {
            // The two response codes checked here become MAINTENANCE and any other cancel becomes
            // FAILURE; End handles both the same way.
            if (_receive.Header.resCode == 1 || _receive.Header.resCode == 2)
            {
              // メンテナンスでやり直し
              m_phase = ePhase.MAINTENANCE;
            }
            else
            {
                // 失敗したので終了
                m_phase = ePhase.FAILURE;
            }
        }

        /// <summary>
        /// オフライン
        /// </summary>
        private void OnOffline()
        {
            m_phase = ePhase.SUCCESS;
        }


        /// <summary>
        /// チュートリアルフラグの復元
        /// </summary>
        private void RestoreTutorialFlag()
        {
            // Each tutorial's opening world ID is compared against this stage phase.
            int cur_phase = PlayData.StageStatus.CurPhase;

            TutorialConfig.TutorialData[] array = GameDataManager.TutorialConfig.TutorialArray;
            int count = Utility.GetArrayLength(array);
            for (int i = 0; i < count; i++)
            {
                TutorialConfig.TutorialData data = array[i];
                if (data == null)
                {
                    continue;
                }
                // The comparison is strict: with cur_phase 5, a tutorial opening at 4 gets its
                // flag set and one opening at 5 does not.
                if (data.OpenCond.OpenWorldMastersID < cur_phase)
                {
                    // 前回開放段階以降、未開放フラグを再設定されないようにするため
                    PlayData.FlagStatus.SetFlag(data.FlagID , true);
                }
            }
            // 星ミッション吹き出し
            if (cur_phase >= 3)
            {
                // From phase 3 upward this flag is also set, independent of the tutorial table.
                PlayData.FlagStatus.SetFlag(FlagConfig.STARMISSION_BALOON_TUTORIAL_ID, true);
            }
        }

    }
}
